/*
 * Fades this object once startTrigger is true. The first time, before endTrigger is set, it tweens
 * to visible, or to invisible when appear is false, over time seconds and then sets endTrigger.
 * Later runs apply the end state instantly. Nothing happens while startTrigger is not true.
 */
using UnityEngine;
using System.Collections;

[AddComponentMenu("Vampires/OneTimeAppearer")]
public class OneTimeAppearer : MonoBehaviour {

	public string startTrigger = "CenterStreet_MG_CarLockPassed";
	public string endTrigger = "CenterStreet_CarDoorOpened";
	
	public float time = 3.0f;
	public bool appear = true;
	
	void Start () {
		Alphing();
	}
	
	public void Alphing () {
		if (GlobalsBridge.Instance.TriggerManager.GetTriggerState(startTrigger) == TriggerManager.TriggerState.TrueState) 
		{
			if (GlobalsBridge.Instance.TriggerManager.GetTriggerState(endTrigger) != TriggerManager.TriggerState.TrueState) 
			{
				Tween(time);
				StartCoroutine("SetEndTrigger");
			}
			else 
			{
				Tween(0f);
			}
		}	
	}
	
	void Tween (float t) {
		iTween.ColorTo(gameObject, appear ? Color.white : new Color(1, 1, 1, 0), t);
		
		ParticleSystem[] p = GetComponentsInChildren<ParticleSystem>();
		
		for (int i = 0; i < p.Length; i++) 
		{
			p[i].Stop();
			// Particles are always stopped; only the instant case also clears particles already
			// emitted.
			if (t == 0f) 
				p[i].Clear();
		}
	}
	
	public IEnumerator SetEndTrigger () {
		yield return new WaitForEndOfFrame();
		
		GlobalsBridge.Instance.TriggerManager.SetTriggerTrue(endTrigger);
	}
}
