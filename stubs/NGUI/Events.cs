// Stand-in for NGUI's event side: EventDelegate, UICamera (touch delivery), UIButton, UIEventTrigger.
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

[Serializable]
public class EventDelegate {
	public delegate void Callback ();

	[Serializable]
	public class Parameter {
		public UnityEngine.Object obj;
		[NonSerialized] object mValue;
		public object value { get { return mValue != null ? mValue : obj != null ? obj : null; } set { mValue = value; } }
	}

	[SerializeField] MonoBehaviour mTarget;
	[SerializeField] string method;
	[SerializeField] GameObject[] args;
	[SerializeField] Parameter[] mParameters;
	public bool oneShot;
	[NonSerialized] Callback mCallback;
	[NonSerialized] MethodInfo mMethod;
	[NonSerialized] MonoBehaviour mReceiver;
	[NonSerialized] bool mCached;

	public EventDelegate () { }
	public EventDelegate (Callback call) { mCallback = call; mTarget = call != null ? call.Target as MonoBehaviour : null; method = call != null ? call.Method.Name : null; }
	public EventDelegate (MonoBehaviour target, string methodName) { mTarget = target; method = methodName; }

	public MonoBehaviour target { get { return mTarget; } set { mTarget = value; Clear (); } }
	public string methodName { get { return method; } set { method = value; Clear (); } }
	public Parameter[] parameters { get { if (!mCached) Cache (); return mParameters; } }

	void Clear () { mCallback = null; mMethod = null; mParameters = null; mCached = false; }

	// Finds the method by name on the target, else on the other components of the target's object.
	void Cache () {
		mCached = true;
		if (mCallback != null || mTarget == null || string.IsNullOrEmpty (method)) return;
		mReceiver = mTarget;
		mMethod = Find (mTarget.GetType (), method);
		if (mMethod == null)
			foreach (MonoBehaviour mb in mTarget.GetComponents<MonoBehaviour> ())
				if ((mMethod = Find (mb.GetType (), method)) != null) { mReceiver = mb; break; }
		if (mMethod == null) return;
		ParameterInfo[] info = mMethod.GetParameters ();
		if (mParameters != null && mParameters.Length == info.Length) return;
		mParameters = new Parameter[info.Length];
		for (int i = 0; i < info.Length; i++) mParameters[i] = new Parameter { obj = args != null && i < args.Length ? args[i] : null };
	}

