/*
 * Drives clicks, touches and pinches through the engine host and checks what the game's input
 * components do with them. Tests look at the trigger states a MiniGame's actions set, the
 * orthographic camera's zoom and pan, and the lock tutorial's pin. The constructor resets input
 * before creating globals, so every test starts with no touch, the mouse button up and the pointer
 * at the origin. Each test ends by asserting EngineHost recorded no exception.
 */
using UnityEngine;
using Xunit;
using static Tests.Scenes;

namespace Tests
{
	/// Input reaching the game: clicks and touches to DeviceInput, pinch and drag to a scene camera, the tutorial hand.
	public class InputTests : EngineTest
	{

		public InputTests()
		{
			// Cleared here and recreated last, after the prefabs are registered and the input is
			// reset.
			GlobalsBridge.Instance = null;
			GamePrefabs.Register();
			Input.SetTouches();
			Input.SetMouseButton(0, false);
			Input.SetMousePosition(new Vector3(0, 0, 0));
			GlobalsBridge.CreateGlobals();
		}

		// an action of a scene object's MiniGame: on the control event, STRATEGY's OPERATION with these parameters
		internal static Action On(string controlEvent, string strategy, string operation, params string[] values)
		{
			// The single ControlEvent condition limits the action to that event:
			// On("ControlUpEvent", "TriggerSystem", "SetTriggerTrue", "DoorClicked") sets
			// DoorClicked only on release.
			Action action = new Action { helper = new ActionHelper(strategy, operation) { paramValues = values } };
			action.Conditions.Add(When("ControlEvent", controlEvent));
			return action;
		}

		[Theory]
		[InlineData(false)]
		[InlineData(true)]
		public void AClickReachesTheObjectsDeviceInputHandlers(bool touch)
		{
			RefreshedCamera();
			GameObject door = new GameObject("Door", typeof(BoxCollider), typeof(DeviceInput), typeof(MiniGame), typeof(ControlMiniGameObject));
			ControlMiniGameObject control = door.GetComponent<ControlMiniGameObject>();
			// Both flags are set because the test expects the press and the release each to reach
			// the MiniGame.
			control.enableFromDown = control.enableFromUp = true;
			door.GetComponent<MiniGame>().Actions.Add(On("ControlDownEvent", "TriggerSystem", "SetTriggerTrue", "DoorPressed"));
			door.GetComponent<MiniGame>().Actions.Add(On("ControlUpEvent", "TriggerSystem", "SetTriggerTrue", "DoorClicked"));
			TriggerManager triggers = GlobalsBridge.Instance.TriggerManager;

			if (touch) Touch(TouchPhase.Began, Center); else Mouse(Center, true);
			Assert.Equal(TriggerManager.TriggerState.TrueState, triggers.GetTriggerState("DoorPressed"));
			// DoorClicked is still unassigned after the press, which shows the up action runs
			// apart from the down one.
			Assert.Equal(TriggerManager.TriggerState.UnAssigned, triggers.GetTriggerState("DoorClicked"));
			if (touch) Touch(TouchPhase.Ended, Center); else Mouse(Center, false);
			Assert.Equal(TriggerManager.TriggerState.TrueState, triggers.GetTriggerState("DoorClicked"));
			Assert.Empty(EngineHost.Exceptions);
		}

		[Fact]
		public void APinchZoomsTheSceneCameraWithinItsLimitsAndZoomOutReturnsTo100()
		{
			Camera cam = RefreshedCamera();
			OrthoCameraZoomer zoomer = cam.gameObject.AddComponent<OrthoCameraZoomer>();
			EngineHost.Step();
			float aspect = Screen.width / (float)Screen.height;

			Pinch();
			Assert.Equal(zoomer.maxZoom, zoomer.CurrentZoom, 2);
			// The expected size treats zoom as a percent of size 5: a maxZoom of 200 would give 5
			// × 100 / 200 = 2.5.
			Assert.Equal(5f * 100f / zoomer.maxZoom, cam.orthographicSize, 3);

			// a drag to the right moves the camera left until the edge of the scene
			Touch(TouchPhase.Began, new Vector2(100, 384));
			// Sixty steps of 15 pixels take the touch from x = 100 to x = 1000.
			for (int i = 1; i <= 60; i++)
				Touch(TouchPhase.Moved, new Vector2(100 + 15 * i, 384));
			Touch(TouchPhase.Ended, new Vector2(1000, 384));
			EngineHost.Step();
			// The camera's left edge stops at -aspect × 5 when its centre sits half a view width,
			// aspect × size, inside it. With aspect 4/3 and size 2.5, that centre is -4/3 × 2.5 ≈
			// -3.33.
			Assert.Equal(-aspect * (5f - cam.orthographicSize), cam.transform.position.x, 2);

			bool finished = false;
			// Subscribed before ZoomOut starts so its end is seen; ZoomOut's returned value plus
			// 0.1 s sets how long to run.
			zoomer.ZoomOutFinishedFunction += () => finished = true;
			EngineHost.RunSeconds(zoomer.ZoomOut() + 0.1f);
			Assert.True(finished);
			Assert.Equal(100f, zoomer.CurrentZoom, 2);
			Assert.Equal(0f, cam.transform.position.x, 2);
			Assert.Empty(EngineHost.Exceptions);
		}

		[Fact]
		public void TheTutorialHandTurnsALockPinThenFinishes()
		{
			RefreshedCamera();
			GameObject pin = new GameObject("Pin", typeof(BoxCollider));
			pin.AddComponent<LockPin>();
			LockMGTutorialHandler tutorial = new GameObject("Tutorial").AddComponent<LockMGTutorialHandler>();
			tutorial.ArrowSocket = new GameObject("ArrowSocket", typeof(tk2dSprite));
			tutorial.ArrowPinLeft = new GameObject("ArrowPinLeft", typeof(tk2dSprite));
			tutorial.ArrowPinRight = new GameObject("ArrowPinRight", typeof(tk2dSprite));
			tutorial.wayPoints = new[] { Point(0.4f, 0f), Point(0f, 0.4f) };
			int finished = 0;
			tutorial.OnTutorialFinished += () => finished++;

			Assert.True(EngineHost.RunUntil(() => !tutorial.isActive, 5f));
			// Exactly one call is expected, so a repeated finish would fail.
			Assert.Equal(1, finished);
			Assert.Equal(90f, pin.transform.eulerAngles.z, 0);
			Assert.Empty(EngineHost.Exceptions);
		}

		/// <summary>
		/// Each waypoint is a new scene object at (x, y, 0); the two here lie 0.4 units along each
		/// axis.
		/// </summary>
		static Transform Point(float x, float y)
		{
			Transform t = new GameObject("WayPoint").transform;
			t.position = new Vector3(x, y, 0);
			return t;
		}
	}
}
