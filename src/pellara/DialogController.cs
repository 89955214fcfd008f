/*
 * Runs one conversation on screen. Start reads the current dialog from DialogsManager, spawns a
 * hero for each distinct speaker and parks the panel below the view; ShowDialog then slides the
 * panel up and shows the first replica. For each replica the old text fades out, every hero hides,
 * its sound plays and the speaker shows; the text is swapped only when the fade-out completes. The
 * showing and hiding flags block skipping while the panel moves. After HideDialog slides
 * everything out, the window is removed, finish events fire and music volume is restored.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class DialogController : MonoBehaviour
{
	public Camera viewCamera;
	public TextButton nextButton;
	public TextButton skipButton;
	public TextButton doneButton;
	public Collider textArea;
	
	/// <summary>
	/// Indexes curDlg.Replicas and is read again when the text fade-out completes, so it must
	/// already point at the new replica by then.
	/// </summary>
	protected DialogsManager.Dialog curDlg = null;
	protected int curReplica = 0;
	
	protected GameObject replicaObject = null;
	protected tk2dTextMesh text;
	
	public float heroShowTime = 2;
	public iTween.EaseType firstTimeHeroAppearingEaseType = iTween.EaseType.easeInOutQuart;
	public float textShowTime = 1;
	
	protected class Participant
	{
		public string Name;
		public HeroController HeroObj;
		
		public Participant() {}
		public Participant(string name, HeroController obj)
		{
			Name = name;
			HeroObj = obj;
		}
	}
	/// <summary>
	/// Participants in display order, with the main hero moved to the front once all are created.
	/// </summary>
	protected List<Participant> participants = new List<Participant>();
	
	/// <summary>
	/// showing is set from Start until the panel finishes sliding in, and hiding from HideDialog
	/// until it finishes sliding out. While either is set, skip and HideDialog do nothing.
	/// </summary>
	protected bool hiding = false;
	protected bool showing = false;
	/// <summary>
	/// Set while a replica's text is changing and cleared when the new text has faded in.
	/// </summary>
	protected bool nexting = false;
	
	private void Start()
	{
		tk2dSprite sprite = GetComponent<tk2dSprite>();
		Vector2 cameraSize = new Vector2(viewCamera.orthographicSize*viewCamera.aspect, viewCamera.orthographicSize);
		Bounds box = sprite.GetUntrimmedBounds ();
		// Parks the panel just below the view, its centre one half-height under the bottom edge of
		// the orthographic view.
		transform.position = new Vector3(transform.position.x, -cameraSize.y-box.extents.y, transform.position.z);
		
		// Without a current dialog nothing else is set up, button handlers included.
		curDlg = GlobalsBridge.Instance.DialogsManager.CurrentDialog;
		if (curDlg == null)
		{
			Debug.LogWarning("CurrentDialog is null");
			return;
		}
		
		if (GlobalsBridge.Instance.LocalizationManager.CurLocalization != null)
		{
			Localizedtk2dStyle c = GlobalsBridge.Instance.LocalizationManager.CurLocalization.GetItem("Dialogs") as Localizedtk2dStyle;
			if (c != null)
			{
				// The text mesh starts empty and fully transparent and is filled in by
				// OnReplicaTextWasHidden. If no localization or style item is found, replicaObject
				// and text stay null.
				replicaObject = c.InstanciateFont("DialogReplica");
				text = replicaObject.GetComponent<tk2dTextMesh>();
				text.viewCamera = viewCamera;
				text.anchor = TextAnchor.MiddleCenter;
				text.color = new Color(1, 1, 1, 0);
				text.text = string.Empty;
				text.MakePixelPerfect();
				text.Commit();
				
				replicaObject.transform.parent = transform;
				replicaObject.transform.localPosition = new Vector3(textArea.transform.localPosition.x, textArea.transform.localPosition.y, -1);
			}
		}
		
		Participant main = null;
		
		// One name per distinct speaker, in order of first appearance; GetHero loads each prefab
		// on demand.
		string[] heroes = curDlg.GetParticipants();
		for (int index = 0; index < heroes.Length; index++)
		{
			DialogsManager.Hero curHero = GlobalsBridge.Instance.DialogsManager.GetHero(heroes[index]);
			GameObject vis = (GameObject) Instantiate(curHero.visualRepresentation);
			// Heroes are siblings of the panel, not children, so the panel's slide tweens do not
			// move them.
			vis.transform.parent = gameObject.transform.parent;
			vis.transform.localPosition = new Vector3(0,0,-1);
			
			HeroController my = vis.GetComponent<HeroController>();
			// Set right after instantiation, before the hero's Start runs, which needs viewCamera
			// to place itself.
			my.viewCamera = viewCamera;
			my.Controller = this;
			my.showTime = heroShowTime;
			my.easeType = firstTimeHeroAppearingEaseType;
			
			Participant p = new Participant (heroes[index], my);
			
			if (curHero.MainHero)
				main = p;
			participants.Add(p);
		}
		// If several heroes are marked main, the last one found goes first.
		if (main != null)
		{
			participants.Remove(main);
			participants.Insert(0, main);
		}
		
		// The done button starts invisible and unclickable and is revealed only on the last
		// replica.
		doneButton.gameObject.TransparentText();
		doneButton.collider.enabled = false;
		
		nextButton.OnButtonClicked+=HandleNextButtonOnButtonClicked;
		skipButton.OnButtonClicked+=HandleSkipButtonOnButtonClicked;
		// Done and skip share one handler, so finishing and skipping close the dialog the same
		// way.
		doneButton.OnButtonClicked+=HandleSkipButtonOnButtonClicked;
		
		showing = true;
		// ShowDialog runs after half a second; skip stays ignored until the panel has finished
		// sliding in.
		Invoke("ShowDialog", 0.5f);
		
		if (CameraZoomer.instance != null)
		{
			Window myWindow = transform.root.gameObject.GetComponent<Window>();
			if (myWindow != null)
			{
				List<Window> popupWindows = GlobalsBridge.Instance.WindowsManager.currentPopupWindow;
				bool skipZooming = false;
				// Checks popup windows in list order up to this dialog's own window; if any
				// earlier one is visible, the camera is not zoomed.
				foreach (Window window in popupWindows)
				{
					if (window == myWindow)
						break;
					if (window.visible)
					{
						skipZooming = true;
						break;
					}
				}
				if (!skipZooming)
				{
					// When no zoom-out is possible, the finish step runs at once, so StopZoom is
					// still called.
					if (CameraZoomer.CanMakeZoomOut())
					{
						CameraZoomer.instance.ZoomOutFinishedFunction+=OnZoomedOut;
						CameraZoomer.instance.ZoomOut();
					}
					else
						OnZoomedOut();
				}
			}
		}
	}
	
	private void OnZoomedOut()
	{
		// Unsubscribing makes this run once per zoom-out; when called directly it removes nothing.
		CameraZoomer.instance.ZoomOutFinishedFunction -= OnZoomedOut;
		CameraZoomer.StopZoom(gameObject);
	}
	
	private void HandleSkipButtonOnButtonClicked (GameObject sender)
	{
		// Ignored while the panel is still sliding in or already sliding out.
		if (hiding || showing)
			return;
		// Stops pending scheduled calls and running tweens on the panel and on every hero,
		// including children, so nothing moves after the hide starts.
		CancelInvoke("ShowDialog");
		CancelInvoke("ShowNextReplica");
		
		iTween.Stop(gameObject, true);
		for (int index = 0; index < participants.Count; index++)
			iTween.Stop(participants[index].HeroObj.gameObject, true);
		
		HideDialog();
		GlobalsBridge.Instance.WindowsManager.RemovePopUpWindow(GlobalsBridge.Instance.DialogsManager.WindowToRemove, WindowAppearance.currentPopupRemovingTime, false);
		GlobalsBridge.Instance.DialogsManager.WindowToRemove = string.Empty;
		
		// Clears the sounds started by the replicas.
		DialogHelper.ClearDialogSounds();
	}
	
	private void HandleNextButtonOnButtonClicked (GameObject sender)
	{
		// Drops any scheduled advance, so the click moves exactly one replica forward.
		CancelInvoke("ShowNextReplica");
		ShowNextReplica();
	}
	
	/// <summary>
	/// Returns the first hero with the given speaker name, or null when none matches.
	/// </summary>
	private HeroController GetParticipant(string pname)
	{
		for (int index = 0; index < participants.Count; index++)
		{
			if (participants[index].Name == pname)
				return participants[index].HeroObj;
		}
		return null;
	}
	private void ShowHeroes()
	{
		for (int index = 0; index < participants.Count; index++)
			participants[index].HeroObj.ShowFirstTime();
	}
	
	private void ShowReplica(DialogsManager.Replica replica)
	{
		HeroController cHero = GetParticipant(replica.SpeakingHero);
		// Every hero hides before the speaker shows, so only the speaker ends up visible. Hide
		// does nothing to a hero that has never been shown.
		for (int index = 0; index < participants.Count; index++)
			participants[index].HeroObj.Hide();
		// Only fades the old text out; OnReplicaTextWasHidden sets the new replica's text when
		// this tween completes.
		iTween.ColorTo(replicaObject, iTween.Hash("a", 0f, "time", textShowTime, "oncomplete", "OnReplicaTextWasHidden", "oncompletetarget", gameObject));
		
		SoundObject obj = DialogHelper.PlaySound(replica);
		// When the voice clip ends, the speaker's speaking animation stops.
		if (obj != null)
			obj.SoundFinished+=cHero.HandleSoundFinished;
		
		cHero.Show();
	}
	
	private void ShowNextReplica()
	{	
		// Example with 3 replicas: going from 1 to 2 shows the last one and swaps in the done
		// button. A further call reaches 3 and hides the dialog.
		curReplica ++;
		if (curReplica >= curDlg.Replicas.Count)
		{
			HideDialog();
			return;
		}
		nexting = true;
		
		ShowReplica(curDlg.Replicas[curReplica]);
		
		// On the last replica, next and skip fade out and stop taking clicks, and done fades in
		// and becomes clickable.
		if (curReplica+1 >= curDlg.Replicas.Count)
		{
			iTween.ColorTo(nextButton.gameObject, new Color(1,1,1,0), 0.5f);
			nextButton.collider.enabled = false;
			iTween.ColorTo(skipButton.gameObject, new Color(1,1,1,0), 0.5f);
			skipButton.collider.enabled = false;
			iTween.ColorTo(doneButton.gameObject, Color.white, 0.5f);
			doneButton.collider.enabled = true;
			doneButton.UpdateCollider();
		}
	}
	
	private void ShowDialog()
	{
		tk2dSprite sprite = GetComponent<tk2dSprite>();
		Vector2 cameraSize = new Vector2(viewCamera.orthographicSize*viewCamera.aspect, viewCamera.orthographicSize);
		Bounds box = sprite.GetUntrimmedBounds ();
		
		// Slides the panel up until its bottom edge meets the view's bottom edge; the completion
		// message clears showing.
		iTween.MoveTo(gameObject, iTween.Hash("y", -cameraSize.y+box.extents.y, "time", heroShowTime, "easetype", firstTimeHeroAppearingEaseType, "oncomplete", "OnReplicaPanelWasShown"));
		// Replica 0 is shown here directly, since curReplica starts at 0 and ShowNextReplica only
		// shows later ones.
		ShowReplica(curDlg.Replicas[0]);
		
		// A one-replica dialog goes straight to the done button.
		if (curDlg.Replicas.Count == 1)
		{
			nextButton.gameObject.SetActive (false);
			skipButton.gameObject.SetActive (false);
			doneButton.gameObject.SetActive (true);
			iTween.ColorTo(doneButton.gameObject, Color.white, 0.5f);
			doneButton.collider.enabled = true;
			doneButton.UpdateCollider();
		}
		
		// Music drops to 60% of the player's setting while the dialog is open and returns to full
		// once the panel has slid away.
		InventoryPanel.Instance.HideDesk (false);
		GlobalsBridge.Instance.AudioManager.SetVolume(AudioManager.SoundType.Music, GlobalsBridge.Instance.Settings.musicVolume*0.6f);
	}
	
	private void HideDialog()
	{
		// A call while already hiding, or while the panel is still sliding in, does nothing.
		if (hiding || showing)
			return;
		hiding = true;
		
		tk2dSprite sprite = GetComponent<tk2dSprite>();
		Vector2 cameraSize = new Vector2(viewCamera.orthographicSize*viewCamera.aspect, viewCamera.orthographicSize);
		Bounds box = sprite.GetUntrimmedBounds ();
		
		for (int index = 0; index < participants.Count; index++)
			participants[index].HeroObj.HideLastTime();
		
		// Slides the panel back to its start position below the view; OnReplicaPanelWasHidden runs
		// when it arrives.
		iTween.MoveTo(gameObject, iTween.Hash("y", -cameraSize.y-box.extents.y, "time", heroShowTime, "easetype", firstTimeHeroAppearingEaseType, "oncomplete", "OnReplicaPanelWasHidden"));
		iTween.ColorTo(replicaObject, iTween.Hash("a", 0f, "time", heroShowTime));
		// A window queued for removal goes now, and its name is cleared so it is removed only
		// once.
		if (!string.IsNullOrEmpty(GlobalsBridge.Instance.DialogsManager.WindowToRemove) )
		{
			GlobalsBridge.Instance.WindowsManager.RemovePopUpWindow(GlobalsBridge.Instance.DialogsManager.WindowToRemove, WindowAppearance.currentPopupRemovingTime, false);
			GlobalsBridge.Instance.DialogsManager.WindowToRemove = string.Empty;
		}
	}
	
	// EXTERNAL CALLS
	
	private void OnHeroWasShown(HeroController param)
	{
		
	}
	/// <summary>
	/// Receives the completion messages that HeroController's tweens send to this object; no action
	/// is taken.
	/// </summary>
	private void OnHeroWasHidden(HeroController param)
	{
		
	}
	
	// INTERNAL CALLS
	private void OnReplicaTextWasHidden()
	{
		// Reads curReplica when the fade-out completes, so the text matches the replica most
		// recently advanced to.
		DialogsManager.Replica curRep = curDlg.Replicas[curReplica];
		// Raises maxChars to the full length so the mesh keeps all of the text before it is fitted
		// to the text area collider.
		text.maxChars = curRep.LocalizedText.Length;
		text.text = curRep.LocalizedText;
		TextFormer.CreateTextFromCollider(ref text, textArea);
		text.Commit();
		// Fades the new text in; its completion clears nexting.
		iTween.ColorTo(replicaObject, iTween.Hash("a", 1f, "time", textShowTime, "oncomplete", "OnReplicaTextWasShown", "oncompletetarget", gameObject));
	}
	private void OnReplicaTextWasShown()
	{
		nexting = false;
	}
	private void OnReplicaPanelWasShown()
	{
		showing = false;
		// Once the panel has stopped, the button labels are snapped to pixel-perfect size.
		nextButton.GetComponent<tk2dTextMesh>().MakePixelPerfect();
		skipButton.GetComponent<tk2dTextMesh>().MakePixelPerfect();
	}
	private void OnReplicaPanelWasHidden()
	{
		// In order: the window is removed, hiding is cleared, finish events fire once, zoom
		// resumes and music returns to the full setting volume.
		GlobalsBridge.Instance.WindowsManager.RemoveWindow(transform.root.gameObject.GetComponent<Window>(), true);
		hiding = false;
		GlobalsBridge.Instance.DialogsManager.FinishDialog();
		CameraZoomer.RunZoom(gameObject);
		GlobalsBridge.Instance.AudioManager.SetVolume(AudioManager.SoundType.Music, GlobalsBridge.Instance.Settings.musicVolume);
	}
}
