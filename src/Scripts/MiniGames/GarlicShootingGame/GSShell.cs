/*
 * Handles a fired shell's collisions. For each contact with an enabled collider whose object name
 * starts with "Garlic", it spawns copies of two effect objects at the target, fades the target out
 * over 0.2 s, stops its child particles and reports the hit to GSHandler.
 */
using UnityEngine;

public class GSShell : MonoBehaviour {

	public GSHandler parentHandler;
	
	void Start() {
	}
	
	void OnCollisionEnter(Collision collision) {
		foreach(ContactPoint contact in collision.contacts) {
			GameObject target = contact.otherCollider.gameObject;
			if(target.name.IndexOf("Garlic") == 0 && target.collider.enabled) {
				GameObject vfx = (GameObject)Instantiate(GameObject.Find("GarlicDestroyPices"), target.transform.position, Quaternion.identity);
				GameObject vfx2 = (GameObject)Instantiate(GameObject.Find("GarlicDestroyParticles"), target.transform.position, Quaternion.identity);
				vfx.GetComponent<ParticleEmitter>().emit = true;
				vfx2.GetComponent<ParticleEmitter>().emit = true;
				
				iTween.ColorTo(target, iTween.Hash("a", 0f, "easetype", iTween.EaseType.linear, "time", 0.2f));
				// Turning the collider off makes any later contact with the same target fail the
				// enabled check, so it is counted once.
				target.collider.enabled = false;
				target.GetComponentInChildren<ParticleSystem>().Stop();
				parentHandler.OnTarget(target);
				
				GlobalsBridge.Instance.AudioManager.PlaySoundInGroup("Pub", "Pub_Bingo");
			}
		}
	}
	
}
