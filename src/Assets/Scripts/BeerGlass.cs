/*
 * Models a beer glass the player slides sideways under a stream. The fill level and froth drive a
 * gradient texture offset, bubble emitters, the height of a support node and the tilt of the beer
 * surface mesh. BeerStream calls FillBeer each step it overlaps and StopFillBeer when it leaves,
 * and two froth trigger spheres, pushed by the glass's movement, make the surface slosh. After
 * deserialization the visuals are rebuilt from the stored level. Scene objects are found by name
 * in Start.
 */
using UnityEngine;

public class BeerGlass : MonoBehaviour, IDeserialized
{
	/// <summary>
	/// Fill level from 0 to 1; FillBeer keeps it between 0.1 and 1, while Start and ClearBeer set
	/// it to 0.
	/// </summary>
	public float beerHeihgt;
	[DoNotSerialize]
	public bool isActive;

	[DoNotSerialize]
	public GameObject glassSprite;

	GameObject fxNode;
	GameObject beerFill, glassBack, leftFrothTrigger, rightFrothTrigger, supportNode;
	ParticleEmitter beerBubbles;
	ParticleEmitter[] bubbles = new ParticleEmitter[5];
	Mesh beerFillMesh;
	Camera mCamera;

	Vector3 prevMousePos;
	Vector3 currMousePos;
	Vector3 deltaMousePos;
	Vector3 prevPos;
	Vector3 deltaPos;
	Vector2 maskTexOffset;

	/// <summary>
	/// Set to 0.66666 in advanced mode, slowing the fill to two thirds.
	/// </summary>
	float difficultMultipler = 1f;
	TutorialHandHandler tutorialHandler;
	SoundObject moveSound;
	float moveStopTime;


	/// <summary>
	/// Froth amount from 0 to 1; it rises while filling and decays in Update, never below a third
	/// of the fill level.
	/// </summary>
	float frothHeight;
	float startSupportPY;
	float startFillMeshPY;

    /// <summary>
    /// Set while a pour is running, so the pour sound plays only on the first FillBeer after a
    /// StopFillBeer.
    /// </summary>
    bool isStartFillBeer = false;

	void Start()
	{
		mCamera = Camera.main;
		fxNode = GameObject.Find("FXNode");
		beerFill = GameObject.Find("BeerFill");
		glassBack = GameObject.Find("BeerGlassBack");
		leftFrothTrigger = GameObject.Find("Sphere11");
		rightFrothTrigger = GameObject.Find("Sphere15");
		supportNode = GameObject.Find("SupportNode");

		bubbles[0] = GameObject.Find("Bubbles1").GetComponent<ParticleEmitter>();
		bubbles[1] = GameObject.Find("Bubbles2").GetComponent<ParticleEmitter>();
		bubbles[2] = GameObject.Find("Bubbles3").GetComponent<ParticleEmitter>();
		bubbles[3] = GameObject.Find("Bubbles4").GetComponent<ParticleEmitter>();
		bubbles[4] = GameObject.Find("Bubbles5").GetComponent<ParticleEmitter>();
		beerBubbles = GameObject.Find("BeerBubbles").GetComponent<ParticleEmitter>();
		tutorialHandler = TutorialHandHandler.instance;
		startSupportPY = supportNode.transform.position.y;

		isActive = true;

		beerHeihgt = 0f;
		frothHeight = 0f;

		prevPos = transform.position;

		maskTexOffset = new Vector2(0f, 0.5f);
		beerFill.renderer.sharedMaterial.SetTextureOffset("_GradientTex", maskTexOffset);

		beerBubbles.minEnergy = 0f;
		beerBubbles.maxEnergy = 0f;

		for (int i = 0; i < 5; i++)
		{
			bubbles[i].minEmission = 0f;
			bubbles[i].maxEmission = 0f;
			bubbles[i].localVelocity = Vector3.zero;
			bubbles[i].rndVelocity = Vector3.zero;
		}

		beerFillMesh = beerFill.GetComponent<MeshFilter>().mesh;
		// Baseline height of top vertices 2 and 3, which Update shifts to tilt the surface.
		startFillMeshPY = beerFillMesh.vertices[2].y;

		DeviceInput deviceInput;
		deviceInput = this.GetComponent<DeviceInput>( );
		if( deviceInput == null ) {
			deviceInput = this.gameObject.AddComponent<DeviceInput>( );
		}
		deviceInput.OnDown += OnDown;
		deviceInput.OnDrag += OnDrag;

		if (GlobalsBridge.Instance.PlayersManager.Players.CurrentPlayer.save.gameModeType == HintSettings.TYPE_OF_GAME.ADVANCE)
			difficultMultipler = 0.66666f;
	}

