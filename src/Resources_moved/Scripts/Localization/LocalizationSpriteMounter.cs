/*
 * Swaps the tk2dSprite on this object for the sprite that the current localization maps to a
 * language-prefixed ID. It adds a sprite when the object has none and gives it the camera that
 * contains the object. Start only calls Init, so Init can also be called again directly.
 */
using UnityEngine;

public class LocalizationSpriteMounter : MonoBehaviour	
{
  [HideInInspector]
	public GameObject templateSprite;
  [HideInInspector]
  public tk2dSprite sprite;
  public string LocalizationSpriteName = string.Empty;
  public string LocalizationSpriteCollection = string.Empty;

  public virtual void Start()
  {
    Init();
  }

  public virtual void Init()
  {
    sprite = GetComponent<tk2dSprite>();
    if (GlobalsBridge.Instance.LocalizationManager.CurLocalization == null)
      return;

    string lang = GlobalsBridge.Instance.LocalizationManager.CurLocalization.Language.ToString();
    // The key is language, collection and name, with one underscore before the name: language En,
    // collection Menu and name Play give EnMenu_Play.
    string fullID = lang + LocalizationSpriteCollection + "_" + LocalizationSpriteName;
    Localizedtk2dSprite ltk2dSprite = GlobalsBridge.Instance.LocalizationManager.CurLocalization.GetItem(fullID) as Localizedtk2dSprite;
    if (ltk2dSprite != null)
    {
      if (sprite == null)
      {
        sprite = ltk2dSprite.AddSpriteToObject(gameObject);
        sprite.viewCamera = WindowsManager.GetCameraThatContainsObject(gameObject);
      }
      else
        ltk2dSprite.SwitchCollectionAndSprite(ref sprite);
      sprite.MakePixelPerfect();
    }
  }
}
