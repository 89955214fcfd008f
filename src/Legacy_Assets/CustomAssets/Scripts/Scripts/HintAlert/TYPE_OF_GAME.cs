namespace HintSettings {
	// The player's game mode, kept in SaveGame.gameModeType: NORMAL (casual) or ADVANCE (expert).
	public enum TYPE_OF_GAME {
		NORMAL = 0,
		ADVANCE = 1
	}
}
