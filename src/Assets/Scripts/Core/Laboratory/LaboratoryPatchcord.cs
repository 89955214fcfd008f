using UnityEngine;

/// <summary>
/// Script for pathcord object on the Laboratory scene.
/// </summary>
public class LaboratoryPatchcord : MonoBehaviour {
    /// <summary>
    /// A window where patchcord is placed.
    /// </summary>
    public Window closeWindow;

    /// <summary>
    /// Sprite of the not connected patchcord.
    /// </summary>
    public GameObject firstSprite;

    /// <summary>
    /// Sprite of the connected patchcord.
    /// </summary>
    public GameObject secondSprite;

    /// <summary>
    /// Sprite of the mini (not connected) object.
    /// </summary>
    public GameObject miniOff;

    /// <summary>
    /// Sprite of the mini (connected) object.
    /// </summary>
    public GameObject miniOn;

    public LaboratoryScript laboratoryScript;

    DeviceInput deviceInput;

    /// <summary>
    /// Instance of the <see cref="LaboratoryPatchcord"/>.
    /// </summary>
    public static LaboratoryPatchcord instance = null;

    /// <summary>
    /// Sets <c>instance</c> to this and initializates the sprite, gets a <see cref="DeviceInput"/> object and send it some events.
    /// </summary>
    void Start() {
        // The static instance points to the most recently started patchcord; a second one in the
        // scene replaces it.
        instance = this;
        firstSprite.WhiteSprite();
        // The connected sprite starts hidden and only OnUp fades it in.
        secondSprite.TransparentSprite();

        deviceInput = this.gameObject.IsHereDeviceInput();
        deviceInput.OnUp += OnUp;
    }

    /// <summary>
    /// Flips sprites, sets the Patchcord trigger and invokes the <see cref="CloseWindow"/>.
    /// </summary>
    /// <param name="go">Go.</param>
    void OnUp(GameObject go) {
        // Crossfades both the large and the mini sprites over one second.
        iTween.ColorTo(firstSprite, Color.clear, 1.0f);
        iTween.ColorTo(secondSprite, Color.white, 1.0f);

        iTween.ColorTo(miniOff, Color.clear, 1.0f);
        iTween.ColorTo(miniOn, Color.white, 1.0f);

        // The trigger is set at once, before the fade ends.
        TriggerVerificator.SetTriggerTrue("Laboratory_PatchcordDone");

        // Invoked by name one second later so the crossfade ends before the window is removed;
        // renaming CloseWindow breaks this without a compile error.
        Invoke("CloseWindow", 1);
    }

    /// <summary>
    /// Closes the <see cref="closeWindow"/>.
    /// </summary>
    void CloseWindow() {
        GlobalsBridge.Instance.WindowsManager.RemoveWindow(closeWindow, 1.0f, true);
    }
}
