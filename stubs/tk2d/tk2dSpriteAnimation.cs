// Stand-in for 2D Toolkit (tk2d): tk2dSpriteAnimation with its clips and frames.
using System;
using System.Collections.Generic;
using UnityEngine;

public class tk2dSpriteAnimation : UnityEngine.Object
{
	public tk2dSpriteAnimationClip[] clips = new tk2dSpriteAnimationClip[0];
	// A placeholder makes up a one-frame clip for any clip name played on it.
	public bool isPlaceholder;

	public int GetClipIdByName(string name)
	{
		for (int i = 0; i < clips.Length; i++)
			if (clips[i] != null && clips[i].name == name)
				return i;
		return -1;
	}

	internal int AddClip(tk2dSpriteAnimationClip clip)
	{
		tk2dSpriteAnimationClip[] grown = new tk2dSpriteAnimationClip[clips.Length + 1];
		Array.Copy(clips, grown, clips.Length);
		grown[clips.Length] = clip;
		clips = grown;
		return clips.Length - 1;
	}
}

[Serializable]
public class tk2dSpriteAnimationClip
{
	public enum WrapMode
	{
		Loop,
		LoopSection,
		Once,
		PingPong,
		Single
	}

	public string name;
	public tk2dSpriteAnimationFrame[] frames = new tk2dSpriteAnimationFrame[0];
	public float fps = 30f;
	public int loopStart;
	public WrapMode wrapMode = WrapMode.Loop;

	// Frame index shown at the given count of frames played since the start (-1 once a Once clip is over).
	internal int FrameAt(int played)
	{
		int n = frames.Length;
		switch (wrapMode)
		{
			case WrapMode.Single:
				return 0;
			case WrapMode.Once:
				return played < n ? played : -1;
			case WrapMode.LoopSection:
				if (played < n)
					return played;
				int section = Mathf.Max(1, n - loopStart);
				return loopStart + (played - loopStart) % section;
			case WrapMode.PingPong:
				if (n < 2)
					return 0;
				int period = 2 * n - 2;
				int p = played % period;
				return p < n ? p : period - p;
			default:
				return played % n;
		}
	}
}

[Serializable]
public class tk2dSpriteAnimationFrame
{
	public tk2dSpriteCollectionData spriteCollection;
	public int spriteId;
	public bool triggerEvent;
	public string eventInfo = "";
}
