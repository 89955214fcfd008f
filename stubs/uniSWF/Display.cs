// Stand-in for uniSWF's pumpkin.display: display list, sprites with draw operations, movie clips with frames and labels.
using System;
using System.Collections.Generic;
using UnityEngine;
using pumpkin.events;
using pumpkin.movieclips;
using pumpkin.swf;
using pumpkin.swf.events;

namespace pumpkin.display
{
	public class DisplayObject : EventDispatcher
	{
		public string name;
		public float alpha = 1f;
	}

	public class DisplayObjectContainer : DisplayObject
	{
		protected List<DisplayObject> children = new List<DisplayObject>();

		public int numChildren
		{
			get { return children.Count; }
		}

		public DisplayObject getChildAt(int index)
		{
			return children[index];
		}
	}

	public class GraphicsDrawOP
	{
		public Material material;
	}

	public class Graphics
	{
		public List<GraphicsDrawOP> drawOPs = new List<GraphicsDrawOP>();
	}

	public class Sprite : DisplayObjectContainer
	{
		public Graphics graphics = new Graphics();
	}

	public class MovieClip : Sprite
	{
		public bool looping = true;
		public float width = 1f;
		public float height = 1f;
		internal object owner;

		string symbol;
		int frame;	// 0-based index
		bool playing = true;
		Dictionary<string, int> labels = new Dictionary<string, int>();
		string label;

		public MovieClip(string symbolName)
		{
			MovieClipDefinition def = MovieClipLibrary.Find(symbolName);
			symbol = symbolName;
			name = symbolName;
			totalFrames = def.totalFrames;
			foreach (FrameLabel fl in def.labels)
				labels[fl.name] = Math.Clamp(fl.frame - 1, 0, totalFrames - 1);
			label = LabelAt(frame);
		}

		public int totalFrames { get; private set; }

		public string currentLabel
		{
			get { return label; }
		}

		public int getTotalFrames()
		{
			return totalFrames;
		}

		// 1-based, as in Flash: equals getTotalFrames() on the last frame.
		public int getCurrentFrame()
		{
			return frame + 1;
		}

		// 0-based frame index.
		public void setFrame(int index)
		{
			MoveTo(index);
		}

		public void gotoAndStop(int frameNumber)
		{
			playing = false;
			MoveTo(frameNumber - 1);
		}

		public void gotoAndStop(string frameLabel)
		{
			playing = false;
			MoveTo(FrameOf(frameLabel));
		}

		public void gotoAndPlay(int frameNumber)
		{
			playing = true;
			MoveTo(frameNumber - 1);
		}

		public void gotoAndPlay(string frameLabel)
		{
			playing = true;
			MoveTo(FrameOf(frameLabel));
		}

		public void play()
		{
			playing = true;
		}

		public void stop()
		{
			playing = false;
		}

		// Stops this clip and every clip inside it (a placeholder clip holds none).
		public void stopAll()
		{
			playing = false;
		}

		// One engine frame: playing clips move on one frame, looping or stopping at the end.
		internal void advance()
		{
			if (playing)
			{
				if (frame < totalFrames - 1)
					MoveTo(frame + 1);
				else if (looping)
					MoveTo(0);
				else
					playing = false;
			}
		}

		internal MovieClip CopyFor(object newOwner)
		{
			MovieClip copy = new MovieClip(symbol);
			copy.owner = newOwner;
			copy.alpha = alpha;
			copy.looping = looping;
			copy.width = width;
			copy.height = height;
			copy.playing = playing;
			copy.frame = frame;
			copy.label = label;
			return copy;
		}

		int FrameOf(string frameLabel)
		{
			int index;
			if (frameLabel != null && labels.TryGetValue(frameLabel, out index))
				return index;
			Debug.LogWarning("MovieClip " + symbol + ": no frame label " + frameLabel);
			return frame;
		}

		// The current label is the one on the nearest labelled frame at or before the frame.
		string LabelAt(int index)
		{
			string found = null;
			int best = -1;
			foreach (KeyValuePair<string, int> kv in labels)
			{
				if (kv.Value <= index && kv.Value > best)
				{
					best = kv.Value;
					found = kv.Key;
				}
			}
			return found;
		}

		void MoveTo(int index)
		{
			frame = Math.Clamp(index, 0, totalFrames - 1);
			string next = LabelAt(frame);
			if (next != label)
			{
				string prev = label;
				label = next;
				dispatchEvent(new MovieClipEvent(MovieClipEvent.LABEL_CHANGED, prev, next));
			}
		}
	}
}
