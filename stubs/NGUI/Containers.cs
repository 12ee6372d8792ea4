// Stand-in for NGUI's layout and scrolling (UIGrid, UIScrollView, UIDragScrollView, UICenterOnChild, UIWrapContent): positions only, 1 touch pixel = 1 unit; widgets are measured from their centres.
using UnityEngine;

public class UIGrid : UIWidgetContainer {
	public enum Arrangement { Horizontal, Vertical }

	public Arrangement arrangement = Arrangement.Horizontal;
	public int maxPerLine = 0;
	public float cellWidth = 200f;
	public float cellHeight = 200f;
	public bool hideInactive = true;

	// Enabling the grid lays it out on its next frame, then it turns itself off, as NGUI's does.
	protected virtual void Start () { Reposition (); enabled = false; }
	protected virtual void Update () { Reposition (); enabled = false; }

	public virtual void Reposition () {
		int x = 0, y = 0;
		foreach (Transform t in transform) {
			if (hideInactive && !t.gameObject.activeSelf) continue;
			float z = t.localPosition.z;
			t.localPosition = arrangement == Arrangement.Horizontal ? new Vector3 (cellWidth * x, -cellHeight * y, z) : new Vector3 (cellWidth * y, -cellHeight * x, z);
			if (++x >= maxPerLine && maxPerLine > 0) { x = 0; ++y; }
		}
	}
}

/// <summary>
/// Drags move the content one to one, with no momentum and no spring or clamp back inside the
/// panel. NGUI's scroll view differs: its default drag effect keeps the content moving after
/// release and restricts it to the panel.
/// </summary>
public class UIScrollView : MonoBehaviour {
	public enum Movement { Horizontal, Vertical }
	public delegate void OnDragNotification ();

	public Movement movement = Movement.Horizontal;
	public UIProgressBar horizontalScrollBar, verticalScrollBar;
	public OnDragNotification onDragFinished;
	public OnDragNotification onStoppedMoving;

	bool mInit, mDragged;
	Vector3 mStartPos;

	public UIPanel panel { get { return GetComponent<UIPanel> (); } }

	void Awake () { Init (); }
	void Init () { if (!mInit) { mInit = true; mStartPos = transform.localPosition; } }

	internal static UIScrollView Find (Transform t) {
		for (; t != null; t = t.parent) { UIScrollView sv = t.GetComponent<UIScrollView> (); if (sv != null) return sv; }
		return null;
	}

	public void ResetPosition () { SetDragAmount (0f, 0f, false); }

	// The content's extent is not measured here: any amount brings the content back to where it started.
	public void SetDragAmount (float x, float y, bool updateScrollbars) {
		Init ();
		MoveRelative (mStartPos - transform.localPosition);
	}

	// Moves the content and shifts the panel's clip region the other way, as NGUI does.
	public void MoveRelative (Vector3 relative) {
		transform.localPosition += relative;
		UIPanel p = panel;
		if (p != null) { Vector2 co = p.clipOffset; co.x -= relative.x; co.y -= relative.y; p.clipOffset = co; }
		UpdateScrollbars ();
	}

	// A bar shows how far the content (its widgets' bounds) has moved past the panel's clip region: 0 at the start, 1 at the end.
	public void UpdateScrollbars () {
		UIPanel p = panel;
		if (p == null || (horizontalScrollBar == null && verticalScrollBar == null)) return;
		float left = float.MaxValue, bottom = float.MaxValue, right = float.MinValue, top = float.MinValue;
		foreach (UIWidget w in GetComponentsInChildren<UIWidget> ()) {
			Vector3 c = w.transform.position - transform.position;
			left = Mathf.Min (left, c.x - w.width / 2f); right = Mathf.Max (right, c.x + w.width / 2f);
			bottom = Mathf.Min (bottom, c.y - w.height / 2f); top = Mathf.Max (top, c.y + w.height / 2f);
		}
		Vector4 clip = p.baseClipRegion;
		if (horizontalScrollBar != null) horizontalScrollBar.value = Moved (clip.x + p.clipOffset.x - clip.z / 2f - left, right - left - clip.z);
		if (verticalScrollBar != null) verticalScrollBar.value = Moved (top - clip.y - p.clipOffset.y - clip.w / 2f, top - bottom - clip.w);
	}
	static float Moved (float moved, float room) { return room > 0f ? Mathf.Clamp01 (moved / room) : 0f; }

