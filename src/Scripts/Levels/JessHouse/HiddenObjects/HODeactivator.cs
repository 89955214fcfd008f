/*
 * Turns off the hidden-object game when the scoop has been picked but the monocle has not. In that
 * case Awake disables the game and its anti-click, destroys the scoop, and disables every direct
 * child's collider and HiddenObject. Start, again only in that case, makes sure the interface is
 * loaded, switches it to the inventory state, and replaces the camera zoomer with an
 * OrthoCameraZoomer.
 */
using UnityEngine;

public class HODeactivator : MonoBehaviour {
    public HiddenObjectGame ho;
    public HOAntiClick antiClick;
    public GameObject scoop;
    bool inventoryNeeded = false;
	// Use this for initialization
	void Awake () {
        if ((GlobalsBridge.Instance.TriggerManager.GetTriggerState("JessHouse_HO_ScoopPicked") == TriggerManager.TriggerState.TrueState)
            && ((GlobalsBridge.Instance.TriggerManager.GetTriggerState("JessHouse_MonoclePicked") == TriggerManager.TriggerState.NoneState)))
        {
            ho.enabled = false;
            antiClick.enabled = false;
            Destroy(scoop);
            
            for(int i = 0; i < ho.transform.childCount; i++)
            {
                // Only direct children are handled, and each is expected to have a collider and a
                // HiddenObject component.
                ho.transform.GetChild(i).collider.enabled = false;
                ho.transform.GetChild(i).GetComponent<HiddenObject>().enabled = false;
            }
            inventoryNeeded = true;
        }
	}
	
	void Start () {
        // inventoryNeeded is set only by Awake's deactivation branch, so Start does nothing in any
        // other case.
        if (!inventoryNeeded)
        {
            return;
        }
        if (GameInterfaceManager.Instance == null)
        {
            GameInterfaceManager.LoadInterface();
        }
        GameInterfaceManager.CurrentState = GameInterfaceManager.InterfaceState.Inventory;
        if (CameraZoomer.instance != null)
        {
            GameObject newCamera = CameraZoomer.instance.gameObject;
            // The old zoomer is removed at once so the new one can be added to the same camera
            // object and set up before the frame goes on.
            DestroyImmediate(CameraZoomer.instance);
            CameraZoomer newCamZoom = newCamera.AddComponent<OrthoCameraZoomer>();
            newCamZoom.profile = CameraZoomer.ZoomProfile.Scene;
            newCamZoom.Init();
        }
	}

    void OnDestroy()
    {
        if (!Application.isEditor)
        {
            // Outside the editor, removes this object from the trigger manager's listeners.
            GlobalsBridge.Instance.TriggerManager.RemoveListener(this);
        }
    }
}
