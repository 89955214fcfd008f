/*
 * Switches which settings panel sits under nodeObject. The enable sender moves the previous panel
 * away and places this one at the node, while the disable sender tells the panel it is hidden.
 * Panel scripts react through the broadcast messages.
 */
using UnityEngine;

public class MainMenuSlider : MonoBehaviour {
	
	
	public GameObject objectSenderEnable;
	public GameObject objectSenderDisable;
	public GameObject objectSet;
	
	public GameObject nodeObject;
	
	
	/// <summary>
	/// Shared by all instances, so only the most recently opened panel is tracked.
	/// </summary>
	public  static GameObject globalObjectSet = null;
	DeviceInput devInput;
	
	void Start () {
		devInput = GetComponentInChildren<DeviceInput>();
		if(devInput != null){
			devInput.OnUp += OnUp;
		}
	}
	
	private void OnUp(GameObject go){
		if(go == objectSenderEnable){
			if(globalObjectSet != null && globalObjectSet != objectSet){
				
				// Moves the previous panel to z -500 in local space instead of deactivating it.
				globalObjectSet.transform.localPosition = new Vector3(0,0,-500);
			}
			globalObjectSet = objectSet;
			
			objectSet.transform.parent = nodeObject.transform;
			objectSet.transform.localPosition = Vector3.zero;
			objectSet.BroadcastMessage("OnPreScanTransparent",SendMessageOptions.DontRequireReceiver);
			objectSet.BroadcastMessage("OnShowWindow",SendMessageOptions.DontRequireReceiver);
			
		}
		else if(go == objectSenderDisable){
			objectSet.BroadcastMessage("OnHideWindow",SendMessageOptions.DontRequireReceiver);
		}
	}
}
