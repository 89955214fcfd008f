/// <summary>
/// While enabled, the inventory may not be used in a hidden-object scene.
/// The inventory panel lifts it when its interface is enabled.
/// </summary>
public static class HOInventoryBlocker
{
    public static bool IsEnabled { get; set; }
}
