/*
 * On start, treats the GUIText's current text as a localization ID and replaces it with the
 * translated text, then applies the linked style's size, font style and, when loaded, its font.
 */
using UnityEngine;

public class LocalizedTextObj : MonoBehaviour
{
	void Start()
	{
		LocalizedString loc = GlobalsBridge.Instance.LocalizationManager.CurLocalization.GetItem(guiText.text) as LocalizedString;
		if (loc != null)
		{
			guiText.text = loc.text;
			LocalizedStyle btnStyle = GlobalsBridge.Instance.LocalizationManager.CurLocalization.GetItem(loc.styleID) as LocalizedStyle;
			if (btnStyle != null)
			{
				LocalizedFont locFont = btnStyle.LocFont;
				if (locFont != null && locFont.font != null)
				{
					guiText.font = locFont.font;
				}
				guiText.fontSize = btnStyle.size;
				guiText.fontStyle = btnStyle.fontStyle;
			}
		}
	}
}
