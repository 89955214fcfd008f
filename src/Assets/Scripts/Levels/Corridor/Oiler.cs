/*
 * Drives the oiler in the knight window: DropOil plays the oil sound and drip particles, and
 * OilingFinish marks the knight oiled and enters the knight puzzle.
 */
using UnityEngine;

public class Oiler : MonoBehaviour {
	
	ParticleSystem OilDropsParticles;
	
	void Start () {
		OilDropsParticles = gameObject.transform.FindChild("OilDrops").GetComponent<ParticleSystem>();
	}
	
	public void DropOil() {
		GlobalsBridge.Instance.AudioManager.PlaySoundInGroup("Corridor", "OilWork");
		OilDropsParticles.Play();
	}
	
	void OilingFinish(){
		GlobalsBridge.Instance.TriggerManager.SetTrigger("Corridor_KnightOiled", TriggerManager.TriggerState.TrueState);
		GlobalsBridge.Instance.LevelsManager.GoByWay("Corridor_To_MG_Knight");
	}
}
