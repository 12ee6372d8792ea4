// Stand-in for NGUI's tweens (UITweener, TweenAlpha, TweenPosition, TweenScale): enabled-driven, advanced each frame, play once.
using System.Linq;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// There is no style field, so no loop or ping-pong, and no tween group or UITweener.current, all
/// of which NGUI's UITweener has.
/// </summary>
public abstract class UITweener : MonoBehaviour {
	public AnimationCurve animationCurve = new AnimationCurve (new Keyframe (0f, 0f, 0f, 1f), new Keyframe (1f, 1f, 1f, 0f));
	public bool ignoreTimeScale = true;
	public float delay = 0f;
	public float duration = 1f;
	public List<EventDelegate> onFinished = new List<EventDelegate> ();

	bool mStarted;
	float mStartTime, mDuration, mFactor;
	float mAmountPerDelta = 1000f;

	float amountPerDelta {
		get {
			if (duration == 0f) return 1000f;
			if (mDuration != duration) { mDuration = duration; mAmountPerDelta = Mathf.Abs (1f / duration) * Mathf.Sign (mAmountPerDelta); }
			return mAmountPerDelta;
		}
	}

	static UITweener () { EngineLoop.AddBusyCheck (() => FindObjectsOfType<UITweener> ().Any (t => t.enabled)); }

	protected virtual void Start () { Update (); }

	protected virtual void Update () {
		float delta = ignoreTimeScale ? Time.unscaledDeltaTime : Time.deltaTime;
		float time = ignoreTimeScale ? Time.unscaledTime : Time.time;
		if (!mStarted) { delta = 0f; mStarted = true; mStartTime = time + delay; }
		if (time < mStartTime) return;
		mFactor += duration == 0f ? 1f : amountPerDelta * delta;
		if (duration != 0f && mFactor >= 0f && mFactor <= 1f) { Sample (mFactor, false); return; }
		mFactor = Mathf.Clamp01 (mFactor);
		Sample (mFactor, true);
		enabled = false;
		// Listeners run from a fresh list, so one that sets new listeners is not run at once; the old ones stay unless one-shot.
		List<EventDelegate> list = onFinished;
		if (list == null) return;
		onFinished = new List<EventDelegate> ();
		EventDelegate.Execute (list);
		foreach (EventDelegate d in list) if (d != null && !d.oneShot && !onFinished.Contains (d)) onFinished.Add (d);
	}

	public void Sample (float factor, bool isFinished) {
		float val = Mathf.Clamp01 (factor);
		OnUpdate (animationCurve != null ? animationCurve.Evaluate (val) : val, isFinished);
	}

	protected abstract void OnUpdate (float factor, bool isFinished);

	public void Play (bool forward) {
		mAmountPerDelta = Mathf.Abs (amountPerDelta);
		if (!forward) mAmountPerDelta = -mAmountPerDelta;
		if (!enabled) { enabled = true; mStarted = false; }
		Update ();
	}

	public void ResetToBeginning () {
		mStarted = false;
		mFactor = amountPerDelta < 0f ? 1f : 0f;
		Sample (mFactor, false);
	}

	public static T Begin<T> (GameObject go, float duration, float delay = 0f) where T : UITweener {
		T comp = go.GetComponent<T> ();
		if (comp == null) comp = go.AddComponent<T> ();
		comp.mStarted = false;
		comp.duration = duration;
		comp.delay = delay;
		comp.mFactor = 0f;
		comp.mAmountPerDelta = Mathf.Abs (comp.amountPerDelta);
		comp.animationCurve = new AnimationCurve (new Keyframe (0f, 0f, 0f, 1f), new Keyframe (1f, 1f, 1f, 0f));
		comp.enabled = true;
		return comp;
	}
}

public class TweenAlpha : UITweener {
	public float from = 1f;
	public float to = 1f;

	bool mCached;
	UIRect mRect;
	float mAlpha = 1f;

	// The alpha of the UIRect on this object (or, with no renderer here, the first one below); else a value of its own.
	void Cache () {
		mCached = true;
		mRect = GetComponent<UIRect> ();
		if (mRect == null && GetComponent<Renderer> () == null) mRect = GetComponentInChildren<UIRect> ();
	}

	public float value {
		get { if (!mCached) Cache (); return mRect != null ? mRect.alpha : mAlpha; }
		set { if (!mCached) Cache (); if (mRect != null) mRect.alpha = value; else mAlpha = value; }
	}

	protected override void OnUpdate (float factor, bool isFinished) { value = Mathf.Lerp (from, to, factor); }

	public static TweenAlpha Begin (GameObject go, float duration, float alpha, float delay = 0f) {
		TweenAlpha comp = Begin<TweenAlpha> (go, duration, delay);
		comp.from = comp.value;
		comp.to = alpha;
		if (duration <= 0f) { comp.Sample (1f, true); comp.enabled = false; }
		return comp;
	}
}

public class TweenPosition : UITweener {
	public Vector3 from;
	public Vector3 to;

	public Vector3 value { get { return transform.localPosition; } set { transform.localPosition = value; } }

	/// <summary>
	/// Always works on localPosition; NGUI's TweenPosition can also tween the world position.
	/// </summary>
	protected override void OnUpdate (float factor, bool isFinished) { value = from * (1f - factor) + to * factor; }
}

public class TweenScale : UITweener {
	public Vector3 from = Vector3.one;
	public Vector3 to = Vector3.one;

	protected override void OnUpdate (float factor, bool isFinished) { transform.localScale = from * (1f - factor) + to * factor; }
}
