/*
 * Manages the projector close-up and the pub state that depends on it. Start restores, from
 * triggers, which of the five projector parts are visible, the light, screen and passage objects,
 * and whether the barman is alive or dead. Each mount method sets a part's level trigger, fades
 * the part in and consumes the held item. Four of them call CheckPubProjectorItems 2 s later,
 * which completes the projector once every part trigger in the dictionary is true. PubScreen sets
 * the ScreenIsOpened and ScreenIsClosed triggers read here.
 */
using System.Collections.Generic;
using UnityEngine;

public class PubProjectorWindow : MonoBehaviour
{
	private TriggerManager TM;

	public GameObject installedScheme;

	public GameObject installedGrip;

	public GameObject installedFilm;

	public GameObject installedLamp;

	public GameObject installedObjective;

	public GameObject installedCameraOff;

	public Window ProjectorWindow;

	public GameObject CameraLight;

	public GameObject PubScreen;

	public GameObject PubFilmWay;

	public GameObject PubProjectoWay;

	public GameObject PubPassWayToHO;

	public GameObject BarmanAlive;

	public GameObject BarmanDeath;

	public Window DeathBarmanWindow;

	public GameObject BarmanVeiwBloodAmpule;

	/// <summary>
	/// Maps global trigger names to the installed-part objects; CheckPubProjectorItems reads only
	/// the keys. It is filled in Start with Add, which throws on a duplicate key.
	/// </summary>
	public Dictionary<string, GameObject> AccordinglyTriggerAndObject = new Dictionary<string, GameObject>();

	private void Start()
	{
		TM = GlobalsBridge.Instance.TriggerManager;
		AccordinglyTriggerAndObject.Add("Pub_ProjectorSchemeIsInstalled", installedScheme);
		AccordinglyTriggerAndObject.Add("Pub_ProjectorGripIsInstalled", installedGrip);
		AccordinglyTriggerAndObject.Add("Pub_ProjectorFilmIsInstalled", installedFilm);
		AccordinglyTriggerAndObject.Add("Pub_ProjectorLampIsInstalled", installedLamp);
		AccordinglyTriggerAndObject.Add("Pub_ProjectorObjectiveIsInstalled", installedObjective);
		// Until the projector is completed, each part not yet installed is made fully transparent.
		// Once it is completed, the light and screen come on and the collider of the projector way
		// is turned off.
		if (TM.GetLevelTriggerState("Pub", "ProjectorIsCompleted") != TriggerManager.TriggerState.TrueState)
		{
			if (TM.GetLevelTriggerState("Pub", "ProjectorSchemeIsInstalled") != TriggerManager.TriggerState.TrueState)
			{
				installedScheme.GetComponent<tk2dSprite>().color = new Color(1f, 1f, 1f, 0f);
			}
			if (TM.GetLevelTriggerState("Pub", "ProjectorGripIsInstalled") != TriggerManager.TriggerState.TrueState)
			{
				installedGrip.GetComponent<tk2dSprite>().color = new Color(1f, 1f, 1f, 0f);
			}
			if (TM.GetLevelTriggerState("Pub", "ProjectorFilmIsInstalled") != TriggerManager.TriggerState.TrueState)
			{
				installedFilm.GetComponent<tk2dSprite>().color = new Color(1f, 1f, 1f, 0f);
			}
			if (TM.GetLevelTriggerState("Pub", "ProjectorLampIsInstalled") != TriggerManager.TriggerState.TrueState)
			{
				installedLamp.GetComponent<tk2dSprite>().color = new Color(1f, 1f, 1f, 0f);
			}
			if (TM.GetLevelTriggerState("Pub", "ProjectorObjectiveIsInstalled") != TriggerManager.TriggerState.TrueState)
			{
				installedObjective.GetComponent<tk2dSprite>().color = new Color(1f, 1f, 1f, 0f);
			}
			CameraLight.SetActive(false);
			PubScreen.SetActive(false);
		}
		else
		{
			CameraLight.SetActive(true);
			PubScreen.SetActive(true);
			PubProjectoWay.GetComponentInChildren<BoxCollider>().enabled = false;
			if (TM.GetTriggerState("PubFilm_FilmWasSee") != TriggerManager.TriggerState.TrueState)
			{
				GlobalsBridge.Instance.AudioManager.PlaySoundInGroup("Pub", "Pub_Projector");
			}
		}
		// This block runs after the one above and can override it: a completed projector with a
		// closed screen ends with CameraLight off. PubPassWayToHO is left untouched only when the
		// screen is closed.
		if (TM.GetLevelTriggerState("Pub", "ScreenIsClosed") == TriggerManager.TriggerState.TrueState)
		{
			PubFilmWay.SetActive(false);
			CameraLight.SetActive(false);
		}
		else
		{
			if (TM.GetLevelTriggerState("Pub", "ScreenIsOpened") == TriggerManager.TriggerState.TrueState)
			{
				PubFilmWay.SetActive(true);
			}
			else
			{
				PubFilmWay.SetActive(false);
			}
			PubPassWayToHO.SetActive(false);
		}
		// Once the phone number has been dialed, the dead barman replaces the live one,
		// Pub_BarmanDied is set and the death window opens after 1 s. The barman's ampoule view is
		// also hidden once Ampula_2_Completed is true.
		if (TM.GetTriggerState("CenterStreet_PhoneNumberWasDialed") == TriggerManager.TriggerState.TrueState)
		{
			BarmanAlive.SetActive(false);
			BarmanDeath.SetActive(true);
			TriggerVerificator.SetTriggerTrue("Pub_BarmanDied");
			Invoke("ShowDeathBarman", 1f);
			if (TM.GetTriggerState("Ampula_2_Completed") == TriggerManager.TriggerState.TrueState)
			{
				BarmanVeiwBloodAmpule.SetActive(false);
			}
		}
		else
		{
			BarmanAlive.SetActive(true);
			BarmanDeath.SetActive(false);
		}
	}

