/*
 * Drives level scripts that play uniSWF movie clips and checks what they do over time. The
 * constructor clears the two static ring instances. Location loads the level, the camera and the
 * inventory panel. Each test then attaches the script under test to objects made by Child and
 * Clip, runs frames or seconds, closes dialogs and checks triggers, clip labels, sprite alpha and
 * the level loaded. Every test ends by asserting that the engine host recorded no exceptions.
 */
using pumpkin.movieclips;
using pumpkin.swf;
using UnityEngine;
using Xunit;
using static Tests.Scenes;

namespace Tests
{
	/// Level scripts driven by uniSWF clips: Zack in the sitting
	/// room and Zack's room.
	public class LevelsFlashTests : EngineTest
	{
		/// <summary>
		/// Holds the panel found by the last Location call. The wire test drops the wire from it
		/// and checks that the wire has left it.
		/// </summary>
		InventoryPanel panel;

		public LevelsFlashTests()
		{
			GamePrefabs.Register();
			// Both instances are static, so a value left by an earlier test would carry over into
			// this one. The ring test reads BloodRingFire.instance after ZackRoom has made a new
			// one.
			BloodRing.instance = null;
			BloodRingFire.instance = null;
		}

		// the location loaded, its camera and the inventory panel holding the items
		void Location(string level, params (string, int)[] items)
		{
			// The order matters. The level and camera come first, and the items are placed before
			// Panel looks up the panel. The two frames let the loaded level update before the test
			// adds its own objects.
			InLevel(level);
			SceneCamera();
			Items(items);
			panel = Panel();
			EngineHost.RunFrames(2);
		}

		// a clip object playing the registered symbol
		static MovieClipBehaviour Clip(GameObject parent, string symbol, int frames, params FrameLabel[] labels)
		{
			// The symbol is registered with its frame count and labels before the behaviour is
			// added, and the child object takes the symbol as its name.
			MovieClipLibrary.Register(symbol, frames, labels);
			return Child(parent, symbol, typeof(BoxCollider)).AddComponent<MovieClipBehaviour>();
		}

		[Fact]
		public void ZackInTheSittingRoomTalksRisesAndHoversThenVanishesWhenTheDialogEnds()
		{
			Location("SittingRoom");
			DialogsManager dialogs = GlobalsBridge.Instance.DialogsManager;
			GameObject zack = Child(null, "Zack");
			SittingRoomZack script = zack.AddComponent<SittingRoomZack>();
			// In this 140-frame clip, Sit starts at frame 1, Fly at 60 and Disapear at 100. The
			// asserts below expect the flight to hold at frame 60.
			script.IMCB = Clip(zack, "SittingRoomZack", 140, new FrameLabel("Sit", 1), new FrameLabel("Fly", 60), new FrameLabel("Disapear", 100));
			script.SpriteHelmet = Child(null, "Helmet", typeof(tk2dSprite)).GetComponent<tk2dSprite>();
			// Half a second is enough for the dialog to open, and the level trigger
			// ZackDialogComplete is already true while the dialog is still showing.
			EngineHost.RunSeconds(0.5f);
			Assert.Equal("SittingRoom_Zack_Tod", dialogs.CurrentDialog.Name);
			Assert.Equal(TriggerManager.TriggerState.TrueState, Triggers.GetLevelTriggerState("SittingRoom", "ZackDialogComplete"));

			// while the dialog lasts Zack rises and hovers at the flight's first frame
			EngineHost.RunSeconds(5f);
			Assert.Equal("Fly", script.IMCB.movieClip.currentLabel);
			Assert.Equal(60, script.IMCB.movieClip.getCurrentFrame());
			CloseDialog();
			// Closing the dialog switches the clip to Disapear at once, without a further frame
			// being run.
			Assert.Equal("Disapear", script.IMCB.movieClip.currentLabel);
			// Unity's bool conversion on objects makes !zack true once Zack is destroyed. The
			// helmet is left at alpha 0.01, compared to three decimals.
			Assert.True(EngineHost.RunUntil(() => !zack, 1f));
			Assert.Equal(0.01f, script.SpriteHelmet.color.a, 3);
			Assert.Empty(EngineHost.Exceptions);
		}

