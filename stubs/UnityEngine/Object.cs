// Stand-in for Unity's object model: Object, GameObject, Component, Transform, Behaviour, MonoBehaviour.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine {
	public enum SendMessageOptions { RequireReceiver, DontRequireReceiver }

	public class Object {
		internal bool destroyed;
		string _name;
		public virtual string name { get { return _name; } set { _name = value; } }
		public HideFlags hideFlags { get; set; }

		public static bool operator == (Object a, Object b) {
			bool an = (object)a == null || a.destroyed, bn = (object)b == null || b.destroyed;
			if (an || bn) return an && bn;
			return ReferenceEquals (a, b);
		}
		public static bool operator != (Object a, Object b) { return !(a == b); }
		public static implicit operator bool (Object o) { return o != null; }
		public override bool Equals (object o) { return o is Object x ? this == x : o == null && destroyed; }
		public override int GetHashCode () { return base.GetHashCode (); }
		public override string ToString () { return name; }
		public int GetInstanceID () { return base.GetHashCode (); }

		public static void Destroy (Object obj, float t = 0f) { EngineLoop.Destroy (obj, t); }
		public static void DestroyImmediate (Object obj, bool allowDestroyingAssets = false) { EngineLoop.DestroyNow (obj); }
		public static void DontDestroyOnLoad (Object target) {
			GameObject go = target is Component c ? c.gameObject : target as GameObject;
			if (go != null) go.transform.root.gameObject.keep = true;
		}
		public static Object Instantiate (Object original) { return ViewLoader.Instantiate (original, null); }
		public static Object Instantiate (Object original, Transform parent) { return ViewLoader.Instantiate (original, parent); }
		public static Object Instantiate (Object original, Transform parent, bool worldPositionStays) { return ViewLoader.Instantiate (original, parent); }
		public static Object Instantiate (Object original, Vector3 position, Quaternion rotation) {
			Object o = ViewLoader.Instantiate (original, null);
			GameObject go = o is Component c ? c.gameObject : o as GameObject;
			if (go != null) go.transform.localPosition = position;
			return o;
		}
		public static T Instantiate<T> (T original) where T : Object { return (T)ViewLoader.Instantiate (original, null); }
		public static T Instantiate<T> (T original, Transform parent) where T : Object { return (T)ViewLoader.Instantiate (original, parent); }
		public static T FindObjectOfType<T> () where T : Object { return (T)FindObjectOfType (typeof (T)); }
		public static Object FindObjectOfType (Type type) { return FindObjectsOfType (type).FirstOrDefault (); }
		public static T[] FindObjectsOfType<T> () where T : Object { return FindObjectsOfType (typeof (T)).Cast<T> ().ToArray (); }
		public static Object[] FindObjectsOfType (Type type) {
			var list = new List<Object> ();
			foreach (GameObject go in EngineLoop.Live ()) {
				if (!go.activeInHierarchy) continue;
				if (type.IsAssignableFrom (typeof (GameObject))) list.Add (go);
				foreach (Component c in go.components) if (type.IsInstanceOfType (c)) list.Add (c);
			}
			return list.ToArray ();
		}
	}

	[Flags] public enum HideFlags { None = 0, HideInHierarchy = 1, DontSave = 52, HideAndDontSave = 61 }

	public sealed class GameObject : Object {
		internal readonly List<Component> components = new List<Component> ();
		internal bool template, keep;
		internal bool activeSelfFlag = true;
		Transform _transform;

		public GameObject () : this ("New Game Object") { }
		public GameObject (string name, params Type[] types) {
			this.name = name;
			template = ViewLoader.building > 0;
			_transform = new Transform ();
			_transform.go = this;
			components.Add (_transform);
			if (!template) EngineLoop.Register (this);
			foreach (Type t in types) AddComponent (t);
		}

		public Transform transform { get { return _transform; } }
		public GameObject gameObject { get { return this; } }
		public int layer { get; set; }
		public string tag { get; set; } = "Untagged";
		public bool CompareTag (string t) { return tag == t; }
		public bool activeSelf { get { return activeSelfFlag; } }
		public bool activeInHierarchy {
			get { return !template && !destroyed && activeSelfFlag && (_transform.parent == null || _transform.parent.gameObject.activeInHierarchy); }
		}
		public bool isStatic { get; set; }

		public void SetActive (bool value) {
			if (activeSelfFlag == value) return;
			activeSelfFlag = value;
			EngineLoop.Refresh (this);
		}

		public T AddComponent<T> () where T : Component { return (T)AddComponent (typeof (T)); }
		public Component AddComponent (Type type) {
			if (type == typeof (Transform)) return _transform;
			var c = (Component)Activator.CreateInstance (type, true);
			c.go = this;
			components.Add (c);
			foreach (RequireComponent r in type.GetCustomAttributes (typeof (RequireComponent), true))
				if (r.m_Type0 != null && GetComponent (r.m_Type0) == null) AddComponent (r.m_Type0);
			EngineLoop.RefreshComponent (c);
			return c;
		}

		public T GetComponent<T> () { return (T)(object)GetComponent (typeof (T)); }
		public Component GetComponent (Type type) {
			foreach (Component c in components) if (!c.destroyed && type.IsInstanceOfType (c)) return c;
			return null;
		}
		public Component GetComponent (string type) {
			foreach (Component c in components) if (!c.destroyed && c.GetType ().Name == type) return c;
			return null;
		}
		public T[] GetComponents<T> () { return components.Where (c => !c.destroyed).OfType<T> ().ToArray (); }
		public Component[] GetComponents (Type type) { return components.Where (c => !c.destroyed && type.IsInstanceOfType (c)).ToArray (); }
		public T GetComponentInChildren<T> (bool includeInactive = false) { return GetComponentsInChildren<T> (includeInactive).FirstOrDefault (); }
		public Component GetComponentInChildren (Type type, bool includeInactive = false) {
			return GetComponentsInChildren<Component> (includeInactive).FirstOrDefault (c => type.IsInstanceOfType (c));
		}
		public T[] GetComponentsInChildren<T> (bool includeInactive = false) {
			var list = new List<T> ();
			Collect (this, list, includeInactive);
			return list.ToArray ();
		}
		static void Collect<T> (GameObject go, List<T> list, bool includeInactive) {
			if (!includeInactive && !go.activeSelfFlag) return;
			list.AddRange (go.GetComponents<T> ());
			foreach (Transform t in go._transform.children.ToArray ()) Collect (t.gameObject, list, includeInactive);
		}
		public T GetComponentInParent<T> () {
			for (Transform t = _transform; t != null; t = t.parent) {
				T c = t.gameObject.GetComponent<T> ();
				if (c != null) return c;
			}
			return default (T);
		}

		public static GameObject Find (string name) {
			if (name.Contains ("/")) {
				string path = name.TrimStart ('/');
				int i = path.IndexOf ('/');
				foreach (GameObject root in EngineLoop.Roots ()) {
					if (root.name != (i < 0 ? path : path.Substring (0, i))) continue;
					Transform t = i < 0 ? root.transform : root.transform.Find (path.Substring (i + 1));
					if (t != null && t.gameObject.activeInHierarchy) return t.gameObject;
				}
				return null;
			}
			return EngineLoop.Live ().FirstOrDefault (g => g.name == name && g.activeInHierarchy);
		}
		public static GameObject FindWithTag (string tag) { return EngineLoop.Live ().FirstOrDefault (g => g.tag == tag && g.activeInHierarchy); }

		public void SendMessage (string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver) {
			if (!EngineLoop.Send (this, methodName, value) && options == SendMessageOptions.RequireReceiver)
				Debug.LogError ("SendMessage " + methodName + " has no receiver!");
		}
		public void SendMessage (string methodName, SendMessageOptions options) { SendMessage (methodName, null, options); }
		public void BroadcastMessage (string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver) {
			EngineLoop.Send (this, methodName, value);
			foreach (Transform t in _transform.children.ToArray ()) t.gameObject.BroadcastMessage (methodName, value, SendMessageOptions.DontRequireReceiver);
		}
		public void SendMessageUpwards (string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver) {
			for (Transform t = _transform; t != null; t = t.parent) EngineLoop.Send (t.gameObject, methodName, value);
		}
	}

	public class Component : Object {
		internal GameObject go;
		public GameObject gameObject { get { return go; } }
		public Transform transform { get { return go.transform; } }
		public override string name { get { return go != null ? go.name : base.name; } set { if (go != null) go.name = value; else base.name = value; } }
		public string tag { get { return go.tag; } set { go.tag = value; } }
		public bool CompareTag (string t) { return go.tag == t; }
		public T GetComponent<T> () { return go.GetComponent<T> (); }
		public Component GetComponent (Type type) { return go.GetComponent (type); }
		public T[] GetComponents<T> () { return go.GetComponents<T> (); }
		public T GetComponentInChildren<T> (bool includeInactive = false) { return go.GetComponentInChildren<T> (includeInactive); }
		public T[] GetComponentsInChildren<T> (bool includeInactive = false) { return go.GetComponentsInChildren<T> (includeInactive); }
		public T GetComponentInParent<T> () { return go.GetComponentInParent<T> (); }
		public void SendMessage (string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver) { go.SendMessage (methodName, value, options); }
		public void BroadcastMessage (string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver) { go.BroadcastMessage (methodName, value, options); }
	}

	public class Transform : Component, IEnumerable {
		internal readonly List<Transform> children = new List<Transform> ();
		Transform _parent;
		public Vector3 localPosition { get; set; }
		public Vector3 localScale { get; set; } = Vector3.one;
		public Quaternion localRotation { get; set; } = Quaternion.identity;
		public Vector3 localEulerAngles { get { return localRotation.eulerAngles; } set { localRotation = Quaternion.Euler (value); } }
		public Quaternion rotation { get { return localRotation; } set { localRotation = value; } }
		public Vector3 eulerAngles { get { return localEulerAngles; } set { localEulerAngles = value; } }
		public Vector3 position {
			get { return _parent == null ? localPosition : _parent.position + localPosition; }
			set { localPosition = _parent == null ? value : value - _parent.position; }
		}
		public Vector3 lossyScale { get { return localScale; } }
		public Transform parent { get { return _parent; } set { SetParent (value); } }
		public Transform root { get { return _parent == null ? this : _parent.root; } }
		public int childCount { get { return children.Count; } }
		public Transform GetChild (int i) { return children[i]; }
		public int GetSiblingIndex () { return _parent == null ? 0 : _parent.children.IndexOf (this); }
		public void SetSiblingIndex (int i) { if (_parent != null) { _parent.children.Remove (this); _parent.children.Insert (Math.Min (i, _parent.children.Count), this); } }
		public void SetAsLastSibling () { SetSiblingIndex (int.MaxValue); }
		public void SetAsFirstSibling () { SetSiblingIndex (0); }
		public void SetParent (Transform p) { SetParent (p, true); }
		public void SetParent (Transform p, bool worldPositionStays) {
			if (_parent == p) return;
			_parent?.children.Remove (this);
			_parent = p;
			p?.children.Add (this);
			EngineLoop.Refresh (gameObject);
		}
		public void DetachChildren () { foreach (Transform t in children.ToArray ()) t.parent = null; }
		public bool IsChildOf (Transform p) { for (Transform t = this; t != null; t = t._parent) if (t == p) return true; return false; }
		public Transform Find (string path) {
			Transform t = this;
			foreach (string part in path.Split ('/')) {
				if (part.Length == 0) continue;
				t = t.children.FirstOrDefault (c => c.name == part);
				if (t == null) return null;
			}
			return t;
		}
		public Transform FindChild (string path) { return Find (path); }
		public void Translate (Vector3 d) { localPosition += d; }
		public IEnumerator GetEnumerator () { return children.ToList ().GetEnumerator (); }
	}

	public class Behaviour : Component {
		bool _enabled = true;
		public bool enabled {
			get { return _enabled; }
			set { if (_enabled == value) return; _enabled = value; EngineLoop.RefreshComponent (this); }
		}
		public bool isActiveAndEnabled { get { return _enabled && go.activeInHierarchy; } }
	}

	public class MonoBehaviour : Behaviour {
		public bool useGUILayout { get; set; }
		public Coroutine StartCoroutine (IEnumerator routine) { return EngineLoop.StartRoutine (this, routine); }
		public Coroutine StartCoroutine (string methodName, object value = null) {
			var m = EngineLoop.FindMethod (GetType (), methodName);
			return StartCoroutine ((IEnumerator)m.Invoke (this, m.GetParameters ().Length == 0 ? null : new[] { value }));
		}
		public void StopCoroutine (IEnumerator routine) { EngineLoop.StopRoutines (this, r => r.Holds (routine)); }
		public void StopCoroutine (Coroutine routine) { EngineLoop.StopRoutines (this, r => r.handle == routine); }
		public void StopCoroutine (string methodName) { EngineLoop.StopRoutines (this, r => r.method == methodName); }
		public void StopAllCoroutines () { EngineLoop.StopRoutines (this, r => true); }
		public void Invoke (string methodName, float time) { EngineLoop.AddInvoke (this, methodName, time, -1f); }
		public void InvokeRepeating (string methodName, float time, float repeatRate) { EngineLoop.AddInvoke (this, methodName, time, repeatRate); }
		public void CancelInvoke () { EngineLoop.CancelInvoke (this, null); }
		public void CancelInvoke (string methodName) { EngineLoop.CancelInvoke (this, methodName); }
		public bool IsInvoking () { return EngineLoop.IsInvoking (this, null); }
		public bool IsInvoking (string methodName) { return EngineLoop.IsInvoking (this, methodName); }
		public static void print (object message) { Debug.Log (message); }
	}

	public class YieldInstruction { }
	public sealed class Coroutine : YieldInstruction { internal EngineLoop.Routine routine; }
	public sealed class WaitForEndOfFrame : YieldInstruction { }
	public sealed class WaitForFixedUpdate : YieldInstruction { }
	public sealed class WaitForSeconds : YieldInstruction {
		internal float seconds;
		public WaitForSeconds (float seconds) { this.seconds = seconds; }
	}
	public class WaitForSecondsRealtime : CustomYieldInstruction {
		readonly float until;
		public WaitForSecondsRealtime (float time) { until = Time.realtimeSinceStartup + time; }
		public override bool keepWaiting { get { return Time.realtimeSinceStartup < until; } }
	}
	public abstract class CustomYieldInstruction : IEnumerator {
		public abstract bool keepWaiting { get; }
		public object Current { get { return null; } }
		public bool MoveNext () { return keepWaiting; }
		public virtual void Reset () { }
	}
	public sealed class WaitUntil : CustomYieldInstruction {
		readonly Func<bool> p;
		public WaitUntil (Func<bool> predicate) { p = predicate; }
		public override bool keepWaiting { get { return !p (); } }
	}
	public sealed class WaitWhile : CustomYieldInstruction {
		readonly Func<bool> p;
		public WaitWhile (Func<bool> predicate) { p = predicate; }
		public override bool keepWaiting { get { return p (); } }
	}
}
