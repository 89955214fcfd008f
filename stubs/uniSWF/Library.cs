// Stand-in for uniSWF's symbol library (pumpkin.swf): clip frames and labels by symbol name, registered by the host.
using System;
using System.Collections.Generic;
using pumpkin.movieclips;

namespace pumpkin.movieclips
{
	public class FrameLabel
	{
		public string name;
		public int frame;	// 1-based, as in Flash

		public FrameLabel(string name, int frame)
		{
			this.name = name;
			this.frame = frame;
		}
	}
}

namespace pumpkin.swf
{
	public class MovieClipDefinition
	{
		public string symbolName;
		public int totalFrames = 1;
		public List<FrameLabel> labels = new List<FrameLabel>();
	}

	public static class MovieClipLibrary
	{
		static Dictionary<string, MovieClipDefinition> symbols = new Dictionary<string, MovieClipDefinition>();

		public static MovieClipDefinition Register(string symbolName, int totalFrames, params FrameLabel[] labels)
		{
			MovieClipDefinition def = new MovieClipDefinition();
			def.symbolName = symbolName;
			def.totalFrames = Math.Max(1, totalFrames);
			def.labels.AddRange(labels);
			symbols[symbolName] = def;
			return def;
		}

		// A symbol nobody registered is a blank placeholder with one frame.
		public static MovieClipDefinition Find(string symbolName)
		{
			MovieClipDefinition def;
			if (symbolName != null && symbols.TryGetValue(symbolName, out def))
				return def;
			def = new MovieClipDefinition();
			def.symbolName = symbolName;
			return def;
		}
	}
}
