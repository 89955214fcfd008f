using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System;

public class SimpleHint : AHint {
	/// <summary>
	/// Sentinel meaning no camera sample has been taken yet in ChangeCamPosition.
	/// </summary>
	public static Vector3 ValueFromZoomer = new Vector3(-999.0f,-999.0f,-999.0f);

	public override float GetDownTime() {
		return HintSettingsManager.Instance.simpleHint.CURRENT.DownTime;
	}
	public override float GetUpTime() {
		return HintSettingsManager.Instance.simpleHint.CURRENT.UpTime;
	}

	public class SimpleHintInfo {
		public bool toDown = false;
		public bool toUp = false;
		public int Percantage = -1;
	}

	public SimpleHintInfo hintInfo = new SimpleHintInfo();
	/// <summary>
	/// Awake registers hintInfo for the current player here, or adopts an entry that already
	/// exists.
	/// </summary>
	public Dictionary<PlayersManager.Player, SimpleHintInfo> playersHintInfo = new Dictionary<PlayersManager.Player, SimpleHintInfo>();

	public override void Awake () {
		base.Awake();
		PlayersManager.Player currentPlayer = GlobalsBridge.Instance.PlayersManager.Players.CurrentPlayer;
		if (!playersHintInfo.ContainsKey(currentPlayer))
			playersHintInfo.Add(currentPlayer, hintInfo);
		else
			hintInfo = playersHintInfo[currentPlayer];
	}

	public override void Init() {
		iTween[] itwList = gameObject.transform.GetComponents<iTween>();
		if (itwList.Length > 0) {
			for (int i = 0; i < itwList.Length; i++)
				Destroy(itwList[i]);
		}

		IsProcess = hintInfo.toDown || hintInfo.toUp;
		// With no recorded percentage or no transition in progress there is nothing to resume, so
		// the base initialisation runs.
		if (hintInfo.Percantage == -1 || !(hintInfo.toDown || hintInfo.toUp)) {
			base.Init();
		}
		else {
			if (hintInfo.toUp) {
				// Resumes upward from the recorded share. Example: 100 points and Percantage 40
				// give start index floor(40) = 40 and 60% of UpTime remaining.
				int fullPointsFromUp = CalculateAmountOfPointFromTime(GetUpTime());
				int indexFormHintInfo = Mathf.FloorToInt((fullPointsFromUp * hintInfo.Percantage / 100.0f));
				float timeFrom = GetUpTime()*(1.0f - hintInfo.Percantage/100.0f);
				FromToUp(indexFormHintInfo, fullPointsFromUp, timeFrom);
			}
			if (hintInfo.toDown) {
				// Downward progress runs toward index 0, so the remaining time is the recorded
				// share itself: Percantage 40 resumes at ceil(40) = 40 with 40% of DownTime.
				int fullPointsFromDown = CalculateAmountOfPointFromTime(GetDownTime());
				int indexFormHintInfo = Mathf.CeilToInt(fullPointsFromDown * hintInfo.Percantage / 100.0f);
				float timeFrom = GetDownTime()*(hintInfo.Percantage/100.0f);
				FromToDown(indexFormHintInfo, 0, timeFrom);
			}
			HideTextImmediately();
		}

		DisconnectMouseEvent();
		ConnectMouseEvent();
		IsInit = true;
	}

	public override void CompeletedToUp() {
		DisconnectMouseEvent();
		ConnectMouseEvent();
		ShowText();
		hintInfo.toUp = false;
		hintInfo.toDown = false;
	}
	public override void CompeletedToDown() {
		ToUp();
	}

	public override void ToDown() {
		base.ToDown();
		hintInfo.toDown = true;
		hintInfo.toUp = false;
		HideText();
	}
	public override void ToUp() {
		base.ToUp();
		hintInfo.toDown = false;
		hintInfo.toUp = true;
	}

	public override void SetPoint(int point) {
		if (currentDistribution.ContainsKey(point)) {
			// Points outside the distribution are ignored entirely. Example: point 3 of 8 keys
			// gives ceil(37.5) = 38 percent.
			hintInfo.Percantage = Mathf.CeilToInt((100.0f * point) / currentDistribution.Count);
			base.SetPoint(point);
		}
	}

