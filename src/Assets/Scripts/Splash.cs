/*
 * A splash screen that fades in on the GUI camera and waits showTime seconds or a tap before
 * fading out. It then either hands over to the next splash object or starts the game. In the
 * second case it stays alive until the loading screen is fully shown, then runs the base and full
 * initialisation.
 */
using UnityEngine;

public class Splash : MonoBehaviour
{
    public GameObject next;
    public bool showCursor;
    
    private DeviceInput deviceInput;
    
    public float appearingTime = 1;
    public float showTime = 3;
    
    void Start()
    {
        gameObject.transform.parent = GlobalsBridge.Instance.WindowsManager.guiCamera.transform;
        gameObject.transform.localPosition = new Vector3(gameObject.transform.localPosition.x, gameObject.transform.localPosition.y, GlobalsBridge.Instance.WindowsManager.guiCamera.farClipPlane - 1);
        gameObject.Sprite().color = new Color(1, 1, 1, 0);
        gameObject.Sprite().viewCamera = GlobalsBridge.Instance.WindowsManager.guiCamera;
        gameObject.Sprite().MakePixelPerfect();
        iTween.ColorTo(gameObject, iTween.Hash("a", 1f, "time", appearingTime));
        // A tap cancels this timer and hides the splash at once.
        Invoke("Hide", showTime);
        deviceInput = gameObject.IsHereDeviceInput();
        deviceInput.OnDown += OnDown;
        BackButtonController.Instance.AddNode(this);
    }
    private void OnDown(GameObject go) {
        CancelInvoke("Hide");
        Hide();
    }
    public void Hide()
    {
        iTween.ColorTo(gameObject, iTween.Hash("a", 0, "time", appearingTime, "oncomplete", "WasHidden"));
    }
    private void WasHidden()
    {
        BackButtonController.Instance.RemoveNode(this);
        if (next != null)
        {
            // Destroy takes effect at the end of the frame, so activating next afterwards still
            // runs.
            Destroy(gameObject);
            next.SetActive(true);
        }
        else
        {
            StartGame();
        }
    }
    
    private void StartGame()
    {
        Loading.Instance.OnLoadingWasShown += OnLoadingWasShown;
        GlobalsBridge.Instance.LevelsManager.GoByWay("StartGame");
    }
    
    private void OnLoadingWasShown (LevelsManager.Level levelToLoad)
    {
        // The handler unsubscribes first so it runs only once, and BaseInit comes before FullInit.
        Loading.Instance.OnLoadingWasShown -= OnLoadingWasShown;
        GlobalsBridge.Instance.BaseInit();
        GlobalsBridge.Instance.FullInit();
        
        Destroy(gameObject);
    }    
    
}
