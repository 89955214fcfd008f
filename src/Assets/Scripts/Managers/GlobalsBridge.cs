/*
 * Keeps one persistent "Globals" GameObject alive across scenes and exposes the game's managers
 * through the static Instance. Instance is a plain-object singleton whose properties create each
 * manager on first access, either from a prefab under Resources/Globals or as a new object.
 * Start-up runs in stages: Awake calls CoreInit for input and windows. BaseInit loads audio,
 * levels, cursor, players and the freemium manager, then runs the MonoBehaviour's one-time Init.
 * FullInit adds the remaining managers once players are loaded. The MonoBehaviour side saves
 * progress on level end, pause and quit, shows the pause menu around suspension, and keeps the
 * screen awake for a set time on devices with a short screen timeout. Assigning null to Instance,
 * or calling DestroyGlobals, resets the managers so they are rebuilt on the next access.
 */
using UnityEngine;
using System;
using System.Linq;
using System.Collections.Generic;

public class GlobalsBridge : MonoBehaviour
{
	// Singleton
	protected static GlobalsBridgeImpl instance = null;
	/// <summary>
	/// Shared background log writer. It is created in Awake only while playing, receives Unity log
	/// messages once StartLogging succeeds, and is cleared on quit.
	/// </summary>
	public static LogThread logger;
	
	// Inner data variables
	private bool initialized = false;

	/// <summary>
	/// Cached pause menu window object. ShowPauseWindow sets it; the resume path and OnLevelLoaded
	/// read it, and OnLevelLoaded uses it to decide whether to freeze time.
	/// </summary>
	protected GameObject wndObj;
	
	/// <summary>
	/// Real time, in seconds since start-up, when the app was last suspended; the resume path uses
	/// it to measure how long the app was away.
	/// </summary>
	private float suspendTime;
	
	/// <summary>
	/// Holds the landing page component added after a suspension of 60 seconds or more; while it is
	/// set, no second one is added.
	/// </summary>
	private XpromoLandingPage landingPage = null;
	
	/// <summary>
	/// Set when a suspension happens while a level is loading, so that OnLevelLoaded shows the
	/// pause menu once the new level is in place.
	/// </summary>
	private bool pauseDuringLoad = false;
	
	/// <summary>
	/// Public flag raised by Quit just before Application.Quit is called.
	/// </summary>
	public static bool ApplicationIsExiting = false;
	
	/// <summary>
	/// Kept in milliseconds to match the timer, which Update advances by unscaledDeltaTime * 1000.
	/// Init also compares it with the device's screen-off timeout.
	/// </summary>
	private static float keepScreenTimeout = 120 * 1000; // 120 seconds
	/// <summary>
	/// True only when Init found the device's screen-off timeout below keepScreenTimeout; otherwise
	/// Update does nothing.
	/// </summary>
	private static bool monitorScreen = false;
	/// <summary>
	/// Milliseconds since the last reset. ResetKeepScreenTimer zeroes it, and so does every pause
	/// or resume.
	/// </summary>
	private static float keepScreenTimer = 0;
	
	// Inner classes
	/// <summary>
	/// This class is used as an intermediate layer to provide access to global
	/// entities. Each of the properties of this class spawn a managed GameObject
	/// which will be destroyed once the game ends.
	/// 
	/// This class is not a MonoBehaviour, therefore it is faster and also supports
	/// singleton pattern. It is required because C# prohibits multiple inheritance.
	/// </summary>
	public class GlobalsBridgeImpl
	{
		// Variables
		protected bool initialized = false;
		/// <summary>
		/// Root object that managers are parented under. The Instance getter sets it only outside
		/// edit mode. LoadFromPrefab skips parenting when it is null, while InputManager and
		/// FreemiumManager use it directly and need it set.
		/// </summary>
		public GameObject globals = null;
		
