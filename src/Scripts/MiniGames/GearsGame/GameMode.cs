using HintSettings;

// Mini-game names for the game modes: both help modes are the normal (casual) one.
public static class GameMode {
	public const TYPE_OF_GAME Easy = TYPE_OF_GAME.NORMAL;
	public const TYPE_OF_GAME Adult = TYPE_OF_GAME.NORMAL;
}