	public override void LaunchHint() {
		base.LaunchHint();
	}
	public override GameObject GetAHintObject() {
		return null;
	}

	private int HowMuchFramesIsValueConstant;
	private Vector3 CameraZoomerTempValue = ValueFromZoomer;

	public override void OnUp(GameObject sender) {
		if (!IsProcess && !PassTipInventoryInterface.Instance.runHint) {
			GameObject go_ = GetAHintObject();
			bool needLunch = true;
			// The camera path applies only when the zoomer exists, is not zooming out and is
			// registered with input; here GetAHintObject returns null, so the offset is zero and
			// the hint launches directly.
			if (CameraZoomer.instance != null && !CameraZoomer.instance.IsZoomingOut && GlobalsBridge.Instance.InputManager.ZoomObjectIsContains(CameraZoomer.instance)) {
				Vector2 howMuch2MoveInSceen = go_ == null ? Vector2.zero : CameraZoomer.instance.HowMuchMoveToHint(go_);
				if (howMuch2MoveInSceen.sqrMagnitude > 0) {
					CameraZoomer.instance.EnableWork();
					// A non-zero offset implies go_ is non-null, since a null object yields
					// Vector2.zero above.
					Vector2 curVec = CameraZoomer.instance.camera.WorldToScreenPoint(go_.transform.position);
					Vector2 toVec = CameraZoomer.instance.SensitiveAreaRect.center;
					FromTo(curVec, toVec, 1.0f);
					IsProcess = true;
					needLunch = false;
				}
			}
			if (needLunch) {
				LaunchHint();
			}
			if (go_ != null && go_.GetComponent<ObjectPassType>() == null) {
				DisconnectMouseEvent();
			}
		}
	}

	private void FromTo(Vector2 _from, Vector2 _to, float _time) {
		// Duration is the screen distance times 0.001, so 400 pixels take 0.4 seconds; the zoomer
		// stays out of input handling until CompleteOfMoveTo re-registers it.
		Hashtable param = iTween.Hash("name", "hint", "from", _from, "to", _to, "time", (_to - _from).magnitude * 0.001f, "onupdate", "ChangeCamPosition", 
			"easetype", iTween.EaseType.linear, "oncomplete", "CompleteOfMoveTo", "oncompleteparams", _to);
		iTween.ValueTo(gameObject, param);
		IsProcessMoveToHint = true;
		CameraZoomerTempValue = ValueFromZoomer;
		GlobalsBridge.Instance.InputManager.ZoomObjectRemove(CameraZoomer.instance);
	}

	void ChangeCamPosition(Vector2 val) {
		if (IsProcessMoveToHint) {
			CameraZoomer.instance.Move(val, false);
			// Samples position for orthographic cameras and rotation otherwise; the move ends
			// early once the sample stops changing after the counter has run down from 2 to 0.
			Vector3 diff = CameraZoomer.instance.camera.isOrthoGraphic ? CameraZoomer.instance.camera.transform.position : CameraZoomer.instance.camera.transform.rotation.eulerAngles;
			if (CameraZoomerTempValue == ValueFromZoomer) {
				HowMuchFramesIsValueConstant = 2;
				CameraZoomerTempValue = diff;
				return;
			}
			else if ((diff - CameraZoomerTempValue).magnitude <= 0.0001f && HowMuchFramesIsValueConstant==0) {
				CompleteOfMoveTo(val);
			}
			CameraZoomerTempValue = diff;
			HowMuchFramesIsValueConstant--;
		}
	}

	void CompleteOfMoveTo(Vector2 val) {
		// The guard makes completion run once, whether it is reached by the early stop in
		// ChangeCamPosition or by the tween's oncomplete.
		if (IsProcessMoveToHint) {
			CameraZoomer.instance.EnableWork();
			CameraZoomer.instance.Move(val, false);
			CameraZoomer.instance.ResetMove(Vector2.zero);
			IsProcessMoveToHint = false;
			LaunchHint();
			GlobalsBridge.Instance.InputManager.ZoomObjectRegistration(CameraZoomer.instance);
			IsProcess = false;
		}
	}

	/// <summary>
	/// Rebuilds the hint so timings and any resumed tween follow the current settings.
	/// </summary>
	protected override void OnGameModeChanged(HintSettings.TYPE_OF_GAME curMode) {
		Init();
	}
}
