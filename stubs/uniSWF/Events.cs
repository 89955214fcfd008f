// Stand-in for uniSWF's pumpkin.events / pumpkin.swf.events: the label event of a clip and its listener list.
using System.Collections.Generic;

namespace pumpkin.events
{
	public delegate void EventListener(CEvent e);

	public class CEvent
	{
		public string type;

		public CEvent(string type)
		{
			this.type = type;
		}
	}

	public class EventDispatcher
	{
		Dictionary<string, List<EventListener>> listeners = new Dictionary<string, List<EventListener>>();

		public void addEventListener(string type, EventListener listener)
		{
			List<EventListener> list;
			if (!listeners.TryGetValue(type, out list))
				listeners[type] = list = new List<EventListener>();
			if (!list.Contains(listener))
				list.Add(listener);
		}

		public void dispatchEvent(CEvent e)
		{
			List<EventListener> list;
			if (listeners.TryGetValue(e.type, out list))
				foreach (EventListener l in list.ToArray())
					l(e);
		}
	}
}

namespace pumpkin.swf.events
{
	// Raised by a clip when its current frame label changes.
	public class MovieClipEvent : pumpkin.events.CEvent
	{
		public const string LABEL_CHANGED = "labelChanged";
		public string prevLabel;
		public string newLabel;

		public MovieClipEvent(string type, string prevLabel, string newLabel) : base(type)
		{
			this.prevLabel = prevLabel;
			this.newLabel = newLabel;
		}
	}
}