	static MethodInfo Find (Type t, string name) {
		for (; t != null; t = t.BaseType)
			foreach (MethodInfo m in t.GetMethods (BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				if (m.Name == name) return m;
		return null;
	}

	public bool Execute () {
		if (!mCached) Cache ();
		if (mCallback != null) { mCallback (); return true; }
		if (mMethod == null || mReceiver == null) return false;
		object[] a = null;
		if (mParameters.Length > 0) {
			a = new object[mParameters.Length];
			for (int i = 0; i < a.Length; i++) a[i] = mParameters[i].value;
		}
		mMethod.Invoke (mReceiver, a);
		return true;
	}

	public static void Execute (List<EventDelegate> list) {
		if (list == null) return;
		for (int i = 0; i < list.Count;) {
			EventDelegate del = list[i];
			if (del != null) {
				try { del.Execute (); }
				catch (Exception e) { Debug.LogException (e is TargetInvocationException && e.InnerException != null ? e.InnerException : e); }
				if (i >= list.Count) break;
				if (list[i] != del) continue;
				if (del.oneShot) { list.RemoveAt (i); continue; }
			}
			++i;
		}
	}

	public static EventDelegate Set (List<EventDelegate> list, Callback callback) {
		if (list == null) return null;
		var del = new EventDelegate (callback);
		list.Clear ();
		list.Add (del);
		return del;
	}

	public static EventDelegate Add (List<EventDelegate> list, Callback callback, bool oneShot = false) {
		if (list == null) return null;
		foreach (EventDelegate d in list) if (d != null && d.mCallback == callback) return d;
		var del = new EventDelegate (callback) { oneShot = oneShot };
		list.Add (del);
		return del;
	}
}

// Touch delivery as NGUI's UICamera does it, driven by the player: messages go to the touched object's components.
public class UICamera : MonoBehaviour {
	public static bool ignoreAllEvents;

	static bool CanTouch (GameObject go) {
		if (ignoreAllEvents || go == null || !go.activeInHierarchy) return false;
		Collider2D c2 = go.GetComponent<Collider2D> ();
		if (c2 != null && c2.enabled) return true;
		Collider c3 = go.GetComponent<Collider> ();
		return c3 != null && c3.enabled;
	}

	static void Notify (GameObject go, string message, object arg) {
		if (go != null && go.activeInHierarchy) go.SendMessage (message, arg, SendMessageOptions.DontRequireReceiver);
	}

	/// <summary>
	/// Only OnPress and OnClick are sent, all at once; NGUI's UICamera also sends hover and
	/// selection messages such as OnHover and OnSelect.
	/// </summary>
	public static bool Tap (GameObject go) {
		if (!CanTouch (go)) return false;
		Notify (go, "OnPress", true);
		Notify (go, "OnPress", false);
		Notify (go, "OnClick", null);
		return true;
	}

	/// <summary>
	/// The delta arrives as four equal OnDrag messages with no drag threshold; NGUI sends OnDrag
	/// each frame the touch moves, once it has passed its threshold.
	/// </summary>
	public static bool Drag (GameObject go, Vector2 delta) {
		if (!CanTouch (go)) return false;
		const int steps = 4;
		Notify (go, "OnPress", true);
		Notify (go, "OnDragStart", null);
		for (int i = 0; i < steps; i++) Notify (go, "OnDrag", delta / steps);
		Notify (go, "OnDragEnd", null);
		Notify (go, "OnPress", false);
		return true;
	}
}

public class UIWidgetContainer : MonoBehaviour { }

/// <summary>
/// Holds no colours or states, so a click only runs onClick; NGUI's UIButton also tints its target
/// on hover, press and disable.
/// </summary>
public class UIButton : UIWidgetContainer {
	public static UIButton current;
	public List<EventDelegate> onClick = new List<EventDelegate> ();

	public virtual bool isEnabled {
		get {
			if (!enabled) return false;
			Collider c3 = GetComponent<Collider> ();
			if (c3 != null && c3.enabled) return true;
			Collider2D c2 = GetComponent<Collider2D> ();
			return c2 != null && c2.enabled;
		}
		set {
			Collider c3 = GetComponent<Collider> ();
			Collider2D c2 = GetComponent<Collider2D> ();
			if (c3 != null) c3.enabled = value;
			else if (c2 != null) c2.enabled = value;
			else enabled = value;
		}
	}

	protected virtual void OnClick () {
		if (current != null || !isEnabled) return;
		current = this;
		try { EventDelegate.Execute (onClick); } finally { current = null; }
	}
}

/// <summary>
/// There are no hover, select, double-click or drag-over lists, which NGUI's UIEventTrigger also
/// offers.
/// </summary>
public class UIEventTrigger : MonoBehaviour {
	public static UIEventTrigger current;
	public List<EventDelegate> onPress = new List<EventDelegate> ();
	public List<EventDelegate> onRelease = new List<EventDelegate> ();
	public List<EventDelegate> onClick = new List<EventDelegate> ();
	public List<EventDelegate> onDragStart = new List<EventDelegate> ();
	public List<EventDelegate> onDrag = new List<EventDelegate> ();
	public List<EventDelegate> onDragEnd = new List<EventDelegate> ();

	void Fire (List<EventDelegate> list) {
		if (current != null) return;
		current = this;
		try { EventDelegate.Execute (list); } finally { current = null; }
	}

	void OnPress (bool pressed) { Fire (pressed ? onPress : onRelease); }
	void OnClick () { Fire (onClick); }
	void OnDragStart () { Fire (onDragStart); }
	void OnDrag (Vector2 delta) { Fire (onDrag); }
	void OnDragEnd () { Fire (onDragEnd); }
}
