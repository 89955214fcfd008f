/*
 * Records the object's starting position on Start and calls Init(0). Init moves the object back
 * there and, only if it has an ObjectPassType, makes it non-interactive, fades it to transparent
 * over the given seconds, disables its collider and sets its picked sound.
 */
using UnityEngine;
using pumpkin.display;
using pumpkin.events;
using pumpkin.movieclips;

public class HiddenSymbol : MonoBehaviour {
	protected Vector3 orgPos;
	// Use this for initialization
	void Start () {
        orgPos = transform.position;
        Init(0);
	}
	public void Init(float time){
      transform.position=orgPos;
	  ObjectPassType passType=GetComponent<ObjectPassType>();
	  if (passType==null){
		  return;
	  }
	  passType.SetType(ObjectPassType.PassType.None);
      iTween.ColorTo(gameObject, new Color(1f,1f,1f,0) , time);
      if (collider != null) {
          collider.enabled = false;
      }
	  passType.UpdateInteractiveObject();
      InventoryToPanelObject invObject = GetComponent<InventoryToPanelObject>();
      if (invObject != null) {
          invObject.pickedSoundGroupName = "JessHouse";
          invObject.pickedSoundName = "HiddenSymbolPicked";
      }
	}
}
