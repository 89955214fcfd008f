/*
 * Holds one game's saved progress: puzzle and location counters, flags and codes, hint and
 * tutorial state, trigger, hidden-object, inventory, mini-game and achievement dictionaries, and
 * the game settings. The parameterless constructor leaves every dictionary empty, while the bool
 * constructor fills _Inventory with a fixed catalogue of items. Deserialized relinks each
 * _InventoryObjects entry to the _Inventory record stored under its name, so the two dictionaries
 * must agree on names. ApplySettings forwards gameSettings into effect.
 */
using System;
using System.Collections.Generic;

public class SaveGame : IDeserialized 
{
	public int MGPuzzleActivePiecesCount; //NSNumber
	public int MGStonesActivePolyhedralsCount; //NSNumber
	public int CemeteryGravePiecesOfHelmet; //NSNumber
	public int BogSpiderNestsCount; //NSNumber
	public bool BogCrochetInstalled; //NSNumber
	public int DarkForestNestsData; //NSNumber
	/// <summary>
	/// Starts as four zeros.
	/// </summary>
	public int[] DarkForestRightWay = new int[4]; //NSArray
	public bool OutDoorsLockWindowPin; //NSNumber
	public bool OutDoorsLockWindowScrewdriver; //NSNumber
	public bool CenterStreetLockWindowPin; //NSNumber
	public bool CenterStreetLockWindowCorkcrew; //NSNumber
	public bool BogLockWindowArbalet; //NSNumber
	public bool BogLockWindowAmmo; //NSNumber
	public int MGBatCatcherBatCount; //NSNumber
	/// <summary>
	/// Ammo starts at 20, while every other counter here starts at 0.
	/// </summary>
	public int MGBatCatcherAmmoCount = 20; //NSNumber
	public int JournalCountOfOpenNotes; //NSNumber
	public int JournalCurrentTurn; //NSNumber
	public int CountOfBulletsToGarlicShootGame;	//NSNumber
	/// <summary>
	/// Starts empty rather than null, as do the hint aim path and location below.
	/// </summary>
	public string SittingRoomSecretCode = String.Empty; //NSString
	public int curLevelID; //NSNumber
	
	public TutorialMessage.Phases tutorialCurPhase = TutorialMessage.Phases.None;
	
	/// <summary>
	/// Defaults to "Prison" on a fresh save.
	/// </summary>
	public string hintCurrentStage = "Prison"; //NSString
	public string hintCurrentAimPath = String.Empty; //NSString
	public string hintCurrentAimLocation = String.Empty; //NSString
	
	/// <summary>
	/// Starts as four false entries.
	/// </summary>
	public bool[] rateItDialogLaterPressed = new bool[4]; //NSArray
	public HintSettings.TYPE_OF_GAME gameModeType; //NSNumber
	public bool isTutorialActive; //NSNumber
	
	
	/// <summary>
	/// These two keep their initial false and true unless other code assigns them. DoNotSerialize
	/// sets them apart from the saved fields.
	/// </summary>
	[DoNotSerialize] public bool TAP_TO_HINT_FALSE = false;
	[DoNotSerialize] public bool TAP_TO_HINT_TRUE = true;
	
	// store instance of dictionary
	public Dictionary<string, TriggerManager.TriggerState> _Triggers = 
		new Dictionary<string, TriggerManager.TriggerState>();
	
	//NSDictionary<NSString, NSArray<NSNumber>>
	public Dictionary<string, List<HiddenObject.HiddenObjectInfo>> _HiddenObjectsOnLevel = 
		new Dictionary<string, List<HiddenObject.HiddenObjectInfo>>();
	
