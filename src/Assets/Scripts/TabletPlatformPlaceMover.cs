/*
 * On Start, turns on every object in ActivateObjects, turns off every object in
 * DisactivateObjects, then moves ResourcesObject to DestinationObject's world position. Process
 * calls these steps in that order, and each is virtual, so a subclass can replace any of them.
 */
using UnityEngine;
using System.Collections.Generic;

public class TabletPlatformPlaceMover : MonoBehaviour
{
    public List<GameObject> ActivateObjects;
    public List<GameObject> DisactivateObjects;
    public GameObject ResourcesObject;
    public GameObject DestinationObject;
    
	protected virtual void Start ()
	{
        Process();
	}
    
	public virtual void Activate()
	{
	    foreach (GameObject activate in ActivateObjects)
        {
            activate.SetActive(true);
        }
	}
    
	public virtual void DisActivate()
	{
	    foreach (GameObject disactive in DisactivateObjects)
        {
            disactive.SetActive(false);
        }
	}
    
	public virtual void Place()
	{
        // Only the position is copied; rotation, scale and parent stay as they were.
        ResourcesObject.transform.position = DestinationObject.transform.position;
        
        tk2dBaseSprite spriteCompomemt = ResourcesObject.GetComponent<tk2dBaseSprite>();
        if (spriteCompomemt != null)
        {
            spriteCompomemt.MakePixelPerfect();
        }
        
        // GetComponentsInChildren also returns the object's own components, so every tk2d sprite
        // and text mesh in the hierarchy is made pixel perfect at the new place.
        tk2dBaseSprite[] spriteCompomemtArray = ResourcesObject.GetComponentsInChildren<tk2dBaseSprite>();
        foreach (tk2dBaseSprite obj in spriteCompomemtArray)
        {
            obj.MakePixelPerfect();
        }
        
        tk2dTextMesh textCompomemt = ResourcesObject.GetComponent<tk2dTextMesh>();
        if (textCompomemt != null)
        {
            textCompomemt.MakePixelPerfect();
        }
        
        tk2dTextMesh[] textCompomemtArray = ResourcesObject.GetComponentsInChildren<tk2dTextMesh>();
        foreach (tk2dTextMesh obj in textCompomemtArray)
        {
            obj.MakePixelPerfect();
        }
	}
	
	public virtual void Process()
	{
        Activate();
        DisActivate();
        Place();
	}
}
