/*
 * Fills the tk2dTextMesh on this object with the current localization's string for
 * LocalizationString and applies the font of the style that the string names. Init looks up the
 * string, then the style, then the font. It stops silently when there is no localization or no
 * key, and logs an error when the style or font is missing. GetRightName is a static lookup that
 * returns only the text.
 */
using UnityEngine;
// это класс, который просто берет строку по индексу и отправляет в tk2dTextMesh
public class LocalizationStringMounter : MonoBehaviour
{
  [HideInInspector]
	public GameObject templateText;
  [HideInInspector]
  public tk2dTextMesh textMesh;
  
  public string LocalizationString = string.Empty;

  public virtual void Start()
  {
    Init();
  }

  public virtual void Init()
  {
    textMesh = GetComponent<tk2dTextMesh>();
    if (GlobalsBridge.Instance.LocalizationManager.CurLocalization == null || string.IsNullOrEmpty(LocalizationString))
      return;

    LocalizedString lstring = GlobalsBridge.Instance.LocalizationManager.CurLocalization.GetItem(LocalizationString) as LocalizedString;
    if (lstring != null)
    {
		Localizedtk2dStyle style = GlobalsBridge.Instance.LocalizationManager.CurLocalization.GetItem(lstring.styleID) as Localizedtk2dStyle;
		if (style != null)
		{
			tk2dFont font = style.LocFont.LoadFont();
			if (font == null)
			{
				Debug.LogError("Cant load font " + style.fontName);
				return;
			}
			textMesh.text = lstring.text;
			// Allows one character beyond the text, so a 12-character string gets maxChars 13.
			textMesh.maxChars = textMesh.text.Length + 1;		
			textMesh.font = font.data;

			textMesh.MakePixelPerfect();
			textMesh.Commit();
			
			// A TextButton on the same object gets its collider updated after the text and font
			// change.
			if(textMesh.gameObject.GetComponent<TextButton>() != null) {
				textMesh.gameObject.GetComponent<TextButton>().UpdateCollider();
			}
		}
		else
			Debug.LogError("Cant load style " + lstring.styleID);
    }
  }
  
  public static string GetRightName(string LocalizationString)
  {
    if (GlobalsBridge.Instance.LocalizationManager.CurLocalization == null)
      return string.Empty;
    LocalizedString lstring = GlobalsBridge.Instance.LocalizationManager.CurLocalization.GetItem<LocalizedString>(LocalizationString);
    if (lstring == null)
    {
      Debug.LogError("Not found: " + LocalizationString);
      // A missing key yields an empty string, not null, after the error is logged.
      lstring = new LocalizedString(string.Empty, string.Empty);
    }
    return lstring.text;
  }
}