		protected PlayersManager playersManager = null;
		/// <summary>
		/// This manager is used as an intermediate player manager. You should not use it directly.
		/// </summary>
		public Settings Settings
		{
			get
			{
				// Settings come from the current player's save when one exists. Otherwise a new
				// default Settings is built on each call, so changes made to that object are not
				// kept.
				if(PlayersManager.Players.CurrentPlayer != null && PlayersManager.Players.CurrentPlayer.save != null)
					return PlayersManager.Players.CurrentPlayer.save.gameSettings;
				return new Settings();
			}
		}
		/// <summary>
		/// This manager is used for score and achievements handling.
		/// </summary>
		public PlayersManager PlayersManager
		{
			get
			{
				if(playersManager == null)
				{
					playersManager = LoadFromPrefab<PlayersManager>();
					// In the editor outside any scene whose name contains "MainScene", or in a
					// Windows standalone build, a current player is ensured here. If none is set,
					// one named by Settings.cheatName is added, and the player is then loaded. The
					// global:: prefix is needed because the Settings property above hides the
					// Settings type inside this class.
					if((Application.isEditor && !Application.loadedLevelName.Contains("MainScene")) ||
						(!Application.isEditor && Application.platform == RuntimePlatform.WindowsPlayer))
					{
						if(playersManager.Players.CurrentPlayer == null)
						{
							playersManager.Players.CurrentPlayer = 
								playersManager.Players.AddPlayer(global::Settings.cheatName);
						}
						
						playersManager.Players.CurrentPlayer.Load();
					}
				}
					
				return playersManager;
			}
		}
		
		protected AudioManager audioManager = null;
		/// <summary>
		/// This manager is used for audio control, e.g. music, sound fixs.
		/// </summary>
		public AudioManager AudioManager
		{
			get
			{
				if(audioManager == null)
				{
					audioManager = LoadFromPrefab<AudioManager>();
				}
				return audioManager;
			}
		}
		
		protected LocalizationManager localizationManager = null;
		/// <summary>
		/// This manager handles game localization.
		/// </summary>
		public LocalizationManager LocalizationManager
		{
			get
			{
				if(localizationManager == null)
				{
					localizationManager = LoadFromPrefab<LocalizationManager>();
				}
				return localizationManager;
			}
		}
		
		protected LevelsManager levelsManager = null;
		/// <summary>
		/// This manager is used for work with the assets per level
		/// and level preloading when game is started.
		/// </summary>
		public LevelsManager LevelsManager
		{
			get
			{
				if(levelsManager == null)
				{
					levelsManager = LoadFromPrefab<LevelsManager>();
					// SyncCurLevel runs only in play mode and only when the prefab produced a
					// manager, so edit-time access just loads it.
					if(levelsManager && Application.isPlaying)
						levelsManager.SyncCurLevel();
				}
				return levelsManager;
			}
		}
		
		protected TriggerManager triggerManager = null;
		/// <summary>
		/// This manager is used for variable access as a container database.
		/// </summary>
		public TriggerManager TriggerManager
		{
			get
			{
				if(triggerManager == null)
				{
					// Trigger, cursor, particle, hint and achievement managers are created with
					// new rather than loaded from a prefab.
					triggerManager = new TriggerManager();
				}
				return triggerManager;
			}
		}
		
		protected InputManager inputManager = null;
		/// <summary>
		/// This manager handles input for the whole game.
		/// </summary>
		public InputManager InputManager
		{
			get
			{
				if(inputManager == null)
				{
					// Built as a new GameObject rather than from a prefab, then parented under
					// globals and initialised at once; globals must already be set.
					inputManager = new GameObject("InputManager").AddComponent<InputManager>();
					inputManager.transform.parent = globals.transform;
					inputManager.Init();
				}
				return inputManager;
			}
		}
		
		protected WindowsManager windowsManager = null;
		/// <summary>
		/// This is an intermediate windows manager. Use it to work with windows.
		/// </summary>
		public WindowsManager WindowsManager
		{
			get
			{
				if(windowsManager == null)
				{
					windowsManager = LoadFromPrefab<WindowsManager>();
				}
				return windowsManager;
			}
		}
		
		protected CursorManager cursorManager = null;
		/// <summary>
		/// Intermediate generic manager for cursors, it stores cursors with hotspot.
		/// Current cursor can be changed.
		/// </summary>
		public CursorManager CursorManager
		{
			get
			{
				if(cursorManager == null)
				{
					cursorManager = new CursorManager();
				}
				return cursorManager;
			}
		}
		
		protected DialogsManager dialogsManager = null;
		/// <summary>
		/// This manager is used for grouping and running dialogs.
		/// </summary>
		public DialogsManager DialogsManager
		{
			get
			{
				if(dialogsManager == null)
				{
					dialogsManager = LoadFromPrefab<DialogsManager>();
				}
				return dialogsManager;
			}
		}
		
