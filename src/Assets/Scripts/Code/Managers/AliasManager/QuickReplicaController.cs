/*
 * Drives a GUI panel that slides down from above the camera, shows a speaking hero's sprite beside
 * one localized replica line, then slides back up. Show starts a chain of iTween callbacks
 * (OnPanelWasShown, OnPanelWasResized, OnTextAppeared, then Hide, OnPanelWasResizedIn,
 * OnPanelWasHidden), and each step advances curState. OnTweenUpdate passes every resize frame on
 * to the sprite dimensions and to hero and decor placement. A replica asked for while the panel is
 * busy waits in a single slot and is shown once the state is back to Idle, and error replicas take
 * that slot first. Start must run before Show, because it creates the text object and records the
 * click area's original size.
 */
using System;
using UnityEngine;

#region Controller

/// <summary>
/// Контроллер быстрой реплики
/// 
/// Заводится на Элементе Gui
/// </summary>
[RequireComponent(typeof(tk2dSlicedSprite))]
public class QuickReplicaController : MonoBehaviour
{
    // состояние контроллера
    public enum ReplicaState
    {
        /// <summary>
        /// Order in which the shown code sets these: Idle, Appearing, Increasing, TextAppearing,
        /// Showing, Decreasing, Dissapearing, then Idle again.
        /// </summary>
        Idle,                   // простой
        Appearing,              // появляется поле с текстом
        Increasing,             // ждем появляения текста
        TextAppearing,          // появляется текст
        Showing,                // полностью проявлена реплика
        TextDissapearing,
        Decreasing,             
        Dissapearing,
    }
    /// <summary>
    /// Alias for Idle, the only state in which Show starts a new replica instead of queuing it.
    /// </summary>
    public static class State { public const ReplicaState Play = ReplicaState.Idle; } // ready to play the next replica

    // положение героя
    public enum HeroAnchor
    {
        /// <summary>
        /// Chooses which edge the hero stays pinned to while the panel grows or shrinks vertically,
        /// as PositionHero works out.
        /// </summary>
        UpperLeft,
        MiddleLeft,
        BottomLeft,
    }

    // считать положение героя относительно
    public Vector2 heroOffset = Vector2.zero;

    // зазор между героем и текстом
    public float separatorSize = 0.5f;

    // увеличение размеров
    public Vector2 borderIncreaseSize = new Vector2(20, 20);

    // время появления/скрытия поля
    public float showTime = 0.7f;

    // время увеличения поля
    public float increaseTime = 0.3f;

    // время появления текста
    public float textAppearTime = 0.3f;

    // анкер для подбора положения
    public HeroAnchor anchor = HeroAnchor.BottomLeft;

    // текущая реплика
    [NonSerialized]
    public DialogsManager.Replica curReplica;

    // текстовый объект с которым работаем
    protected GameObject replicaObject;

    // текст
    protected tk2dTextMesh text;

    // фон
    protected tk2dSlicedSprite sprite;

    // камера для отображения
    public Camera viewCamera;

    // площадь в которой можно кликать (играет роль кнопки)
    public Collider textArea;

    /// <summary>
    /// Collider size recorded in Start. Show restores it before each new replica, because
    /// OnPanelWasResized stretches the collider over the whole panel.
    /// </summary>
    protected Vector3 orgTextAreaSize;

    // левый декор
    public GameObject leftDecor;

    // правый декор
    public GameObject rightDecor;

    // активность - человек все еще видит реплику
    [NonSerialized]
    public bool IsActive = false;

	void Start ()
    {
        // регистрируем событие
        if (textArea.GetComponent<DeviceInput>() != null)
        { 
            // A release on the click area ends the replica early through OnUp.
            textArea.GetComponent<DeviceInput>().OnUp += this.OnUp;
        }

        sprite = GetComponent<tk2dSlicedSprite>();
	    
        // ищем префаб в зависимости от языка
        if (GlobalsBridge.Instance.LocalizationManager.CurLocalization != null)
        {
            Localizedtk2dStyle localizedReplica2 = GlobalsBridge.Instance.LocalizationManager.CurLocalization.GetItem("QuickReplica") as Localizedtk2dStyle;

            if (localizedReplica2 != null)
            {
                // The text object becomes a child of this panel, so it moves with the slide
                // tweens.
                replicaObject = localizedReplica2.InstanciateFont("QuickDialogReplica");
                text = replicaObject.GetComponent<tk2dTextMesh>();
                text.anchor = TextAnchor.MiddleCenter;
                // Starts fully transparent. OnPanelWasResized fades it in only after the panel has
                // grown to fit it.
                text.color = new Color(1, 1, 1, 0);
                text.maxChars = 10;
                text.text = string.Empty;
                text.viewCamera = viewCamera;
                text.Commit();

                replicaObject.transform.parent = transform;
                replicaObject.transform.localPosition = new Vector3(0, 0, -1);
            }
        }

        // The cast assumes textArea is a BoxCollider. Show and OnPanelWasResized use the same
        // cast.
        orgTextAreaSize = (textArea as BoxCollider).size;

	}

