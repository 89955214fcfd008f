/*
 * Popup that fills its title with the localized app name and sends its two buttons' clicks to
 * FreemiumManager. The root's AButton acts as the rate button, and either click removes the popup
 * window.
 */
using UnityEngine;

/// <summary>
/// Оценивалка
/// </summary>
public class RateItDialog : MonoBehaviour
{
    public tk2dTextMesh titleText;
    public GameObject laterButton;

    void Start()
    {
        string title = LocalizationStringMounter.GetRightName("G_RateTitle");

        // The localized title is a format string. Its placeholder receives the localized app name.
        title = string.Format(title, LocalizationStringMounter.GetRightName("G_AppName"));

        titleText.text = title;
        titleText.maxChars = title.Length;
        titleText.Commit();

        if (this.GetComponent<AButton>() != null)
            this.GetComponent<AButton>().OnButtonClicked += OnRateButtonClicked;

        if (laterButton.GetComponent<AButton>() != null)
            laterButton.GetComponent<AButton>().OnButtonClicked += OnLaterButtonClicked;
    }

    #region Reactions
    void OnRateButtonClicked(GameObject sender)
    {
        GlobalsBridge.Instance.FreemiumManager.OnRateButtonClicked();
        // Either button closes the popup, using the name of the window that owns this object.
        GlobalsBridge.Instance.WindowsManager.RemovePopUpWindow(this.gameObject.Window().name, WindowAppearance.currentPopupRemovingTime);
    }

    void OnLaterButtonClicked(GameObject sender)
    {
        GlobalsBridge.Instance.FreemiumManager.OnLaterButtonClicked();
        GlobalsBridge.Instance.WindowsManager.RemovePopUpWindow(this.gameObject.Window().name, WindowAppearance.currentPopupRemovingTime);
    }
    #endregion
}