		protected JournalManager journalManager = null;
		/// <summary>
		/// Journal manager.
		/// </summary>
		public JournalManager JournalManager
		{
			get
			{
				if(journalManager == null)
				{
					journalManager = LoadFromPrefab<JournalManager>();
				}
				return journalManager;
			}
		}
		
		protected InteractiveParticlesManager interactiveParticlesManager = null;
		/// <summary>
		/// Particles manager.
		/// </summary>
		public InteractiveParticlesManager InteractiveParticlesManager
		{
			get
			{
				if(interactiveParticlesManager == null)
				{
					interactiveParticlesManager = new InteractiveParticlesManager();
				}
				return interactiveParticlesManager;
			}
		}
		
		protected HintManager hintManager = null;
		/// <summary>
		/// Hint manager.
		/// </summary>
		public HintManager HintManager
		{
			get
			{
				if(hintManager == null)
				{
					// Init runs once, at creation. Later reads return the same object until Reset
					// drops it.
					hintManager = new HintManager();
					hintManager.Init();
				}
				return hintManager;
			}
		}

		protected LocatorManager locatorManager = null;
		/// <summary>
		/// Locator manager
		/// </summary>
		public LocatorManager LocatorManager
		{
			get
			{
				if(locatorManager == null)
				{
					locatorManager=LoadFromPrefab<LocatorManager>();
				}
				return locatorManager;
			}
		}

		protected FreemiumManager freemiumManager = null;
		public FreemiumManager FreemiumManager
		{
			get
			{
				if(freemiumManager == null)
				{
					// Created the same way as the input manager: a new GameObject under globals,
					// initialised immediately.
					freemiumManager = new GameObject("FreemiumManager").AddComponent<FreemiumManager>();
					freemiumManager.transform.parent = globals.transform;
					freemiumManager.Init();
				}
				return freemiumManager;
			}
		}

		protected AchievementsManager achievementsManager = null;
		/// <summary>
		/// Achievements manager.
		/// </summary>
		public AchievementsManager AchievementsManager
		{
			get
			{
				if(achievementsManager == null)
				{
					achievementsManager = new AchievementsManager();
					achievementsManager.Init();
				}
				return achievementsManager;
			}
		}
		
		// Functions
		/// <summary>
		/// This function loads a manager from a prefab with name 'MANAGER_NAME'.prefab into
		/// game.(platform dependent)/Resources/Globals/ folder. If this prefab is not found
		/// it returns null.
		/// Prefab name should be equal to manager name.
		/// </summary>
		/// <returns>
		/// The from prefab. Manager
		/// </returns>
		protected T LoadFromPrefab<T>() where T : Component
		{
			// The prefab is looked up by the manager's type name; for example, AudioManager loads
			// Resources/Globals/AudioManager. If the prefab is missing, the method returns null
			// without logging.
			UnityEngine.Object prefab = Resources.Load("Globals/" + typeof(T).Name, typeof(GameObject));
			if(prefab)
			{
				UnityEngine.Debug.Log("Loading " + typeof(T).Name);
				
				float before = Time.realtimeSinceStartup;
				GameObject newGo;
				// In play mode or a built player the prefab is instantiated. In edit mode the
				// loaded asset itself is used, with no copy made.
				if(!Application.isEditor || (Application.isEditor && Application.isPlaying))
				{
					newGo = (GameObject)GameObject.Instantiate(prefab);
				}
				else
				{
					newGo = (GameObject)prefab;
				}

				if(globals != null)
					newGo.transform.parent = globals.transform;
				
				// If the prefab lacks a component of type T, null is returned and no Init runs.
				T result = newGo.GetComponent(typeof(T)) as T;
				GlobalManager newGm = result as GlobalManager;
				
				// Only GlobalManager components are renamed and initialised; for example,
				// "AudioManager(Clone)" becomes "AudioManager" before Init. Other component types
				// are returned as found.
				if(newGm)
				{
					newGm.name = newGm.name.Replace("(Clone)", string.Empty);
					newGm.Init();				
					
					UnityEngine.Debug.Log(newGm.name + " was loaded. Loading time: " + (Time.realtimeSinceStartup - before).ToString() + " seconds."); 
				}
				
				return result;
			}
			return null;
		}
		/// <summary>
		/// This is an inner function to destroy managers when you call GlobalsBridge.Instance = null;
		/// This event takes place, for example, when you need to restart the game.
		/// It cannot be called directly.
		/// </summary>
		/// <param name='manager'>
		/// Manager.
		/// </param>
		protected void DestroyManager(GlobalManager manager)
		{
			// The GameObject is destroyed only outside the editor, but Initialized is cleared in
			// both cases.
			if(manager != null)
			{
				if(!Application.isEditor)
				{
					GameObject.Destroy(manager.gameObject);
				}
				manager.Initialized = false;
			}
		}
		/// <summary>
		/// This funciton destroys the managers and unloads unused assets.
		/// </summary>
		public void Reset()
		{
			// Each prefab-loaded or GameObject manager goes through DestroyManager before its
			// field is nulled, so the next property read builds a fresh one.
			DestroyManager(playersManager);
			playersManager = null;
			
			DestroyManager(audioManager);
			audioManager=null;
			
			DestroyManager(localizationManager);
			localizationManager = null;
			
			DestroyManager(levelsManager);
			levelsManager = null;	
			
			DestroyManager(inputManager);
			inputManager = null;	
			
			DestroyManager(windowsManager);
			windowsManager = null;	
			
			DestroyManager(dialogsManager);
			dialogsManager = null;
			
			DestroyManager(journalManager);
			journalManager = null;

			DestroyManager(locatorManager);
			locatorManager = null;
			
			// Plain-object managers are simply dropped.
			cursorManager = null;
			
			triggerManager = null;
			
			hintManager = null;
			
			// The particles manager is cleaned up, but its field is kept.
			if (interactiveParticlesManager != null)
			{
				interactiveParticlesManager.CleanUp();
			}
			
			// Runs after the references are dropped so that assets used only by the released
			// managers can be unloaded.
			Resources.UnloadUnusedAssets();
		}
		
