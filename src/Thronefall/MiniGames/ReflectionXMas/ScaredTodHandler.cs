/*
 * A scratch-off minigame. While the brush is held and the pointer moves, a ray from the brush
 * toward +z must hit this sprite. The brush offset is then mapped to a texel of _GradientTex, and
 * a 3x3 stamp lowers alpha there. The alpha removed adds to cleanCount, and passing targetClean
 * completes the game. Pixels are saved and restored for serialization. The texture comes from the
 * shared material, so OnDestroy writes the starting image back.
 */
using System.Linq;
using UnityEngine;

public class ScaredTodHandler : MGMainHandler, IDeserialized
{
	[DoNotSerializeAttribute]
	public Camera mCamera;
	[DoNotSerializeAttribute]
	public MiniGame mg;

	public Color[] savedImage;
	
	public float cleanCount = 0;
	
	public float targetClean = 0;

	private Texture2D texture;
	private tk2dSprite sprite;
	private Bounds spriteBounds;
	private float uvSizeX; 
	private float uvSizeY;
	
	private Color[] startImage;
	
	private Vector2 prevMousePos;
	private MoveObject brush;
	
	/// <summary>
	/// The stamp lowers alpha by 1 at the centre, by 0.5 on the four side neighbours and by 0.2 on
	/// the diagonals, all scaled by intensive in Start.
	/// </summary>
	private int[] dx = {0, 1, 0, -1, 0, 1, -1, -1, 1};
	private int[] dy = {0, 0, 1, 0, -1, 1, 1, -1, -1};
	private float[] alpha = {1, 0.5f, 0.5f, 0.5f, 0.5f, 0.2f, 0.2f, 0.2f, 0.2f};
	
	private float intensive = 1;
	
	private int prevHx = 0;
	private int prevHy = 0;
	
	private int PointCount = 9;
	
	private bool moveSoundWasPlayed;
	

	void Start()
	{
		texture = (Texture2D)gameObject.renderer.sharedMaterial.GetTexture("_GradientTex");
		startImage = texture.GetPixels();
		brush = transform.parent.FindChild("Brush").gameObject.GetComponent<MoveObject>();
		
		sprite = GetComponent<tk2dSprite>();
		
		spriteBounds = sprite.GetBounds();
		
		Vector2[] uv = sprite.GetCurrentSpriteDef().uvs;
		
		float uvMaxX = Mathf.Max(new float[]{uv[0].x, uv[1].x, uv[2].x, uv[3].x});
		float uvMinX = Mathf.Min(new float[]{uv[0].x, uv[1].x, uv[2].x, uv[3].x});
		
		float uvMaxY = Mathf.Max(new float[]{uv[0].y, uv[1].y, uv[2].y, uv[3].y});
		float uvMinY = Mathf.Min(new float[]{uv[0].y, uv[1].y, uv[2].y, uv[3].y});
		
		uvSizeX = uvMaxX - uvMinX;
		uvSizeY = uvMaxY - uvMinY;
		
		// The target grows with area, using integer division: a width of 32 gives 56.1, and a
		// width of 64 gives 56.1 * 4 = 224.4.
		targetClean = 56.1f * Mathf.Pow(texture.width/32, 2);
		
		for (int i = 0; i < alpha.Length; i++) alpha[i] *= intensive;
	}
	
	protected override void SaveData ()
	{
		savedImage = texture.GetPixels();
	}
	
	public void Deserialized ()
	{
		texture.SetPixels(savedImage);
		texture.Apply();
	}
	
	
	void Update()
	{
		Vector2 mousePos = GlobalsBridge.Instance.InputManager.GetMousePosition(this.gameObject);
		
		Vector3 brushPosition = brush.transform.position;

		if (brush.isMouseDown && mousePos != prevMousePos )
		{
			RaycastHit hit;
			
			if (Physics.Raycast(brushPosition, Vector3.forward, out hit))
			{
			
				if ((hit.transform == null) || (hit.transform.gameObject != this.gameObject)) return;
				
				
				Vector2 uvCalc = brush.transform.position - this.transform.position;
				
				// The offset over the bounds size gives -0.5..0.5, and +0.5 shifts it to 0..1.
				// That is then scaled by the sprite's UV span and the texture size. For example,
				// the centre with uvSizeX 0.5 and width 256 gives 64.
				int curHx = (int)((uvCalc.x/spriteBounds.size.x + 0.5f) * uvSizeX * texture.width);
				int curHy = (int)((uvCalc.y/spriteBounds.size.y + 0.5f) * uvSizeY * texture.height);
				
				if (curHx  < 0 || curHx  > texture.width) return;
				if (curHy  < 0 || curHy  > texture.height) return;

				// Only a move to a new texel stamps, so holding the brush still does not keep
				// clearing.
				if ((curHx != prevHx) || (curHy != prevHy))
				{
					for (int i = 0; i < PointCount; i++)
					{
						int hx = curHx + dx[i];
						int hy = curHy + dy[i];
						
						if (hx < 0 || hy < 0 || hx >= texture.width || hy >= texture.height) continue;
					
						float colorAlpha = texture.GetPixel(hx, hy).a;
						float setAlpha = Mathf.Max(colorAlpha - alpha[i], 0);
						
						// Counts only the alpha actually removed: a texel at 0.3 hit by the 0.5
						// step drops to 0 and adds 0.3.
						cleanCount += colorAlpha - setAlpha;
						
						texture.SetPixel(hx, hy , new Color(1, 1, 1, setAlpha));
					}
					
					texture.Apply();
					prevHx = curHx;
					prevHy = curHy;
					
					if ((cleanCount > targetClean) && !isCompleted)
					{
						OnGameCompleted();
					}

				}
				
				// The powder sound plays once per stretch of movement faster than 1 unit per
				// frame. Slowing down or releasing re-arms it.
				if ((mousePos - prevMousePos).magnitude > 1)
				{
					if (!moveSoundWasPlayed)
					{
						GlobalsBridge.Instance.AudioManager.PlaySoundInGroup("SideStreet", "TodPowder");
						moveSoundWasPlayed = true;
					}
				}
				else
				{
					moveSoundWasPlayed =false;
				}
			}
		}
		else
		{
			moveSoundWasPlayed = false;
		}
		
		prevMousePos = mousePos;
	}
	
	void OnDestroy()
	{
		texture.SetPixels(startImage);
		texture.Apply();
	}

	
	protected override void SolveGameProcess()
	{
		// Auto-solve fades the whole sprite out over 1 s, then completes.
		iTween.ColorTo(gameObject, iTween.Hash("a", 0f, "time", 1f));
		
		Invoke("OnGameCompleted", 1);
	}
}
