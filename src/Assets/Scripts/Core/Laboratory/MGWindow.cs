/*
 * On a herb drop, records HerbariumInstalled, fades the herbarium in over one second, then follows
 * the Laboratory_To_MG route.
 */
using UnityEngine;

public class MGWindow : MonoBehaviour {
	public GameObject herbarium;

	void HerbDropped()
	{
		GlobalsBridge.Instance.TriggerManager.SetLevelTriggerTrue("Laboratory", "HerbariumInstalled");
		iTween.ColorTo(herbarium, iTween.Hash("a", 1f, "time", 1f, "oncomplete", "HerbariumAppeared", "oncompletetarget", gameObject));
	}

	void HerbariumAppeared()
	{
		GlobalsBridge.Instance.LevelsManager.GoByWay("Laboratory_To_MG");
	}
}