		// Zack's room as its scene holds it (Zack, Lawrence, the handcuffs, the beams) and the ring's fire on the interface
		static ZackRoomSitting ZackRoom()
		{
			// The fire is built inactive and only activated after its particle system, ring
			// sprites and Levels list are set, so its start-up code sees them filled. The room
			// below is built the same way.
			GameObject fire = Child(null, "BloodRingFire");
			fire.SetActive(false);
			BloodRingFire ringFire = fire.AddComponent<BloodRingFire>();
			ringFire.Fire = Child(fire, "Fire", typeof(ParticleSystem)).GetComponent<ParticleSystem>();
			ringFire.Ring1Sprite = Child(fire, "Ring1", typeof(tk2dSprite));
			ringFire.Ring2Sprite = Child(fire, "Ring2", typeof(tk2dSprite));
			ringFire.Levels = new[] { "ZackRoom" };
			fire.SetActive(true);

			GameObject room = Child(null, "ZackRoom");
			room.SetActive(false);
			ZackRoomSitting zack = room.AddComponent<ZackRoomSitting>();
			// Each room sprite carries a tk2dSprite, whose alpha the tests read through Alpha, and
			// a BoxCollider.
			System.Func<string, GameObject> sprite = name => Child(room, name, typeof(tk2dSprite), typeof(BoxCollider));
			zack.ZackBody = sprite("ZackBody");
			zack.ZackHead1 = sprite("ZackHead1");
			zack.ZackHead2 = sprite("ZackHead2");
			zack.SicklyZack = sprite("SicklyZack");
			zack.LawHoldZack = sprite("LawHoldZack");
			zack.CloseHandCuff = sprite("CloseHandCuff");
			zack.OpenHandCuff = sprite("OpenHandCuff");
			zack.Door1 = sprite("Door1");
			zack.Blocker = sprite("Blocker");
			zack.Beams = Child(room, "Beams");
			// UpperBeam holds the Animation that Clips returns with an UpperBeamFall clip. The
			// after-battle test expects it to be playing within 1.2 s.
			zack.UpperBeam = Clips(Child(room, "UpperBeam"), "UpperBeamFall");
			zack.Dust = Child(room, "Dust", typeof(ParticleSystem)).GetComponent<ParticleSystem>();
			room.SetActive(true);
			return zack;
		}

		[Fact]
		public void ZackRoomFirstDialogThenWithTheRingsStonesDoneTheFireBurnsAndTheFinalBattleStarts()
		{
			// All seven ring triggers are set before the level loads. Two frames later the level
			// is expected to have set BloodRingStonesWasDone by itself.
			foreach (string stone in new[] { "BloodRing_Found", "BloodRing_0", "BloodRing_1", "BloodRing_2", "BloodRing_3", "BloodRing_4", "BloodRing_5" })
				Triggers.SetTriggerTrue(stone);
			Location("ZackRoom");
			DialogsManager dialogs = GlobalsBridge.Instance.DialogsManager;
			EngineHost.RunFrames(2);
			Assert.True(IsTrue("BloodRingStonesWasDone"));
			// The room is built only after the level has run. The blocker and LawHoldZack
			// inactive, head 1 fully opaque and the sickly sprite clear are its state before the
			// first dialog.
			ZackRoomSitting zack = ZackRoom();
			EngineHost.RunFrames(2);
			Assert.False(zack.Blocker.activeSelf);
			Assert.False(zack.LawHoldZack.activeSelf);
			Assert.Equal(1f, Alpha(zack.ZackHead1));
			Assert.Equal(0f, Alpha(zack.SicklyZack));

			// Within 0.5 s ZackRoom_FristDialog is open and already marked completed. In the next
			// 3.5 s head 1 fades out, head 2 fades in and the ring's fire starts playing.
			EngineHost.RunSeconds(0.5f);
			Assert.Equal("ZackRoom_FristDialog", dialogs.CurrentDialog.Name);
			Assert.True(IsTrue("ZackRoom_FirstDialogIsCompleted"));
			EngineHost.RunSeconds(3.5f);
			Assert.Equal(0f, Alpha(zack.ZackHead1), 2);
			Assert.Equal(1f, Alpha(zack.ZackHead2), 2);
			Assert.True(BloodRingFire.instance.Fire.isPlaying);
			CloseDialog();
			// RunUntil returns false on a timeout, which fails the assert. Closing the dialog must
			// lead to ZackRoom_BattleBegin within 2 s and then to the ZackRoom_MG_FinalBattle
			// level within 5 s.
			Assert.True(EngineHost.RunUntil(() => IsTrue("ZackRoom_BattleBegin"), 2f));
			Assert.True(EngineHost.RunUntil(() => GlobalsBridge.Instance.LevelsManager.CurLevel.GetName() == "ZackRoom_MG_FinalBattle", 5f));
			Assert.Empty(EngineHost.Exceptions);
		}

