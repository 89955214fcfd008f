using System;
using System.IO;
using System.Reflection;
using System.Runtime.CompilerServices;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
	/// Each test starts from a fresh engine.
	public abstract class EngineTest : IDisposable
	{
		protected EngineTest()
		{
			EngineHost.Reset();
			GlobalsBridge.Instance = null;
			GameInterfaceManager.CurrentState = GameInterfaceManager.InterfaceState.None;
			LevelsManager.levelLoadingState = LevelsManager.LoadingState.None;
			ForgetStaticSubscriptions();
			LocationHintParticleEffecter.HintDestroyedAll();
			UnityEngine.Random.seed = 1;
			AudioListener.pause = false;
			AudioListener.volume = 1f;
			Debug.Output = null;
			Resources.RootFolder = Path.Combine(RepoRoot(), "Resources");
			Application.persistentDataPath = Directory.CreateTempSubdirectory("standin-test").FullName;
		}

		/// The game's static events outlive the objects of a test (as they outlive a level): clear them, as a new run would.
		static void ForgetStaticSubscriptions()
		{
			foreach (Type type in typeof(GlobalsBridge).Assembly.GetTypes())
				foreach (FieldInfo field in type.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic))
					if (typeof(Delegate).IsAssignableFrom(field.FieldType) && !field.IsInitOnly && !field.IsLiteral && !type.ContainsGenericParameters)
						field.SetValue(null, null);
		}

		static string RepoRoot([CallerFilePath] string here = "")
		{
			return Path.GetDirectoryName(Path.GetDirectoryName(here));
		}

		public void Dispose()
		{
			EngineHost.Reset();
		}
	}

	public class EngineTests : EngineTest
	{
		[Fact]
		public void FramesDriveAGameScriptsUpdate()
		{
			GameObject go = new GameObject("Wheel");
			go.AddComponent<Rotate>();
			EngineHost.RunSeconds(1f);
			Assert.InRange(go.transform.localEulerAngles.z, 0.9f, 1.1f);
			Assert.Empty(EngineHost.Exceptions);
		}

		static Camera OrthoCamera()
		{
			Camera cam = new GameObject("Camera").AddComponent<Camera>();
			cam.orthographic = true;
			cam.transform.position = new Vector3(0f, 0f, -10f);
			return cam;
		}

		static void Click(float x, float y)
		{
			Input.SetMousePosition(new Vector3(x, y, 0f));
			Input.SetMouseButton(0, true);
			EngineHost.Step();
			Input.SetMouseButton(0, false);
			EngineHost.Step();
		}

		static SwapSprites Switch(out GameObject lamp, out GameObject broken)
		{
			lamp = new GameObject("Lamp", typeof(tk2dSprite), typeof(BoxCollider));
			broken = new GameObject("BrokenLamp", typeof(tk2dSprite));
			broken.GetComponent<tk2dSprite>().color = new Color(1f, 1f, 1f, 0f);
			SwapSprites swap = new GameObject("Switch", typeof(BoxCollider)).AddComponent<SwapSprites>();
			swap.firstItem = lamp;
			swap.secondItem = broken;
			return swap;
		}

		[Fact]
		public void AClickReachesTheNearestColliderUnderTheMouse()
		{
			OrthoCamera();
			SwapSprites swap = Switch(out GameObject lamp, out GameObject broken);
			lamp.transform.position = new Vector3(0f, 0f, 1f);	// behind the switch
			EngineHost.Step();
			Click(10f, 10f);
			Assert.True(lamp.collider.enabled);
			Click(Screen.width / 2f, Screen.height / 2f);
			Assert.False(lamp.collider.enabled);
			EngineHost.RunSeconds(1.1f);
			Assert.Equal(0f, lamp.GetComponent<tk2dSprite>().color.a, 3);
			Assert.Equal(Color.white, broken.GetComponent<tk2dSprite>().color);
			Assert.Empty(EngineHost.Exceptions);
		}

		[Fact]
		public void ALinecastSkipsTheIgnoreRaycastLayerAndItsOwnStart()
		{
			GamePrefabs.Register();
			GameObject key = new GameObject("Key", typeof(BoxCollider));
			ObjectPassType pass = key.AddComponent<ObjectPassType>();
			key.AddComponent<DragObject>().isTargetObject = true;
			GameObject book = new GameObject("Book", typeof(BoxCollider));
			book.transform.position = new Vector3(0.2f, 0f, -1f);
			EngineHost.RunFrames(3);
			Assert.Equal(ObjectPassType.PassType.None, pass.Type);
			book.layer = 2;
			EngineHost.RunFrames(2);
			Assert.Equal(ObjectPassType.PassType.Item, pass.Type);
			Assert.Empty(EngineHost.Exceptions);
		}

		[Fact]
		public void InstantiateCopiesTheHierarchyAndRemapsInnerReferences()
		{
			SwapSprites swap = Switch(out GameObject lamp, out GameObject broken);
			lamp.transform.parent = swap.transform;
			lamp.transform.localPosition = new Vector3(1f, 2f, 0f);
			swap.time = 2.5f;
			CrossManager map = swap.gameObject.AddComponent<CrossManager>();
			GameObject copy = (GameObject)Object.Instantiate(swap.gameObject, new Vector3(5f, 0f, 0f), Quaternion.identity);
			SwapSprites copied = copy.GetComponent<SwapSprites>();
			Assert.NotSame(swap, copied);
			Assert.Equal(2.5f, copied.time);
			Assert.Same(copy.transform.Find("Lamp").gameObject, copied.firstItem);
			Assert.Equal(new Vector3(6f, 2f, 0f), copied.firstItem.transform.position);
			Assert.Same(broken, copied.secondItem);
			Assert.Equal("Switch(Clone)", copy.name);
			Assert.NotNull(copy.GetComponent<CrossManager>().crosses);	// not serialized: keeps its initial value
			Assert.NotSame(map.crosses, copy.GetComponent<CrossManager>().crosses);
		}

		[Theory]
		[InlineData("Swap", SendMessageOptions.RequireReceiver, false)]
		[InlineData("Missing", SendMessageOptions.RequireReceiver, true)]
		[InlineData("Missing", SendMessageOptions.DontRequireReceiver, false)]
		public void SendMessageLogsAMissingReceiverOnlyWhenRequired(string method, SendMessageOptions options, bool error)
		{
			SwapSprites swap = Switch(out GameObject lamp, out _);
			int errors = 0;
			Debug.Output = (text, type) => errors += type == LogType.Error ? 1 : 0;
			swap.gameObject.SendMessage(method, options);
			Assert.Equal(error, errors == 1);
			Assert.Equal(method != "Swap", lamp.collider.enabled);
		}

		[Fact]
		public void WaitForSecondsAndDelayedDestroyRunOnScaledTime()
		{
			SwapSprites swap = Switch(out GameObject lamp, out _);
			Time.timeScale = 0.5f;
			Delayer.Delay(1f, swap.gameObject, "Swap");
			Delayer delayer = Object.FindObjectOfType<Delayer>();
			EngineHost.RunSeconds(1.5f);
			Assert.True(lamp.collider.enabled && delayer != null);
			EngineHost.RunSeconds(0.6f);
			Assert.False(lamp.collider.enabled);
			Assert.True(delayer == null);
		}

		[Fact]
		public void AnInvokeFiresAfterItsDelayAndIsThenDone()
		{
			new GameObject("ThimblerigHandler");
			GameObject cupObject = new GameObject("Cup", typeof(DeviceInput));
			new GameObject("Sprite").transform.parent = cupObject.transform;
			new GameObject("Shadow", typeof(tk2dSprite)).transform.parent = cupObject.transform;
			ThimbleCup cup = cupObject.AddComponent<ThimbleCup>();
			EngineHost.Step();
			cup.StartOpen();
			EngineHost.RunSeconds(0.3f);
			Assert.True(cup.isOpen && cup.IsInvoking("StartClose"));
			EngineHost.RunSeconds(0.9f);
			Assert.True(cup.isOpen);
			EngineHost.RunSeconds(0.5f);
			Assert.False(cup.isOpen || cup.IsInvoking());
			Assert.Equal(0f, cupObject.transform.Find("Sprite").position.y, 3);
			Assert.Empty(EngineHost.Exceptions);
		}

		[Fact]
		public void ActivatingAParentEnablesOnlyTheChildrenActiveBelowIt()
		{
			GameObject room = new GameObject("Room");
			GameObject shelf = new GameObject("Shelf");
			shelf.transform.parent = room.transform;
			GameObject key = new GameObject("Key");
			key.transform.parent = shelf.transform;
			room.SetActive(false);
			shelf.SetActive(false);
			InventoryToPanelObjectLite item = key.AddComponent<InventoryToPanelObjectLite>();
			room.SetActive(true);
			Assert.Null(item.DevInput);	// OnEnable not called: the shelf is still off
			shelf.SetActive(true);
			Assert.NotNull(item.DevInput);
		}

		[Fact]
		public void LoadingALevelKeepsOnlyDontDestroyOnLoadObjects()
		{
			GameObject music = new GameObject("Music");
			music.AddComponent<DontDestroyLoader>();
			GameObject old = new GameObject("OldRoom");
			EngineHost.RegisterScene("Pub", () => new GameObject("PubRoom"));
			EngineHost.RegisterScene("PubOverlay", () => new GameObject("Overlay"));
			EngineHost.Step();
			AsyncOperation op = Application.LoadLevelAsync("Pub");
			EngineHost.Step();
			Assert.True(op.isDone && old == null && music != null);
			Assert.Equal("Pub", Application.loadedLevelName);
			Application.LoadLevelAdditive("PubOverlay");
			EngineHost.Step();
			Assert.NotNull(GameObject.Find("PubRoom"));
			Assert.NotNull(GameObject.Find("Overlay"));
			Assert.Empty(EngineHost.Exceptions);
		}
	}
}