		public void CoreInit()
		{
            // Reading each property forces its lazy creation; assigning the result back to the
            // field keeps the same object.
            inputManager = InputManager;
            windowsManager = WindowsManager;
			
			
			// In the editor, when the open scene is not the first scene in the build, the bridge's
			// one-time Init also runs here; otherwise it waits for BaseInit.
			if(Application.isEditor && Application.loadedLevel != 0)
            {
                globals.GetComponent<GlobalsBridge>().Init();
            }
		}
		
		public void BaseInit()
		{			
			audioManager = AudioManager;

            levelsManager = LevelsManager;

          	cursorManager = CursorManager;		

			playersManager = PlayersManager;
			
			freemiumManager = FreemiumManager;
			
			// Init is guarded by a flag, so it has no effect if CoreInit already ran it. Players
			// and the freemium manager are created first because Init reads the freemium purchase
			// state.
			globals.GetComponent<GlobalsBridge>().Init();
		}
		
		public void FullInit()
		{
			// PostInit is called on the field directly, so playersManager must already be loaded,
			// for example by BaseInit.
			playersManager.PostInit();
			
			triggerManager = TriggerManager;
		   	
			dialogsManager = DialogsManager;
			
			achievementsManager = AchievementsManager;
		   
			journalManager = JournalManager;

			locatorManager = LocatorManager;
			
			hintManager = HintManager;
		}
	}
	
	// Monobehavior code
		
	private void Awake() 
	{	
		// The name is set first so that the Instance getter's search for "Globals" below finds
		// this object.
		name = "Globals";
		
		// Logging starts only in play mode, and Unity's log callback is registered only if the log
		// thread started.
		if(Application.isPlaying)
		{
			logger = new LogThread();
			if(logger.StartLogging())
			{
				Application.RegisterLogCallback(LogCallback);
			}
		}

		// Any other Globals object that is not the singleton's root destroys itself at once, so
		// only one bridge survives scene loads.
		if((instance != null ) && (instance.globals != gameObject))
		{
			DestroyImmediate(gameObject);
		}
		else
		{
			DontDestroyOnLoad(gameObject);

			tk2dSystem.CurrentPlatform = Platformer.CurRetinaType; 

            // Reading Instance creates the singleton if needed and binds it to this object;
            // CoreInit then brings up input and windows.
            Instance.CoreInit();
			
			// These level events are static, so OnApplicationQuit unsubscribes them again.
			LevelsManager.OnLevelLoaded += OnLevelLoaded;
			LevelsManager.OnLevelEnding += OnLevelEnding;
		}
	}
	
	private void LogCallback(string condition, string stackTrace, LogType type)
	{
		if(logger!=null)
			logger.AddLogItem(condition, stackTrace, type);
	}
	
