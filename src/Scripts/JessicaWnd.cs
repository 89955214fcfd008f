using GameData;
using UnityEngine;

/// <summary>
/// Контроллер окна Жессики.
/// </summary>
public class JessicaWnd : MonoBehaviour
{
    /// <summary>
    /// Игровой объект со спрайтом.
    /// </summary>
    public GameObject Sprite;

    public Window window;
    
    /// <summary>
    /// Игровой объект со спрайтом.
    /// </summary>
    protected GameObject tempSprite;

    public Camera JessCamera;

    /// <summary>
    /// Starts fully transparent and is moved one unit along its forward axis. OnShowWindow fades it
    /// to opaque over one second.
    /// </summary>
    public void Start()
    {
        // Делаем окно полностью прозрачным, чтобы был слышен звук и виден спрайт.
        Sprite.TransparentSprite();
        Sprite.transform.Translate(Vector3.forward);
    }

    public void OnShowWindow()
    {
        iTween.ColorTo(Sprite, Color.white, 1f);
    }

    /// <summary>
    /// Fades out over the same delay the window waits before removal.
    /// </summary>
    public void OnDelayedRemove(Window.DRCData data)
    {
        iTween.ColorTo(Sprite, new Color(1,1,1,0), data.Delay);
    }
}
