/*
 * Turns presses on an inventory scroll button into events. A press raises RightSendSingle or
 * LeftSendSingle with the number of slider positions left in that direction, and a click or
 * pointer exit raises StopMove(0). Each subscriber is wired up in Awake, which requires a
 * SpriteInventoryButton on the same object.
 */
using UnityEngine;

public class InventoryButtonSenderMessage : MonoBehaviour {

    private DeviceInput deviceInput;
    [HideInInspector]
    public bool isPressed=false;
    [HideInInspector]
    public float timeSendMessage=0;
	// Use this for initialization
	void Awake () {
        GetComponent<SpriteInventoryButton>().OnButtonClicked += OnClicked;
        deviceInput = Extensions.IsHereDeviceInput(gameObject);
        ConnectMouseEvent();
	}

    void ConnectMouseEvent() {
        deviceInput.OnDown += OnDown;
        deviceInput.OnExit += OnExit;
    }
    void DisconnectMouseEvent() {
        deviceInput.OnDown -= OnDown;
        deviceInput.OnExit -= OnExit;
    }
    void OnClicked(GameObject sender) {
        isPressed = false;
        StopMove(0);
    }
    void OnExit(GameObject go) {
        StopMove(0);
    }
    void OnDown(GameObject go) {
        isPressed = true;
        // A name containing "Right" scrolls right. Example: PageCount 3, pageSize 5,
        // CurrentPosition 4 and numberOfViewObjects 5 send 15-4-5 = 6 to the right, while a left
        // button would send 4.
        if (name.IndexOf("Right") >=0 ) {
            if (RightSendSingle != null) {
                GetComponent<SpriteInventoryButton>().timeDelayClick=timeSendMessage;
                RightSendSingle(InventoryPanel.Instance.Slider.PageCount * InventoryPanel.Instance.Slider.pageSize
                                    - InventoryPanel.Instance.Slider.CurrentPosition - InventoryPanel.Instance.Slider.numberOfViewObjects);
            }
        } else {
            if (LeftSendSingle != null) {
                GetComponent<SpriteInventoryButton>().timeDelayClick=timeSendMessage;
                LeftSendSingle(InventoryPanel.Instance.Slider.CurrentPosition);
            }
        }
    }
    
    public delegate void SendButtonMessage(int count);
    public event SendButtonMessage RightSendSingle;
    public event SendButtonMessage LeftSendSingle;
    public event SendButtonMessage StopMove;
    public void DeactivateButtonSender() {
        collider.enabled=false;
        GetComponent<SpriteInventoryButton>().Enabled = false;
    }
    public void ActivateButtonSender() {
        GetComponent<SpriteInventoryButton>().Enabled = true;
        collider.enabled = true;
    }
    
}
