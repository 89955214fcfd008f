/*
 * Shows the figure at once if JessicaInstalled is set; a drop fades it in, hides the hand copy and
 * records the install.
 */
using UnityEngine;

public class Jessica : MonoBehaviour {

	// Use this for initialization
	void Start () {
		if (GlobalsBridge.Instance.TriggerManager.GetLevelTriggerState("LawrenceRoom", "JessicaInstalled") == TriggerManager.TriggerState.TrueState)
		{
			iTween.ColorTo(gameObject, Color.white, 0.0f);
		}
	}

	void JessicaDropped()
	{
		iTween.ColorTo(gameObject, Color.white, 1.0f);

		JessicaOnTheHand.instance.HideJess();
		JessicaOnTheHand.SetJessicaOnHandTrigger(false);

		GlobalsBridge.Instance.TriggerManager.SetLevelTriggerTrue("LawrenceRoom", "JessicaInstalled");
	}
}