	internal void Init()
	{
		// Guarded so that repeated calls from CoreInit and BaseInit do nothing after the first.
		if(initialized)
			return;
		
		Settings.ApplyDefaults();
		
		SendPushwooshTags();
		
		// Screen monitoring is turned on only when the device's screen-off timeout is below
		// keepScreenTimeout.
		if(AndroidNativeAPI.getScreenOffTimeout() < keepScreenTimeout)
		{
			monitorScreen = true;
		}
		
		ShowFPS();
	
		initialized = true;
	}
	
	private void ShowFPS()
	{
		GameObject fpsobj = (GameObject)UnityEngine.Object.Instantiate(Resources.Load("Prefabs/Interface/FPS"));

		// The FPS counter is placed under the windows manager's GUI camera with local z set to 1.
		// Its text is bound to that camera and made pixel perfect.
		fpsobj.transform.parent = GlobalsBridge.Instance.WindowsManager.guiCamera.transform;
		fpsobj.transform.localPosition = new Vector3(fpsobj.transform.localPosition.x, fpsobj.transform.localPosition.y, 1);
		
		fpsobj.Text().viewCamera = GlobalsBridge.Instance.WindowsManager.guiCamera;
		fpsobj.Text().MakePixelPerfect();
	}
	
	////////////////////////////////////
	
	private void OnApplicationQuit() 
	{
		// Progress is saved before the level events are unsubscribed, the exit event is sent and
		// logging stops.
		Save();

		LevelsManager.OnLevelLoaded -= OnLevelLoaded;
		LevelsManager.OnLevelEnding -= OnLevelEnding;

		Apsalar.SendEvent("Exit");
		
		if(logger != null)
		{
			logger.StopLogging();
			logger = null;
		}
		
		XpromoDemo.Shutdown();
	}
	
	void Save()
	{
		// BeginSave and EndSave bracket the whole save: the mini-game is saved, then the current
		// player, then the players manager itself. Reading Instance here creates the singleton if
		// none exists.
		if(InventoryPanel.Instance!=null)
			InventoryPanel.Instance.BeginSave();

		if(MGMainHandler.instance != null)
			MGMainHandler.instance.SaveMiniGame();
		
		if(Instance.PlayersManager.Players.CurrentPlayer!=null)
			Instance.PlayersManager.Players.CurrentPlayer.Save();
			
		Instance.PlayersManager.Save();
		
		if(InventoryPanel.Instance!=null)
			InventoryPanel.Instance.EndSave();
	}
	
	void OnLevelLoaded(LevelsManager.Level loadedLevel)
	{
		// Runs after every level load. It releases per-level manager resources, then handles any
		// pause that was requested while the level was still loading.
		ManagersResourcesCleanUp();
		
		Profiling.DiffSnapshot();
		
		if(pauseDuringLoad)
		{
			// Applies to gameplay scenes only: not build index 0, and no "MainMenu" or "CutScene"
			// in the name. In any other scene the pending pause is dropped.
			if(Application.loadedLevel != 0 && !Application.loadedLevelName.Contains("MainMenu") && !Application.loadedLevelName.Contains("CutScene"))
			{
				ShowPauseWindow();
				pauseDuringLoad = false;
				
				// Time is frozen only when a pause window was found or created; otherwise time is
				// set back to normal speed.
				if(wndObj != null)
					Time.timeScale = 0.0f;
				else
				{
					Time.timeScale = 1.0f;
				}
			}
			else
			{
				pauseDuringLoad = false;
			}
		}
		
		StartCoroutine(CorrectScene());
		
	}
	
	void OnLevelEnding()
	{
		Save();
	}
	
	/// <summary>
	/// Only on Android, iOS and the macOS editor and player does it wait until the end of the
	/// current frame and then re-run text correction over the scene. On other platforms it finishes
	/// at once.
	/// </summary>
	System.Collections.IEnumerator CorrectScene()
	{
		if(Application.platform == RuntimePlatform.Android || Application.platform == RuntimePlatform.IPhonePlayer ||
			Application.platform == RuntimePlatform.OSXEditor || Application.platform == RuntimePlatform.OSXPlayer)
		{
			// to fix not changing scene for main menu
			yield return new WaitForEndOfFrame();
			TextFormer.CorrectScene(true, true);			
		}
	}
	
