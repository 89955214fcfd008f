using HintSettings;

// Hint recharge times of both game modes; the current mode is the current player's save.gameModeType.
public class HintSettingsManager {
	public class HintTime {
		public float DownTime;
		public float UpTime;

		public HintTime(float downTime, float upTime) {
			DownTime = downTime;
			UpTime = upTime;
		}
	}

	public class HintModeSettings {
		public HintTime NORMAL;
		public HintTime ADVANCE;

		public HintModeSettings(HintTime normal, HintTime advance) {
			NORMAL = normal;
			ADVANCE = advance;
		}

		public HintTime CURRENT {
			get { return HintSettingsManager.Instance.CurrentType == TYPE_OF_GAME.ADVANCE ? ADVANCE : NORMAL; }
		}
	}

	private static HintSettingsManager instance = null;
	public static HintSettingsManager Instance {
		get {
			if (instance == null) {
				instance = new HintSettingsManager();
			}
			return instance;
		}
	}

	// location hint: drains over DownTime after use, then fills over UpTime
	public HintModeSettings simpleHint = new HintModeSettings(new HintTime(30.0f, 1.0f), new HintTime(60.0f, 1.0f));
	// mini-game hint: charges over UpTime, drains over DownTime when used
	public HintModeSettings mgHint = new HintModeSettings(new HintTime(1.0f, 30.0f), new HintTime(1.0f, 60.0f));

	private TYPE_OF_GAME noPlayerType = TYPE_OF_GAME.NORMAL;

	public TYPE_OF_GAME CurrentType {
		get {
			SaveGame save = CurrentSave();
			return save != null ? save.gameModeType : noPlayerType;
		}
		set {
			SaveGame save = CurrentSave();
			if (save != null) {
				save.gameModeType = value;
			}
			else {
				noPlayerType = value;
			}
		}
	}

	private static SaveGame CurrentSave() {
		PlayersManager manager = GlobalsBridge.Instance.PlayersManager;
		if (manager == null || manager.Players == null) {
			return null;
		}
		PlayersManager.Player player = manager.Players.CurrentPlayer;
		return player != null ? player.save : null;
	}
}
