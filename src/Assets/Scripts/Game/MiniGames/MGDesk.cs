/*
 * Slides an instruction desk in and out from the left edge of the interface camera and shows the
 * current mini-game's localized name on it. OnEnableInterface needs mgInstructions to be set,
 * which MGInstructions.Awake does. It parks the desk mostly off-screen, builds the text mesh,
 * resets the arrows and subscribes the open, close and touch handlers. The open and close handlers
 * start iTween slides and arrow fades, and the oncomplete callbacks finish each move. curState
 * gates every step, and OnDisableInterface undoes the subscriptions and the text mesh.
 */
using UnityEngine;

public class MGDesk : MonoBehaviour
{
	/// <summary>
	/// While null, OnEnableInterface returns before doing anything.
	/// </summary>
	public static MGInstructions mgInstructions = null;
	/// <summary>
	/// Each Awake overwrites this with the awakening desk.
	/// </summary>
	public static MGDesk instance = null;
	
	public tk2dSprite arrowOpen = null;
	public tk2dSprite arrowClose = null;
	
	/// <summary>
	/// Owned by the desk: destroyed and rebuilt on each enable and destroyed on disable.
	/// </summary>
	protected tk2dTextMesh templateTextMesh = null;
	
	public float showTime = 1f;
	/// <summary>
	/// Pixels of the hidden desk left visible, converted to world units at the desk's depth.
	/// </summary>
	public float offsetX = 100f;
	/// <summary>
	/// After enabling, this holds the hidden local position; closing tweens back to its x and
	/// disabling restores its x.
	/// </summary>
	protected Vector3 orgPosition = Vector3.zero;
	
	public enum DeskState
	{
		Showing = 0, // показывается стол
		Hiding = 1, // скрывается
		Visible = 2, // виден
		Invisible = 3, // скрыт
	}
	/// <summary>
	/// Only Visible allows closing and only Invisible allows opening, so Showing and Hiding ignore
	/// both.
	/// </summary>
	protected DeskState curState = DeskState.Invisible;
	
	void Awake()
	{
		instance = this;
	}
	
	void OnEnableInterface()
	{
		if( mgInstructions == null ) return;
		
		orgPosition = transform.localPosition;
		// Half the view's width and height in world units, e.g. orthographicSize 5 and aspect 1.6
		// give (8, 5).
		Vector2 size = new Vector2( GameInterfaceManager.Instance.mainInterfaceCamera.orthographicSize *
			GameInterfaceManager.Instance.mainInterfaceCamera.aspect,
			GameInterfaceManager.Instance.mainInterfaceCamera.orthographicSize);
		
		float offsetUnits = CMHelper.returnUnitsFromPixelsInDepth(GameInterfaceManager.Instance.mainInterfaceCamera, offsetX, orgPosition.z);
		// Puts the desk's right edge at the left screen edge, then shifts it right by offsetUnits;
		// e.g. size.x 8, extents.x 2, offset 0.5 gives x = -9.5.
		transform.localPosition = new Vector3( -size.x - Mathf.Abs(gameObject.Sprite().GetBounds().extents.x) + 
			offsetUnits, orgPosition.y, orgPosition.z );
		gameObject.Sprite().MakePixelPerfect();
		// Stored again so the hidden position includes the pixel-perfect adjustment.
		orgPosition = transform.localPosition;
		
		// Enabled while its bounds place and wrap the text, then disabled again.
		gameObject.collider.enabled = true;
		
		if(templateTextMesh!=null) GameObject.Destroy(templateTextMesh.gameObject);
		GameObject generatedTemplate = GlobalsBridge.Instance.LocalizationManager.CurLocalization.GetItem<Localizedtk2dStyle>("MGInstructions").InstanciateFont("InstructionItemText");
		templateTextMesh = generatedTemplate.GetComponent<tk2dTextMesh>();					
		templateTextMesh.text = LocalizationStringMounter.GetRightName(mgInstructions.localName);
		templateTextMesh.anchor = TextAnchor.MiddleCenter;
		// Sized to the localized name so none of it is cut.
		templateTextMesh.maxChars = templateTextMesh.text.Length;
		templateTextMesh.color = new Color(0f, 0f, 0f, 1f);
		templateTextMesh.color2 = new Color(0f, 0f, 0f, 1f);
		templateTextMesh.viewCamera = GameInterfaceManager.Instance.mainInterfaceCamera;
		templateTextMesh.transform.parent = gameObject.transform;
		templateTextMesh.transform.position = gameObject.collider.bounds.center;
		// One unit along the mesh's back axis so the text sits in front of the desk.
		templateTextMesh.transform.Translate(Vector3.back);
		templateTextMesh.formatting = true;
		// Wrap width in font texels, e.g. a 4-unit collider with texel width 0.01 gives 400.
		templateTextMesh.wordWrapWidth = (int)(collider.bounds.size.x / templateTextMesh.font.texelSize.x);
		// Replaces the text with its wrapped form.
		templateTextMesh.text = templateTextMesh.FormatText();
		templateTextMesh.MakePixelPerfect();
		templateTextMesh.Commit();
		
		collider.enabled = false;
		
		// Hidden state: close arrow invisible and unclickable, open arrow opaque and clickable.
		curState = DeskState.Invisible;
		arrowClose.gameObject.TransparentSprite();
		arrowClose.collider.enabled = false;
		arrowOpen.gameObject.WhiteSprite();
		arrowOpen.collider.enabled = true;
		
		arrowOpen.GetComponent<DeviceInput>().OnUp += new DeviceInput.MouseEvent(HandleOnUpOpen);
		arrowClose.GetComponent<DeviceInput>().OnUp += new DeviceInput.MouseEvent(HandleOnUpClose);
		GlobalsBridge.Instance.InputManager.OnTouchStarted += new InputManager.OnTouchStartedDelegate(OnTouchStarted);
	}
	
