/*
 * Extends MoveObjectHandler with a finishing light show. OnFinish sorts the pieces with
 * MoveObjectComparer and shows fullPicture. If lightTemplate exists, it spawns three sprites per
 * piece that brighten, grow, slide and fade while the piece fades out. The game is completed
 * straight away, without waiting for the animation and without the base FinishEffect.
 */
using UnityEngine;

public class PuzzleHandler : MoveObjectHandler
{
	public GameObject fullPicture;
	
	protected override void Start ()
	{
		base.Start ();
	}
	protected override void OnFinish ()
	{	
		System.Array.Sort(moveObjectList, new MoveObjectComparer());
		int count = 3;
		
		float lightsDelay = 0.03f;
		float lightsStartBasePx = 0.5f;
		float lightsStartdeltaPx = 0.01f;
		float lightStayDelay = 1.5f;
		
		// The first piece after sorting is the x reference for the staggered start times.
		float middleObjectX = moveObjectList[0].transform.position.x;
		
		GameObject lightTemplate = GameObject.Find("lightTemplate");
		
		
		if (fullPicture != null)
		{
			fullPicture.SetActive(true);
		}
		
		if (lightTemplate  != null)
		{
			foreach (MoveObject o in moveObjectList)
			{
				for (int ii = 0; ii < count; ii++)
				{
					GameObject lightObj = Instantiate(lightTemplate, o.transform.position + Vector3.back, o.transform.rotation) as GameObject;
										
					// The delay is (x − reference) × 0.01 + 1.5, so a piece 200 units to the right
					// starts at 3.5 s and pieces to the left start earlier.
					float timeStartDelay = ((o.transform.position.x - middleObjectX) * lightsStartdeltaPx + lightStayDelay);
					// The three copies scale to 1, 1.03 and 1.06, with throw offsets of 0.5, 0.515
					// and 0.53.
					float scale = 1 + lightsDelay * ii;
					Vector3 throwOffset = new Vector3(lightsStartBasePx * scale, 0, 0);
					Vector3 targetPos = lightObj.transform.position + throwOffset;
					
					// Each light uses the sprite id one below its piece's and starts black.
					lightObj.GetComponent<tk2dSprite>().spriteId = o.GetComponent<tk2dSprite>().spriteId - 1;
					lightObj.GetComponent<tk2dSprite>().color = Color.black;
					
					// The light starts one offset to the left and moves linearly over 3 s to one
					// offset to the right, travelling twice the offset.
					lightObj.transform.position -= throwOffset;
					
					iTween.ColorTo(lightObj, iTween.Hash("color", new Color(0.5f, 0.5f, 0.5f) , "easetype", iTween.EaseType.easeInOutSine , "time", 1.5f, "delay", timeStartDelay));					
					// The second colour and scale tweens start 1.5 s later, when the first ones
					// end.
					iTween.ColorTo(lightObj, iTween.Hash("color", new Color(0,0,0) , "easetype", iTween.EaseType.easeInOutSine , "time", 1.5f, "delay", timeStartDelay + 1.5f));
					
					iTween.ScaleTo(lightObj, iTween.Hash("scale", new Vector3(scale,scale,1) , "easetype", iTween.EaseType.easeInOutSine , "time", 1.5f, "delay", timeStartDelay));
					iTween.ScaleTo(lightObj, iTween.Hash("scale", new Vector3(1,1,1) , "easetype", iTween.EaseType.easeInOutSine , "time", 1.5f, "delay", timeStartDelay + 1.5f));
					
					iTween.MoveTo(lightObj, iTween.Hash("position", targetPos , "easetype", iTween.EaseType.linear , "time", 3f, "delay", timeStartDelay));
					
					// The piece's alpha fade is started once per light copy with the same values.
					iTween.ColorTo(o.gameObject, iTween.Hash("a", 0f , "easetype", iTween.EaseType.easeInOutSine , "time", 1.5f, "delay", timeStartDelay));
					// Each light is destroyed when its 3 s move ends.
					Destroy(lightObj, timeStartDelay + 3);
				}
			}
		}
		
		OnGameCompleted();
	}
}
