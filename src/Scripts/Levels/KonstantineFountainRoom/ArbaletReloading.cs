/*
 * Builds an ammo counter label for a window from localized format text and a localized font, then
 * refreshes the label from the active inventory object whenever StartAnimation runs. Start places
 * the label just above the close button. StartAnimation also copies the active count onto the
 * completed item of the SwapItems component on the same object.
 */
using UnityEngine;
using pumpkin.display;
using pumpkin.events;
using pumpkin.swf;
using GameData;

public class ArbaletReloading : MonoBehaviour
{
    protected tk2dTextMesh counterText;
    /// <summary>
    /// The localized text replaces this before the label is created; {0} receives the ammo count.
    /// </summary>
    protected string refText = "Ammo: {0}.";
    public Camera viewCamera;
    public tk2dSprite closeButton;
    
    void Start()
	{
		if (GlobalsBridge.Instance.LocalizationManager.CurLocalization != null)
		{
			LocalizedString refString = GlobalsBridge.Instance.LocalizationManager.CurLocalization.GetItem("G_Inventory_Arbalet_Counter") as LocalizedString;
            if (refString != null)
            {
                refText = refString.text;
                Localizedtk2dStyle refStyle = GlobalsBridge.Instance.LocalizationManager.CurLocalization.GetItem(refString.styleID) as Localizedtk2dStyle;
                if (refStyle != null)
                {
                    GameObject obj = refStyle.InstanciateFont("WindowItemsCounter");
                    counterText = obj.GetComponent<tk2dTextMesh>();
                    counterText.anchor = TextAnchor.MiddleCenter;
                    counterText.text = string.Format(refText, 0);
					// maxChars is set to the current text length after each change, so the mesh is
					// sized for the string it shows.
					counterText.maxChars = counterText.text.Length;
                    counterText.Commit();
                    obj.transform.parent = transform; 
                    Bounds b = closeButton.GetBounds();
                    // The y offset adds the close button parent's height, the button's half-height
                    // and the label's half-height, so the label's centre sits past the button's
                    // top edge. z is -1.
                    obj.transform.localPosition = new Vector3(0, closeButton.transform.parent.localPosition.y + b.extents.y + counterText.renderer.bounds.extents.y, -1);
                }
            }
		}
    }
    
    void StartAnimation()
    {
        if (counterText != null)
        { 
            if (InventoryPanel.Instance.ActiveObject != null)
            {
                GetComponent<SwapItems>().completedItem.GetComponent<InventoryToPanelObject>().info.count = InventoryPanel.Instance.ActiveObject.count;
                counterText.text = string.Format(refText, InventoryPanel.Instance.ActiveObject.count);
            }
            counterText.maxChars = counterText.text.Length;
            counterText.Commit();
		}
    }
}
