/*
 * Runs one puzzle piece: clicking it cross-fades it into its SwitchToObject counterpart and
 * resizes both so the swap looks continuous. When SwitchAndMove is set, it then flies the
 * counterpart along a generated path to the counterpart's original spot. Start wires the click and
 * finds the handler, and Init fills the start and target positions that Switch and StartMove use,
 * so Init has to run first. Switch schedules StartMove, and the path tween ends in
 * OnPathCompleted, which plays a glow effect, marks the piece as on target and reports it to
 * PictureStonesHandler.OnTarget.
 */
using UnityEngine;

public class SwitchObject : MonoBehaviour, IDeserialized
{
  [DoNotSerialize]
  public GameObject SwitchToObject;
  [DoNotSerialize]
  public PictureStonesHandler ParentHandler;
  public bool SwitchAndMove;
  public bool isSwitched;
  public bool isOnTarget;
  private Vector3 startPosition;
  private Vector3 targetPosition;
  private string targetSpriteName;
  /// <summary>
  /// One particle template shared by all instances and created lazily by the first Start; StartMove
  /// clones it for each flight.
  /// </summary>
  private static GameObject InventoryTailPartical;
  private tk2dSpriteCollectionData defaultSpriteCollection;

  private void Start()
  {
    // The cached sprite name is later looked up by name in the glow template's collection in
    // OnPathCompleted.
    this.targetSpriteName = this.SwitchToObject.GetComponent<tk2dSprite>().GetSpriteTextureName();
    this.defaultSpriteCollection = this.SwitchToObject.GetComponent<tk2dSprite>().Collection;
    // The handler is searched for under two scene paths; if neither exists, the GetComponent call
    // below throws.
    GameObject handlerObject = GameObject.Find("MiniGame/MGHandler");
    if (handlerObject == null)
      handlerObject = GameObject.Find("_MG_Handler");
    this.ParentHandler = handlerObject.GetComponent<PictureStonesHandler>();
    if (SwitchObject.InventoryTailPartical == null)
      SwitchObject.InventoryTailPartical = (GameObject) Object.Instantiate(Resources.Load("Prefabs/Particles/Inventory/InventoryTail"));
    DeviceInput deviceInput = this.GetComponent<DeviceInput>();
    if (deviceInput == null)
      deviceInput = this.gameObject.AddComponent<DeviceInput>();
    deviceInput.OnUp += new DeviceInput.MouseEvent(this.OnUpAsButton);
  }

  public void Init()
  {
    // The start is one unit further along z than the piece itself, e.g. a piece at (10, 5, 0)
    // gives (10, 5, 1).
    this.startPosition = this.gameObject.transform.position + Vector3.forward;
    this.targetPosition = this.SwitchToObject.transform.position;
    // A piece restored as already on target counts as switched, so Switch ignores it, and it is
    // shown in its final state at once: counterpart visible, piece transparent and unclickable.
    this.isSwitched = this.isOnTarget;
    if (!this.isOnTarget)
      return;
    this.SwitchToObject.gameObject.SetActive(true);
    this.GetComponent<tk2dSprite>().color = new Color(1f, 1f, 1f, 0.0f);
    this.collider.enabled = false;
  }

  public void Deserialized()
  {
  }

  private void OnUpAsButton(GameObject sender)
  {
    // Clicks are ignored while the cursor manager reports the cursor as disabled.
    if (!GlobalsBridge.Instance.CursorManager.IsCursorEnabled)
      return;
    this.Switch();
  }

