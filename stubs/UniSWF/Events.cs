// Stand-in for UniSWF's pumpkin.events (CEvent, ErrorEvent, EventDispatcher).
using System;
using System.Collections.Generic;

namespace pumpkin.events {
	public class CEvent {
		public const string COMPLETE = "complete";
		public string type;
		public object target;
		public CEvent(string type) { this.type = type; }
	}

	public class ErrorEvent : CEvent {
		public const string ERROR = "error";
		public ErrorEvent(string type) : base(type) { }
	}

	public class EventDispatcher {
		readonly List<KeyValuePair<string, Action<CEvent>>> listeners = new List<KeyValuePair<string, Action<CEvent>>>();

		public void addEventListener(string type, Action<CEvent> listener) {
			listeners.Add(new KeyValuePair<string, Action<CEvent>>(type, listener));
		}

		public void dispatchEvent(CEvent e) {
			e.target ??= this;
			foreach (var l in listeners.ToArray()) if (l.Key == e.type) l.Value(e);
		}
	}
}
