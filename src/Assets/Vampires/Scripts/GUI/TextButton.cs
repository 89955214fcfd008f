/*
 * Turns a text mesh into a button: DeviceInput events recolour the text for hover, press and
 * release, play sounds and raise the click on release. In main-menu use, an optional reflection
 * text follows the pressed colour. The box collider can be fitted to the rendered text plus
 * padding in pixels.
 */
using UnityEngine;

[RequireComponent(typeof(tk2dTextMesh))]
[RequireComponent(typeof(BoxCollider))]
public class TextButton : ToolKit2dButton  
{
	public Color normalColor = Color.white;
	public Color hoverColor = Color.yellow;
	public Color pressedColor = Color.white;
	
	public bool stretchColliderToTextX = false;
	public bool stretchColliderToTextY = false;
	public Vector2 stretchAddInPixels = Vector2.zero;
	
	protected tk2dTextMesh mesh;
	
	
	public bool useInMainMenu = false;
	protected Color reflectionColor1 = Color.white, reflectionColor2 = Color.white;
	public tk2dTextMesh reflectionText;
	
	public override void Start()
	{
		mesh = GetComponent<tk2dTextMesh>();
		
		// The normal colour is taken from the mesh at Start with alpha forced to 1, replacing the
		// inspector value.
		normalColor = new Color(mesh.color.r, mesh.color.g, mesh.color.b, 1f);
		
		DeviceInput input = GetComponent<DeviceInput>();
		input.OnDown += OnDown;
		input.OnEnter += OnEnter;
		input.OnExit += OnExit;
		input.OnUp += OnUp;
		input.OnUpOutside += OnUpOutside;
		
		// The collider is made solid, then fitted to the text if either stretch flag is set.
		GetComponent<BoxCollider>().isTrigger = false;
		UpdateCollider();
		
		// The reflection's two colours are saved so release can restore them.
		if (useInMainMenu && reflectionText!=null) {
			reflectionColor1 = reflectionText.color;
			reflectionColor2 = reflectionText.color2;
		}
	}
	
	public override void OnEnter(GameObject sender)
	{
		mesh.color = hoverColor;
		mesh.Commit();
		GlobalsBridge.Instance.AudioManager.PlaySoundInGroup(soundGroup, enterSoundName);
	}
	
	public override void OnExit(GameObject sender)
	{
		// While a press is held, leaving keeps the pressed colour.
		if (!wasDown)
		{
			mesh.color = normalColor;
			mesh.Commit();
		}
	}
	
	public override void OnDown(GameObject sender) 
	{
		mesh.color = pressedColor;
		mesh.Commit();
		
		if (useInMainMenu && reflectionText!=null) {
			// The reflection takes the pressed RGB but keeps each of its saved alphas.
			reflectionText.color = new Color(mesh.color.r, mesh.color.g, mesh.color.b, reflectionColor1.a);
			reflectionText.color2 = new Color(mesh.color.r, mesh.color.g, mesh.color.b, reflectionColor2.a);
			reflectionText.Commit();
		}
		
		wasDown = true;
	}
	
	public override void OnUp(GameObject sender)
	{
		// The click is raised before the hover colour and click sound are applied.
		RaiseClickedEvent();
		mesh.color = hoverColor;
		mesh.Commit();
		
		GlobalsBridge.Instance.AudioManager.PlaySoundInGroup(soundGroup, clickSoundName);
		
		if (useInMainMenu && reflectionText != null) {
			reflectionText.color = reflectionColor1;
			reflectionText.color2 = reflectionColor2;
			reflectionText.Commit();
		}
		
		wasDown = false;
		
	}
	
	public override void OnUpOutside(GameObject sender)
	{
		// Releasing outside resets the look without a click or sound.
		wasDown = false;
		mesh.color = normalColor;
		mesh.Commit();
		
		if (useInMainMenu && reflectionText != null) {
			reflectionText.color = reflectionColor1;
			reflectionText.color2 = reflectionColor2;
			reflectionText.Commit();
		}
	}
	
	
	public virtual void UpdateCollider()
	{
		if (stretchColliderToTextX || stretchColliderToTextY)
		{
			// mesh is set in Start, so calling this earlier changes nothing.
			if (mesh != null) 
			{
				SetCollider(mesh.anchor);
			}
		}
	}
	
	void SetCollider(TextAnchor ta)
	{
		BoxCollider boxCollider = GetComponent<BoxCollider>();
		bool collEn = boxCollider.enabled;
		// A disabled collider reports empty bounds, so it is enabled for the reads and its state
		// is restored at the end.
		boxCollider.enabled = true;
		
		float xSize = stretchColliderToTextX ? mesh.GetMeshDimensionsForString(mesh.text).x : boxCollider.bounds.size.x;
		float ySize = stretchColliderToTextY ? Mathf.Abs( mesh.GetMeshDimensionsForString(mesh.text).y ): boxCollider.bounds.size.y;
		
		float halfXSize = xSize/2;
		float halfYSize = ySize/2;
		
		boxCollider.size = new Vector3(xSize, ySize, boxCollider.size.z);
		// The centre moves half the size along each axis the anchor is not centred on; text 4 by 1
		// with MiddleLeft gives size 4 by 1 and centre (2, 0).
		switch (ta) 
		{
			case TextAnchor.UpperLeft:
				boxCollider.center = new Vector3(halfXSize, halfYSize, 0);
				break;
			case TextAnchor.UpperCenter:
				boxCollider.center = new Vector3(0, halfYSize, 0);
				break;
			case TextAnchor.UpperRight:
				boxCollider.center = new Vector3(-halfXSize, halfYSize, 0);
				break;	

			case TextAnchor.MiddleLeft:
				boxCollider.center = new Vector3(halfXSize, 0, 0);
				break;	
			case TextAnchor.MiddleCenter:
				boxCollider.center = new Vector3(0, 0, 0);
				break;	
			case TextAnchor.MiddleRight:
				boxCollider.center = new Vector3(-halfXSize, 0, 0);
				break;	

			case TextAnchor.LowerLeft:
				boxCollider.center = new Vector3(halfXSize, -halfYSize, 0);
				break;	
			case TextAnchor.LowerCenter:
				boxCollider.center = new Vector3(0, -halfYSize, 0);
				break;	
			case TextAnchor.LowerRight:
				boxCollider.center = new Vector3(-halfXSize, -halfYSize, 0);
				break;	
		}
		
		if (stretchAddInPixels.magnitude > 0)
		{
			// Pixel padding is converted to units at the text's depth and added to the size only,
			// so it grows evenly around the centre.
			Vector2 vpixels = CMHelper.returnSizeInUnitsFromPixelsInDepth(mesh.viewCamera, stretchAddInPixels.x, stretchAddInPixels.y, mesh.gameObject.transform.position.z);
			boxCollider.size += new Vector3(vpixels.x, vpixels.y, 0);
		}
		boxCollider.enabled = collEn;
	}
}