  public void Switch()
  {
    // Runs at most once per piece, because isSwitched is set before any animation starts.
    if (!(this.SwitchToObject != null) || this.isSwitched)
      return;
    this.isSwitched = true;
    this.SwitchToObject.GetComponent<tk2dSprite>().color = new Color(1f, 1f, 1f, 0.0f);
    this.SwitchToObject.gameObject.SetActive(true);
    // Cross-fade: the piece fades out after a 0.25 s delay, while the counterpart, made
    // transparent and activated just above, fades in over 0.75 s.
    iTween.ColorTo(this.gameObject, iTween.Hash("a", 0.0f, "easetype", iTween.EaseType.easeInOutSine, "time", 0.75f, "delay", 0.25f));
    iTween.ColorTo(this.SwitchToObject, iTween.Hash("a", 1f, "easetype", iTween.EaseType.easeInOutSine, "time", 0.75f));
    float cameraScale = 1f;
    if (this.ParentHandler.BackCamera != null && this.ParentHandler.FrontCamera != null)
    {
      // The ratio of the two orthographic sizes converts between the back and front camera views,
      // e.g. front 6 over back 3 gives 2, so the piece is doubled before it is measured.
      cameraScale = this.ParentHandler.FrontCamera.orthographicSize / this.ParentHandler.BackCamera.orthographicSize;
      this.transform.localScale *= cameraScale;
    }
    Vector2 ownSize = (Vector2) this.GetComponent<MeshRenderer>().bounds.size;
    Vector2 targetSize = (Vector2) this.SwitchToObject.GetComponent<MeshRenderer>().bounds.size;
    // Per-axis size of the piece relative to the counterpart, e.g. piece bounds 80x40 over
    // counterpart bounds 40x40 give (2, 1).
    Vector2 sizeRatio = new Vector2(ownSize.x / targetSize.x, ownSize.y / targetSize.y);
    // ScaleFrom starts the counterpart at the piece's relative size, divided by the camera factor,
    // and eases it back to its own scale over one second, so it appears to grow out of the piece
    // while the piece shrinks toward 1/ratio.
    iTween.ScaleFrom(this.SwitchToObject, iTween.Hash("x", (float) ((double) sizeRatio.x / (double) cameraScale), "y", (float) ((double) sizeRatio.y / (double) cameraScale), "time", 1f, "easetype", iTween.EaseType.easeOutQuad, "oncomplete", "OnScaleCompleted", "oncompletetarget", this.gameObject));
    iTween.ScaleTo(this.gameObject, iTween.Hash("x", (1f / sizeRatio.x), "y", (1f / sizeRatio.y), "time", 1f, "easetype", iTween.EaseType.easeOutQuad));
    if (this.SwitchAndMove)
    {
      if (this.ParentHandler.BackCamera != null && this.ParentHandler.FrontCamera != null)
      {
        // Maps the start position as seen by the back camera onto the same screen spot in the
        // front camera's world, so both objects appear where the piece was.
        Vector3 screenPoint = this.ParentHandler.BackCamera.WorldToScreenPoint(this.startPosition);
        Vector3 worldPoint = this.ParentHandler.FrontCamera.ScreenToWorldPoint(screenPoint);
        this.SwitchToObject.transform.position = worldPoint;
        this.transform.position = worldPoint;
      }
      else
      {
        this.SwitchToObject.transform.position = this.startPosition;
        this.transform.position = this.startPosition;
      }
      // Parenting makes the fading piece travel with the counterpart; the z values put the piece 2
      // below and the counterpart 1 below the target z, so the two never share a depth.
      this.transform.parent = this.SwitchToObject.transform;
      this.collider.enabled = false;
      Vector3 position = this.transform.position;
      position.z = this.targetPosition.z - 2f;
      this.transform.position = position;
      Vector3 vector3 = this.SwitchToObject.transform.position;
      vector3.z = this.targetPosition.z - 1f;
      this.SwitchToObject.transform.position = vector3;
      // A short delay before the flight; StartMove reads the startPosition and targetPosition that
      // Init set.
      this.Invoke("StartMove", 0.1f);
    }
    GlobalsBridge.Instance.AudioManager.PlaySoundInGroup("SittingRoom", "StoneClick");
    if (!(HOAntiClick.instance != null))
      return;
    HOAntiClick.instance.UnSetAnticlick();
  }