    #region Some Actions
    /// <summary>
    /// CancelInvoke drops the timed Hide scheduled by OnTextAppeared so it cannot fire later. Hide
    /// itself ignores the click unless the state is Showing.
    /// </summary>
    protected void OnUp(GameObject sender)
    {
        this.CancelInvoke("Hide");
        Hide();
    }

    #endregion
    
	#region Functions
    /// <summary>
    /// If the panel is busy, the replica is only queued. Otherwise the text is set, the panel is
    /// sized to the hero, placed above the top of the view, and tweened down.
    /// </summary>
    public void Show(DialogsManager.Replica replica, bool error)
    {
        // A request equal to the current replica is dropped unless it is an error. A queued error
        // blocks any later request until it is shown.
        if (curState != ReplicaState.Idle)
        {
            // различаем чем являюся реплики - отличиями в переменных и обращением к ним по ссылкам 
            if ((curReplica != replica) || (error))
            {
                // все последующие ошибки игнорируем
                if (next != null && nextIsError == true)
                {
                    return;
                }

                next = replica;
                nextIsError = error;

                // A normal replica on screen is cut short so the queued one comes sooner. An error
                // on screen keeps its full Delay.
                if (curState == ReplicaState.Showing && !showingError)
                {
                    this.CancelInvoke("Hide");
                    Hide();
                }
            }

            return;
        }

        // From here on curState is Idle, so this is the only path that actually starts a display.
        curReplica = replica;

        // выставляем текст
        text.maxChars = replica.LocalizedText.Length;
        text.text = replica.LocalizedText;

        // The text is fitted to the click area before it is measured at the end of Show.
        TextFormer.CreateTextFromCollider(ref text, textArea.collider);
        text.MakePixelPerfect();
        text.Commit();

        showingError = error;

        if (curState == ReplicaState.Appearing)
        {
            return;
        }

        (textArea as BoxCollider).size = orgTextAreaSize;

        curState = ReplicaState.Appearing;

        // выставляем позицию;
        Vector2 cameraWorldSize = new Vector2(viewCamera.orthographicSize * viewCamera.aspect, viewCamera.orthographicSize);
        // Start position: camera half-height plus the panel's own height plus half the vertical
        // border, which puts the panel fully above the visible top edge.
        transform.position = new Vector3(0, cameraWorldSize.y + GetComponent<MeshRenderer>().bounds.size.y + CMHelper.returnUnitsFromPixelsInDepth(viewCamera, borderIncreaseSize.y / 2.0f, transform.position.z), transform.position.z);

        if (heroObj != null)
        {
            // Removes the previous replica's hero, so only one hero child exists at a time.
            GameObject.Destroy(heroObj);
            heroObj = null;
        }

        DialogsManager.Hero hero = GlobalsBridge.Instance.DialogsManager.GetHero(curReplica.SpeakingHero);
        heroObj = (GameObject)GameObject.Instantiate(hero.visualRepresentation);
        heroObj.Sprite().viewCamera = viewCamera;
        
        // Untrimmed bounds measure the hero's full frame, transparent margin included. The panel's
        // starting size is that frame plus borderIncreaseSize.
        Bounds heroSize = heroObj.GetComponent<tk2dSprite>().GetUntrimmedBounds();
        Bounds textSize = text.GetComponent<MeshRenderer>().bounds;

        // растягиваем плашечку
        sprite.dimensions = CMHelper.returnSizeInPixelsFromUnitsInDepth(viewCamera, heroSize.size.x, heroSize.size.y, transform.position.z) + borderIncreaseSize;

        // выставляем героя
        heroObj.transform.parent = gameObject.transform;
        // Must follow the sizing above, because heroAnchorPoint is derived from the current sprite
        // dimensions.
        PositionHero(true);

        leftDecor.transform.localScale = Vector3.zero;
        rightDecor.transform.localScale = Vector3.zero;
        PositionDecor();

        // Hide shrinks the panel back to this hero-only size before it slides out.
        orgDimensions = sprite.dimensions;

        GlobalsBridge.Instance.AudioManager.PlaySoundInGroup("Sounds", "QuickReplicaShown");

        // Target y leaves the taller of hero or text, plus half the border and 5 extra pixels,
        // below the top of the view. OnPanelWasShown then runs.
        iTween.MoveTo(gameObject, iTween.Hash("y", cameraWorldSize.y - Mathf.Max(heroSize.extents.y, textSize.extents.y) - CMHelper.returnUnitsFromPixelsInDepth(viewCamera, borderIncreaseSize.y / 2.0f + 5, gameObject.transform.position.z), "time", showTime, "islocal", true, "easetype", iTween.EaseType.easeOutCubic, "oncomplete", "OnPanelWasShown"));
    }

