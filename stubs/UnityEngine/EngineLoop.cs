// Stand-in for the Unity player loop: lifecycle messages, coroutines, Invoke, Destroy and simulated time.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine {
	public static class EngineLoop {
		/// <summary>
		/// Each Frame adds exactly this step to simulated time, while Unity's frame time follows
		/// real time.
		/// </summary>
		public const float FrameTime = 1f / 30f;
		static readonly List<GameObject> objects = new List<GameObject> ();
		static readonly List<Routine> routines = new List<Routine> ();
		static readonly List<(MonoBehaviour owner, string method, float at)> invokes = new List<(MonoBehaviour, string, float)> ();
		static readonly List<(Object obj, float at)> destroys = new List<(Object, float)> ();
		static readonly List<Action> hooks = new List<Action> ();
		static readonly Queue<(string obj, string method, string arg)> messages = new Queue<(string, string, string)> ();
		static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo> ();
		static readonly HashSet<Behaviour> awoken = new HashSet<Behaviour> (), enabledSet = new HashSet<Behaviour> (), started = new HashSet<Behaviour> ();
		internal static string pendingScene;
		public static readonly List<Exception> Exceptions = new List<Exception> ();

		public class Routine {
			internal MonoBehaviour owner;
			internal Stack<IEnumerator> stack = new Stack<IEnumerator> ();
			internal object wait;
			internal float until;
			internal int frame;
			internal bool done;
			internal Coroutine handle;
		}

		/// <summary>Drops every object, routine and timer and restarts the clock (tests).</summary>
		public static void Reset () {
			foreach (GameObject go in objects.ToArray ()) if (go.transform.parent == null) DestroyNow (go);
			objects.Clear (); routines.Clear (); invokes.Clear (); destroys.Clear (); messages.Clear ();
			awoken.Clear (); enabledSet.Clear (); started.Clear (); Exceptions.Clear ();
			pendingScene = null;
			foreach (Action a in resetHooks.ToArray ()) a ();
			Time.Reset ();
			PlayerPrefs.Reload ();
		}

		static readonly List<Func<bool>> busyChecks = new List<Func<bool>> ();
		static readonly List<Action> resetHooks = new List<Action> ();
		public static void AddFrameHook (Action hook) { hooks.Add (hook); }
		/// <summary>Outside code's own state that a restart of the player drops (tests restart the engine).</summary>
		public static void AddResetHook (Action hook) { resetHooks.Add (hook); }
		/// <summary>Something else that keeps the game busy (a running tween, a playing clip).</summary>
		public static void AddBusyCheck (Func<bool> check) { busyChecks.Add (check); }
		public static void UnitySendMessage (string objectName, string method, string arg) { lock (messages) messages.Enqueue ((objectName, method, arg)); }

		public static bool Busy {
			get { return routines.Count > 0 || invokes.Count > 0 || destroys.Count > 0 || messages.Count > 0 || pendingScene != null || busyChecks.Any (c => c ()); }
		}
		public static void Run (float seconds) { for (float t = 0; t < seconds - 1e-4f; t += FrameTime) Frame (); }
		/// <summary>Runs frames until two frames in a row leave nothing pending (work queued in one frame may start in the next).</summary>
		public static bool RunUntilIdle (float maxSeconds = 5f) {
			int idle = 0;
			for (float t = 0; idle < 2 && t < maxSeconds; t += FrameTime) { Frame (); idle = Busy ? 0 : idle + 1; }
			return !Busy;
		}

		public static void Frame () {
			Time.Advance (FrameTime);
			if (pendingScene != null) { string s = pendingScene; pendingScene = null; SceneManagement.SceneManager.LoadNow (s); }
			while (true) {
				(string obj, string method, string arg) m;
				lock (messages) { if (messages.Count == 0) break; m = messages.Dequeue (); }
				GameObject target = GameObject.Find (m.obj);
				if (target != null) target.SendMessage (m.method, m.arg);
				else Debug.LogWarning ("UnitySendMessage: no object " + m.obj);
			}
			foreach (Behaviour b in Behaviours ()) {
				if (started.Contains (b) || !b.isActiveAndEnabled) continue;
				started.Add (b);
				Call (b, "Start");
			}
			// Only Start, Update and LateUpdate go out each frame here; Unity also sends
			// FixedUpdate, which no behaviour receives in this stub.
			foreach (Behaviour b in Behaviours ()) if (started.Contains (b) && b.isActiveAndEnabled && b is MonoBehaviour) Call (b, "Update");
			foreach (var inv in invokes.Where (i => i.at <= Time.time).ToList ()) {
				invokes.Remove (inv);
				if (inv.owner == null) continue;
				Call (inv.owner, inv.method);
			}
			foreach (Routine r in routines.ToList ()) if (!(r.wait is WaitForEndOfFrame)) Step (r);
			foreach (Behaviour b in Behaviours ()) if (started.Contains (b) && b.isActiveAndEnabled && b is MonoBehaviour) Call (b, "LateUpdate");
			foreach (Action h in hooks.ToArray ()) h ();
			foreach (Routine r in routines.ToList ()) if (r.wait is WaitForEndOfFrame) { r.wait = null; r.frame = -1; Step (r); }
			// Timed destroys run last here, after the end-of-frame coroutines; Unity carries out
			// delayed destroys before rendering, so ahead of WaitForEndOfFrame.
			foreach (var d in destroys.Where (d => d.at <= Time.time).ToList ()) { destroys.Remove (d); DestroyNow (d.obj); }
		}

		static List<Behaviour> Behaviours () {
			var list = new List<Behaviour> ();
			foreach (GameObject go in objects.ToArray ())
				if (go.activeInHierarchy) foreach (Component c in go.components.ToArray ()) if (c is Behaviour b && !b.destroyed) list.Add (b);
			return list;
		}

		internal static IEnumerable<GameObject> Live () { return objects.Where (g => !g.destroyed).ToList (); }
		internal static IEnumerable<GameObject> Roots () { return Live ().Where (g => g.transform.parent == null); }
		internal static void Register (GameObject go) { objects.Add (go); }
		public static GameObject[] RootObjects () { return Roots ().ToArray (); }

		// ---- lifecycle
		internal static void Refresh (GameObject go) {
			foreach (Component c in go.components.ToArray ()) RefreshComponent (c);
			foreach (Transform t in go.transform.children.ToArray ()) Refresh (t.gameObject);
		}
		internal static void RefreshComponent (Component c) {
			if (!(c is Behaviour b) || b.destroyed || b.gameObject.template) return;
			bool active = b.gameObject.activeInHierarchy;
			if (active && !awoken.Contains (b)) { awoken.Add (b); Call (b, "Awake"); }
			if (b.destroyed) return;
			if (active && b.enabled && !enabledSet.Contains (b)) { enabledSet.Add (b); Call (b, "OnEnable"); }
			else if ((!active || !b.enabled) && enabledSet.Remove (b)) {
				Call (b, "OnDisable");
				if (!active && b is MonoBehaviour mb) StopRoutines (mb);
			}
		}

		internal static void Destroy (Object obj, float t) {
			if ((object)obj == null) return;
			if (obj is GameObject || obj is Component) destroys.Add ((obj, Time.time + t));
			else obj.destroyed = true;
		}
		internal static void DestroyNow (Object obj) {
			if ((object)obj == null || obj.destroyed) return;
			if (obj is GameObject go) {
				foreach (Transform t in go.transform.children.ToArray ()) DestroyNow (t.gameObject);
				foreach (Component c in go.components.ToArray ()) if (!(c is Transform)) DestroyNow (c);
				go.transform.parent?.children.Remove (go.transform);
				go.destroyed = true;
				go.transform.destroyed = true;
				objects.Remove (go);
			}
			else if (obj is Component c) {
				if (c is Transform) { DestroyNow (c.gameObject); return; }
				if (c is Behaviour b) {
					if (enabledSet.Remove (b)) Call (b, "OnDisable");
					if (b is MonoBehaviour mb) { StopRoutines (mb); CancelInvoke (mb); }
					if (awoken.Remove (b)) Call (b, "OnDestroy");
					started.Remove (b);
				}
				c.destroyed = true;
				c.gameObject.components.Remove (c);
			}
			else obj.destroyed = true;
		}

		// ---- messages
		internal static MethodInfo FindMethod (Type type, string name) {
			lock (methods) {
				if (methods.TryGetValue ((type, name), out MethodInfo m)) return m;
				for (Type t = type; t != null && m == null; t = t.BaseType)
					m = t.GetMethods (BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
						.Where (x => x.Name == name && x.GetParameters ().Length <= 1 && !x.IsGenericMethodDefinition)
						.OrderBy (x => x.GetParameters ().Length).FirstOrDefault ();
				return methods[(type, name)] = m;
			}
		}
		static void Call (Component c, string name) { Invoke (c, FindMethod (c.GetType (), name), null); }
		static object Invoke (object target, MethodInfo m, object arg) {
			if (m == null) return null;
			try {
				var ps = m.GetParameters ();
				object a = ps.Length == 0 ? null : arg;
				if (ps.Length == 1 && a == null && ps[0].ParameterType.IsValueType) a = Activator.CreateInstance (ps[0].ParameterType);
				return m.Invoke (target, ps.Length == 0 ? null : new[] { a });
			}
			catch (TargetInvocationException e) { Report (e.InnerException); }
			catch (ArgumentException e) { Report (e); }
			return null;
		}
		public static void Report (Exception e) {
			Exceptions.Add (e);
			Debug.LogError (e.GetType ().Name + ": " + e.Message + "\n" + e.StackTrace);
		}
		internal static bool Send (GameObject go, string name, object arg) {
			bool found = false;
			foreach (Component c in go.components.ToArray ()) {
				MethodInfo m = FindMethod (c.GetType (), name);
				if (m == null || c.destroyed) continue;
				found = true;
				Invoke (c, m, arg);
			}
			return found;
		}

		// ---- Invoke
		internal static void AddInvoke (MonoBehaviour owner, string method, float time) { invokes.Add ((owner, method, Time.time + time)); }
		internal static void CancelInvoke (MonoBehaviour owner) { invokes.RemoveAll (i => ReferenceEquals (i.owner, owner)); }

		// ---- coroutines
		internal static Coroutine StartRoutine (MonoBehaviour owner, IEnumerator e) {
			if (e == null) return null;
			var r = new Routine { owner = owner, handle = new Coroutine (), frame = -1 };
			r.handle.routine = r;
			r.stack.Push (e);
			if (!owner.gameObject.activeInHierarchy) { Debug.LogError ("Coroutine couldn't be started because the game object '" + owner.name + "' is inactive!"); r.done = true; return r.handle; }
			routines.Add (r);
			Step (r);
			return r.handle;
		}
		internal static void StopRoutines (MonoBehaviour owner) {
			foreach (Routine r in routines.Where (r => ReferenceEquals (r.owner, owner)).ToList ()) { r.done = true; routines.Remove (r); }
		}
		static bool Waiting (Routine r) {
			switch (r.wait) {
			case null: return r.frame == Time.frameCount;
			case WaitForSeconds _: return Time.time < r.until;
			case Coroutine c: return c.routine != null && !c.routine.done;
			case IEnumerator custom when custom is CustomYieldInstruction: return custom.MoveNext ();
			default: return r.frame == Time.frameCount;
			}
		}
		static void Step (Routine r) {
			if (r.done || Waiting (r)) return;
			r.wait = null;
			while (r.stack.Count > 0) {
				if (r.owner == null) { Finish (r); return; }
				IEnumerator top = r.stack.Peek ();
				bool more;
				try { more = top.MoveNext (); }
				catch (Exception e) { Report (e); Finish (r); return; }
				if (r.done) return;
				if (!more) { r.stack.Pop (); continue; }
				object y = top.Current;
				if (y is IEnumerator nested && !(y is CustomYieldInstruction)) { r.stack.Push (nested); continue; }
				r.wait = y is WaitForEndOfFrame || y is WaitForSeconds || y is Coroutine || y is CustomYieldInstruction ? y : null;
				r.frame = Time.frameCount;
				if (y is WaitForSeconds w) r.until = Time.time + w.seconds;
				if (!Waiting (r)) continue;
				return;
			}
			Finish (r);
		}
		static void Finish (Routine r) { r.done = true; routines.Remove (r); }
	}
}