	private void ShowDeathBarman()
	{
		GlobalsBridge.Instance.WindowsManager.ShowWindow(DeathBarmanWindow, BarmanDeath);
	}

	/// <summary>
	/// Returns false at the first part trigger that is not true. With all five true, it hides the
	/// projector window, sets ProjectorIsCompleted and applies the same light, sound, screen and
	/// collider state as Start's completed branch. The return value goes unread when reached
	/// through Invoke.
	/// </summary>
	private bool CheckPubProjectorItems()
	{
		foreach (KeyValuePair<string, GameObject> item in AccordinglyTriggerAndObject)
		{
			if (TM.GetTriggerState(item.Key) != TriggerManager.TriggerState.TrueState)
			{
				return false;
			}
		}
		ProjectorWindow.Hide();
		TM.SetLevelTriggerTrue("Pub", "ProjectorIsCompleted");
		CameraLight.SetActive(true);
		GlobalsBridge.Instance.AudioManager.PlaySoundInGroup("Pub", "Pub_Projector");
		PubScreen.SetActive(true);
		PubProjectoWay.GetComponentInChildren<BoxCollider>().enabled = false;
		return true;
	}

	public void OnShowWindow()
	{
		// Replica 1 plays 0.55 s after the window opens while the scheme is still missing.
		if (TM.GetLevelTriggerState("Pub", "ProjectorSchemeIsInstalled") != TriggerManager.TriggerState.TrueState)
		{
			Invoke("Replica_1_Process", 0.55f);
		}
		if (TM.GetTriggerState("Pub_ProjectorWindowWasOpened") != TriggerManager.TriggerState.TrueState)
		{
			TM.SetTriggerTrue("Pub_ProjectorWindowWasOpened");
		}
	}

	private void Replica_1_Process()
	{
		DialogHelper.ReplicaProcess("Pub_Tod_Replica_1");
	}

	public void OnHideWindow()
	{
	}

	private void SchemeMount()
	{
		TM.SetLevelTriggerTrue("Pub", "ProjectorSchemeIsInstalled");
		// Unlike the other four mounts, this one plays replica 2 and schedules no completion
		// check.
		iTween.ColorTo(installedScheme, iTween.Hash("a", 1, "time", 1, "includechildren", false));
		InventoryPanel.Instance.UseCurrentObject();
		DialogHelper.ReplicaProcess("Pub_Tod_Replica_2");
		GlobalsBridge.Instance.AudioManager.PlaySoundInGroup("Pub", "Pub_AttachProjectorToWall");
	}

	private void GripMount()
	{
		TM.SetLevelTriggerTrue("Pub", "ProjectorGripIsInstalled");
		iTween.ColorTo(installedGrip, iTween.Hash("a", 1, "time", 1, "includechildren", false));
		InventoryPanel.Instance.UseCurrentObject();
		GlobalsBridge.Instance.AudioManager.PlaySoundInGroup("Pub", "Pub_InsertAnyItem");
		// The check runs 2 s later, after the 1 s fade-in has ended.
		Invoke("CheckPubProjectorItems", 2f);
	}

	private void FilmStripMount()
	{
		TM.SetLevelTriggerTrue("Pub", "ProjectorFilmIsInstalled");
		iTween.ColorTo(installedFilm, iTween.Hash("a", 1, "time", 1, "includechildren", false));
		InventoryPanel.Instance.UseCurrentObject();
		GlobalsBridge.Instance.AudioManager.PlaySoundInGroup("Pub", "Pub_InsertAnyItem");
		Invoke("CheckPubProjectorItems", 2f);
	}

	private void LampMount()
	{
		TM.SetLevelTriggerTrue("Pub", "ProjectorLampIsInstalled");
		iTween.ColorTo(installedLamp, iTween.Hash("a", 1, "time", 1, "includechildren", false));
		InventoryPanel.Instance.UseCurrentObject();
		GlobalsBridge.Instance.AudioManager.PlaySoundInGroup("Pub", "Pub_InsertAnyItem");
		Invoke("CheckPubProjectorItems", 2f);
	}

	private void ObjectiveMount()
	{
		TM.SetLevelTriggerTrue("Pub", "ProjectorObjectiveIsInstalled");
		iTween.ColorTo(installedObjective, iTween.Hash("a", 1, "time", 1, "includechildren", false));
		InventoryPanel.Instance.UseCurrentObject();
		GlobalsBridge.Instance.AudioManager.PlaySoundInGroup("Pub", "Pub_InsertAnyItem");
		Invoke("CheckPubProjectorItems", 2f);
	}
}
