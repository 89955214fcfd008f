using System.Collections.Generic;
using UnityEngine;
using Xunit;
using static Tests.Scenes;

namespace Tests
{
	/// The street phone of CenterStreet: a coin and the phone note given to it make its disc dial the number, and the call
	/// plays the accent music and starts Lawrence's dialog (with the game's own audio and dialog data).
	public class StreetPhoneTests : EngineTest
	{
		Camera cam;
		InventoryPanel panel;

		/// <summary>
		/// Every test here starts with no GlobalsBridge instance and with the game's prefabs
		/// registered.
		/// </summary>
		public StreetPhoneTests()
		{
			GlobalsBridge.Instance = null;
			GamePrefabs.Register();
		}

		/// <summary>
		/// Reads the trigger of the CenterStreet level, not a global trigger.
		/// </summary>
		static bool IsTrue(string trigger)
		{
			return Triggers.GetLevelTriggerState("CenterStreet", trigger) == TriggerManager.TriggerState.TrueState;
		}

		// the street with its camera and the game interface's inventory panel holding the coin and the phone note
		void StreetWithInventory(params string[] items)
		{
			InLevel("CenterStreet");
			cam = SceneCamera();
			Items(items);
			panel = Panel();
		}

		/// <summary>
		/// Builds a phone action that calls the named method on a control-up event, but only while
		/// the given item is the inventory's active object.
		/// </summary>
		static Action Use(string item, string method)
		{
			Action action = new Action();
			action.helper = new ActionHelper("MethodCaller", "CallMethod") { paramValues = new[] { string.Empty, method } };
			foreach (string[] when in new[] { new[] { "ControlEvent", "ControlUpEvent" }, new[] { "Inventory", "GetActiveObject", item } })
			{
				Condition condition = new Condition();
				// Only the inventory condition carries a value, the item's name. The control event
				// takes none.
				condition.helper = new ConditionHelper(when[0], when[1]) { valueValues = when.Length > 2 ? new[] { when[2] } : new string[0] };
				action.Conditions.Add(condition);
			}
			// One AND sign joins the two conditions, so both must hold.
			action.ConditionSigns.Add(SIGN_LOGIC.AND);
			return action;
		}

		// the phone's pop-up window as the street scene holds it: preloaded, its camera and objects under Root, appearing
		// with its dark background (the background filter); the phone takes the coin and the note, the disc beside it
		PhoneController PhoneWindow(out Window window)
		{
			GameObject go = new GameObject("PhoneRoomWindow");
			// The object stays inactive while it is wired, so its components' Awake does not run
			// before their fields are set. Activation below sets it going.
			go.SetActive(false);
			go.transform.position = new Vector3(50f, 0f, 0f);
			GameObject root = Child(go, "Root");
			Camera view = Child(root, "Camera", typeof(Camera)).GetComponent<Camera>();
			view.orthographic = true;
			view.orthographicSize = 5f;
			view.transform.localPosition = new Vector3(0f, 0f, -10f);
			GameObject phone = Child(root, "Phone", typeof(tk2dSprite), typeof(BoxCollider), typeof(DeviceInput), typeof(MiniGame));
			phone.transform.localPosition = new Vector3(-2f, 0f, 0f);
			phone.AddComponent<ControlMiniGameObject>().enableFromUp = true;
			// One pass type for each item the phone accepts. The test later expects a third one,
			// for Brick, once the number is dialed.
			phone.AddComponent<ObjectPassType>().worksWithObject = "Coin";
			phone.AddComponent<ObjectPassType>().worksWithObject = "PhoneNumber";
			phone.GetComponent<MiniGame>().Actions = new List<Action> { Use("Coin", "CoinDropped"), Use("PhoneNumber", "PhoneNumberDropped") };
			PhoneController controller = phone.AddComponent<PhoneController>();
			controller.coinFeed = Child(root, "CoinFeed", typeof(tk2dSprite), typeof(Animation));
			// The coin feed and the note start transparent and only show once their item is given.
			controller.coinFeed.GetComponent<tk2dSprite>().color = new Color(1f, 1f, 1f, 0f);
			controller.coinFeed.animation.AddClip(new AnimationClip { name = "CoinFall", length = 1f }, "CoinFall");
			controller.coinFeed.animation.clip = controller.coinFeed.animation.GetClip("CoinFall");
			controller.phoneNumber = Child(root, "PhoneNote", typeof(tk2dSprite));
			controller.phoneNumber.GetComponent<tk2dSprite>().color = new Color(1f, 1f, 1f, 0f);
			controller.brick = Child(root, "Brick", typeof(tk2dSprite));
			controller.phoneDisc = Child(root, "Disc", typeof(tk2dSprite), typeof(BoxCollider));
			controller.phoneDisc.transform.localPosition = new Vector3(2f, 0f, 0f);
			PhoneDiscController disc = controller.phoneDisc.AddComponent<PhoneDiscController>();
			disc.mCamera = view;
			disc.controller = controller;
			window = go.AddComponent<Window>();
			window.preloaded = true;
			window.visible = false;
			WindowAppearance appearance = go.AddComponent<WindowAppearance>();
			appearance.moveCamera = view;
			controller.parentWindow = window;
			go.SetActive(true);
			return controller;
		}

