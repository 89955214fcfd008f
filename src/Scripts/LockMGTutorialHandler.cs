/*
 * Fades tutorial arrow sprites in, then makes them blink, and fades them away when the tutorial
 * ends. Each Show method tweens one arrow to full alpha over 0.5 s and, on completion, starts a
 * ping-pong blink between full and 0.65 alpha; the pin methods also dim the other pin arrow to
 * 0.65. TutorialFinished stops those tweens, fades all three arrows out over 1.5 s and destroys
 * them 0.5 s after the fade ends.
 */
using UnityEngine;

public class LockMGTutorialHandler : TutorialHandHandler
{
    public GameObject ArrowSocket, ArrowPinLeft, ArrowPinRight;

    /// <summary>
    /// Seconds for fade-in, fade-out and each blink half-cycle, plus the alpha used for the dimmed
    /// and blink states.
    /// </summary>
    private float showTime = .5f, hideTime = 1.5f, blinkTime = 0.2f, lightAlpha = .65f;

    public override void TutorialFinished()
    {
        base.TutorialFinished();
        // Stops the looping blinks first, so the hide fades are not fought by the ping-pong
        // tweens.
        iTween.Stop(ArrowSocket);
        iTween.Stop(ArrowPinLeft);
        iTween.Stop(ArrowPinRight);
        HideArrows();
        // Destroys each arrow at 2 s, after the 1.5 s fade has finished.
        Destroy(ArrowSocket, hideTime + .5f);
        Destroy(ArrowPinLeft, hideTime + .5f);
        Destroy(ArrowPinRight, hideTime + .5f);
    }

    public void ShowArrowSocket()
    {
        // The oncomplete target is this component's GameObject, because the Blink methods live
        // here and not on the arrow.
        iTween.ColorTo(ArrowSocket, iTween.Hash("a",1f, "time", showTime, "easetype", iTween.EaseType.linear, "oncomplete", "BlinkArrowSocket", "oncompletetarget", gameObject));
    }

    public void ShowArrowPinLeft()
    {
        iTween.ColorTo(ArrowPinLeft, iTween.Hash("a",1f, "time", showTime, "easetype", iTween.EaseType.linear, "oncomplete", "BlinkArrowPinLeft", "oncompletetarget", gameObject));
        iTween.ColorTo(ArrowPinRight, iTween.Hash("a",lightAlpha, "time", showTime, "easetype", iTween.EaseType.linear));
    }

    public void ShowArrowPinRight()
    {
        iTween.ColorTo(ArrowPinLeft, iTween.Hash("a",lightAlpha, "time", showTime, "easetype", iTween.EaseType.linear));
        iTween.ColorTo(ArrowPinRight, iTween.Hash("a",1f, "time", showTime, "easetype", iTween.EaseType.linear, "oncomplete", "BlinkArrowPinRight", "oncompletetarget", gameObject));
    }

    public void HideArrows()
    {
        iTween.ColorTo(ArrowSocket, iTween.Hash("a",0f, "time", hideTime, "easetype", iTween.EaseType.easeOutQuad));
        iTween.ColorTo(ArrowPinLeft, iTween.Hash("a",0f, "time", hideTime, "easetype", iTween.EaseType.easeOutQuad));
        iTween.ColorTo(ArrowPinRight, iTween.Hash("a",0f, "time", hideTime, "easetype", iTween.EaseType.easeOutQuad));
    }

    private void BlinkArrowSocket()
    {
        // Loops between the current full alpha and 0.65 until iTween.Stop is called on the arrow.
        iTween.ColorTo(ArrowSocket, iTween.Hash("a",lightAlpha, "time", blinkTime, "easetype", iTween.EaseType.easeInOutSine, "looptype", iTween.LoopType.pingPong));
    }

    private void BlinkArrowPinLeft()
    {
        iTween.ColorTo(ArrowPinLeft, iTween.Hash("a",lightAlpha, "time", blinkTime, "easetype", iTween.EaseType.easeInOutSine, "looptype", iTween.LoopType.pingPong));     
    }

    private void BlinkArrowPinRight()
    {
        iTween.ColorTo(ArrowPinRight, iTween.Hash("a",lightAlpha, "time", blinkTime, "easetype", iTween.EaseType.easeInOutSine, "looptype", iTween.LoopType.pingPong));      
    }
}
