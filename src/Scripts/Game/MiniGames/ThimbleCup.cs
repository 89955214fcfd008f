/*
 * Controls one cup in a shell game: clicking a closed cup while the cups are not moving closes the
 * others, reports the pick to ThimblerigHandler and lifts this cup. Opening raises the Sprite
 * child 40 units and fades and grows the Shadow child over 0.25 s, holds for 1 s, and then
 * StartClose reverses it. isOpen clears only when closing finishes, so the cup stays unclickable
 * while it closes.
 */
using UnityEngine;

public class ThimbleCup : MonoBehaviour
{
  public bool isOpen;
  private ThimblerigHandler parentHandler;
  private GameObject sprite;
  private GameObject shadow;
  private float startPosY;
  private const float moveTime = 0.25f;
  private const float hangTime = 1f;
  private const float deltaPosY = 40f;
  private const float shadowAlpha = 0.3f;
  private const float shadowSize = 1.35f;

  private void Start()
  {
    // The handler and both children are found by name, and the DeviceInput may sit on this object
    // or any child.
    this.parentHandler = GameObject.Find("ThimblerigHandler").GetComponent<ThimblerigHandler>();
    this.sprite = ((Component) this.transform.FindChild("Sprite")).gameObject;
    this.shadow = ((Component) this.transform.FindChild("Shadow")).gameObject;
    this.GetComponentInChildren<DeviceInput>().OnUp += new DeviceInput.MouseEvent(this.OnUp);
    this.isOpen = false;
    // The root's starting y is the rest height; the sprite tweens to absolute y values based on
    // it.
    this.startPosY = this.transform.position.y;
  }

  private void OnUp(GameObject sender)
  {
    if (this.parentHandler.isCupsMoving || this.isOpen)
      return;
    this.parentHandler.CloseAllCups();
    this.parentHandler.OnPlayerSelect(this);
    this.StartOpen();
  }

  public void StartOpen()
  {
    this.isOpen = true;
    iTween.MoveTo(this.sprite, iTween.Hash("y", (float) ((double) this.startPosY + 40.0), "easetype", iTween.EaseType.easeInOutSine, "time", 0.25f, "oncomplete", "FinishOpen", "oncompletetarget", this.gameObject));
    iTween.ColorTo(this.shadow, iTween.Hash("a", 0.3f, "time", 0.25f));
    iTween.ScaleTo(this.shadow, iTween.Hash("scale", (Vector3.one * 1.35f), "time", 0.25f));
  }

  private void FinishOpen()
  {
    this.Invoke("StartClose", 1f);
  }

  public void StartClose()
  {
    // Cancels a pending auto-close, so closing the cup from outside before the hold ends doesn't
    // trigger a second close.
    this.CancelInvoke("StartClose");
    iTween.MoveTo(this.sprite, iTween.Hash("y", this.startPosY, "easetype", iTween.EaseType.easeInOutSine, "time", 0.25f, "oncomplete", "FinishClose", "oncompletetarget", this.gameObject));
    iTween.ColorTo(this.shadow, iTween.Hash("a", 1f, "time", 0.25f));
    iTween.ScaleTo(this.shadow, iTween.Hash("scale", Vector3.one, "time", 0.25f));
  }

  private void FinishClose()
  {
    this.isOpen = false;
  }
}