    /// <summary>
    /// With first set, places the hero at heroOffset and stores its anchor in pixels. Otherwise it
    /// re-derives the position from that anchor and the current width and height, keeping the
    /// chosen edge distance fixed.
    /// </summary>
    private void PositionHero(bool first)
    {
        if (first)
        {
            heroObj.transform.localPosition = new Vector3(CMHelper.returnUnitsFromPixelsInDepth(viewCamera, heroOffset.x, gameObject.transform.position.z), CMHelper.returnUnitsFromPixelsInDepth(viewCamera, heroOffset.y, gameObject.transform.position.z), -1);

            switch (anchor)
            {
                case HeroAnchor.BottomLeft:
                    // Example: with width 200 and heroOffset.x 10, anchor.x is 110. When the width
                    // grows to 400, the else branch places the hero at 110 - 200 = -90 px, which
                    // follows the left side as it moves out.
                    heroAnchorPoint = new Vector2(sprite.dimensions.x / 2.0f + heroOffset.x, sprite.dimensions.y / 2.0f + heroOffset.y);
                    // from top left to bottom left
                    break;

                case HeroAnchor.UpperLeft:
                    heroAnchorPoint = new Vector2(sprite.dimensions.x / 2.0f + heroOffset.x, sprite.dimensions.y / 2.0f - heroOffset.y);
                    break;

                case HeroAnchor.MiddleLeft:
                    // MiddleLeft keeps the raw y offset, so vertical growth does not move the
                    // hero.
                    heroAnchorPoint = new Vector2(sprite.dimensions.x / 2.0f + heroOffset.x, heroOffset.y);
                    break;
            }
        }
        else
        {
            Vector2 pos = heroOffset;
            switch (anchor)
            {
                case HeroAnchor.BottomLeft:
                    // BottomLeft y is anchor.y - h/2, so the hero moves down by half of any height
                    // increase.
                    pos = CMHelper.returnSizeInUnitsFromPixelsInDepth(viewCamera, heroAnchorPoint.x - sprite.dimensions.x / 2.0f, heroAnchorPoint.y - sprite.dimensions.y / 2.0f, heroObj.transform.position.z);
                    break;

                case HeroAnchor.UpperLeft:
                    // UpperLeft y is h/2 - anchor.y, so the hero rises with the top edge instead.
                    pos = CMHelper.returnSizeInUnitsFromPixelsInDepth(viewCamera, heroAnchorPoint.x - sprite.dimensions.x / 2.0f, sprite.dimensions.y / 2.0f - heroAnchorPoint.y, heroObj.transform.position.z);
                    break;

                case HeroAnchor.MiddleLeft:
                    pos = CMHelper.returnSizeInUnitsFromPixelsInDepth(viewCamera, heroAnchorPoint.x - sprite.dimensions.x / 2.0f, heroAnchorPoint.y, heroObj.transform.position.z);
                    break;
            }

            heroObj.transform.localPosition = new Vector3(pos.x, pos.y, -1);
        }
    }
	#endregion
    
	#region Members
    // объект героя
    protected GameObject heroObj;

    // размер панели вывода
    protected Vector2 orgDimensions;

    // положение героя
    protected Vector2 heroAnchorPoint;

    // текущее состояние
    [NonSerialized]
    public ReplicaState curState;

