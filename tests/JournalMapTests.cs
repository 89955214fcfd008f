using System.Collections.Generic;
using System.Linq;
using pumpkin.movieclips;
using pumpkin.swf;
using UnityEngine;
using Xunit;
using static Tests.Scenes;

namespace Tests
{
	/// The journal and map: notes the game adds show on the journal's pages and the pages turn; the map takes the player to a location.
	public class JournalMapTests : EngineTest
	{
		/// <summary>
		/// The interface state and the journal/map type are static and would otherwise keep an
		/// earlier test's values. The JournalAndMap scene is built by JournalScene whenever it is
		/// loaded by name.
		/// </summary>
		public JournalMapTests()
		{
			GlobalsBridge.Instance = null;
			GameInterfaceManager.CurrentState = GameInterfaceManager.InterfaceState.None;
			JournalAndMapManager.CurrentType = JournalAndMapManager.TypeOfCurrentJournalOrMap.JOURNAL;
			GamePrefabs.Register();
			EngineHost.RegisterScene("JournalAndMap", JournalScene);
			InLevel("Prison");
		}
		// a part of the scene at (X, Y) of its parent, in front of the camera; a box it has is 20 units square
		static GameObject At(GameObject parent, string name, float x, float y, params System.Type[] components)
		{
			GameObject go = Child(parent, name, components);
			// A z of 5 keeps parts inside the window camera's far clip plane of 10.
			go.transform.localPosition = new Vector3(x, y, 5f);
			if (go.GetComponent<BoxCollider>() != null)
				go.GetComponent<BoxCollider>().size = new Vector3(20f, 20f, 1f);
			return go;
		}

		// the game's interface in its inventory state: its journal button with the bubble counting the notes not read yet
		static GameObject Interface()
		{
			Triggers.SetTriggerTrue("Tutorial_Was_Choosed");
			Panel();
			return JournalButton.instance.gameObject;
		}

		// the JournalAndMap scene: its window with the camera, the journal (two pages with their numbers and page buttons),
		// the map (crosses of three locations with their clouds and the markers), the clouds and the four journal/map buttons
		static void JournalScene()
		{
			GameObject wnd = new GameObject("JournalAndMapWindow");
			// The window stays inactive while it is built, so its components' Awake runs only on
			// activation, after every field below is set.
			wnd.SetActive(false);
			Window window = wnd.AddComponent<Window>();
			window.preloaded = true;
			GameObject root = At(wnd, "Root", 0f, 0f, typeof(Camera));
			Camera cam = root.GetComponent<Camera>();
			cam.isOrthoGraphic = true;
			// A size of 100 makes the view 200 units high. The pages at plus or minus 45 and the
			// buttons at plus or minus 90 and 130 all fit inside it.
			cam.orthographicSize = 100f;
			cam.farClipPlane = 10f;
			GameObject journal = At(root, "Journal", 0f, 0f);
			JournalFiller filler = journal.AddComponent<JournalFiller>();
			filler.ViewCamera = cam;
			filler.FirstPage = At(journal, "FirstPage", -45f, 0f, typeof(BoxCollider));
			filler.SecondPage = At(journal, "SecondPage", 45f, 0f, typeof(BoxCollider));
			// The pages' boxes replace At's 20-unit square with 80 by 140.
			filler.FirstPage.GetComponent<BoxCollider>().size = filler.SecondPage.GetComponent<BoxCollider>().size = new Vector3(80f, 140f, 1f);
			filler.FirstNumber = At(journal, "FirstNumber", -45f, -80f);
			filler.SecondNumber = At(journal, "SecondNumber", 45f, -80f);
			filler.PrevPageButton = Button(journal, "PrevPage", -90f, -80f, "Journal_PrevPage");
			filler.NextPageButton = Button(journal, "NextPage", 90f, -80f, "Journal_NextPage");

			GameObject map = At(root, "Map", 0f, 0f);
			CrossManager crosses = map.AddComponent<CrossManager>();
			// The marker clip has 30 frames, with "start" at frame 1 and "end" at frame 20. The
			// map test expects the clip to stop on "end".
			MovieClipLibrary.Register("Marker", 30, new FrameLabel("start", 1), new FrameLabel("end", 20));
			crosses.Marker = At(map, "Marker", 0f, 0f, typeof(MovieClipBehaviour)).GetComponent<MovieClipBehaviour>();
			crosses.MarkerMouse = At(map, "MarkerMouse", 0f, 0f, typeof(MovieClipBehaviour)).GetComponent<MovieClipBehaviour>();
			Cross(map, "Prison", -60f, cam);
			Cross(map, "Tunnel", 60f, cam);
			// Vault is never visited, so it keeps its cloud and takes no clicks.
			Cross(map, "Vault", 0f, cam);

			JournalAndMapManager manager = At(root, "JournalAndMapManager", 0f, 0f).AddComponent<JournalAndMapManager>();
			manager.Journal = journal;
			manager.Map = map;
			manager.Clouds = At(root, "Clouds", 0f, 0f, typeof(tk2dSprite));
			manager.JournalButton = Button(root, "JournalButton", 130f, 40f, "ShowJournal");
			manager.JournalButtonIsOpen = At(root, "JournalButtonIsOpen", 130f, 40f, typeof(tk2dSprite));
			manager.MapButton = Button(root, "MapButton", 130f, -40f, "ShowMap");
			manager.MapButtonIsOpen = At(root, "MapButtonIsOpen", 130f, -40f, typeof(tk2dSprite));
			manager.JournalAndMapWindow = window;
			manager.filler = filler;
			wnd.SetActive(true);
		}

