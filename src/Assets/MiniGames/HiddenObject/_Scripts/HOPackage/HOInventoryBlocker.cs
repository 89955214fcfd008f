/// <summary>
/// The hidden-object scene's hold on the inventory. The inventory panel clears it when its interface is enabled; no line
/// of the game sets or reads it otherwise (a hidden-object scene shows its own interface state, without the panel).
/// </summary>
public static class HOInventoryBlocker
{
    public static bool IsEnabled { get; set; }
}
