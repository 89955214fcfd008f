/*
 * Records LawrenceHouse as the hint stage and, unless the game was rated, shows the rate dialog
 * after the level fades in. A book drop fades the book in, then follows
 * LawrenceHouse_To_MG_Herbarium.
 */
using UnityEngine;

public class FlowersWindow : MonoBehaviour {
	public GameObject book;

	void Start()
	{
		if (!GlobalsBridge.Instance.Settings.wasRated)
		{
			LevelsManager.OnLevelLoadedAndFadeWasHiden += OnLevelLoadedAndFadeWasHiden;
		}
		GlobalsBridge.Instance.PlayersManager.Players.CurrentPlayer.save.hintCurrentStage = "LawrenceHouse";
	}

	void OnLevelLoadedAndFadeWasHiden()
	{
		// Unsubscribes first, so one subscription shows the dialog only once.
		LevelsManager.OnLevelLoadedAndFadeWasHiden -= OnLevelLoadedAndFadeWasHiden;
		GlobalsBridge.Instance.FreemiumManager.ShowRateMeDialog();
	}

	void BookDropped()
	{
		GlobalsBridge.Instance.TriggerManager.SetLevelTriggerTrue("LawrenceHouse", "BookInstalled");
		iTween.ColorTo(book, iTween.Hash("a", 1f, "time", 1f, "oncomplete", "BookAppeared", "oncompletetarget", gameObject));
	}

	void BookAppeared()
	{
		GlobalsBridge.Instance.LevelsManager.GoByWay("LawrenceHouse_To_MG_Herbarium");
	}
}
