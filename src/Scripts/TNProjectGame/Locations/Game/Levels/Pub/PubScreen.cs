/*
 * Rolls the pub projector screen by tweening the sliced sprite's height between 10 and 200 through
 * ChangePoint. Before the film is seen, Start shows the screen fully open, merely active once the
 * projector is complete, or inactive. After the film, it closes the screen with an animation once.
 * On later visits it turns off the spots, light and film passage and destroys the screen.
 */
using System.Collections;
using UnityEngine;

public class PubScreen : MonoBehaviour
{
	private TriggerManager TM;

	public tk2dSlicedSprite slicedSprite;

	public GameObject PassToFilm;

	public GameObject CameraLight;

	public GameObject PubPassWayToHO;

	private void Start()
	{
		TM = GlobalsBridge.Instance.TriggerManager;
		if (TM.GetLevelTriggerState("PubFilm", "FilmWasSee") != TriggerManager.TriggerState.TrueState)
		{
			if (TM.GetLevelTriggerState("Pub", "ScreenIsOpened") == TriggerManager.TriggerState.TrueState)
			{
				slicedSprite.dimensions = new Vector2(slicedSprite.dimensions.x, 200f);
			}
			else if (TM.GetLevelTriggerState("Pub", "ProjectorIsCompleted") == TriggerManager.TriggerState.TrueState)
			{
				base.gameObject.SetActive(true);
			}
			else
			{
				base.gameObject.SetActive(false);
			}
		}
		else if (TM.GetLevelTriggerState("Pub", "ScreenIsClosed") != TriggerManager.TriggerState.TrueState)
		{
			Invoke("ProcessClose", 0.25f);
		}
		else
		{
			base.gameObject.transform.Find("Spot1").gameObject.SetActive(false);
			base.gameObject.transform.Find("Spot2").gameObject.SetActive(false);
			CameraLight.SetActive(false);
			PassToFilm.SetActive(false);
			Object.Destroy(base.gameObject);
		}
	}

	private void ProcessOpen()
	{
		// Linear 2 s tween from 10 to 200; iTween passes each value to ChangePoint. Opening also
		// records ScreenIsOpened and enables the passage to the film.
		Hashtable args = iTween.Hash("from", 10, "to", 200, "time", 2, "onupdate", "ChangePoint", "easetype", iTween.EaseType.linear);
		iTween.ValueTo(base.gameObject, args);
		TriggerVerificator.SetTriggerLevelTrue("Pub", "ScreenIsOpened");
		PassToFilm.SetActive(true);
		GlobalsBridge.Instance.AudioManager.PlaySoundInGroup("Pub", "Pub_PushingProjectorScreen");
	}

	private void ProcessClose()
	{
		Hashtable args = iTween.Hash("from", 200, "to", 10, "time", 2, "onupdate", "ChangePoint", "easetype", iTween.EaseType.linear);
		iTween.ValueTo(base.gameObject, args);
		PassToFilm.SetActive(false);
		// Destroy is delayed by 2 s, the tween's length, so the closing animation ends before the
		// object goes.
		Object.Destroy(base.gameObject, 2f);
		CameraLight.SetActive(false);
		base.gameObject.transform.Find("Spot1").gameObject.SetActive(false);
		base.gameObject.transform.Find("Spot2").gameObject.SetActive(false);
		TM.SetLevelTriggerTrue("Pub", "ScreenIsClosed");
		PubPassWayToHO.SetActive(true);
	}

	/// <summary>
	/// Keeps the width and sets the height to the tweened value.
	/// </summary>
	private void ChangePoint(int val)
	{
		slicedSprite.dimensions = new Vector2(slicedSprite.dimensions.x, val);
	}
}
