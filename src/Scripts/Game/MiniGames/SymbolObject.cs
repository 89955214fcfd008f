/*
 * Represents one tile in the symbol-matching grid run by SymbolsHandler, holding its grid cell
 * (posX column, posY row), its symbol id and the normal and selected sprite ids derived from that
 * id. Clicks toggle selection and report back through ParentHandler.OnObjectSelected, while the
 * handler drives the tile through SetSymbolId, SetSelected, SetUnselected and SetMathed. A match
 * marks the tile, plays a glow burst and fades the tile out.
 */
using UnityEngine;

public class SymbolObject : MonoBehaviour, IDeserialized
{
  public int posX;
  public int posY;
  public int symbolId;
  /// <summary>
  /// Normal and selected sprite ids are resolved by name in SetSymbolId, and UpdateSelect switches
  /// between them.
  /// </summary>
  public int spriteId;
  public int spriteSelId;
  public bool isSelected;
  public bool isMatched;
  public bool isRotating;
  [DoNotSerialize]
  public SymbolsHandler ParentHandler;
  [DoNotSerialize]
  public GameObject highlight;
  private Vector3 prevPos;

  private void Start()
  {
    this.highlight = this.transform.Find("Highlight").gameObject;
    this.prevPos = this.transform.position;
    this.isSelected = false;
    this.isMatched = false;
    this.isRotating = false;
    DeviceInput deviceInput = this.GetComponent<DeviceInput>();
    if (deviceInput == null)
      deviceInput = this.gameObject.AddComponent<DeviceInput>();
    deviceInput.OnUp += new DeviceInput.MouseEvent(this.OnUpAsButton);
  }

  public void Deserialized()
  {
    // After loading, the sprites are rebuilt from the saved id; SetSymbolId clears isSelected, so
    // a restored tile shows as unselected.
    this.SetSymbolId(this.symbolId);
    this.UpdateSelect();
  }

  private void OnUpAsButton(GameObject sender)
  {
    // Clicks are ignored on matched tiles, while the handler is locked, and once the game is
    // solved.
    if (this.isMatched || this.ParentHandler.isLocked || this.ParentHandler.isSolved)
      return;
    this.isSelected = !this.isSelected;
    this.UpdateSelect();
    this.ParentHandler.OnObjectSelected(this);
  }

  private void Update()
  {
    Vector3 position = this.transform.position;
    // While a tween moves the tile, it is re-snapped to pixel size on every frame in which it
    // moved.
    if (position != this.prevPos)
      this.GetComponent<tk2dSprite>().MakePixelPerfect();
    this.prevPos = this.transform.position;
  }

  public void SetSelected()
  {
    this.isSelected = true;
    this.UpdateSelect();
    this.ParentHandler.OnObjectSelected(this);
  }

  public void SetUnselected()
  {
    this.isSelected = false;
    this.UpdateSelect();
    this.ParentHandler.OnObjectSelected(this);
  }

  public void SetSymbolId(int id)
  {
    this.symbolId = id;
    tk2dSprite component = this.GetComponent<tk2dSprite>();
    // Ids map to 1-based names, e.g. id 0 uses Symb1 and SymbSel1, so the tile's collection needs
    // both sprites.
    this.spriteId = component.GetSpriteIdByName("Symb" + (id + 1).ToString());
    this.spriteSelId = component.GetSpriteIdByName("SymbSel" + (id + 1).ToString());
    component.spriteId = this.spriteId;
    // Selection is cleared here without refreshing the highlight; callers run UpdateSelect when
    // they need the visuals updated.
    this.isSelected = false;
  }

  public void UpdateSelect()
  {
    this.GetComponent<tk2dSprite>().spriteId = this.isSelected ? this.spriteSelId : this.spriteId;
    float a = this.isSelected ? 0.6f : 0.0f;
    // The highlight fades to alpha 0.6 when selected and to 0 otherwise; a sound plays on every
    // call, even when the state did not change.
    iTween.ColorTo(this.highlight, iTween.Hash("a", a, "time", 0.5f, "easetype", iTween.EaseType.linear));
    if (this.isSelected)
      GlobalsBridge.Instance.AudioManager.PlaySoundInGroup("Corridor", "SelectSpider");
    else
      GlobalsBridge.Instance.AudioManager.PlaySoundInGroup("Corridor", "UnselectSpider");
  }

  public void SetMathed()
  {
    this.isMatched = true;
    this.isSelected = false;
    // The effect runs before UpdateSelect, so the glow copies use whichever sprite the tile is
    // still showing.
    this.PlayMatchEffect();
    this.UpdateSelect();
  }

  private void PlayMatchEffect()
  {
    // Needs a scene object named LightTemplate; without it no effect plays.
    GameObject gameObject = GameObject.Find("LightTemplate");
    if (!(gameObject != null))
      return;
    int copies = 3;
    float scaleStep = 0.05f;
    // Copies 0 to 2 scale to 1, 1.05 and 1.10, then shrink back after 1 s, and each is removed
    // after 3 s; the tile itself fades to transparent after a 1 s delay.
    for (int index = 0; index < copies; ++index)
    {
      GameObject g = (GameObject) Object.Instantiate(gameObject, this.transform.position - new Vector3(0.0f, 0.0f, 3f), this.transform.rotation);
      g.GetComponent<tk2dSprite>().spriteId = g.GetComponent<tk2dSprite>().GetSpriteIdByName(this.GetComponent<tk2dSprite>().GetCurrentSpriteDef().name);
      g.GetComponent<tk2dSprite>().color = Color.black;
      iTween.ColorTo(g, iTween.Hash("color", new Color(0.5f, 0.5f, 0.5f), "easetype", iTween.EaseType.easeInCubic, "time", 0.5f, "includechildren", false));
      iTween.ColorTo(g, iTween.Hash("color", new Color(0.0f, 0.0f, 0.0f), "easetype", iTween.EaseType.easeInCubic, "time", 1f, "delay", 1f, "includechildren", false));
      iTween.ColorTo(this.gameObject, iTween.Hash("a", 0.0f, "easetype", iTween.EaseType.easeInCubic, "time", 1f, "delay", 1f, "includechildren", false));
      iTween.ScaleTo(g, iTween.Hash("scale", new Vector3(1f + scaleStep * (float) index, 1f + scaleStep * (float) index, 1f), "easetype", iTween.EaseType.easeInOutSine, "time", 1f));
      iTween.ScaleTo(g, iTween.Hash("scale", new Vector3(1f, 1f, 1f), "easetype", iTween.EaseType.easeInOutSine, "time", 1f, "delay", 1f));
      Object.Destroy(g, 3f);
    }
  }
}
