/*
 * Prepares an empty tk2dTextMesh with the font of the style named by LocalizationStringID. It
 * keeps the text mesh already on the object if there is one, or else uses the one created from the
 * style under this object.
 */
using UnityEngine;

public class LocalizationStringMounterToToolTip : LocalizationStringMounter
{
	public string LocalizationStringID = string.Empty;
	
	
	public override void Init()
    {
        textMesh = GetComponent<tk2dTextMesh>();
        if (GlobalsBridge.Instance.LocalizationManager.CurLocalization == null)
            return;
		
		Localizedtk2dStyle lstyle = GlobalsBridge.Instance.LocalizationManager.CurLocalization.GetItem (LocalizationStringID) as Localizedtk2dStyle;
		
		templateText = lstyle.InstanciateFont(gameObject.name + "_Font");
		
      	if (templateText == null)
      	{
        	Debug.LogError (gameObject.name + " is not initialized! ");
        	return;
      	}
      	
		templateText.transform.parent = gameObject.transform;
      	templateText.transform.localPosition = new Vector3(0, 0, 0);
		
      	if (textMesh == null)
      	{
        	textMesh = templateText.GetComponent<tk2dTextMesh> ();
      	}
      	else
        	Destroy(templateText);
		
		// Text starts empty, so maxChars starts at 1.
		textMesh.text = string.Empty;
      	textMesh.maxChars = textMesh.text.Length + 1;
      	textMesh.font = templateText.GetComponent<tk2dTextMesh>().font;
			
      	textMesh.MakePixelPerfect();
      	textMesh.Commit();
    }
}
