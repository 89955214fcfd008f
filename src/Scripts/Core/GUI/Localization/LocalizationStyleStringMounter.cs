/*
 * Applies only the font of the style named by Style to this object's tk2dTextMesh, leaving its
 * text unchanged, and logs an error and stops when the font cannot be loaded.
 */
using UnityEngine;
// это класс, который берет стиль по индексу и применяет его шрифт к tk2dTextMesh
public class LocalizationStyleStringMounter : MonoBehaviour
{
	
	[HideInInspector]
	public tk2dTextMesh textMesh;
  
  	public string Style = string.Empty;

	public virtual void Start()
	{
    	Init();
  	}

	public virtual void Init()
	{
	    textMesh = GetComponent<tk2dTextMesh>();
	    if (GlobalsBridge.Instance.LocalizationManager.CurLocalization == null)
	      return;
			Localizedtk2dStyle style = GlobalsBridge.Instance.LocalizationManager.CurLocalization.GetItem(Style) as Localizedtk2dStyle;
				tk2dFont font = style.LocFont.LoadFont();
				if (font == null)
				{
					Debug.LogError("Cant load font " + style.fontName);
					return;
				}
				textMesh.font = font.data;

				textMesh.MakePixelPerfect();
				textMesh.Commit();
  	}
		
}
