using HintSettings;

// Mini-game names for the game modes in which the mini-game shows its hint objects: the normal (casual) one.
public static class GameModeType
{
    public const TYPE_OF_GAME GameModeBigZoomed = TYPE_OF_GAME.NORMAL;
    public const TYPE_OF_GAME Single = TYPE_OF_GAME.NORMAL;
}