    // следующая реплика в очереди
    private DialogsManager.Replica next;

    // выводится ошибка
    private bool showingError;

    // следующая реплика - ошибка
    private bool nextIsError;
    #endregion
    #region Reactions
    // размер изменился
    private void OnTweenUpdate(Vector2 s)
    {
        // Receives each interpolated size from the ValueTo tweens in OnPanelWasShown and Hide.
        sprite.dimensions = s;
        sprite.MakePixelPerfect();

        // выравнивание перса
        PositionHero(false);
        // Hero and decor are re-placed on every frame so they stay attached to the edges while the
        // size animates.
        PositionDecor();
    }
	#endregion
    #region Stuff
    /// <summary>
    /// Slide-in finished. The panel now grows wide enough for hero, separator and text side by
    /// side, plus the border.
    /// </summary>
    private void OnPanelWasShown()
    {
        // посчитать текст
        text.Commit();

        Bounds heroSize = heroObj.GetComponent<tk2dSprite>().GetUntrimmedBounds();
        Bounds textSize = text.GetComponent<MeshRenderer>().bounds;

        // separatorSize is added in world units to the measured widths before conversion. The
        // height is the larger of hero and text.
        Vector2 newDimensions = CMHelper.returnSizeInPixelsFromUnitsInDepth(viewCamera, heroSize.size.x + separatorSize + textSize.size.x, Mathf.Max(heroSize.size.y, textSize.size.y), replicaObject.transform.position.z);

        // изменять размер и позиционировать перса
        iTween.ValueTo(gameObject, iTween.Hash("from", sprite.dimensions,
                                              "to", new Vector2(newDimensions.x + borderIncreaseSize.x, newDimensions.y + borderIncreaseSize.y),
                                              "time", increaseTime,
                                              "easetype", iTween.EaseType.easeInOutCubic,
                                              "onupdate", "OnTweenUpdate",
                                              "oncompletetarget", gameObject,
                                              "oncomplete", "OnPanelWasResized"));

        curState = ReplicaState.Increasing;
    }

    private void Hide()
    {
        // Only a fully shown replica can be hidden. Calls in any other state, including stale
        // timed ones, do nothing.
        if (curState != ReplicaState.Showing)
        {
            return;
        }

        curState = ReplicaState.Decreasing;

        // The text fades out first. The shrink below waits textAppearTime, so it starts only after
        // the fade.
        iTween.ColorTo(replicaObject, iTween.Hash("a", 0.0f,"time", textAppearTime));
        iTween.ValueTo(gameObject, iTween.Hash("from", sprite.dimensions,
                                               "to", orgDimensions,
                                               "time", increaseTime,
                                               "delay", textAppearTime,
                                               "easetype", iTween.EaseType.easeInOutCubic,
                                               "onupdate", "OnTweenUpdate",
                                               "oncompletetarget", gameObject,
                                               "oncomplete", "OnPanelWasResizedIn"));

        GlobalsBridge.Instance.AudioManager.PlaySoundInGroup("Sounds", "QuickReplicaHide");
    }

    // текст потерял свои размеры - прячемся
    private void OnPanelWasResizedIn()
    {
        // Panel is back to hero size. It now slides up to the same off-screen height that Show
        // starts from.
        curState = ReplicaState.Dissapearing;

        Vector2 cameraWorldSize = new Vector2(viewCamera.orthographicSize * viewCamera.aspect, viewCamera.orthographicSize);
        Bounds spriteSize = sprite.GetBounds();

        iTween.MoveTo(gameObject, iTween.Hash("y", cameraWorldSize.y + spriteSize.size.y + CMHelper.returnUnitsFromPixelsInDepth(viewCamera, borderIncreaseSize.y / 2.0f, gameObject.transform.position.z),
                                              "time", showTime,
                                              "islocal", true,
                                              "easetype", iTween.EaseType.easeOutCubic,
                                              "oncomplete", "OnPanelWasHidden"));
    }

