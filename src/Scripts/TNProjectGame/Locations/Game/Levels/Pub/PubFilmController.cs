/*
 * Plays the projector film. While isEnable is true, each click runs the reel animation and slides
 * the film strip down 119 units, and Stop decides what follows once the move ends. The click count
 * starts dialogs at the second and fourth move. When the strip passes below y −458, FilmWasSee is
 * set and the scene is left.
 */
using UnityEngine;

public class PubFilmController : MonoBehaviour
{
	public tk2dAnimatedSprite animSprite;

	public GameObject Lights;

	public GameObject slides;

	private int count;

	private DeviceInput deviceInput;

	private Vector3 firstPosition = Vector3.zero;

	private bool isEnable = true;

	private void Start()
	{
		if (GlobalsBridge.Instance.TriggerManager.GetLevelTriggerState("PubFilm", "FilmIsProcess") != TriggerManager.TriggerState.TrueState)
		{
			animSprite.Stop();
			Lights.SetActive(false);
		}
		firstPosition = slides.gameObject.transform.position;
		GlobalsBridge.Instance.AudioManager.PlaySoundInGroup("Pub", "Pub_Projector");
		deviceInput = gameObject.IsHereDeviceInput();
		deviceInput.OnUp += OnUp;
	}

	private void OnUp(GameObject sender)
	{
		if (isEnable)
		{
			TriggerVerificator.SetTriggerLevelTrue("PubFilm", "FilmIsProcess");
			animSprite.Play();
			Lights.SetActive(true);
			// iTween calls Stop on this object when the 0.5 s linear move ends. The target is
			// taken from the current y, so moves add up: after n clicks the strip sits 119·n below
			// its start.
			iTween.MoveTo(slides, iTween.Hash("y", slides.gameObject.transform.position.y - 119f, "easetype", iTween.EaseType.linear, "time", 0.5f, "oncomplete", "Stop", "oncompletetarget", base.gameObject));
			count++;
			isEnable = false;
			GlobalsBridge.Instance.AudioManager.PlaySoundInGroup("Pub", "Pub_RewindFilm");
		}
	}

	private void Stop()
	{
		if (!isEnable)
		{
			animSprite.Stop();
			// Example: a strip starting at y = 0 is at −476 after the fourth move, past the −458
			// limit. That move also matches count == 4, so both branches below run.
			if (slides.gameObject.transform.position.y < -458f)
			{
				TriggerVerificator.SetTriggerLevelTrue("PubFilm", "FilmWasSee");
				GlobalsBridge.Instance.LevelsManager.GoByWay("PubFilm_To_Pub");
			}
			if (count == 2)
			{
				RunDialogs1();
			}
			else if (count == 4)
			{
				RunDialogs2();
			}
			else
			{
				isEnable = true;
			}
		}
	}

	private void RunDialogs1()
	{
		DialogHelper.DialogProcess("Pub_Tod_Bar_41", Dialog1Finished);
	}

	private void Dialog1Finished()
	{
		isEnable = true;
	}

	private void RunDialogs2()
	{
		DialogHelper.DialogProcess("Pub_Tod_Bar_42", Dialog2Finished);
	}

	private void Dialog2Finished()
	{
		GlobalsBridge.Instance.LevelsManager.GoByWay(string.Empty);
		isEnable = true;
	}
}
