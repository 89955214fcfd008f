/*
 * These tests cover a hidden-object scene built in code: hidden objects placed against the test's
 * scene camera, under a HiddenObjectGame, and a MiniGame action that sets a trigger when its
 * condition holds. The tests click through sceneCamera and then read the interface's desk (item
 * names, crossed marks, counts, sheet position) and the triggers the actions set. The constructor
 * resets the static interface state and builds a fresh camera with a zoomer before each test.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;
using static Tests.Scenes;

namespace Tests
{
	/// A hidden-object scene: the desk lists the objects, a found one is crossed out, the game ends at zero left.
	public class HiddenObjectTests : EngineTest
	{
		/// <summary>
		/// Hidden ties every hidden object's positioner to this camera, and the clicks go through
		/// it.
		/// </summary>
		Camera sceneCamera;

		public HiddenObjectTests()
		{
			GamePrefabs.Register();
			GlobalsBridge.Instance = null;
			// CurrentState is static, so it is reset here to keep a state left by an earlier test
			// from carrying over.
			GameInterfaceManager.CurrentState = GameInterfaceManager.InterfaceState.None;
			sceneCamera = new GameObject("SceneCamera").AddComponent<Camera>();
			sceneCamera.orthographic = true;
			sceneCamera.orthographicSize = Screen.height / 2f;
			sceneCamera.transform.position = new Vector3(0f, 0f, -10f);
			sceneCamera.gameObject.AddComponent<OrthoCameraZoomer>();
		}

		// the desk of the game's interface (in its hidden-object group), which the started scene brought in
		static DeskObject Desk()
		{
			// Passing true includes inactive children, so the desk is found even while its group
			// is hidden.
			return GameInterfaceManager.Instance.GetObjectsOfState(GameInterfaceManager.InterfaceState.HiddenObject).objectsGroup.GetComponentsInChildren<DeskObject>(true)[0];
		}

		HiddenObject Hidden(Transform scene, string name, string localName, float x)
		{
			GameObject go = new GameObject(name, typeof(tk2dSprite), typeof(BoxCollider));
			go.transform.parent = scene;
			go.transform.position = new Vector3(x, 0f, 0f);
			go.AddComponent<tk2dSpritePositioner>().RepresentCamera = sceneCamera;
			HiddenObject ho = go.AddComponent<HiddenObject>();
			ho.LocalName = localName;
			return ho;
		}

		// a MiniGame (of the default mix, HOGameMix) whose action sets a trigger when its condition holds
		static MiniGame SetsTrigger(GameObject go, string trigger, string strategy, string condition, params string[] values)
		{
			MiniGame mg = go.AddComponent<MiniGame>();
			// One action calls SetTriggerTrue on TriggerSystem with the trigger as its only
			// parameter. Its first condition is then pointed at the strategy and condition, with
			// values as what it compares against, e.g. "0" for NumberOfObjects.
			Action action = new Action();
			action.helper = new ActionHelper("TriggerSystem", "SetTriggerTrue");
			action.helper.paramValues = new[] { trigger };
			action.createCondition();
			action.Conditions[0].helper = new ConditionHelper(strategy, condition);
			action.Conditions[0].helper.valueValues = values;
			mg.Actions.Add(action);
			return mg;
		}

		// a hidden-object scene of the given objects (name, localization key), started; the game ends by setting HO_Done
		HiddenObjectGame Scene(params string[] objects)
		{
			new GameObject("AntiClick").AddComponent<HOAntiClick>();
			GameObject scene = new GameObject("HOScene");
			// Objects come in (name, key) pairs, so i steps by two and x = -300 + 60 i, which
			// places the pairs at -300, -180, -60 and so on.
			for (int i = 0; i < objects.Length; i += 2)
				Hidden(scene.transform, objects[i], objects[i + 1], -300f + 60f * i);
			HiddenObjectGame game = scene.AddComponent<HiddenObjectGame>();
			game.NumberOfObjects = objects.Length / 2;
			SetsTrigger(scene, "HO_Done", "HOGame", "NumberOfObjects", "0");
			EngineHost.Step();
			return game;
		}

		HiddenObject Find(string name)
		{
			return GameObject.Find(name).GetComponent<HiddenObject>();
		}

		[Fact]
		public void DeskListsTheObjectsCrossesOutAFoundOneAndEndsAtZero()
		{
			HiddenObjectGame game = Scene("Apple_1", "I_Apple", "Axe_1", "I_Axe");
			DeskObject desk = Desk();
			HiddenObject apple = Find("Apple_1"), axe = Find("Axe_1");

			// The names are sorted because only the set is asserted, not the order; the keys
			// I_Apple and I_Axe show as Apple and Axe.
			List<string> names = new List<string>();
			foreach (DeskObject.DeskItem item in desk.Sheets.Items())
				names.Add(item.Text.baseText.text);
			names.Sort();
			Assert.Equal(new[] { "Apple", "Axe" }, names);
			Assert.Equal(2, game.GetCurrentObjectsCountFromDesk());

			// The click crosses the apple's item at once and puts a sprite under its text. The
			// game's own count is checked only after the apple is destroyed, and HO_Done stays
			// unset until the axe goes too.
			Click(sceneCamera, apple.gameObject);
			Assert.True(desk.Sheets.ItemOf(apple).Crossed);
			Assert.NotNull(desk.Sheets.ItemOf(apple).Text.baseText.GetComponentInChildren<tk2dSprite>());
			Assert.False(desk.Sheets.ItemOf(axe).Crossed);
			Assert.Equal(1, desk.Sheets.HowMuchObjects());
			// !apple turns true once Unity destroys the object, because a destroyed
			// UnityEngine.Object compares equal to null.
			Assert.True(EngineHost.RunUntil(() => !apple, 5f));
			Assert.Equal(1, game.GetCurrentObjectsCountFromDesk());
			Assert.False(IsTrue("HO_Done"));

			Click(sceneCamera, axe.gameObject);
			Assert.True(EngineHost.RunUntil(() => !axe, 5f));
			Assert.Equal(0, game.GetCurrentObjectsCountFromDesk());
			Assert.True(IsTrue("HO_Done"));
			Assert.Empty(EngineHost.Exceptions);
		}

		[Fact]
		public void DuplicatedObjectIsOneNameCountedDownAndCrossedWhenAllAreFound()
		{
			// This scene is built without Scene, so no HO_Done action exists here. Two duplicates
			// share I_Key and count as one object.
			GameObject scene = new GameObject("Keys");
			HiddenObject key1 = Hidden(scene.transform, "Key_1", "I_Key", -100f);
			HiddenObject key2 = Hidden(scene.transform, "Key_2", "I_Key", 100f);
			key1.Duplicate = key2.Duplicate = true;
			scene.AddComponent<HiddenObjectGame>().NumberOfObjects = 1;
			EngineHost.Step();
			DeskObject desk = Desk();

			DeskObject.DeskItem item = Assert.Single(desk.Sheets.Items());
			// One item stands for both keys: it reads "Key (2)", then "Key" after the first find,
			// and is crossed only after the second.
			Assert.Equal("Key (2)", item.Text.baseText.text);
			Click(sceneCamera, key1.gameObject);
			Assert.Equal("Key", item.Text.baseText.text);
			Assert.False(item.Crossed);
			Click(sceneCamera, key2.gameObject);
			Assert.True(item.Crossed);
			Assert.Empty(EngineHost.Exceptions);
		}

		[Fact]
		public void SheetsTurnByASwipeOnTheDeskToTheNextSheetWithNamesLeft()
		{
			List<string> objects = new List<string>();
			foreach (string name in new[] { "Apple", "Axe", "Bat", "Book", "Brick", "Button", "Carrot" })
				objects.AddRange(new[] { name + "_1", "I_" + name });
			Scene(objects.ToArray());
			DeskObject desk = Desk();
			Assert.Equal(2, desk.Sheets.Sheets().Count);
			Assert.Equal(0, desk.CurrentSheet);

			// quick swipes along the desk: to the left the next sheet (none after the last), to the right the one before;
			// a tap turns none
			foreach ((float dx, int sheet) in new[] { (-30f, 1), (0f, 1), (-30f, 1), (30f, 0) })
			{
				Camera cam = GameInterfaceManager.Instance.mainInterfaceCamera;
				Vector3 at = desk.transform.position;
				// Each swipe presses at the desk, drags halfway and releases at dx. From sheet 0
				// the table expects -30 to go to 1, a tap to stay, another -30 to stay on the last
				// sheet, and +30 to return to 0.
				Mouse(cam, at, true);
				Mouse(cam, at + new Vector3(dx / 2f, 0f, 0f), true);
				Mouse(cam, at + new Vector3(dx, 0f, 0f), false);
				Assert.True(EngineHost.RunUntil(() => !desk.SheetIsMove, 2f));
				Assert.Equal(sheet, desk.CurrentSheet);
				// The root moves one sheet width per sheet, e.g. x = -w on sheet 1 of width w.
				Assert.Equal(-sheet * desk.SheetSize.x, desk.RootOfSheet.transform.localPosition.x, 3);
			}
			Assert.Empty(EngineHost.Exceptions);
		}

		// a door that passes (sets Door_Passed) when it is tapped, with the passage type of a way forward
		ObjectPassType Door()
		{
			// The door is a 100 by 200 target whose MiniGame sets Door_Passed on ControlEvent's
			// ControlUpEvent, a condition with no values.
			GameObject door = new GameObject("Door", typeof(BoxCollider), typeof(DeviceInput));
			door.transform.localScale = new Vector3(100f, 200f, 1f);
			SetsTrigger(door, "Door_Passed", "ControlEvent", "ControlUpEvent");
			door.AddComponent<ControlMiniGameObject>().enableFromUp = true;
			ObjectPassType pass = door.AddComponent<ObjectPassType>();
			pass.Type = ObjectPassType.PassType.LevelForward;
			EngineHost.Step();
			return pass;
		}

		[Fact]
		public void PassageNeedsTwoTaps()
		{
			ObjectPassType door = Door();
			// The blocker sits on the FalseCollider object. The first tap only shows its cursor,
			// and the second sets Door_Passed and clears it.
			ObjectPassTypeBlocker blocker = door.FalseCollider.GetComponent<ObjectPassTypeBlocker>();

			Click(sceneCamera, door.gameObject);
			Assert.NotNull(blocker.ACursor);
			Assert.False(IsTrue("Door_Passed"));
			Click(sceneCamera, door.gameObject);
			Assert.True(IsTrue("Door_Passed"));
			Assert.Null(blocker.ACursor);
			Assert.Empty(EngineHost.Exceptions);
		}
	}
}
