// Stand-in for uniSWF's EventDispatcher: listeners by event type, each type and handler held once,
// as in Flash.
using System;
using System.Collections.Generic;

namespace pumpkin.events
{
	public class EventDispatcher
	{
		readonly List<(string type, Action<CEvent> handler)> listeners = new List<(string, Action<CEvent>)>();

		// Adding the same type and handler again does nothing (delegates compare by method and target).
		public void addEventListener(string type, Action<CEvent> handler)
		{
			if (handler == null)
				throw new ArgumentNullException(nameof(handler));
			if (!listeners.Contains((type, handler)))
				listeners.Add((type, handler));
		}

		public void removeEventListener(string type, Action<CEvent> handler)
		{
			listeners.Remove((type, handler));
		}

		public bool hasEventListener(string type)
		{
			return listeners.Exists(l => l.type == type);
		}

		// Calls every handler of e.type, in the order added, with e.currentTarget and e.target set
		// to this. Handlers added or removed meanwhile don't change this dispatch. Returns whether
		// any handler ran.
		public bool dispatchEvent(CEvent e)
		{
			e.target = this;
			e.currentTarget = this;
			bool any = false;
			foreach (var l in listeners.ToArray())
			{
				if (l.type != e.type)
					continue;
				any = true;
				l.handler(e);
			}
			return any;
		}
	}
}
