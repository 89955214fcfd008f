/*
 * Implements the rotary dial. ShowPhoneNumberAnimation plays the stored digit sequence by turning
 * the disc 30 degrees per digit and rolling it back, chaining iTween oncomplete callbacks until
 * every digit is shown, and then calls PhoneController.PhoneWasDialed. Mouse handlers let the
 * player drag the disc. In the estimate state, each release is read as a digit and compared in
 * order, where a mismatch restarts from the first digit and a full match also calls
 * PhoneWasDialed. isDiskReturning blocks input while the disc springs back.
 */
using UnityEngine;

public class PhoneDiscController : MonoBehaviour {
	
	public Camera mCamera;
	public PhoneController controller;
	
	/// <summary>
	/// Digits shown and expected, in order; digit d corresponds to a turn of 30·d degrees.
	/// </summary>
	int[] numbers = new int[]{3, 6, 7, 2, 4, 4, 9};
	bool userRight = true;
	
	private PhoneState state;
	private int userShowNumIndex;
	private int showNumIndex;
	private bool isDiskReturning;
	
	private Vector3 prevMousePos;
	private float prevMouseRot;
	private float destObjectRot;
	private Vector3 deltaMouseObjectPos;
	
	private bool dialedUp = false;
	
	private SoundObject longBeep;
	private SoundObject shortBeep;
	
	void Start(){
		state = PhoneState.show;
	}
	
	void OnMouseDown(){
		if (isDiskReturning)
		{
			return;
		}
		
		destObjectRot = transform.eulerAngles.z;
		Vector2 gtc = GlobalsBridge.Instance.InputManager.GetMousePosition(gameObject);
		// Uses the disc's depth from the camera so the screen point lands on the disc plane; the
		// pointer's angle around the disc centre becomes the drag reference.
		prevMousePos = mCamera.ScreenToWorldPoint(new Vector3(gtc.x, gtc.y, transform.position.z - mCamera.transform.position.z));
		deltaMouseObjectPos = prevMousePos - transform.position;
		prevMouseRot = Mathf.Atan2(deltaMouseObjectPos.y, deltaMouseObjectPos.x) * Mathf.Rad2Deg;
	}
	
	void OnMouseDrag(){
		if (state == PhoneState.show || isDiskReturning)
		{
			return;
		}
		Vector2 gtc = GlobalsBridge.Instance.InputManager.GetMousePosition(gameObject);
		Vector3 newMousePos = mCamera.ScreenToWorldPoint(new Vector3(gtc.x, gtc.y, transform.position.z - mCamera.transform.position.z));
		
		deltaMouseObjectPos = newMousePos - transform.position;
		float newMouseRot = Mathf.Atan2(deltaMouseObjectPos.y, deltaMouseObjectPos.x) * Mathf.Rad2Deg;
		// Adds the pointer's angular change to the target rotation, then wraps it into 0..360.
		destObjectRot += (newMouseRot - prevMouseRot);
		
		if (destObjectRot < 0)
			destObjectRot += 360;
		
		if (destObjectRot > 360)
			destObjectRot -= 360;
		
		// With the pointer between -20 and -80 degrees, a rotation just below a 30-degree notch is
		// lifted onto it: for example, 85 rounds to 90 and becomes 90, while 95 rounds to 90 and
		// is left alone.
		float nearestNotesPosition = Mathf.Round(destObjectRot / 30f) * 30f;
		if (destObjectRot < nearestNotesPosition && newMouseRot < -20 && newMouseRot > -80)
		{
			destObjectRot = nearestNotesPosition;
		}
		
		// Below 60 the disc clamps to 60 if it currently sits between 60 and 180, otherwise to 0,
		// so it never rests between 0 and 60.
		if (destObjectRot < 60){
			if (transform.eulerAngles.z >= 60 && transform.eulerAngles.z < 180)
			{
				destObjectRot = 60;
			} else {
				destObjectRot = 0;
			}
		}
		
		prevMouseRot = newMouseRot;
		
		transform.rotation = Quaternion.Euler(new Vector3(0f, 0f, destObjectRot));
		
		// The DialUp sound plays once per drag; OnMouseUp clears the flag.
		if (!dialedUp)
		{
			GlobalsBridge.Instance.AudioManager.PlaySoundInGroup("CenterStreet", "DialUp");
			dialedUp = true;
		}
	}
	
