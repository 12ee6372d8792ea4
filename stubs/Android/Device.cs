// Stand-in for the Android device behind AndroidJavaClass: answers calls by class and method name.
using System;
using System.Collections.Generic;

namespace Android {
	public static class Device {
		/// <summary>Handlers by "class.method" (or "class" for any method of it); the modules of this folder register here.</summary>
		public static readonly Dictionary<string, Func<string, object[], object>> Handlers = new Dictionary<string, Func<string, object[], object>> ();

		public static object Call (string className, string method, object[] args) {
			if (Handlers.TryGetValue (className + "." + method, out var h) || Handlers.TryGetValue (className, out h)) return h (method, args ?? new object[0]);
			UnityEngine.Debug.LogWarning ("device: no answer for " + className + "." + method);
			return null;
		}
	}
}