		// the player takes the item from the panel and releases it on the phone
		void Give(string item, GameObject phone)
		{
			// Clicking the item's picture makes it the panel's active object. The release happens
			// through the window's own camera, found from the phone's root.
			Click(GameInterfaceManager.Instance.mainInterfaceCamera, panel.Slider.GetSubstrateItem(item).transform.Find("Picture").gameObject);
			Assert.Equal(item, panel.ActiveObject.name);
			EngineHost.RunSeconds(1f);
			Click(phone.transform.root.GetComponentInChildren<Camera>(), phone);
		}

		[Theory]
		[InlineData(true)]
		[InlineData(false)]
		public void TheCoinAndTheNoteMakeTheDiscDialAndLawrenceAnswers(bool coinFirst)
		{
			StreetWithInventory("Coin", "PhoneNumber");
			PhoneController phone = PhoneWindow(out Window window);
			// Lets the new objects run their first frames before the window is shown.
			EngineHost.RunFrames(2);
			GlobalsBridge.Instance.WindowsManager.ShowWindow(window);
			EngineHost.RunSeconds(1f);
			Assert.Equal(Window.State.Visible, window.windowState);

			// Both orders must end the same way: the disc dials only once both the coin and the
			// note are in.
			string[] items = coinFirst ? new[] { "Coin", "PhoneNumber" } : new[] { "PhoneNumber", "Coin" };
			Give(items[0], phone.gameObject);
			Assert.True(IsTrue(coinFirst ? "PhoneWasFeeded" : "PhoneNumberWasAttached"));
			EngineHost.RunSeconds(3f);		// the coin drops in, or the note is pinned: alone, neither dials
			Assert.True(window.activated);
			Assert.Equal(0f, phone.phoneDisc.transform.eulerAngles.z);
			Assert.False(IsTrue("PhoneNumberWasDialed"));

			Give(items[1], phone.gameObject);
			Assert.True(IsTrue("PhoneWasFeeded") && IsTrue("PhoneNumberWasAttached"));
			// Once both items are in, the phone takes no more clicks until the dialog is closed.
			Assert.False(phone.collider.enabled);
			Assert.True(EngineHost.RunUntil(() => phone.phoneDisc.transform.eulerAngles.z > 0f, 4f));	// the disc turns to the first digit
			Assert.True(EngineHost.RunUntil(() => IsTrue("PhoneNumberWasDialed"), 30f));
			// DeltaAngle treats 360° and 0° as equal, so a disc back at rest passes whichever way
			// its angle wraps. The check is to one decimal.
			Assert.Equal(0f, Mathf.DeltaAngle(phone.phoneDisc.transform.eulerAngles.z, 0f), 1);
			Assert.True(GameObject.Find("SoundEmotional").audio.isPlaying);	// the accent music
			Assert.True(GameObject.Find("SoundLongBeep").audio.isPlaying);
			Assert.Equal("CenterStreet_Tod_Law_1", GlobalsBridge.Instance.DialogsManager.CurrentDialog.Name);
			Assert.False(phone.phoneDisc.collider.enabled);
			Assert.Contains(phone.GetComponents<ObjectPassType>(), p => p.worksWithObject == "Brick");

			// Lawrence's line is read and the dialog closed: the phone takes clicks again
			Window dialog = GlobalsBridge.Instance.WindowsManager.GetWindow("DialogWindow");
			EngineHost.RunSeconds(3f);
			ReadDialog(dialog);
			// A destroyed window compares as false, so this waits for the dialog window to be
			// destroyed.
			Assert.True(EngineHost.RunUntil(() => !dialog, 5f));
			Assert.True(phone.collider.enabled);
			Assert.Empty(EngineHost.Exceptions);
		}
	}
}