	public static void ManagersResourcesCleanUp()
	{
		// Reading Instance means that calling this when no singleton exists creates one first.
		Instance.InteractiveParticlesManager.CleanUp();
		Instance.LocalizationManager.Cleanup();
		
		iTween.CleanUpTweens();
	}
	
	private void OnApplicationPause(bool pause)
	{
		// Ignored in the editor.
		if(Application.isEditor)
			return;
		
		// The pause UI is handled first, and progress is saved only on suspension. The keep-screen
		// timer restarts on both suspension and resume.
		ShowPause(pause);
		
		if(pause)
			Save();
		
		// restart keeping screen timer
		keepScreenTimer = 0;
		
		// The cross-promotion object is suspended or resumed only once it has been initialised.
		if(XpromoDemo.Initialized)
		{
			if(pause)
			{
				xpromo.Suspend();
			}
			else
			{
				xpromo.Resume();
			}
		}
	}
	
	private void ShowPause(bool pause)
	{
		if(pause)
		{
			suspendTime = Time.realtimeSinceStartup;
			
			if(Application.loadedLevel != 0 && !Application.loadedLevelName.Contains("MainMenu") && !Application.loadedLevelName.Contains("CutScene"))
			{
				// While a level is loading, the window is not shown; pauseDuringLoad makes
				// OnLevelLoaded show it once loading ends.
				if(LevelsManager.levelLoadingState == LevelsManager.LoadingState.LevelWillBeLoaded || 
						LevelsManager.levelLoadingState == LevelsManager.LoadingState.LevelPhysicallyLoading)
				{
					pauseDuringLoad = true;
					return;
				}
				
				ShowPauseWindow();
			}
		}
		else
		{
			// On resume nothing is shown while a purchase is pending or while the scene name
			// contains "CutScene".
			if(FreemiumManager.IsWaitingForPurchase)
			{
				// do nothing
			}
			else if(Application.loadedLevelName.Contains("CutScene"))
			{
				// do nothing
			}
			else
			{
				// The landing page is added only if none is held yet, no upsell screen exists and
				// the app was away for at least 60 seconds. For example, suspended at 100 s and
				// resumed at 170 s gives 70, so it is added.
				if(landingPage == null && UnityEngine.Object.FindObjectsOfType(typeof(XpromoUpsellScreen)).Length == 0 && Time.realtimeSinceStartup - suspendTime >= 60)
				{
					landingPage = gameObject.AddComponent<XpromoLandingPage>();
					landingPage.showActivity = false;
				}
				
				// Shows the pause window that was cached at suspension, if any.
				ShowPauseWindowDelayed();
			}
		}
	}
	
	void ShowPauseWindowDelayed()
	{
		// Acts only when a pause window is cached and not already visible. Time is frozen before
		// the windows manager is asked to show the window.
		if(wndObj != null && !Extensions.Window(wndObj).visible)
		{
			Time.timeScale = 0.0f;
			Instance.WindowsManager.ShowWindowDelayed(Extensions.Window(wndObj), null);
		}
	}
	
	private void ShowPauseWindow()
	{
		// An existing pause menu object is searched for by name first, and the prefab is loaded
		// only if none is found. The result is cached in wndObj and its text is corrected; this
		// method itself does not ask the windows manager to show it.
		if(wndObj == null)
		{
			wndObj = GameObject.Find("PauseMenuWindow");
		}
		
		Window wnd = null;
		if(wndObj == null)
		{
			wnd = StrategyVampiresWindowsMgrType.GetWindowFromPrefab("Prefabs/Interface/PauseMenuWindow");
		}
		else
		{
			wnd = wndObj.GetComponent<Window>();
		}
		
		if(wnd != null)
		{
			wndObj = wnd.gameObject;
			TextFormer.CorrectObjectRec(wndObj);
		}
	}
	
	public static void ShowActivityView()
	{
		ShowActivityView(true, true);
	}
	
	public static void ShowActivityView(bool showActivity, bool blockXPromo)
	{
		
		// Input is blocked only if the singleton already exists, so this call never creates it.
		// The progress circle appears only when showActivity is true.
		if(instance != null)
			Instance.InputManager.BlockInputManager = true;
		
		if(blockXPromo)
			XpromoDemo.BlockInput = true;
		
		if(showActivity)
			AndroidNativeAPI.showProgressCircle();
	}
	
	public static void HideActivityView()
	{
		HideActivityView(true, true);
	}
	
