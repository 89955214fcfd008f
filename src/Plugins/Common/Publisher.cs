/// <summary>
/// Lazily reports which publisher build is configured: the first read of IsBFG or IsG5 calls Init,
/// which compares Settings.publisher with two PublisherType values once and caches both flags.
/// </summary>
public static class Publisher
{
    static private bool isBFG;
    static private bool isG5;
    private static bool init = false;

    public static bool IsBFG {
        get {
            if( init == false ) {
                Init();
            }
            return isBFG;
        }
    }

    public static bool IsG5 {
        get {
            if( init == false ) {
                Init();
            }
            return isG5;
        }
    }

    private static void Init() {
        isG5 = Settings.publisher == DataPathProvider.PublisherType.G5;
        isBFG = Settings.publisher == DataPathProvider.PublisherType.BigFishGames;
        init = true;
    }
}
