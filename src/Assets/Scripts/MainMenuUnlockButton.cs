/*
 * Unlock button that destroys itself once the game is purchased. This happens at Start if the game
 * is already bought, or after a purchase made from the upsell screen the button opens. The
 * purchase handler is attached only while that screen exists and is detached when the screen is
 * destroyed.
 */
using UnityEngine;

public class MainMenuUnlockButton : MonoBehaviour {

	void Start () {
		if (GlobalsBridge.Instance.FreemiumManager.IsPurchased())
			OnGameWasPurchased(true);
		if (GetComponentInChildren<AButton>() != null)
			GetComponentInChildren<AButton>().OnButtonClicked += OnButtonClicked;
	}
	
	private void OnButtonClicked(GameObject sender) {
		GlobalsBridge.Instance.FreemiumManager.ShowUpsellScreen(OnUpsellDestroyed);
        GlobalsBridge.Instance.FreemiumManager.OnGameWasPurchased += OnGameWasPurchased;
        XpromoDemo.Log("ce_upsellreached('MainMenu')");
	}
	
	private void OnUpsellDestroyed() {
		GlobalsBridge.Instance.FreemiumManager.OnGameWasPurchased -= OnGameWasPurchased;
	}

    private void OnGameWasPurchased(bool result) {
		// A failed purchase leaves the button in place.
		if (!result)
			return;
        GameObject.Destroy(gameObject);
    }
}