	//NSDictionary<NSString, InternalInventoryInfo>)InventoryObjects
	public Dictionary<string, InventoryPanel.InternalInventoryInfo> _InventoryObjects = 
		new Dictionary<string, InventoryPanel.InternalInventoryInfo>();
	//NSDictionary<NSString, InventoryInfo>
	public Dictionary<string, InventoryPanel.InventoryInfo> _Inventory = 
		new Dictionary<string, InventoryPanel.InventoryInfo>();
	//NSDictionary<NSString, NSData>
	public Dictionary<string, string> MGSerializedData = new Dictionary<string, string>();
	
	//NSDictionary<NSString, bool>
	public Dictionary<string, bool> AchievementsHO = new Dictionary<string, bool>();
	/// <summary>
	/// The three achievement dictionaries start empty and are keyed by string.
	/// </summary>
	public Dictionary<string, bool> AchievementsMG = new Dictionary<string, bool>();
	public Dictionary<string, bool> Achievements = new Dictionary<string, bool>();
	
	/// <summary>
	/// Each wrapper hands out and replaces the very dictionary held by its public field, without
	/// copying. Only the wrapper carries DoNotSerialize; the field does not. Assigning null leaves
	/// the field null.
	/// </summary>
	[DoNotSerialize]
	public Dictionary<string, TriggerManager.TriggerState> Triggers 
	{
		get { 
			return _Triggers;
		} 
		set { 
			_Triggers = value;
		} 
	}

	[DoNotSerialize]
	public Dictionary<string, List<HiddenObject.HiddenObjectInfo>> HiddenObjectsOnLevel 
	{
		get { 
			return _HiddenObjectsOnLevel; 
		} 
		set { 
			_HiddenObjectsOnLevel = value; 
		}
	}

	[DoNotSerialize]
	public Dictionary<string, InventoryPanel.InternalInventoryInfo> InventoryObjects 
	{
		get { 
			return _InventoryObjects;		
		} 
		set { 
			_InventoryObjects = value;
		} 
	}

	/// <summary>
	/// A null assigned here, or to InventoryObjects, makes Deserialized throw when it reads the
	/// dictionary.
	/// </summary>
	[DoNotSerialize]
	public Dictionary<string, InventoryPanel.InventoryInfo> Inventory 
	{
		get { 
			return _Inventory; 
		} 
		set { 
			_Inventory = value;
		}
	}
	
	/// <summary>
	/// Each save owns its own Settings instance, which ApplySettings forwards to.
	/// </summary>
	public Settings gameSettings = new Settings ();
	
	/// <summary>
	/// Leaves _Inventory empty; the catalogue below is filled only by the other constructor.
	/// </summary>
	public SaveGame ()
	{
		
	}
	
	/// <summary>
	/// The value of ManualCreation is never read, so passing false still builds the full catalogue.
	/// </summary>
	public SaveGame (bool ManualCreation)
	{
		InitInventoryItems ();
	}
	