	/// <summary>
	/// A touch starting anywhere but the arrows closes the desk, which has effect only when
	/// Visible.
	/// </summary>
	void OnTouchStarted(int fingerID, Vector2 position, GameObject startedObject)
	{
		if(startedObject != arrowClose.gameObject && startedObject != arrowOpen.gameObject)
			HandleOnUpClose(this.gameObject);
	}
	
	void HandleOnUpClose (GameObject sender)
	{
		if(curState == DeskState.Showing || curState == DeskState.Hiding || curState == DeskState.Invisible)
			return;
		
		// OnDeskWasHidden finishes the close when the slide ends.
		iTween.MoveTo(this.gameObject, iTween.Hash("x", orgPosition.x, "islocal", true, "time", showTime,
			"easetype", iTween.EaseType.easeInOutExpo, "oncompletetarget", this.gameObject, "oncomplete", "OnDeskWasHidden"));
		
		iTween.ColorTo(arrowOpen.gameObject, new Color(1f, 1f, 1f, 1f), showTime);
		// Arrows stay unclickable until the completion callback.
		arrowOpen.collider.enabled = false;
		
		iTween.ColorTo(arrowClose.gameObject, new Color(1f, 1f, 1f, 0f), showTime);
		arrowClose.collider.enabled = false;
		
		curState = DeskState.Hiding;
	}
	
	void HandleOnUpOpen (GameObject sender)
	{
		if(curState == DeskState.Hiding || curState == DeskState.Showing || curState == DeskState.Visible)
			return;
		
		Vector2 size = new Vector2( GameInterfaceManager.Instance.mainInterfaceCamera.orthographicSize *
			GameInterfaceManager.Instance.mainInterfaceCamera.aspect,
			GameInterfaceManager.Instance.mainInterfaceCamera.orthographicSize );
		// Brings the desk fully on screen, e.g. size.x 8 and extents.x 2 give x = -6.1.
		iTween.MoveTo(this.gameObject,	iTween.Hash("x", -size.x + Mathf.Abs(gameObject.Sprite().GetBounds().extents.x - 0.1f),
			"islocal", true, "time", showTime, "easetype", iTween.EaseType.easeInOutExpo, "oncompletetarget", this.gameObject, "oncomplete", "OnDeskWasShown"));
		
		iTween.ColorTo(arrowOpen.gameObject, new Color(1f, 1f, 1f, 0f), showTime);
		arrowOpen.collider.enabled = false;
		
		iTween.ColorTo(arrowClose.gameObject, new Color(1f, 1f, 1f, 1f), showTime);
		arrowClose.collider.enabled = false;
		
		curState = DeskState.Showing;
		
		templateTextMesh.MakePixelPerfect();
	}
	
	/// <summary>
	/// Called by iTween by name at the end of the open slide.
	/// </summary>
	void OnDeskWasShown ()
	{
		arrowClose.collider.enabled = true;
		gameObject.Sprite().MakePixelPerfect();
		curState = DeskState.Visible;
	}
	
	void OnDeskWasHidden()
	{
		arrowOpen.collider.enabled = true;
		gameObject.Sprite().MakePixelPerfect();
		curState = DeskState.Invisible;
	}
	
	void OnDisableInterface()
	{
		// Only x is restored; y and z are left as they are.
		transform.localPosition = new Vector3(orgPosition.x, transform.localPosition.y, transform.localPosition.z);
		// New delegate instances still unsubscribe, since delegates with the same target and
		// method compare equal.
		GlobalsBridge.Instance.InputManager.OnTouchStarted -= new InputManager.OnTouchStartedDelegate(OnTouchStarted);
		arrowOpen.GetComponent<DeviceInput>().OnUp -= new DeviceInput.MouseEvent(HandleOnUpOpen);
		arrowClose.GetComponent<DeviceInput>().OnUp -= new DeviceInput.MouseEvent(HandleOnUpClose);
		if(templateTextMesh!=null) GameObject.Destroy(templateTextMesh.gameObject);
	}
	
}