	public void Deserialized()
	{
        // Runs FillBeer once with the flag already set, which redraws texture, bubbles and support
        // for the restored level without the pour sound. It still adds one frame's growth and
        // froth, and raises the level to at least 0.1.
        isStartFillBeer = true;
        FillBeer();
        isStartFillBeer = false;
	}

	void Update()
	{
		// Reacts only when the glass moved since the last frame.
		if (transform.position != prevPos)
		{
			deltaPos = transform.position - prevPos;
			prevPos = transform.position;

			// Effects, fill and back follow the glass x at 1.15, 1.25 (with a fixed offset) and
			// 1.35 times its value.
			Vector3 pos = fxNode.transform.position;
			pos.x = transform.position.x * 1.15f;
			fxNode.transform.position = pos;

			pos = beerFill.transform.position;
			pos.x = transform.position.x * 1.25f - 1.106588f;
			beerFill.transform.position = pos;

			pos = glassBack.transform.position;
			pos.x = transform.position.x * 1.35f;
			glassBack.transform.position = pos;

			float deltaFrothY = Mathf.Abs((rightFrothTrigger.transform.position.y - leftFrothTrigger.transform.position.y) / 2f);
			// Slosh impulse is half the sideways move minus the triggers' current half height gap,
			// clamped to 0..0.3; e.g. a 0.4 move with level triggers gives 0.2. Moving left lifts
			// the right trigger and drops the left, and moving right does the reverse.
			float freeFrothY = Mathf.Clamp(Mathf.Abs(deltaPos.x) * 0.5f - deltaFrothY * 1f, 0f, 0.3f);
			if (deltaPos.x < 0f)
			{
			rightFrothTrigger.rigidbody.AddForce(0f, freeFrothY, 0f, ForceMode.VelocityChange);
			leftFrothTrigger.rigidbody.AddForce(0f, - freeFrothY, 0f, ForceMode.VelocityChange);
			}
			else
			{
				leftFrothTrigger.rigidbody.AddForce(0f, freeFrothY, 0f, ForceMode.VelocityChange);
				rightFrothTrigger.rigidbody.AddForce(0f, - freeFrothY, 0f, ForceMode.VelocityChange);
			}
		}

		// Froth decays 0.2 per second down to a third of the fill level; at level 0.9 it rests at
		// 0.3.
		frothHeight -= 0.2f * Time.deltaTime;
		if (frothHeight < beerHeihgt / 3f)
		{
			frothHeight = beerHeihgt / 3f;
		}

		for (int i = 0; i < 5; i++)
		{
			// Bubble emission and rise speed scale with froth, so at 0 the emitters stop.
			bubbles[i].minEmission = 50f * frothHeight;
			bubbles[i].maxEmission = 50f * frothHeight;
			bubbles[i].localVelocity = new Vector3(0f, 4f * frothHeight, 0f);
			bubbles[i].rndVelocity = new Vector3(0.5f, 2f * frothHeight, 0f);
		}

		// Vertex 2 drops and vertex 3 rises by half the trigger height gap; vertices returns a
		// copy, so the edited array must be written back.
		float diffFrothY = (rightFrothTrigger.transform.position.y - leftFrothTrigger.transform.position.y) / 2f;

		Vector3[] pts = beerFillMesh.vertices;
		pts[2].y = startFillMeshPY - diffFrothY;
		pts[3].y = startFillMeshPY + diffFrothY;
		beerFillMesh.vertices = pts;
	}

	void OnDown(GameObject sender)
	{
		Vector2 mousePos = tutorialHandler.isActive ? tutorialHandler.handScreenPosition : GlobalsBridge.Instance.InputManager.GetMousePosition(gameObject);
		// Both points start at the press so the first drag delta counts from there.
		prevMousePos = currMousePos = mCamera.ScreenToWorldPoint (new Vector3 (mousePos.x, mousePos.y, transform.position.z - mCamera.transform.position.z));
	}

