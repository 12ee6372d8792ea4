/*
 * Keeps one registry, shared by the whole process, that maps event keys to receivers. Register
 * appends to a key's list, so a receiver registered twice gets each event twice.
 */
using System.Collections.Generic;

namespace Qualaro.Unity.Event {
	/// <summary>Delivers each posted event to the receivers registered under its key.</summary>
	public class QUALARO_EventManager {
		private static QUALARO_EventManager _default;
		private Dictionary<string, List<QUALARO_IEventReciever>> _recievers = new Dictionary<string, List<QUALARO_IEventReciever>>();

		public static QUALARO_EventManager GetDefault() {
			if (_default == null) {
				_default = new QUALARO_EventManager();
			}
			return _default;
		}

		public void Register(string key, QUALARO_IEventReciever reciever) {
			List<QUALARO_IEventReciever> list;
			if (!_recievers.TryGetValue(key, out list)) {
				_recievers[key] = list = new List<QUALARO_IEventReciever>();
			}
			list.Add(reciever);
		}

		/// <summary>Receivers that are destroyed components are dropped first.</summary>
		public void Post(QUALARO_Event e) {
			List<QUALARO_IEventReciever> list;
			// A null key makes the Dictionary lookup throw; a key with no receivers posts nothing.
			if (!_recievers.TryGetValue(e.key, out list)) {
				return;
			}
			// Unity objects overload ==, so destroyed components compare equal to null; plain C#
			// receivers are never removed here.
			list.RemoveAll(r => r is UnityEngine.Object && (UnityEngine.Object)r == null);
			// Looping over a copy lets a receiver register others during OnEvent without breaking
			// the loop.
			foreach (QUALARO_IEventReciever r in list.ToArray()) {
				r.OnEvent(e);
			}
		}
	}
}