		// a button whose scene action runs an operation of the journal and map strategy when released on it
		static GameObject Button(GameObject parent, string name, float x, float y, string operation)
		{
			GameObject go = At(parent, name, x, y, typeof(tk2dSprite), typeof(BoxCollider), typeof(DeviceInput), typeof(MiniGame), typeof(ControlMiniGameObject));
			go.GetComponent<ControlMiniGameObject>().enableFromUp = true;
			Action action = new Action();
			action.helper = new ActionHelper("StrategyJournalAndMapType", operation) { paramValues = new string[0] };
			Condition condition = new Condition();
			condition.helper = new ConditionHelper("ControlEvent", "ControlUpEvent");
			action.Conditions.Add(condition);
			go.GetComponent<MiniGame>().Actions.Add(action);
			return go;
		}

		static void Cross(GameObject map, string location, float x, Camera cam)
		{
			GameObject go = At(map, location, x, 20f, typeof(BoxCollider));
			Cross cross = go.AddComponent<Cross>();
			cross.rootLocationName = location;
			// Each cross covers only its own location.
			cross.childLocationName = new[] { location };
			cross.Clouds = new[] { At(go, "Cloud", 0f, 0f, typeof(tk2dSprite)) };
			cross.Text = At(go, "Text", 0f, -15f, typeof(tk2dTextMesh)).GetComponent<tk2dTextMesh>();
			cross.Text.text = location;
			cross.Text.viewCamera = cam;
			cross.Ramka = At(go, "Ramka", 0f, -15f, typeof(tk2dSlicedSprite)).GetComponent<tk2dSlicedSprite>();
			cross.Ramka.dimensions = new Vector2(60f, 20f);
		}

		// the texts shown on a page
		static string[] Texts(GameObject page)
		{
			// Only texts with alpha above 0.99 count, so faded-out leftovers on a page are not
			// read as shown.
			return page.GetComponentsInChildren<tk2dTextMesh>().Where(t => t.color.a > 0.99f).Select(t => t.text.Trim()).ToArray();
		}

