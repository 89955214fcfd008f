using UnityEngine;

/// <summary>
/// Plays a sequence of sprites by cross-fading each phase into the next one; the whole sequence takes animationTime.
/// Driven from Update: disabling the component stops it.
/// </summary>
public class SmoothSpritesSequencer : MonoBehaviour
{
	public tk2dSprite[] phases;
	public float animationTime = 1f;
	
	protected int curPhase = 0;
	protected float phaseTime = 0f;
	protected bool isPlaying = false;
	
	/// <summary>
	/// Shows the first phase and starts fading towards the last one.
	/// </summary>
	public void StartAnimation()
	{
		if (phases == null || phases.Length == 0)
			return;
		
		if (phases.Length == 1)
		{
			ShowEndPhase();
			return;
		}
		
		ShowPhase(0);
		curPhase = 0;
		phaseTime = 0f;
		isPlaying = true;
	}
	
	/// <summary>
	/// Stops and shows only the last phase.
	/// </summary>
	public void ShowEndPhase()
	{
		isPlaying = false;
		if (phases == null || phases.Length == 0)
			return;
		ShowPhase(phases.Length - 1);
		curPhase = phases.Length - 1;
	}
	
	void Update()
	{
		if (!isPlaying)
			return;
		
		float phaseDuration = animationTime / (phases.Length - 1);
		phaseTime += Time.deltaTime;
		
		while (isPlaying && phaseTime >= phaseDuration)
		{
			phaseTime -= phaseDuration;
			curPhase++;
			if (curPhase >= phases.Length - 1)
			{
				ShowEndPhase();
			}
			else
			{
				ShowPhase(curPhase);
			}
		}
		
		if (isPlaying)
		{
			float t = phaseTime / phaseDuration;
			SetAlpha(phases[curPhase], 1f - t);
			SetAlpha(phases[curPhase + 1], t);
		}
	}
	
	void OnDisable()
	{
		isPlaying = false;
	}
	
	void ShowPhase(int phase)
	{
		for (int i = 0; i < phases.Length; i++)
		{
			SetAlpha(phases[i], i == phase ? 1f : 0f);
		}
	}
	
	static void SetAlpha(tk2dSprite sprite, float alpha)
	{
		if (sprite == null)
			return;
		Color c = sprite.color;
		sprite.color = new Color(c.r, c.g, c.b, alpha);
	}
}