	void OnDrag(GameObject sender)
	{
		// isActive is set in Start; clearing it freezes dragging.
		if (!isActive)
			return;
		Vector2 mousePos = tutorialHandler.isActive ? tutorialHandler.handScreenPosition : GlobalsBridge.Instance.InputManager.GetMousePosition(gameObject);
		currMousePos = mCamera.ScreenToWorldPoint (new Vector3 (mousePos.x, mousePos.y, transform.position.z - mCamera.transform.position.z));
		Vector3 deltaMousePos = currMousePos - prevMousePos;

		// Tests glassSprite, which must be assigned before any drag, at its shifted x first. If it
		// would reach the viewport's left or right edge, the move is dropped and prevMousePos
		// kept, so the next delta still counts from the last accepted point.
		Vector3 pos = glassSprite.transform.position;
		pos.x += deltaMousePos.x;
		Vector3 posInViewport = mCamera.WorldToViewportPoint(pos);
		if (posInViewport.x <= 0f || posInViewport.x >= 1f)
			return;

		pos = transform.position;
		pos.x += deltaMousePos.x;
		transform.position = pos;

		this.deltaMousePos = deltaMousePos;
		prevMousePos = currMousePos;
	}

	public void FillBeer()
	{
		// Rises 0.12 per second, or 0.08 in advanced mode; going from 0.1 to full takes 7.5
		// seconds normally and about 11.25 in advanced mode.
		beerHeihgt += 0.12f * difficultMultipler * Time.deltaTime;
		if (beerHeihgt < 0.1f)
			beerHeihgt = 0.1f;
		if (beerHeihgt > 1f)
			beerHeihgt = 1f;

		frothHeight += 0.6f * Time.deltaTime;
		if (frothHeight > 1f)
			frothHeight = 1f;

		// Offset is 0.5 when empty and 0 when full.
		maskTexOffset.y = 0.5f - beerHeihgt / 2f;
		beerFill.renderer.sharedMaterial.SetTextureOffset("_GradientTex", maskTexOffset);

		beerBubbles.minEnergy = 3.5f * beerHeihgt;
		beerBubbles.maxEnergy = 3.5f * beerHeihgt;

		Vector3 pos = supportNode.transform.position;
		// The support node rises 6.5 units above its starting height over the full range.
		pos.y = 6.5f * beerHeihgt + startSupportPY;
		supportNode.transform.position = pos;

        if(!isStartFillBeer)
            GlobalsBridge.Instance.AudioManager.PlaySoundInGroup("Pub", "Pub_Beer_Filled_Glasses");

        isStartFillBeer = true;
    }

	public void StopFillBeer()
	{
        isStartFillBeer = false;
	}

	/// <summary>
	/// Empties the glass and clears its particles at once; isStartFillBeer is left unchanged.
	/// </summary>
	public void ClearBeer()
	{
		beerHeihgt = 0f;
		frothHeight = 0f;

		maskTexOffset.y = 0.5f;
		beerFill.renderer.sharedMaterial.SetTextureOffset("_GradientTex", maskTexOffset);

		beerBubbles.minEnergy = 0f;
		beerBubbles.maxEnergy = 0f;
		beerBubbles.ClearParticles();

		for (int i = 0; i < 5; i++)
		{
			bubbles[i].minEmission = 0f;
			bubbles[i].maxEmission = 0f;
			bubbles[i].ClearParticles();
		}

		Vector3 pos = supportNode.transform.position;
		pos.y = startSupportPY;
		supportNode.transform.position = pos;
	}

	/// <summary>
	/// Only the glass and back renderers are toggled; fill and effects stay as they are.
	/// </summary>
	public void Show()
	{
		GetComponent<MeshRenderer>().enabled = true;
		glassBack.GetComponent<MeshRenderer>().enabled = true;
	}

	public void Hide()
	{
		GetComponent<MeshRenderer>().enabled = false;
		glassBack.GetComponent<MeshRenderer>().enabled = false;
	}
}