		[Fact]
		public void NotesTheGameAddsShowInTheJournalAndItsPagesTurn()
		{
			GameObject button = Interface();
			tk2dTextMesh bubble = button.GetComponentInChildren<JournalNumericInInventoryPanel>().numericText;
			// the shipped journal's first three notes, one a page
			List<JournalManager.JournalNote> notes = GlobalsBridge.Instance.JournalManager.Notes.GetRange(0, 3);
			string[] texts = notes.Select(note => note.Content[0].Text.Text).ToArray();
			foreach (JournalManager.JournalNote note in notes)
				Triggers.SetTriggerTrue(note.Trigger);
			// 3.5 s lets the bubble's count catch up with the three triggers.
			EngineHost.RunSeconds(3.5f);
			Assert.Equal("3", bubble.text);

			Click(GameInterfaceManager.Instance.mainInterfaceCamera, button);
			EngineHost.RunSeconds(2f);
			Assert.Equal("JournalAndMap", Application.loadedLevelName);
			JournalFiller filler = GlobalsBridge.Instance.JournalManager.JourFiller;
			Assert.Equal(new[] { texts[0] }, Texts(filler.FirstPage));
			Assert.Equal(new[] { texts[1] }, Texts(filler.SecondPage));
			Assert.Equal("1/3", filler.FirstNumber.GetComponentInChildren<tk2dTextMesh>().text);
			Assert.Equal("2/3", filler.SecondNumber.GetComponentInChildren<tk2dTextMesh>().text);
			Assert.Equal(3, Save.JournalCountOfOpenNotes);
			// On the first turn there is no previous page, so its button must not take clicks.
			Assert.False(filler.PrevPageButton.collider.enabled);

			Click(filler.ViewCamera, filler.NextPageButton);
			EngineHost.RunSeconds(1f);
			// Turn 1 puts the third note on the first page and leaves the second page empty. With
			// no later page, Next is disabled.
			Assert.Equal(1, Save.JournalCurrentTurn);
			Assert.Equal(new[] { texts[2] }, Texts(filler.FirstPage));
			Assert.Empty(Texts(filler.SecondPage));
			Assert.Equal("3/3", filler.FirstNumber.GetComponentInChildren<tk2dTextMesh>().text);
			Assert.False(filler.NextPageButton.collider.enabled);
			Assert.True(filler.PrevPageButton.collider.enabled);
			Assert.Empty(EngineHost.Exceptions);
		}

		[Fact]
		public void TheMapTakesThePlayerToAVisitedLocationOnly()
		{
			Interface();
			LevelsManager lm = GlobalsBridge.Instance.LevelsManager;
			EngineHost.RegisterScene("Tunnel", () => LocationScripting());
			// Going to Tunnel makes it the level the map is opened from, and Prison, entered in
			// the constructor, counts as visited.
			Assert.True(lm.GoTo("Tunnel"));
			EngineHost.RunSeconds(2f);
			Click(GameInterfaceManager.Instance.mainInterfaceCamera, JournalButton.instance.gameObject);
			EngineHost.RunSeconds(2f);
			Assert.Equal("JournalAndMap", Application.loadedLevelName);

			Camera cam = GlobalsBridge.Instance.JournalManager.JourFiller.ViewCamera;
			Click(cam, JournalAndMapManager.instance.MapButton);
			EngineHost.RunSeconds(2f);
			Assert.Equal(JournalAndMapManager.TypeOfCurrentJournalOrMap.MAP, JournalAndMapManager.CurrentType);
			Dictionary<string, Cross> crosses = CrossManager.instance.crosses;
			// visited locations lose their clouds and answer; the one never reached stays under its cloud
			Assert.True(crosses["Prison"].collider.enabled);
			Assert.True(Triggers.IsTriggerStateTrue("Prison_MarkerShow"));
			Assert.True(crosses["Vault"].Clouds[0].activeSelf);
			Assert.False(crosses["Vault"].collider.enabled);
			// the marker stands on the location the player came from, its clip played to its end label, where it stops
			Assert.True(CrossManager.instance.Marker.renderer.enabled);
			Assert.Equal(crosses["Tunnel"].transform.position.x, CrossManager.instance.Marker.transform.position.x);
			Assert.False(CrossManager.instance.runMarker);
			Assert.Equal("end", CrossManager.instance.Marker.movieClip.currentLabel);

			Click(cam, crosses["Prison"].gameObject);
			EngineHost.RunSeconds(2f);
			Assert.Equal("Prison", Application.loadedLevelName);
			Assert.Equal("Prison", lm.CurLevel.GetName());
			// The map was loaded as a level, so the previous level is the journal scene, not
			// Tunnel.
			Assert.Equal("JournalAndMap", lm.PrevLevel.GetName());
			Assert.Empty(EngineHost.Exceptions);
		}
	}
}
