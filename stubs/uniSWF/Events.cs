// Stand-in for uniSWF's pumpkin.events / pumpkin.swf.events: event objects and listener lists.
using System;
using System.Collections.Generic;

namespace pumpkin.events
{
	public delegate void EventListener(CEvent e);

	public class CEvent
	{
		public string type;
		public bool bubbles;
		public object target;
		public object currentTarget;

		public CEvent(string type, bool bubbles = false)
		{
			this.type = type;
			this.bubbles = bubbles;
		}
	}

	public class MouseEvent : CEvent
	{
		public const string CLICK = "click";
		public const string MOUSE_DOWN = "mouseDown";
		public const string MOUSE_UP = "mouseUp";
		public const string MOUSE_OVER = "mouseOver";
		public const string MOUSE_OUT = "mouseOut";

		public float stageX;
		public float stageY;

		public MouseEvent(string type, float stageX, float stageY) : base(type, true)
		{
			this.stageX = stageX;
			this.stageY = stageY;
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

		// Returns true when at least one listener received the event.
		public virtual bool dispatchEvent(CEvent e)
		{
			if (e.target == null)
				e.target = this;
			e.currentTarget = this;
			List<EventListener> list;
			if (!listeners.TryGetValue(e.type, out list) || list.Count == 0)
				return false;
			foreach (EventListener l in list.ToArray())
				l(e);
			return true;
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