		[Fact]
		public void ZackRoomAfterTheBattleTheBeamFallsLawrenceHoldsZackAndTheSecondDialogLocksHim()
		{
			Location("ZackRoom");
			// These triggers are set after the level loads but before the room script exists, so
			// the script starts in its after-battle state.
			Triggers.SetTriggerTrue("ZackRoom_FirstDialogIsCompleted");
			Triggers.SetTriggerTrue("ZackRoom_MG_FinalBattlePassed");
			DialogsManager dialogs = GlobalsBridge.Instance.DialogsManager;
			ZackRoomSitting zack = ZackRoom();
			GameObject[] falls = { Child(null, "LawFallSitted", typeof(tk2dSprite)), Child(null, "LawFallJumping", typeof(tk2dSprite)) };
			foreach (GameObject fall in falls)
				fall.AddComponent<iTweenEvent>().values = iTween.Hash("y", -100f, "time", 0.5f);
			zack.LawFallSitted = falls[0];
			zack.LawFallJumping = falls[1];
			EngineHost.RunFrames(2);
			Assert.True(IsTrue("ZackRoom_FirstEntranceAfterBattle"));
			Assert.True(IsTrue("ZackRoom_ZackSicked"));
			Assert.Equal(1f, Alpha(zack.SicklyZack));
			Assert.False(zack.LawHoldZack.activeSelf);

			// By 1.2 s the beam is falling. Seven seconds more fade Door1 out, bring LawHoldZack
			// in fully, fade the sickly Zack and open the second dialog.
			EngineHost.RunSeconds(1.2f);
			Assert.True(zack.UpperBeam.isPlaying);
			EngineHost.RunSeconds(7f);
			Assert.Equal(-100f, falls[1].transform.position.y, 1);
			Assert.Equal(0f, Alpha(zack.Door1), 2);
			Assert.True(zack.LawHoldZack.activeSelf);
			Assert.Equal(1f, Alpha(zack.LawHoldZack), 2);
			Assert.Equal(0f, Alpha(zack.SicklyZack), 2);
			Assert.Equal("ZackRoom_SecondDialog", dialogs.CurrentDialog.Name);
			// ZackRoom_ZackLock stays false while the second dialog shows and must turn true
			// within 2 s of closing it.
			Assert.False(IsTrue("ZackRoom_ZackLock"));
			CloseDialog();
			Assert.True(EngineHost.RunUntil(() => IsTrue("ZackRoom_ZackLock"), 2f));
			Assert.Empty(EngineHost.Exceptions);
		}

		[Fact]
		public void ZackRoomTheWireOpensJesssHandcuffAndSheGoesOnTheHand()
		{
			BootedGameTest.Boot(Application.persistentDataPath);
			Location("ZackRoom", ("Wire", 1));
			foreach (string done in new[] { "ZackRoom_FirstDialogIsCompleted", "ZackRoom_MG_FinalBattlePassed", "ZackRoom_FirstEntranceAfterBattle" })
				Triggers.SetTriggerTrue(done);
			ZackRoomSitting zack = ZackRoom();
			Window window = Popup("JessWindow", out GameObject objects);
			zack.JessWindow = window;
			zack.WireAnimation = Clips(Child(objects, "Wire"), "WireOpening");
			// The handcuff target is tied to the Wire item and to RunWireAnimation on ZackRoom,
			// and UseItemOn below drops the wire on it.
			GameObject handcuff = Target(objects, "HandCuff", Vector3.zero, "ZackRoom", "RunWireAnimation", "Wire");
			EngineHost.RunFrames(2);
			Assert.True(IsTrue("ZackRoom_ZackLock"));
			// The conversion is false for a destroyed or unset object, so with the lock already
			// set the room no longer has an upper beam.
			Assert.False(zack.UpperBeam);

			GlobalsBridge.Instance.WindowsManager.ShowWindow(window);
			// This single drop sets both triggers, starts the wire clip, deactivates the window,
			// raises the blocker and removes the wire, all before any frame runs.
			UseItemOn(panel, "Wire", handcuff);
			Assert.True(IsTrue("ZackRoom_HandCuffHasBeenOpened"));
			Assert.True(IsTrue("JessOnTheHand"));
			Assert.True(zack.WireAnimation.isPlaying);
			Assert.False(window.activated);
			Assert.True(zack.Blocker.activeSelf);
			Assert.False(panel.InventoryObjects.ContainsKey("Wire"));

			// Counted from the drop: the blocker is gone by 3.2 s and the handcuff sprites have
			// swapped by 4.7 s. By 5.7 s the Jess window is hidden but active again, and
			// JessicaOnTheHand's window is showing.
			EngineHost.RunSeconds(3.2f);
			Assert.False(zack.Blocker.activeSelf);
			EngineHost.RunSeconds(1.5f);
			Assert.Equal(0f, Alpha(zack.CloseHandCuff), 2);
			Assert.Equal(1f, Alpha(zack.OpenHandCuff), 2);
			EngineHost.RunSeconds(1f);
			Assert.False(window.visible);
			Assert.True(window.activated);
			Assert.True(JessicaOnTheHand.instance.Window.visible);
			Assert.Empty(EngineHost.Exceptions);
		}
	}
}
