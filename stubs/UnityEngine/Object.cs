// Stand-in for Unity's object model: Object, GameObject, Component, Transform, Behaviour, MonoBehaviour.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine {
	public enum SendMessageOptions { RequireReceiver, DontRequireReceiver }

	public class Object {
		internal bool destroyed;
		string _name;
		public virtual string name { get { return _name; } set { _name = value; } }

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

		public static void Destroy (Object obj, float t = 0f) { EngineLoop.Destroy (obj, t); }
		/// <summary>
		/// allowDestroyingAssets is ignored and the object is removed at once; Unity refuses to
		/// destroy an asset unless that argument is true.
		/// </summary>
		public static void DestroyImmediate (Object obj, bool allowDestroyingAssets = false) { EngineLoop.DestroyNow (obj); }
		public static void DontDestroyOnLoad (Object target) {
			GameObject go = target is Component c ? c.gameObject : target as GameObject;
			if (go != null) go.transform.root.gameObject.keep = true;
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
		/// <summary>
		/// The layer is stored as given with no range check, while Unity accepts only layers 0 to
		/// 31.
		/// </summary>
		public int layer { get; set; }
		public bool activeSelf { get { return activeSelfFlag; } }
		public bool activeInHierarchy {
			get { return !template && !destroyed && activeSelfFlag && (_transform.parent == null || _transform.parent.gameObject.activeInHierarchy); }
		}

		public void SetActive (bool value) {
			if (activeSelfFlag == value) return;
			activeSelfFlag = value;
			EngineLoop.Refresh (this);
		}

		public T AddComponent<T> () where T : Component { return (T)AddComponent (typeof (T)); }
		public Component AddComponent (Type type) {
			if (type == typeof (Transform)) return _transform;
			var c = (Component)Activator.CreateInstance (type, true);
			// as Unity's serializer: a serialized string field left unset is empty, not null
			for (Type s = type; s != typeof (MonoBehaviour) && s != null; s = s.BaseType)
				foreach (var f in s.GetFields (BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					if (f.FieldType == typeof (string) && (f.IsPublic || f.IsDefined (typeof (SerializeField))) && f.GetValue (c) == null) f.SetValue (c, "");
			c.go = this;
			components.Add (c);
			// Only the one type a RequireComponent holds is added here; Unity's attribute can name
			// up to three types.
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
		public T[] GetComponents<T> () { return components.Where (c => !c.destroyed).OfType<T> ().ToArray (); }
		public T GetComponentInChildren<T> (bool includeInactive = false) { return GetComponentsInChildren<T> (includeInactive).FirstOrDefault (); }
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
		/// <summary>
		/// No active check is made, so components on inactive objects are returned, unlike Unity,
		/// whose GetComponentInParent without includeInactive skips inactive objects.
		/// </summary>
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

		public void SendMessage (string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver) {
			if (!EngineLoop.Send (this, methodName, value) && options == SendMessageOptions.RequireReceiver)
				Debug.LogError ("SendMessage " + methodName + " has no receiver!");
		}
	}

	public class Component : Object {
		internal GameObject go;
		public GameObject gameObject { get { return go; } }
		public Transform transform { get { return go.transform; } }
		public override string name { get { return go != null ? go.name : base.name; } set { if (go != null) go.name = value; else base.name = value; } }
		public T GetComponent<T> () { return go.GetComponent<T> (); }
		public T[] GetComponents<T> () { return go.GetComponents<T> (); }
		public T GetComponentInChildren<T> (bool includeInactive = false) { return go.GetComponentInChildren<T> (includeInactive); }
		public T[] GetComponentsInChildren<T> (bool includeInactive = false) { return go.GetComponentsInChildren<T> (includeInactive); }
		public T GetComponentInParent<T> () { return go.GetComponentInParent<T> (); }
	}

	public class Transform : Component, IEnumerable {
		internal readonly List<Transform> children = new List<Transform> ();
		Transform _parent;
		public Vector3 localPosition { get; set; }
		public Vector3 localScale { get; set; } = Vector3.one;
		public Quaternion localRotation { get; set; } = Quaternion.identity;
		/// <summary>
		/// Only parent positions are summed, and parent rotation and scale are ignored here, unlike
		/// Unity, which applies the full parent transform.
		/// </summary>
		public Vector3 position {
			get { return _parent == null ? localPosition : _parent.position + localPosition; }
			set { localPosition = _parent == null ? value : value - _parent.position; }
		}
		public Transform parent { get { return _parent; } set { SetParent (value); } }
		public Transform root { get { return _parent == null ? this : _parent.root; } }
		public void SetParent (Transform p) { SetParent (p, true); }
		/// <summary>
		/// worldPositionStays is ignored and localPosition is kept, so the world position moves
		/// with the new parent; in Unity the default of true keeps the world position.
		/// </summary>
		public void SetParent (Transform p, bool worldPositionStays) {
			if (_parent == p) return;
			_parent?.children.Remove (this);
			_parent = p;
			p?.children.Add (this);
			EngineLoop.Refresh (gameObject);
		}
		public Transform Find (string path) {
			Transform t = this;
			foreach (string part in path.Split ('/')) {
				if (part.Length == 0) continue;
				t = t.children.FirstOrDefault (c => c.name == part);
				if (t == null) return null;
			}
			return t;
		}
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
		public Coroutine StartCoroutine (IEnumerator routine) { return EngineLoop.StartRoutine (this, routine); }
		public void Invoke (string methodName, float time) { EngineLoop.AddInvoke (this, methodName, time); }
	}

	public class YieldInstruction { }
	public sealed class Coroutine : YieldInstruction { internal EngineLoop.Routine routine; }
	public sealed class WaitForEndOfFrame : YieldInstruction { }
	public sealed class WaitForSeconds : YieldInstruction {
		internal float seconds;
		public WaitForSeconds (float seconds) { this.seconds = seconds; }
	}
	public abstract class CustomYieldInstruction : IEnumerator {
		public abstract bool keepWaiting { get; }
		public object Current { get { return null; } }
		public bool MoveNext () { return keepWaiting; }
		public virtual void Reset () { }
	}
}
