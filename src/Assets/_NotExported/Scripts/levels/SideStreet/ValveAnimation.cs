/*
 * Extends the repeated sprite swap for a valve. While the swap runs, a looping water-stream sound
 * plays. When it finishes, the water particles stop and a prism is revealed and made clickable.
 */
using UnityEngine;

public class ValveAnimation : SwapSpritesRepeatedly
{
	public GameObject water;
	public GameObject prism;
	SoundObject		waterStream;
	
	bool			needSound	= true;
	
	protected override void Start()
	{
		prism.collider.enabled	= false;
		base.Start();
		
		// This check runs after base.Start, so a swap that has already finished by then has
		// cleared needSound and no stream is started.
		if (needSound)
			waterStream = GlobalsBridge.Instance.AudioManager.PlaySoundInGroup("SideStreet", "WaterStream", true, 1.5f);
	}
	
	protected override void OnSwapFinished()
	{
		ParticleSystem[] pss = water.GetComponentsInChildren<ParticleSystem>();
		for (int i = 0; i < pss.Length; i++)
			pss[i].Stop();
		needSound			= false;
		
		// inStart comes from the base class. A swap that finishes during startup hides the water
		// and shows the clickable prism at once. Otherwise the water fades over 3 s, the sound
		// fades out over 5 s, and the prism collider waits for WaterDissapeared.
		if (!inStart)
		{
			iTween.ColorTo(water, iTween.Hash("a", 0f,
			                  				  "time", 3f,
			                  				 "oncomplete", "WaterDissapeared",
			                  				 "oncompletetarget", gameObject));
			if (waterStream != null)
				waterStream.Stop(5);
			prism.Sprite().color 		= new Color(1f,1f,1f,0f);
			iTween.ColorTo(prism, Color.white, 3f);
		}
		else
		{
			water.SetActive(false);
			prism.Sprite().color		= Color.white;
			prism.collider.enabled		= true;
		}
	}
	
	void WaterDissapeared()
	{
		if (prism.activeInHierarchy)
			prism.collider.enabled 		= true;
	}
}