  private void OnScaleCompleted()
  {
  }

  private void StartMove()
  {
    // The same 1.5 s serves as the particle lifetime and the path duration, so the trail lasts
    // exactly as long as the flight.
    float lifetime = 1.5f;
    // Both path ends are forced to z = -4; this overwrites the stored fields themselves, so any
    // later use sees the flattened z.
    this.startPosition.z = -4f;
    this.targetPosition.z = -4f;
    // The clone of the shared template is parented to the counterpart, so the trail follows it
    // along the path.
    GameObject tail = (GameObject) Object.Instantiate(SwitchObject.InventoryTailPartical, this.SwitchToObject.transform.position, Quaternion.identity);
    tail.transform.parent = this.SwitchToObject.transform;
    tail.GetComponent<ParticleSystem>().Play();
    tail.GetComponent<ParticleSystem>().startLifetime = lifetime;
    // The path component is named after the counterpart so that iTweenPath.GetPath can find the
    // generated path; OnPathCompleted is sent to this piece when the linear move ends.
    iTweenPath component = this.SwitchToObject.AddComponent<iTweenPath>();
    PathCreator.CreatePath(ref component, this.SwitchToObject.name, this.startPosition, this.targetPosition, 3);
    iTween.MoveTo(this.SwitchToObject, iTween.Hash("path", iTweenPath.GetPath(component.pathName), "time", lifetime, "easetype", iTween.EaseType.linear, "oncomplete", "OnPathCompleted", "oncompletetarget", this.gameObject));
    GlobalsBridge.Instance.AudioManager.PlaySoundInGroup("SittingRoom", "StoneMove");
  }

  private void OnPathCompleted()
  {
    GameObject gameObject = GameObject.Find("lightTemplate");
    // After landing, pushes the counterpart 2 units along its local forward axis.
    this.SwitchToObject.transform.Translate(Vector3.forward * 2f);
    if (gameObject != null)
    {
      // Three black copies of the counterpart's sprite pulse to grey and back while growing to
      // scales 1, 1.02 and 1.04 for copies 0 to 2; each copy is destroyed after 3 s. The
      // template's collection must hold a sprite named targetSpriteName.
      int copies = 3;
      float scaleStep = 0.02f;
      for (int index = 0; index < copies; ++index)
      {
        GameObject g = (GameObject) Object.Instantiate(gameObject, this.SwitchToObject.transform.position - new Vector3(0.0f, 0.0f, 1f), this.SwitchToObject.transform.rotation);
        g.GetComponent<tk2dSprite>().spriteId = g.GetComponent<tk2dSprite>().GetSpriteIdByName(this.targetSpriteName);
        g.GetComponent<tk2dSprite>().color = Color.black;
        iTween.ColorTo(g, iTween.Hash("color", new Color(0.5f, 0.5f, 0.5f), "easetype", iTween.EaseType.easeInCubic, "time", 0.5f));
        iTween.ColorTo(g, iTween.Hash("color", new Color(0.0f, 0.0f, 0.0f), "easetype", iTween.EaseType.easeInCubic, "time", 1f, "delay", 0.5f));
        iTween.ScaleTo(g, iTween.Hash("scale", new Vector3(1f + scaleStep * (float) index, 1f + scaleStep * (float) index, 1f), "easetype", iTween.EaseType.easeInOutSine, "time", 1f));
        iTween.ScaleTo(g, iTween.Hash("scale", new Vector3(1f, 1f, 1f), "easetype", iTween.EaseType.easeInOutSine, "time", 1f, "delay", 0.5f));
        Object.Destroy(g, 3f);
      }
    }
    GlobalsBridge.Instance.AudioManager.PlaySoundInGroup("SittingRoom", "StoneSet");
    // The flag is set before the handler is notified, so OnTarget sees this piece as already
    // placed.
    this.isOnTarget = true;
    this.ParentHandler.OnTarget(this);
  }
}
