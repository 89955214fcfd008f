using pumpkin.movieclips;
using pumpkin.swf;
using UnityEngine;
using Xunit;

namespace Tests
{
	public class UniSwfTests : EngineTest
	{
		[Fact]
		public void TheMapMarkerClipPlaysToItsEndLabelWhereCrossManagerStopsIt()
		{
			MovieClipLibrary.Register("Marker", 30, new FrameLabel("start", 1), new FrameLabel("end", 20));
			CrossManager map = new GameObject("Map").AddComponent<CrossManager>();
			MovieClipBehaviour marker = new GameObject("Marker").AddComponent<MovieClipBehaviour>();
			marker.transform.parent = map.transform;
			map.Marker = marker;
			marker.movieClip.gotoAndStop("start");
			EngineHost.RunFrames(5);
			Assert.Equal(1, marker.movieClip.getCurrentFrame());
			map.runMarker = true;
			marker.movieClip.play();
			EngineHost.RunFrames(18);
			Assert.True(map.runMarker);
			EngineHost.RunFrames(10);
			Assert.False(map.runMarker);
			Assert.Equal("end", marker.movieClip.currentLabel);
			Assert.Equal(20, marker.movieClip.getCurrentFrame());
			Assert.Empty(EngineHost.Exceptions);
		}
	}
}