    // ожидаем увеличения оверлея - выводим текст
    private void OnPanelWasResized()
    {
        // размер героя
        heroObj.Sprite().MakePixelPerfect();
        Bounds heroSize = heroObj.GetComponent<tk2dSprite>().GetUntrimmedBounds();

        // размер текста
        Bounds textSize = text.GetComponent<MeshRenderer>().bounds;

        // Puts the text's center to the right of the hero's right edge, past the separator.
        // Resetting y to 0 here also cancels the vertical shift applied last time.
        replicaObject.transform.localPosition = new Vector3(heroObj.transform.localPosition.x + heroSize.extents.x + separatorSize + textSize.extents.x, 0, -1);

        // обновить буффер
        text.MakePixelPerfect();
        
        // сделать видимым через tween
        iTween.ColorTo(replicaObject, iTween.Hash("a", 1.0f,
                                                  "time", textAppearTime,
                                                  "oncompletetarget", gameObject,
                                                  "oncomplete", "OnTextAppeared"));

        iTween.ScaleTo(leftDecor, Vector3.one, textAppearTime);
        iTween.ScaleTo(rightDecor, Vector3.one, textAppearTime);

        curState = ReplicaState.TextAppearing;


        // Example: height 100 px, borderTop 0.3, borderBottom 0.1 gives 20 px, halved and negated
        // to a 10 px downward shift, which centers the text between the sliced borders.
        float delta = CMHelper.returnUnitsFromPixelsInDepth(sprite.viewCamera, sprite.dimensions.y * sprite.borderTop - sprite.dimensions.y * sprite.borderBottom, 1.0f);
        delta *= -0.5f;

        text.transform.Translate(new Vector3(0, delta, 0));


        (textArea as BoxCollider).size = sprite.renderer.bounds.size; 
    }

    private void OnTextAppeared()
    {
        // A queued normal replica ends this one at once. Otherwise the replica stays for its Delay
        // seconds.
        curState = ReplicaState.Showing;

        // если достаточно времени - скрыться
        if ((next != null) && (!showingError))
        {
            Hide();
        }
        else
        {
            this.Invoke("Hide", curReplica.Delay);
        }
    }

    private void OnPanelWasHidden()
    {
        // прячемся
        showingError = false;
        // The state must be Idle before the call below, or Show would queue the replica again
        // instead of showing it.
        curState = ReplicaState.Idle;

        // если еще есть то выводим
        if (next != null)
        {
            // next is cleared after this call. Show on the Idle path does not touch next, so the
            // clearing is not lost.
            Show(next, nextIsError);
            next = null;
            nextIsError = false;
        }
    }

    private void PositionDecor()
    {
        // позиционируем декор
        
        Vector3 pos = CMHelper.returnSizeInUnitsFromPixelsInDepth(viewCamera, -sprite.dimensions.x / 2.0f + 7, 0, leftDecor.transform.position.z);
        leftDecor.transform.localPosition = new Vector3(pos.x, pos.y, -1);

        pos = CMHelper.returnSizeInUnitsFromPixelsInDepth(viewCamera, sprite.dimensions.x / 2.0f - 7, 0, rightDecor.transform.position.z);
        rightDecor.transform.localPosition = new Vector3(pos.x, pos.y, -1);
    }
	#endregion
	#region Statics
	/// <summary>
	/// Shows only the first replica of the named dialog on the first controller found in the scene.
	/// Nothing happens if either is missing, and an empty dialog is logged.
	/// </summary>
	public static void ShowReplica(string replicaName, bool error)
    {
        // получить диалог
        DialogsManager.Dialog replicas = GlobalsBridge.Instance.DialogsManager.GetDialog(replicaName);

        if (replicas != null)
        {
            // ищем наш контроллер
            QuickReplicaController ctrl = (QuickReplicaController)GameObject.FindObjectOfType(typeof(QuickReplicaController));
            if (ctrl != null)
            {
                if (replicas.Replicas.Count == 0)
                {
                    Debug.LogError("Dialog " + replicas.Name + " has no replicas.");
                }
                else
                {
                    ctrl.Show(replicas.Replicas[0], error);
                }
            }
        }
    }

    public static void ShowQuickReplica(string replicaName)
    {
        ShowReplica(replicaName, false);
    }

    // ошибка - прерывает показ и выводит соответствующую анимацию
    public static void ShowQuickReplicaError(string replicaName)
    {
        ShowReplica(replicaName, true);
    }

    public static void HideQuickReplica()
    {
        QuickReplicaController ctrl = (QuickReplicaController)GameObject.FindObjectOfType(typeof(QuickReplicaController));
        if (ctrl != null)
        {
            // Takes effect only while a replica is fully shown, as Hide returns in every other
            // state.
            ctrl.Hide();
        }
    }
	#endregion
}
#endregion
