/// <summary>
/// A back-button node that handles the device's back button (Escape) itself.
/// </summary>
public interface ISimulateBackButton
{
	void SimulateBackButton();
}