	public void Press (bool pressed) {
		if (!enabled) return;
		if (pressed) { mDragged = false; return; }
		if (!mDragged) return;
		mDragged = false;
		if (onDragFinished != null) onDragFinished ();
		// onStoppedMoving fires straight after onDragFinished because nothing moves after the
		// release; NGUI calls it only once momentum and spring have died down.
		if (onStoppedMoving != null) onStoppedMoving ();
	}

	internal void Drag (Vector2 delta) {
		if (!enabled) return;
		Init ();
		mDragged = true;
		Vector3 d = delta;
		if (movement == Movement.Horizontal) d.y = 0f;
		else if (movement == Movement.Vertical) d.x = 0f;
		MoveRelative (d);
	}
}

public class UIDragScrollView : MonoBehaviour {
	public UIScrollView scrollView;

	UIScrollView Target () {
		if (scrollView == null) scrollView = UIScrollView.Find (transform);
		return enabled ? scrollView : null;
	}

	void OnPress (bool pressed) { UIScrollView sv = Target (); if (sv != null) sv.Press (pressed); }
	void OnDrag (Vector2 delta) { UIScrollView sv = Target (); if (sv != null) sv.Drag (delta); }
}

// Centres the child nearest the panel's centre (or the one asked for) at once; NGUI springs there.
public class UICenterOnChild : MonoBehaviour {
	public delegate void OnCenterCallback (GameObject centeredObject);

	public OnCenterCallback onCenter;
	UIScrollView mScrollView;
	GameObject mCenteredObject;

	void Start () { Recenter (); }
	void OnEnable () { if (mScrollView != null) Recenter (); }
	void OnDragFinished () { if (enabled) Recenter (); }

	bool FindScrollView () {
		if (mScrollView == null) {
			mScrollView = UIScrollView.Find (transform);
			if (mScrollView == null) return false;
			mScrollView.onDragFinished += OnDragFinished;
		}
		return true;
	}

	Vector2 Centre () { UIPanel p = mScrollView.panel; return p != null ? p.clipOffset : Vector2.zero; }

	Vector3 PanelPos (Transform t) {
		Vector3 p = t.localPosition;
		for (Transform a = t.parent; a != null && a != mScrollView.transform; a = a.parent) p = Vector3.Scale (p, a.localScale) + a.localPosition;
		return p;
	}

	public void Recenter () {
		if (!FindScrollView ()) return;
		Transform best = null;
		float min = float.MaxValue;
		foreach (Transform t in transform) {
			if (!t.gameObject.activeInHierarchy) continue;
			float d = ((Vector2)PanelPos (t) - Centre ()).sqrMagnitude;
			if (d < min) { min = d; best = t; }
		}
		if (best != null) CenterOn (best);
	}

	public void CenterOn (Transform target) {
		if (target == null || !FindScrollView ()) return;
		Vector2 c = Centre ();
		Vector3 off = PanelPos (target);
		off.x -= c.x; off.y -= c.y; off.z = 0f;
		if (mScrollView.movement == UIScrollView.Movement.Horizontal) off.y = 0f;
		else if (mScrollView.movement == UIScrollView.Movement.Vertical) off.x = 0f;
		mScrollView.MoveRelative (-off);
		mCenteredObject = target.gameObject;
		if (onCenter != null) onCenter (mCenteredObject);
	}
}

/// <summary>
/// Empty here, so children are never moved or reused as the view scrolls; NGUI's UIWrapContent
/// shifts its children around to fill the view.
/// </summary>
public class UIWrapContent : MonoBehaviour { }
