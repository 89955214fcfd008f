/*
 * Completes the current tutorial phase and shows the next one when the player zooms or drags the
 * camera as required. Handlers are attached when TutorialMessage broadcasts TutorialWasShown and
 * detached on TutorialWasHidden.
 */
using UnityEngine;

public class ZoomListener : MonoBehaviour
{
	public enum ListenType
	{
		ZoomIn,
		ZoomOut,
		Move
	}
	
	public ListenType type;
	bool moveStarted = false;
	Vector2 startPos = Vector2.zero;
	
	void TutorialWasShown()
	{
		Debug.Log(gameObject.name);
		if (CameraZoomer.instance != null)
		{
			switch (type)
			{
					case ListenType.ZoomIn:
						CameraZoomer.instance.OnZoom += OnZoom;
						break;
					case ListenType.ZoomOut:
						CameraZoomer.instance.OnZoom += OnZoom;
						break;
					case ListenType.Move:
						CameraZoomer.instance.OnStartMove += OnMoveStarted;
						CameraZoomer.instance.OnStopMove += OnMoveStopped;
						moveStarted = false;
						break;
			}
		}
	}
	
	void TutorialWasHidden()
	{
		if (CameraZoomer.instance != null)
		{
			switch (type)
			{
					case ListenType.ZoomIn:
						CameraZoomer.instance.OnZoom -= OnZoom;
						break;
					case ListenType.ZoomOut:
						CameraZoomer.instance.OnZoom -= OnZoom;
						break;
					case ListenType.Move:
						CameraZoomer.instance.OnStartMove -= OnMoveStarted;
						CameraZoomer.instance.OnStopMove -= OnMoveStopped;
						moveStarted = false;
						break;
			}
		}
	}
	
	void OnZoom(float current, float min, float max)
	{
        // With min 1 and max 5, ZoomIn completes at current ≤ 3 (the midpoint), while ZoomOut
        // completes only at current ≥ 5.
        if ((type == ListenType.ZoomIn && current <= min + (max - min) / 2f) || (type == ListenType.ZoomOut && current >= max))
		{
			StrategyVampiresTutorial.CompleteCurrentPhase();
			StrategyVampiresTutorial.ShowNextPhase();
		}
	}
		
	void OnMoveStopped(Vector2 pos)
	{
		// While more than one finger is down, the drag is reset, so only single-finger moves
		// count.
		if (Input.touchCount > 1)
		{
			moveStarted = false;
			startPos = pos;
			return;
		}
		if (moveStarted)
		{
			// A drag from (0,0) to (30,40) has length 50 and completes the phase, while a 49-pixel
			// drag does not.
			if ((startPos - pos).magnitude >= 50)
			{
				StrategyVampiresTutorial.CompleteCurrentPhase();
				StrategyVampiresTutorial.ShowNextPhase();
				moveStarted = false;
			}
		}
	}
	
	void OnMoveStarted(Vector2 pos)
	{
		moveStarted = true;
		startPos = pos;
	}
}
