/*
 * Runs a move-object puzzle and then opens a helmet: the closed visor halves slide apart and fade
 * out while the open halves fade in, the skull animation plays, and the note under it becomes
 * clickable. Picking the note completes the game. On first start it stores a random four-digit
 * code in the player's save if none is there. Deserialized restores the opened state without
 * replaying the animation.
 */
using UnityEngine;
using System.Collections.Generic;

public class HelmetHandler : MoveObjectHandler, IDeserialized
{
	public bool isHelmetOpen;	

	GameObject Note;

	protected override void Start() {
		base.Start();

		// Gives every puzzle piece a softer rotation response and a smaller bloom pulse.
		foreach(MoveObject mo in moveObjectList)
		{
			mo.rotateDistanceSizeMultipler = 0.4f;
			mo.BloomDeltaSize = 0.02f;
		}

		Note = GameObject.Find("Skull/Note");
		// The note stays unclickable until the skull animation has finished.
		Note.collider.enabled = false;
		Note.GetComponent<DeviceInput>().OnUp += NotePicked;

		if (string.IsNullOrEmpty(GlobalsBridge.Instance.PlayersManager.Players.CurrentPlayer.save.SittingRoomSecretCode)) {
			InitNoteSecretCode();
		}
	}

	public void Deserialized() {
		if (isHelmetOpen) {
			SkullAnimationFinish();
			GameObject SkullDown = GameObject.Find("Skull/SkullDown");
			// Puts the lower skull part at its opened place, matching the end of the animation.
			SkullDown.transform.localPosition = new Vector3(-1.875001f, -55.27795f, 5);
		}
	}

	protected void InterruptedOpenHelmet() {
		// Snaps every move object to its target position and rotation, then opens the helmet one
		// second later.
		MoveObject[] moList = (MoveObject[])FindObjectsOfType(typeof(MoveObject));
		
		for (int i = 0; i < moList.Length; i++) {
			moList[i].GetComponent<Positioner>().Position = moList[i].TargetPosition;
			moList[i].transform.rotation = Quaternion.Euler(0, 0, moList[i].TargetRotation);
		}

		Invoke("OpenHelmet", 1);
	}

	protected override void OnFinish() {
		GlobalsBridge.Instance.TriggerManager.SetTriggerTrue("MG_Helmet_Finished");

		// isHelmetOpen stops a helmet that was restored as already open from opening again.
		if(!isHelmetOpen)
			Invoke("OpenHelmet", 2);
	}

	protected override void OnGameFinished() {
		base.OnGameFinished();
		if(!isHelmetOpen)
			OpenHelmet();
	}	
	
	private void OpenHelmet() {
		isHelmetOpen = true;
		
		GameObject Visor_01_close = GameObject.Find("Visor_01_close");
		GameObject Visor_02_close = GameObject.Find("Visor_02_close");
		GameObject Visor_01_open = GameObject.Find("Visor_01_open");
		GameObject Visor_02_open = GameObject.Find("Visor_02_open");
		
		// Each closed half moves 60 units outward over one second while its alpha fades to 0.
		iTween.MoveBy(Visor_01_close, iTween.Hash("x", -60f, "time", 1f, "easetype", iTween.EaseType.linear));
		iTween.MoveBy(Visor_02_close, iTween.Hash("x", 60f, "time", 1f, "easetype", iTween.EaseType.linear));
		
		Visor_01_close.GetComponent<tk2dSprite>().ForceBuild();
		Visor_02_close.GetComponent<tk2dSprite>().ForceBuild();
		
		iTween.ColorTo(Visor_01_close, iTween.Hash("a", 0f, "time", 1f, "delay", 0.0f, "easetype", iTween.EaseType.linear));
		iTween.ColorTo(Visor_02_close, iTween.Hash("a", 0f, "time", 1f, "delay", 0.0f, "easetype", iTween.EaseType.linear));
		
		iTween.ColorTo(Visor_01_open, iTween.Hash("a", 1f, "time", 1f, "delay", 0f, "easetype", iTween.EaseType.linear));
		iTween.ColorTo(Visor_02_open, iTween.Hash("a", 1f, "time", 1f, "delay", 0f, "easetype", iTween.EaseType.linear));
		
		// The 1.5 s delay lets the one-second visor tweens finish before the skull moves.
		Invoke("StartSkullAnimation", 1.5f); 
	}
	
	private void StartSkullAnimation() {
		GameObject Skull = GameObject.Find("Skull");
		Skull.animation.Play(); 
		
		GlobalsBridge.Instance.AudioManager.PlaySoundInGroup("Cemetery","SkullOpen");
		
		// The note is enabled once the full length of the clip has played.
		Invoke("SkullAnimationFinish", Skull.animation.clip.length);
	}
	
	private void SkullAnimationFinish() {
		Note.collider.enabled = true;
		Note.GetComponent<SpriteFader>().alpha = 1;
	}       

	private void NotePicked(GameObject sender) {
		OnGameCompleted();
	}

	private void InitNoteSecretCode()
	{
		string secretCode = string.Empty;
		List<string> randNumbers = new List<string> { "0", "1", "2", "3", "4", "5", "6", "7", "8", "9" };
		// Digits are drawn without replacement, so none of the four repeats; drawing index 3 first
		// gives "3" and leaves nine digits for the next pick.
		for (int i = 0; i < 4; i++)
		{
			int rand = Random.Range(0, randNumbers.Count);
			secretCode += randNumbers[rand];
			randNumbers.RemoveAt(rand);
		}

		GlobalsBridge.Instance.PlayersManager.Players.CurrentPlayer.save.SittingRoomSecretCode = secretCode;
		// The new code is saved immediately.
		GlobalsBridge.Instance.PlayersManager.Players.CurrentPlayer.Save();
	}
}