	public static void HideActivityView(bool unblockInput, bool unblockXPromo)
	{
		// Input and cross-promotion input are unblocked only when asked, but the progress circle
		// is hidden on every call.
		if(unblockInput && instance != null)
			Instance.InputManager.BlockInputManager = false;
		
		if(unblockXPromo)
			XpromoDemo.BlockInput = false;
		
		AndroidNativeAPI.hideProgressCircle();
	}
	
	void SendPushwooshTags()
	{
		// The tags describe the sales model, store, device class and, in freemium mode, the
		// purchase stage. "UpsellReached" is sent when the upsell was shown, and "Monetized" is
		// sent after it when the game is purchased.
		if(Settings.freemium) 
		{
			if(PlayerPrefs.HasKey("UpsellWasShown"))
			{
				PushNotificationsAndroid.SetStringTag("Stage","UpsellReached");
			}
			
			if(Instance.FreemiumManager.IsPurchased())
			{
				PushNotificationsAndroid.SetStringTag("Stage","Monetized");
			}
			
			PushNotificationsAndroid.SetStringTag("SalesModel","Freemium");
		}
		else
		{
			PushNotificationsAndroid.SetStringTag("SalesModel","Full");
		}
		
		PushNotificationsAndroid.SetStringTag("Store","Store names");
		
		if(Platformer.IsPhone)
		{
			PushNotificationsAndroid.SetStringTag("Subplatform","Phone");			
		}
		else
		{
			PushNotificationsAndroid.SetStringTag("Subplatform","Tablet");	
		}
	}
	
	public static void Quit()
	{
		// The flag is raised before Application.Quit so it is already set while the application
		// shuts down.
		ApplicationIsExiting = true;
		Application.Quit();
	}
	
	public static void ResetKeepScreenTimer()
	{
		keepScreenTimer = 0;
	}
	
	private void Update()
	{
		if(monitorScreen)
		{
		// Counts milliseconds of unscaled time, so the timer keeps running while Time.timeScale is
		// 0 on the pause menu.
		keepScreenTimer += Time.unscaledDeltaTime * 1000;
		
		// The screen is kept on until 120,000 ms pass without a reset, for example two minutes
		// with no pause, no resume and no ResetKeepScreenTimer call. After that the system setting
		// applies again.
		bool keepScreen = (keepScreenTimer < keepScreenTimeout);
		
		if(keepScreen)
		{
			Screen.sleepTimeout = SleepTimeout.NeverSleep;
		}
		else
		{
			Screen.sleepTimeout = SleepTimeout.SystemSetting;
		}
		}
	}
	////////////////////////////////////
	// Access Singleton from Globals
	
	public static GlobalsBridgeImpl Instance
	{
		get
		{			
			// Built lazily. Outside edit mode, the "Globals" object is found or created and given
			// a bridge component, whose Awake then runs CoreInit. globals is assigned before the
			// component is added, so Awake sees this object as the singleton's root and keeps it.
			if(instance == null)
			{
				instance = new GlobalsBridgeImpl();
				// In edit mode outside play, only the plain object is made, with no root and no
				// component.
				if(!Application.isEditor || Application.isPlaying)
				{
					GameObject globals = GameObject.Find("Globals");
					
					if(globals == null)
						globals = new GameObject("Globals");
					
					instance.globals = globals;
					
					if(globals.GetComponent<GlobalsBridge>() == null)
						globals.AddComponent<GlobalsBridge>();
				}
			}
		   
			return instance;
		}
	    set
		{
			// Only assigning null has an effect: the managers are reset, and the next read builds
			// a new singleton. Any other value is ignored.
			if((instance != null) && (value == null))
			{
				instance.Reset();
				instance = null;
			}
		}
	}
	
	public static void CreateGlobals()
	{
		// Creates the Globals object with a bridge only when none exists; the bridge's Awake then
		// sets up the singleton.
		GameObject globals = GameObject.Find("Globals");
		
		if(globals == null)
		{
			globals = new GameObject("Globals");

			if(globals.GetComponent<GlobalsBridge>() == null)
				globals.AddComponent<GlobalsBridge>();		
		}
	}
	
	public static void DestroyGlobals()
	{
		// Does nothing if no Globals object is found. Otherwise it resets the managers through
		// Instance, destroys the object immediately and clears the singleton.
		GameObject globals = GameObject.Find("Globals");
		
		if(globals != null)
		{
			GlobalsBridge.Instance.Reset();
			DestroyImmediate(globals);
			instance = null;
		}
	}
}
