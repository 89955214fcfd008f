// Stand-in for 2D Toolkit (tk2d): tk2dAnimatedSprite, a sprite that plays clips frame by frame with events.
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Plays clips of its animation: Play resets the time and shows frame 0, and each Update adds
/// Time.deltaTime, takes time times fps as the count of frames played and steps FrameAt up to it,
/// firing the event delegate on flagged frames and the complete delegate when a Once clip ends. A
/// Single clip shows one frame and never updates, and an unknown name on a missing or placeholder
/// animation adds a one-frame placeholder clip.
/// </summary>
public class tk2dAnimatedSprite : tk2dSprite
{
	public delegate void AnimationCompleteDelegate(tk2dAnimatedSprite sprite, int clipId);
	public delegate void AnimationEventDelegate(tk2dAnimatedSprite sprite, tk2dSpriteAnimationClip clip, tk2dSpriteAnimationFrame frame, int frameNum);

	public tk2dSpriteAnimation anim;
	public int clipId;
	public bool playAutomatically;
	public AnimationCompleteDelegate animationCompleteDelegate;
	public AnimationEventDelegate animationEventDelegate;

	[NonSerialized] tk2dSpriteAnimationClip currentClip;
	[NonSerialized] int currentClipId = -1;
	[NonSerialized] float clipTime;
	[NonSerialized] int played;
	[NonSerialized] bool paused;

	void Start()
	{
		if (playAutomatically)
			Play(clipId);
	}

	public void Play()
	{
		Play(clipId);
	}

	public void Play(string name)
	{
		int id = anim != null ? anim.GetClipIdByName(name) : -1;
		if (id < 0 && (anim == null || anim.isPlaceholder))
			id = AddPlaceholderClip(name);
		if (id < 0)
		{
			Debug.LogWarning("tk2dAnimatedSprite: no clip '" + name + "' on " + gameObject.name);
			return;
		}
		Play(id);
	}

	public void Play(int id)
	{
		if (anim == null || id < 0 || id >= anim.clips.Length || anim.clips[id] == null || anim.clips[id].frames.Length == 0)
			return;
		clipId = id;
		currentClipId = id;
		tk2dSpriteAnimationClip clip = anim.clips[id];
		currentClip = clip;
		clipTime = 0f;
		played = 0;
		paused = false;
		ShowFrame(0);
		if (clip.wrapMode == tk2dSpriteAnimationClip.WrapMode.Single && currentClip == clip)
			currentClip = null;
	}

	public void Stop()
	{
		currentClip = null;
		paused = false;
	}

	public void Pause()
	{
		paused = true;
	}

	public void Resume()
	{
		paused = false;
	}

	public void SetFrame(int frame)
	{
		tk2dSpriteAnimationClip clip = currentClip;
		if (clip == null && anim != null && clipId >= 0 && clipId < anim.clips.Length)
			clip = anim.clips[clipId];
		if (clip == null || clip.frames.Length == 0)
			return;
		frame = Mathf.Clamp(frame, 0, clip.frames.Length - 1);
		played = frame;
		clipTime = clip.fps > 0f ? frame / clip.fps : 0f;
		SwitchCollectionAndSprite(clip.frames[frame].spriteCollection != null ? clip.frames[frame].spriteCollection : Collection, clip.frames[frame].spriteId);
	}

	void Update()
	{
		if (currentClip == null || paused || currentClip.fps <= 0f)
			return;
		clipTime += Time.deltaTime;
		int target = (int)(clipTime * currentClip.fps);
		tk2dSpriteAnimationClip clip = currentClip;
		while (played < target && currentClip == clip)
		{
			played++;
			int frame = clip.FrameAt(played);
			if (frame < 0)
			{
				currentClip = null;
				if (animationCompleteDelegate != null)
					animationCompleteDelegate(this, currentClipId);
				return;
			}
			ShowFrame(frame);
		}
	}

	void ShowFrame(int frame)
	{
		tk2dSpriteAnimationClip clip = currentClip;
		tk2dSpriteAnimationFrame f = clip.frames[frame];
		SwitchCollectionAndSprite(f.spriteCollection != null ? f.spriteCollection : Collection, f.spriteId);
		if (f.triggerEvent && animationEventDelegate != null)
			animationEventDelegate(this, clip, f, frame);
	}

	// Without art: a one-frame clip of the current sprite that plays once.
	int AddPlaceholderClip(string name)
	{
		if (anim == null)
		{
			anim = new tk2dSpriteAnimation();
			anim.name = gameObject.name;
			anim.isPlaceholder = true;
		}
		tk2dSpriteAnimationClip clip = new tk2dSpriteAnimationClip();
		clip.name = name;
		clip.wrapMode = tk2dSpriteAnimationClip.WrapMode.Once;
		tk2dSpriteAnimationFrame frame = new tk2dSpriteAnimationFrame();
		frame.spriteCollection = Collection;
		frame.spriteId = spriteId;
		clip.frames = new tk2dSpriteAnimationFrame[] { frame };
		return anim.AddClip(clip);
	}
}
