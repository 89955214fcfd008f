// Stand-in for uniSWF's MovieClipBehaviour: the component that holds a clip, plays it one frame per engine frame and passes on its labels.
using System;
using System.Collections.Generic;
using UnityEngine;
using pumpkin.display;
using pumpkin.events;
using pumpkin.swf.events;

public class MovieClipBehaviour : MonoBehaviour
{
	public string symbolName = string.Empty;	// library symbol; the object's name when empty
	public bool listenToLabels;
	public Color colorTransform = Color.white;

	[field: NonSerialized]
	public event Action<string, string> OnCurrentLabelChanged;

	[NonSerialized]
	MovieClip clip;

	public MovieClip movieClip
	{
		get
		{
			if (clip == null || !ReferenceEquals(clip.owner, this))
			{
				// a copy made by Instantiate gets its own clip in the same state
				clip = clip != null ? clip.CopyFor(this) : new MovieClip(string.IsNullOrEmpty(symbolName) ? name : symbolName);
				clip.owner = this;
				clip.addEventListener(MovieClipEvent.LABEL_CHANGED, OnClipLabel);
			}
			return clip;
		}
	}

	// 0-based frame index.
	public int currentFrame
	{
		get { return movieClip.getCurrentFrame() - 1; }
		set { movieClip.setFrame(value); }
	}

	internal override void OnEngineAdded()
	{
		base.OnEngineAdded();
		if (GetComponent<Renderer>() == null)
			gameObject.AddComponent<MeshRenderer>();
	}

	void OnClipLabel(CEvent e)
	{
		MovieClipEvent le = (MovieClipEvent)e;
		if (listenToLabels && OnCurrentLabelChanged != null)
			OnCurrentLabelChanged(le.prevLabel, le.newLabel);
	}

	void Update()
	{
		movieClip.advance();
	}
}
