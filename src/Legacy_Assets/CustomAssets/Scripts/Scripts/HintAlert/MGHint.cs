/*
 * Runs a hint that charges up and is spent on click. Init stops this object's running iTweens;
 * Init and Reset both hide the text and restart the point distribution at point 0. StartHintCharge
 * runs the up phase, and its completion shows the text and enables clicks. A click launches the
 * hint, which is spent only when the global hint delegate returns true: the down phase starts, the
 * text hides and clicks are disconnected.
 */
using UnityEngine;

public class MGHint : AHint {
	public override float GetDownTime() {
		return HintSettingsManager.Instance.mgHint.CURRENT.DownTime;
	}
	public override float GetUpTime() {
		return HintSettingsManager.Instance.mgHint.CURRENT.UpTime;
	}
	public override void Init() {
		iTween[] itwList = gameObject.transform.GetComponents<iTween>();
		if (itwList.Length > 0) {
			for (int i = 0; i < itwList.Length; i++)
				Destroy(itwList[i]);
		}
		base.Init();

		HideTextImmediately();

		currentDistribution = CalculationPoints(CalculateAmountOfPointFromTime(GetDownTime()));
		SetPoint(0);
	}

	public void Reset() {
		HideTextImmediately();
		currentDistribution = CalculationPoints(CalculateAmountOfPointFromTime(GetDownTime()));
		SetPoint(0);
	}

	public void StartHintCharge() {
		ToUp();
	}
	public void UseHint() {
		ToDown();
		HideText();
		DisconnectMouseEvent();
	}
	public override void CompeletedToUp() {
		ShowText();
		ConnectMouseEvent();
	}
	public override void CompeletedToDown() {
	}
	public override void LaunchHint() {
		base.LaunchHint();
		if (AHint.globalHintDelegate != null) {
			if (AHint.globalHintDelegate()) {
				UseHint();
			}
		}
	}
	public override GameObject GetAHintObject() {
		return null;
	}

	public override void OnUp(GameObject sender) {
		if (!IsProcess) {
			isProcess = true;
			LaunchHint();
		}
	}
}