	void OnMouseUp(){
		if (state == PhoneState.show || isDiskReturning)
		{
			return;
		}
		if (transform.eulerAngles.z != 0)
		{
			RollDiskBack();
		}
		
		// Releases within 1 degree of zero are not read as digits.
		if (state == PhoneState.estimate && userShowNumIndex < numbers.Length && Mathf.Abs(Mathf.DeltaAngle(0, transform.eulerAngles.z)) > 1)
		{
			// Example: a release at 270 degrees gives (360-270)/30 = 3.
			int uN = Mathf.RoundToInt((360f - transform.eulerAngles.z)/ 30f);
			Debug.Log("User Input " + uN);			
			// A wrong digit resets progress to the first digit and plays the short beep for three
			// clip lengths, first stopping any beep still pending.
			if (numbers[userShowNumIndex] != uN)
			{
				userShowNumIndex = 0;
				userRight = true;
				
				DialogHelper.ReplicaProcess("CenterStreet_WrongPhoneNumber_Replica");
				
				if (shortBeep != null)
				{
					CancelInvoke("StopShortBeep");
					StopShortBeep();
				}
				shortBeep = GlobalsBridge.Instance.AudioManager.PlaySoundInGroup("CenterStreet", "ShortBeep");
				Invoke("StopShortBeep", shortBeep.audio.clip.length*3);
				return;
			} else {
				userShowNumIndex++;
				if (userShowNumIndex >= numbers.Length && userRight)
				{
					controller.PhoneWasDialed();
					
					longBeep = GlobalsBridge.Instance.AudioManager.PlaySoundInGroup("CenterStreet", "LongBeep");
					Invoke("StopLongBeep", longBeep.audio.clip.length*2);
				}
			}
		}
		dialedUp = false;
	}
	
	void StopLongBeep(){
		longBeep.Stop();
	}
	
	void StopShortBeep(){
		shortBeep.Stop();
	}
	
	public void ShowPhoneNumberAnimation(){
		state = PhoneState.show;
		showNumIndex = 0;
		RollDiskToNumber();
	}
	
	void RollDiskToNumber(){
		Debug.Log("Show number " + numbers[showNumIndex]);
		// Turns the disc by -30 per digit; RollDiskBack then adds 360 minus the angle to reach
		// zero, and its show branch continues with RollDiskNext.
		float showRot = -30f * numbers[showNumIndex];
		iTween.RotateAdd(gameObject, iTween.Hash("z", showRot, "easetype", iTween.EaseType.easeOutQuad, "time", 0.6f, "delay", 0.25f, "oncomplete", "RollDiskBack"));
		GlobalsBridge.Instance.AudioManager.PlaySoundInGroup("CenterStreet", "DialDown");
	}
	
	void RollDiskBack(){
		isDiskReturning = true;
		if(state == PhoneState.show)
		{
			// Demonstration returns run at 180 degrees per second after a delay; player returns
			// run at 120 and end in DiskWasRolledBack.
			iTween.RotateAdd(gameObject, iTween.Hash("z", 360f - transform.eulerAngles.z, "easetype", iTween.EaseType.easeOutQuad, "speed", 180f, "delay", 0.25f, "oncomplete", "RollDiskNext"));
		} else {
			iTween.RotateAdd(gameObject, iTween.Hash("z", 360f - transform.eulerAngles.z, "easetype", iTween.EaseType.easeOutQuad, "speed", 120f, "oncomplete", "DiskWasRolledBack"));
		}
	}
	
	void RollDiskNext(){
		showNumIndex++;
		if (showNumIndex < numbers.Length)
			RollDiskToNumber();
		else
		{
			// After the last digit, player progress is reset and the dial is reported as done.
			userShowNumIndex = 0;
			userRight = true;
			controller.PhoneWasDialed();
			
			longBeep = GlobalsBridge.Instance.AudioManager.PlaySoundInGroup("CenterStreet", "LongBeep");
			Invoke("StopLongBeep", longBeep.audio.clip.length*2);
		}
	}
	
	void DiskWasRolledBack(){
		isDiskReturning = false;
	}
	
	void OnHideWindow(){
		// Closing the window discards partial input.
		userShowNumIndex = 0;
	}
	
	private enum PhoneState{start, show, estimate}
	


}
