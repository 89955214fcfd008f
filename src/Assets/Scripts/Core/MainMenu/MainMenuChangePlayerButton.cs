/*
 * Sizes the main menu's name plate to fit the player name and the change-player label. Start makes
 * an anchor object at the text camera's top-left corner. ResizeFromName runs at the end of that
 * frame, after a purchase and from CompleteOfMainMenuNodeToLeft. It widens the backing texture to
 * the wider label plus a margin, pins the texture to the anchor and centers both labels over it.
 */
using UnityEngine;
using System.Collections;

public class MainMenuChangePlayerButton : MonoBehaviour {
	public GameObject TextName;
	public GameObject TextChangePlayer;
	public GameObject TextSubstrateTexture;

	public Camera TextCamera;

	protected GameObject FakeObject;

	protected Vector3 TextChangePlayerPosition = Vector3.zero;
	protected Vector3 TextNamePosition = Vector3.zero;

	/// <summary>
	/// Keeps the labels' starting positions; resizing takes their y from here and changes only x.
	/// </summary>
	void Awake()
	{
		if (TextName != null)
		{
			TextNamePosition = TextName.transform.position;
		}

		if (TextChangePlayer != null)
		{
			TextChangePlayerPosition = TextChangePlayer.transform.position;
		}
	}

	// Use this for initialization
	void Start () {
		if (!GlobalsBridge.Instance.FreemiumManager.IsPurchased())
		{
			LevelsManager.OnLevelEnding += OnLevelEnding;
			GlobalsBridge.Instance.FreemiumManager.OnGameWasPurchased += OnGameWasPurchased;
		}
		
		if(FakeObject == null)
		{
			FakeObject = new GameObject("FakeObjectMainMenuChangePlayerButton");
			FakeObject.transform.parent = TextSubstrateTexture.transform.parent;
			// (-half width, +half height) of the orthographic view, which is the top-left corner
			// when the text camera is centered at the origin.
			Vector2 CO = new Vector2(TextCamera.orthographicSize * TextCamera.aspect, TextCamera.orthographicSize);
			FakeObject.transform.position = new Vector3(-CO.x,CO.y, TextSubstrateTexture.transform.position.z);
		}

		StartCoroutine(WaitOneFrame());
	}

	IEnumerator WaitOneFrame()
	{
		// The resize runs at the end of the current frame instead of inside Start.
		yield return new WaitForEndOfFrame();
		ResizeFromName();

	}
	
	public void ResizeFromName()
	{
		if(TextName != null && TextSubstrateTexture != null && FakeObject != null)
		{
			float TextName_Width = TextName != null ? TextName.Text().renderer.bounds.size.x : 0.0f;
			float TextChangePlayer_Width = TextChangePlayer != null ? TextChangePlayer.Text().renderer.bounds.size.x : 0.0f;

			// The width is the wider label plus the unit size the camera gives for 20 pixels.
			float new_Width = Mathf.Max(TextName_Width, TextChangePlayer_Width) + TextCamera.returnSizeInUnitsFromPixelsInDepth( 20f, 20f, 1f).x;

			TextSubstrateTexture.GetComponent<tk2dSpritePositioner>().UnitySize = new Vector3(new_Width, TextSubstrateTexture.renderer.bounds.size.y,1.0f);

			// The texture's center is placed 0.49 of its size right of and below the anchor, so it
			// sits just inside the corner; a 4 by 1 size puts the center at anchor + (1.96,
			// -0.49).
			Vector2 leftTopCorner = (Vector2)FakeObject.transform.position + 
									new Vector2(TextSubstrateTexture.GetComponent<tk2dSpritePositioner>().UnitySize.x * 0.49f, -TextSubstrateTexture.GetComponent<tk2dSpritePositioner>().UnitySize.y * 0.49f);

			TextSubstrateTexture.transform.position = new Vector3(leftTopCorner.x,leftTopCorner.y,TextSubstrateTexture.transform.position.z);

			TextName.transform.position = new Vector3(TextSubstrateTexture.transform.position.x,TextNamePosition.y, TextName.transform.position.z);


			if (TextChangePlayer != null)
			{
				TextChangePlayer.transform.position = new Vector3(TextSubstrateTexture.transform.position.x,TextChangePlayerPosition.y, TextName.transform.position.z);
			}

			(TextSubstrateTexture.transform.parent.gameObject).MakePixelPerfect();
		}
	}
	
	void OnGameWasPurchased(bool result)
	{
		// A failed purchase keeps both subscriptions, so a later success can still resize.
		if (!result)
		{
			return;
		}

		ResizeFromName();
		OnLevelEnding();
	}

	void OnLevelEnding()
	{
		// Removes both subscriptions; this is also reached after a successful purchase.
		LevelsManager.OnLevelEnding -= OnLevelEnding;
		GlobalsBridge.Instance.FreemiumManager.OnGameWasPurchased -= OnGameWasPurchased;
	}

	public void CompleteOfMainMenuNodeToLeft()
	{
		ResizeFromName();
	}
}