	private void InitInventoryItems ()
	{
		// Clearing first makes a repeat call rebuild the catalogue instead of failing.
		// Dictionary.Add throws ArgumentException on a repeated key, so each key below must stay
		// unique. Every key repeats the entry's first argument.
		this._Inventory.Clear ();
		// Across the 85 entries, most have 1 as the fourth argument, true as the fifth, and an
		// empty sixth with 0 as the seventh. The exceptions are marked where they begin.
		this._Inventory.Add("Amber", new InventoryPanel.InventoryInfo("Amber", "I_Amber", 1, 1, true, string.Empty, 0));
		this._Inventory.Add("Ammo", new InventoryPanel.InventoryInfo("Ammo", "I_Cartridges", 1, 1, true, string.Empty, 0));
		// The only entry whose sixth argument names the entry itself, and the only non-empty sixth
		// paired with a seventh of 0. Its fourth argument is 5.
		this._Inventory.Add("Ampula_uncompleted", new InventoryPanel.InventoryInfo("Ampula_uncompleted", "I_BottleWithBlood", 1, 5, false, "Ampula_uncompleted", 0));
		this._Inventory.Add("Amulet", new InventoryPanel.InventoryInfo("Amulet", "I_Amulet", 1, 1, true, string.Empty, 0));
		this._Inventory.Add("Apple", new InventoryPanel.InventoryInfo("Apple", "I_Apple", 1, 1, true, string.Empty, 0));
		this._Inventory.Add("Arbalet_uncompleted", new InventoryPanel.InventoryInfo("Arbalet_uncompleted", "I_Crossbow", 1, 1, true, string.Empty, 0));
		this._Inventory.Add("Axe", new InventoryPanel.InventoryInfo("Axe", "I_Axe", 1, 1, true, string.Empty, 0));
		this._Inventory.Add("Bat", new InventoryPanel.InventoryInfo("Bat", "I_Bat", 1, 1, true, string.Empty, 0));
		this._Inventory.Add("Battaries", new InventoryPanel.InventoryInfo("Battaries", "I_Batteries", 1, 1, true, string.Empty, 0));
		this._Inventory.Add("Book", new InventoryPanel.InventoryInfo("Book", "I_Book", 1, 1, true, string.Empty, 0));
		// Where the sixth argument names another entry (Garrot, Hook, Reel, Battaries, Rasp,
		// Prism, ScoopOfShovel, Scarf), the seventh is 1. Each of those names is also a key here,
		// so renaming a key means updating these references too.
		this._Inventory.Add("Branch", new InventoryPanel.InventoryInfo("Branch", "I_Branch", 1, 1, false, "Garrot", 1));
		this._Inventory.Add("Brick", new InventoryPanel.InventoryInfo("Brick", "I_Brick", 1, 1, true, string.Empty, 0));
		// Insertion order has no effect on dictionary lookups, so this entry's place among the B
		// items is harmless.
		this._Inventory.Add("PuffBrush", new InventoryPanel.InventoryInfo("PuffBrush", "I_PowderBrush", 1, 1, true, string.Empty, 0));
		this._Inventory.Add("Bullets", new InventoryPanel.InventoryInfo("Bullets", "I_Bullets", 1, 1, true, string.Empty, 0));
		this._Inventory.Add("Button", new InventoryPanel.InventoryInfo("Button", "I_Button", 1, 1, true, string.Empty, 0));
		this._Inventory.Add("CarKeys", new InventoryPanel.InventoryInfo("CarKeys", "I_CarKeys", 1, 1, true, string.Empty, 0));
		this._Inventory.Add("Carrot", new InventoryPanel.InventoryInfo("Carrot", "I_Carrot", 1, 1, true, string.Empty, 0));
		this._Inventory.Add("Catapult", new InventoryPanel.InventoryInfo("Catapult", "I_Catapult", 1, 1, true, string.Empty, 0));
		this._Inventory.Add("Coin", new InventoryPanel.InventoryInfo("Coin", "I_Coin", 1, 1, true, string.Empty, 0));
		this._Inventory.Add("Comb", new InventoryPanel.InventoryInfo("Comb", "I_Comb", 1, 1, true, string.Empty, 0));
		this._Inventory.Add("Corkscrew", new InventoryPanel.InventoryInfo("Corkscrew", "I_Corkscrew", 1, 1, true, string.Empty, 0));
		this._Inventory.Add("Crochet", new InventoryPanel.InventoryInfo("Crochet", "I_Crochet", 1, 1, true, string.Empty, 0));
		this._Inventory.Add("Door", new InventoryPanel.InventoryInfo("Door", "I_Door", 1, 1, true, string.Empty, 0));
		// FilmLamp and Lamp share the second argument "I_Lamp", and Pin and WheelPin share
		// "I_Needle", so the second argument need not be unique.
		this._Inventory.Add("FilmLamp", new InventoryPanel.InventoryInfo("FilmLamp", "I_Lamp", 1, 1, true, string.Empty, 0));
		this._Inventory.Add("FilmObjective", new InventoryPanel.InventoryInfo("FilmObjective", "I_FilmObjective", 1, 1, true, string.Empty, 0));
		this._Inventory.Add("FilmStrip", new InventoryPanel.InventoryInfo("FilmStrip", "I_FilmStrip", 1, 1, true, string.Empty, 0));
		this._Inventory.Add("FishingRod", new InventoryPanel.InventoryInfo("FishingRod", "I_FishingRod", 1, 1, true, string.Empty, 0));
		this._Inventory.Add("FishingRodReel_uncompleted", new InventoryPanel.InventoryInfo("FishingRodReel_uncompleted", "I_FishingRodReelUncompleted", 1, 1, false, "Hook", 1));
		this._Inventory.Add("FishingRod_uncompleted", new InventoryPanel.InventoryInfo("FishingRod_uncompleted", "I_FishingRodUncompleted", 1, 1, false, "Reel", 1));
		this._Inventory.Add("FlashLight", new InventoryPanel.InventoryInfo("FlashLight", "I_Flashlight", 1, 1, true, string.Empty, 0));
		this._Inventory.Add("FlashLight_uncompleted", new InventoryPanel.InventoryInfo("FlashLight_uncompleted", "I_FlashlightUncompleted", 1, 1, false, "Battaries", 1));
		this._Inventory.Add("Gaff", new InventoryPanel.InventoryInfo("Gaff", "I_Gaff", 1, 1, true, string.Empty, 0));
		this._Inventory.Add("Garrot", new InventoryPanel.InventoryInfo("Garrot", "I_Garrot", 1, 1, true, string.Empty, 0));
		this._Inventory.Add("Gear", new InventoryPanel.InventoryInfo("Gear", "I_Gear", 1, 1, true, string.Empty, 0));
		this._Inventory.Add("Grip", new InventoryPanel.InventoryInfo("Grip", "I_Grip", 1, 1, true, string.Empty, 0));
		this._Inventory.Add("Hacksaw", new InventoryPanel.InventoryInfo("Hacksaw", "I_Saw", 1, 1, true, string.Empty, 0));
		this._Inventory.Add("Hacksaw_uncompleted", new InventoryPanel.InventoryInfo("Hacksaw_uncompleted", "I_SawUncompleted", 1, 1, false, "Rasp", 1));
		this._Inventory.Add("Herbarium", new InventoryPanel.InventoryInfo("Herbarium", "I_Herbarium", 1, 1, true, string.Empty, 0));
		// Besides this 6 and the 5 above, the fourth argument exceeds 1 only for MapPiece (2),
		// PieceOfGlass (3), PieceOfHelmet (6), Polyhedral (3) and SpiderNest (5).
		this._Inventory.Add("HiddenSymbol", new InventoryPanel.InventoryInfo("HiddenSymbol", "I_HiddenSymbol", 1, 6, true, string.Empty, 0));
		this._Inventory.Add("Hook", new InventoryPanel.InventoryInfo("Hook", "I_Hook", 1, 1, true, string.Empty, 0));
		this._Inventory.Add("Key", new InventoryPanel.InventoryInfo("Key", "I_Key", 1, 1, true, string.Empty, 0));
		this._Inventory.Add("Knife", new InventoryPanel.InventoryInfo("Knife", "I_Knife", 1, 1, true, string.Empty, 0));
		this._Inventory.Add("Lamp", new InventoryPanel.InventoryInfo("Lamp", "I_Lamp", 1, 1, true, string.Empty, 0));
		this._Inventory.Add("Lighter", new InventoryPanel.InventoryInfo("Lighter", "I_Lighter", 1, 1, true, string.Empty, 0));
		this._Inventory.Add("Machete", new InventoryPanel.InventoryInfo("Machete", "I_Machete", 1, 1, true, string.Empty, 0));
		// Map, Monocle and NoteWithSittingRoomCode take false as the fifth argument with an empty
		// sixth. The other false entries all name an item in the sixth.
		this._Inventory.Add("Map", new InventoryPanel.InventoryInfo("Map", "I_Map", 1, 1, false, string.Empty, 0));
		this._Inventory.Add("MapPiece", new InventoryPanel.InventoryInfo("MapPiece", "I_MapPiece", 1, 2, true, string.Empty, 0));
		this._Inventory.Add("Monocle", new InventoryPanel.InventoryInfo("Monocle", "I_Monocle", 1, 1, false, string.Empty, 0));
		this._Inventory.Add("Monocle_uncompleted", new InventoryPanel.InventoryInfo("Monocle_uncompleted", "I_MonocleUncompleted", 1, 1, false, "Prism", 1));
		this._Inventory.Add("MonumentPlate", new InventoryPanel.InventoryInfo("MonumentPlate", "I_Plate", 1, 1, true, string.Empty, 0));
		this._Inventory.Add("NoteWithSittingRoomCode", new InventoryPanel.InventoryInfo("NoteWithSittingRoomCode", "I_ScrollWithACode", 1, 1, false, string.Empty, 0));
		this._Inventory.Add("Oiler", new InventoryPanel.InventoryInfo("Oiler", "I_Oilcan", 1, 1, true, string.Empty, 0));
		this._Inventory.Add("Paddle", new InventoryPanel.InventoryInfo("Paddle", "I_Paddle", 1, 1, true, string.Empty, 0));
		this._Inventory.Add("PhoneNumber", new InventoryPanel.InventoryInfo("PhoneNumber", "I_PhoneNote", 1, 1, true, string.Empty, 0));
		this._Inventory.Add("Pick", new InventoryPanel.InventoryInfo("Pick", "I_Pick", 1, 1, true, string.Empty, 0));
		this._Inventory.Add("PieceOfGlass", new InventoryPanel.InventoryInfo("PieceOfGlass", "I_PieceOfGlass", 1, 3, true, string.Empty, 0));
		this._Inventory.Add("PieceOfHelmet", new InventoryPanel.InventoryInfo("PieceOfHelmet", "I_PieceOfTheHelmet", 1, 6, true, string.Empty, 0));
		this._Inventory.Add("Pin", new InventoryPanel.InventoryInfo("Pin", "I_Needle", 1, 1, true, string.Empty, 0));
		this._Inventory.Add("Pipe", new InventoryPanel.InventoryInfo("Pipe", "I_Pipe", 1, 1, true, string.Empty, 0));
		this._Inventory.Add("Pliers", new InventoryPanel.InventoryInfo("Pliers", "I_Pliers", 1, 1, true, string.Empty, 0));
		this._Inventory.Add("Polyhedral", new InventoryPanel.InventoryInfo("Polyhedral", "I_MagicStone", 1, 3, true, string.Empty, 0));
		this._Inventory.Add("PotionBottle", new InventoryPanel.InventoryInfo("PotionBottle", "I_PotionBottle", 1, 1, true, string.Empty, 0));
		this._Inventory.Add("Prism", new InventoryPanel.InventoryInfo("Prism", "I_Prism", 1, 1, true, string.Empty, 0));
		this._Inventory.Add("ProjectorScheme", new InventoryPanel.InventoryInfo("ProjectorScheme", "I_ProjectScheme", 1, 1, true, string.Empty, 0));
		this._Inventory.Add("PuffBox", new InventoryPanel.InventoryInfo("PuffBox", "I_Powder", 1, 1, true, string.Empty, 0));
		this._Inventory.Add("Rasp", new InventoryPanel.InventoryInfo("Rasp", "I_File", 1, 1, true, string.Empty, 0));
		this._Inventory.Add("Reel", new InventoryPanel.InventoryInfo("Reel", "I_Reel", 1, 1, true, string.Empty, 0));
		this._Inventory.Add("Scarf", new InventoryPanel.InventoryInfo("Scarf", "I_Scarf", 1, 1, true, string.Empty, 0));
		this._Inventory.Add("Scoop", new InventoryPanel.InventoryInfo("Scoop", "I_Scoop", 1, 1, true, string.Empty, 0));
		this._Inventory.Add("ScoopOfShovel", new InventoryPanel.InventoryInfo("ScoopOfShovel", "I_ShovelBlade", 1, 1, true, string.Empty, 0));
		this._Inventory.Add("Screwdriver", new InventoryPanel.InventoryInfo("Screwdriver", "I_Screwdriver", 1, 1, true, string.Empty, 0));
		this._Inventory.Add("SecurityKey", new InventoryPanel.InventoryInfo("SecurityKey", "I_SecurityKey", 1, 1, true, string.Empty, 0));
		// Shovel and Spear both name ScoopOfShovel with a seventh of 1, but Shovel takes true as
		// the fifth argument and Spear false.
		this._Inventory.Add("Shovel", new InventoryPanel.InventoryInfo("Shovel", "I_Shovel", 1, 1, true, "ScoopOfShovel", 1));
		this._Inventory.Add("Spear", new InventoryPanel.InventoryInfo("Spear", "I_Spear", 1, 1, false, "ScoopOfShovel", 1));
		this._Inventory.Add("SpiderNest", new InventoryPanel.InventoryInfo("SpiderNest", "I_SpiderNest", 1, 5, true, string.Empty, 0));
		this._Inventory.Add("SpiritBoard", new InventoryPanel.InventoryInfo("SpiritBoard", "I_SpiritBoard", 1, 1, true, string.Empty, 0));
		this._Inventory.Add("SpiritSphere", new InventoryPanel.InventoryInfo("SpiritSphere", "I_SpiritSphere", 1, 1, true, string.Empty, 0));
		this._Inventory.Add("Torch", new InventoryPanel.InventoryInfo("Torch", "I_Torch", 1, 1, true, string.Empty, 0));
		this._Inventory.Add("TorchLight", new InventoryPanel.InventoryInfo("TorchLight", "I_TorchLight", 1, 1, true, string.Empty, 0));
		this._Inventory.Add("TorchStick_uncompleted", new InventoryPanel.InventoryInfo("TorchStick_uncompleted", "I_TorchStick", 1, 1, false, "Scarf", 1));
		this._Inventory.Add("Valve", new InventoryPanel.InventoryInfo("Valve", "I_Valve", 1, 1, true, string.Empty, 0));
		this._Inventory.Add("WalkingStick", new InventoryPanel.InventoryInfo("WalkingStick", "I_WalkingStick", 1, 1, true, string.Empty, 0));
		this._Inventory.Add("WheelPin", new InventoryPanel.InventoryInfo("WheelPin", "I_Needle", 1, 1, true, string.Empty, 0));
		this._Inventory.Add("Wire", new InventoryPanel.InventoryInfo("Wire", "I_Nail", 1, 1, true, string.Empty, 0));
		this._Inventory.Add("Wrench", new InventoryPanel.InventoryInfo("Wrench", "I_Wrench", 1, 1, true, string.Empty, 0));
	}
	
	public void ApplySettings ()
	{
		// Forwards to the settings object; nothing in the save itself changes.
		this.gameSettings.Apply ();
	}
	
	public void Deserialized ()
	{
		// Each value gets a member reassigned while the dictionary itself is untouched, so the
		// enumeration stays valid. Such an assignment on the foreach variable compiles only for a
		// reference type, so each change lands on the stored object. A name missing from
		// _Inventory throws KeyNotFoundException, which leaves the entries already visited
		// relinked and the rest untouched.
		foreach (InventoryPanel.InternalInventoryInfo ccInfo in 
		         this._InventoryObjects.Values) {
			ccInfo.info = this._Inventory [ccInfo.name];
		}
	}
}
