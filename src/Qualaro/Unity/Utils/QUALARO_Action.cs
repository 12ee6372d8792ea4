/*
 * Wraps tween components and coroutines so callers can animate or delay work on a GameObject in
 * one call, with an optional callback when it ends. The static constructor builds shared keyframe
 * lists that callers pass to the keyframe methods as easing curves. Each tween method adds a new
 * tween component to the target, sets its range, delay and curve, and arranges for that component
 * to destroy itself and then invoke the callback on finish. The delay methods run their coroutines
 * on one hidden, cached host object that is created on first use.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;
using Qualaro.Unity.Base;
using Qualaro.Unity.Utils;

namespace Qualaro.Unity.Utils {
	public class QUALARO_Action {
		/// <summary>
		/// These public static lists are shared by every caller. The keyframe methods copy their
		/// entries into a fresh curve, so a later edit only affects tweens started after it.
		/// </summary>
		public static List<Keyframe> easeInBounds;
		public static List<Keyframe> easeOutBounds;
		public static List<Keyframe> easeInScales;
		public static List<Keyframe> easeOutScales;
		public static List<Keyframe> easeInFades;
		public static List<Keyframe> easeOutFades;
		public static List<Keyframe> easeInMoves;
		public static List<Keyframe> easeOutMoves;
		
		/// <summary>
		/// Curve keys are (progress, factor) pairs over 0..1. Values above 1 or below 0 overshoot.
		/// With easeInBounds, a scale from 0 to 2 reaches 2.1 at 60% of the duration and then
		/// settles back.
		/// </summary>
		static QUALARO_Action () {
			// Keyframe arguments are time, value and, where given, the in and out tangents.
			// DegreesToTan turns those tangents from slope angles into slopes.
			easeInBounds = new List<Keyframe> ();
			easeInBounds.Add (new Keyframe (0f, 0f));
			easeInBounds.Add (new Keyframe (0.6f, 1.05f));
			easeInBounds.Add (new Keyframe (0.8f, 0.95f));
			easeInBounds.Add (new Keyframe (1f, 1f));
			
			easeOutBounds = new List<Keyframe> ();
			easeOutBounds.Add (new Keyframe (0f, 1f));
			easeOutBounds.Add (new Keyframe (0.2f, 0.95f));
			easeOutBounds.Add (new Keyframe (0.4f, 1.05f));
			easeOutBounds.Add (new Keyframe (1f, 0f));
			
			easeInScales = new List<Keyframe> ();
			easeInScales.Add (new Keyframe (0f, 0.94f, 0f, DegreesToTan (0f)));
			easeInScales.Add (new Keyframe (0.33f, 1f, DegreesToTan (9f), DegreesToTan (9f)));
			easeInScales.Add (new Keyframe (0.66f, 1.02f, 0f, 0f));
			easeInScales.Add (new Keyframe (1f, 1f, DegreesToTan (-9f), 0f));
			
			easeOutScales = new List<Keyframe> ();
			easeOutScales.Add (new Keyframe (0f, 1f, 0f, DegreesToTan (8f)));
			easeOutScales.Add (new Keyframe (0.44f, 1.02f, 0f, 0f));
			easeOutScales.Add (new Keyframe (0.66f, 1f, DegreesToTan (-10f), DegreesToTan (-10f)));
			easeOutScales.Add (new Keyframe (1f, 0.94f, 0f, 0f));
			
			// Alpha reaches the end value a third of the way in and holds there, so a 0 to 1 fade
			// is fully opaque after 33% of the duration.
			easeInFades = new List<Keyframe> ();
			easeInFades.Add (new Keyframe (0f, 0f, 0f, DegreesToTan (0f)));
			easeInFades.Add (new Keyframe (0.33f, 1f, DegreesToTan (9f), 0f));
			easeInFades.Add (new Keyframe (0.66f, 1f, 0f, 0f));
			easeInFades.Add (new Keyframe (1f, 1f, 0f, 0f));
			
			easeOutFades = new List<Keyframe> ();
			easeOutFades.Add (new Keyframe (0f, 1f, 0f, 0f));
			easeOutFades.Add (new Keyframe (0.44f, 1f, 0f, 0f));
			easeOutFades.Add (new Keyframe (0.66f, 1f, 0f, DegreesToTan (-9f)));
			easeOutFades.Add (new Keyframe (1f, 0f, 0f, 0f));
			
			// The 1.033 key overshoots: a move from x=0 to x=100 passes x=103.3 at 76% of the
			// duration, dips to 98, then ends at 100.
			easeInMoves = new List<Keyframe> ();
			easeInMoves.Add (new Keyframe (0f, 0f, 0f, 0f));
			easeInMoves.Add (new Keyframe (0.76f, 1.033f, 0f, 0f));
			easeInMoves.Add (new Keyframe (0.84f, 1f, DegreesToTan (10f), DegreesToTan (10f)));
			easeInMoves.Add (new Keyframe (0.92f, 0.98f, 0f, 0f));
			easeInMoves.Add (new Keyframe (1f, 1f, DegreesToTan (-10f), 0f));
			
			// The negative keys pull back first: for a move from x=0 to x=100, x is -5 at 46% of
			// the duration before heading to 100.
			easeOutMoves = new List<Keyframe> ();
			easeOutMoves.Add (new Keyframe (0f, 0f, 0f, 0f));
			easeOutMoves.Add (new Keyframe (0.17f, -0.01f, 0f, 0f));
			easeOutMoves.Add (new Keyframe (0.46f, -0.05f, 0f, 0f));
			easeOutMoves.Add (new Keyframe (1f, 1f, DegreesToTan (-8f), 0f));
		}

		static MonoBehaviour _monoBehaviour;

		/// <summary>
		/// Unity's overloaded truth test treats a destroyed component as missing, so a host lost to
		/// destruction is rebuilt. An existing object with the same name is reused rather than
		/// duplicated.
		/// </summary>
		static MonoBehaviour GetActionObjct () {
			if (!_monoBehaviour) {
				GameObject actionGameObject = null;
				if ((actionGameObject = GameObject.Find ("QUALARO_CoroutineCommon")) == null) {
					actionGameObject = new GameObject ("QUALARO_CoroutineCommon");
				}
				// Keeping the host across scene loads lets pending delayed callbacks still run
				// after a scene change.
				UnityEngine.Object.DontDestroyOnLoad (actionGameObject);
				_monoBehaviour = actionGameObject.AddComponent<QUALARO_MonoBehaviour> ();
			}
			return _monoBehaviour;
		}

		public static void CallWaitForOneFrame (Action callback) {
			GetActionObjct().StartCoroutine(_CallWaitForOneFrame (callback));
		}

		
		private static IEnumerator _CallWaitForOneFrame (System.Action callback) {
			// Yielding any plain value suspends the coroutine until the next frame, so the
			// callback runs one frame after the call.
			yield return 0;
			callback ();
		}

		public static void CallWaitForSeconds (float seconds, Action callback) {
			GetActionObjct().StartCoroutine(_CallWaitForSeconds (seconds, callback));
		}
		
		private static IEnumerator _CallWaitForSeconds (float seconds, Action callback) {
			// WaitForSeconds counts scaled game time, so the wait stretches when Time.timeScale is
			// below 1 and never ends while it is 0.
			yield return new WaitForSeconds(seconds);
			callback ();
		}
		
		/// <summary>
		/// The alpha arguments come in to-then-from order here, the reverse of FadeToKeyFrame. A
		/// null or destroyed target skips the tween but still calls the callback at once, so
		/// chained steps keep going.
		/// </summary>
		public static void FadeTo (GameObject target, float duration, float toAlpha, float fromAlpha, float delay = 0f, Action<GameObject> callback = null) {
			if (!target) {
				if (callback != null) {
					callback (target);
				}
				return;
			}
			
			TweenAlpha tw = target.AddComponent <TweenAlpha> ();
			tw.duration = duration;
			tw.from = fromAlpha;
			tw.to = toAlpha;
			tw.delay = delay;
			// The finish handler removes this tween component before the callback, so the callback
			// may start a new tween of the same kind on the target.
			EventDelegate.Set (tw.onFinished, delegate() {
				UnityEngine.GameObject.Destroy (tw);
				if (callback != null) {
					callback (target);
				}
			});
			tw.ResetToBeginning ();
			tw.enabled = true;
		}
		
		[ObsoleteAttribute ("Use MoveTo()")]
		public static void MoveTo (GameObject target, float duration, Vector3 from, Vector3 to, float delay = 0f, Action<GameObject> callback = null) {
			if (!target) {
				if (callback != null) {
					callback (target);
				}
				return;
			}
			
			// The target snaps to the start position before the tween is added, so it already sits
			// at the start during any delay.
			target.transform.localPosition = from;
			TweenPosition tw = target.AddComponent <TweenPosition> ();
			tw.duration = duration;
			tw.from = from;
			tw.to = to;
			tw.delay = delay;
			EventDelegate.Set (tw.onFinished, delegate() {
				UnityEngine.GameObject.Destroy (tw);
				if (callback != null) {
					callback (target);
				}
			});
			tw.ResetToBeginning ();
			tw.enabled = true;
		}
		
		/// <summary>
		/// A null parameter falls back to a default QUALARO_ActionParameter. The method returns the
		/// tween so the caller can adjust it further, or null after calling the callback when the
		/// target is missing.
		/// </summary>
		public static TweenPosition MoveTo (GameObject target, QUALARO_ActionParameter parameter = null) {
			if (parameter == null) {
				parameter = new QUALARO_ActionParameter ();
			}

			if (!target) {
				if (parameter.callback != null) {
					parameter.callback (target);
				}
				return null;
			}
			
			target.transform.localPosition = parameter.from;
			TweenPosition tw = target.AddComponent <TweenPosition> ();

			tw.animationCurve = parameter.ease;
			
			tw.duration = parameter.duration;
			tw.from = parameter.from;
			tw.to = parameter.to;
			tw.delay = parameter.delay;
			EventDelegate.Set (tw.onFinished, delegate() {
				UnityEngine.GameObject.Destroy (tw);
				if (parameter.callback != null) {
					parameter.callback (target);
				}
			});
			tw.ResetToBeginning ();
			tw.enabled = true;

			return tw;
		}
		
		public static void ScaleTo (GameObject target, float duration, Vector3 from, Vector3 to, float delay = 0f, Action<GameObject> callback = null) {
			if (!target) {
				if (callback != null) {
					callback (target);
				}
				return;
			}
			// Unlike MoveTo, the scale is not set to the start value up front, so during a delay
			// the target keeps its current scale.
			TweenScale tw = target.AddComponent <TweenScale> ();
			tw.duration = duration;
			tw.from = from;
			tw.to = to;
			tw.delay = delay;
			EventDelegate.Set (tw.onFinished, delegate() {
				UnityEngine.GameObject.Destroy (tw);
				if (callback != null) {
					callback (target);
				}
			});
			tw.ResetToBeginning ();
			tw.enabled = true;
		}
		
		public static void BoundScaleTo (GameObject target, float duration, Vector3 to, float delay = 0f, List<Keyframe> frames = null, Action<GameObject> callback = null) {
			if (!target) {
				if (callback != null) {
					callback (target);
				}
				return;
			}
			TweenScale tw = target.AddComponent <TweenScale> ();
			// With null frames the tween keeps its own default curve. AnimationCurve.AddKey orders
			// keys by time and rejects a second key at a time already used.
			if (frames != null) {
				tw.animationCurve = new AnimationCurve ();
				for (int i = 0; i < frames.Count; i++) {
					tw.animationCurve.AddKey (frames [i]);
				}
			}
			tw.duration = duration;
			// The tween starts from the current scale, so calling this mid-animation continues
			// from wherever the scale is.
			tw.from = target.transform.localScale;
			tw.to = to;
			tw.delay = delay;
			EventDelegate.Set (tw.onFinished, delegate() {
				UnityEngine.GameObject.Destroy (tw);
				if (callback != null) {
					callback (target);
				}
			});
			tw.ResetToBeginning ();
			tw.enabled = true;
		}
		
		public static void FadeToKeyFrame(GameObject target, float duration, float fromAlpha, float toAlpha, float delay = 0f, List<Keyframe> frames = null, Action<GameObject> callback = null) {
			if (!target) {
				if (callback != null) {
					callback (target);
				}
				return;
			}
			TweenAlpha tw = target.AddComponent <TweenAlpha> ();
			if (frames != null) {
				tw.animationCurve = new AnimationCurve ();
				for (int i = 0; i < frames.Count; i++) {
					tw.animationCurve.AddKey (frames [i]);
				}
			}
			tw.duration = duration;
			tw.from = fromAlpha;
			tw.to = toAlpha;
			tw.delay = delay;
			EventDelegate.Set (tw.onFinished, delegate() {
				UnityEngine.GameObject.Destroy (tw);
				if (callback != null) {
					callback (target);
				}
			});
			tw.ResetToBeginning ();
			tw.enabled = true;
		}
		
		public static void MoveToKeyFrame(GameObject target, float duration, Vector3 from, Vector3 to, float delay = 0f, List<Keyframe> frames = null, Action<GameObject> callback = null) {
			if (!target) {
				if (callback != null) {
					callback (target);
				}
				return;
			}
			
			target.transform.localPosition = from;
			TweenPosition tw = target.AddComponent <TweenPosition> ();
			if (frames != null) {
				tw.animationCurve = new AnimationCurve ();
				for (int i = 0; i < frames.Count; i++) {
					tw.animationCurve.AddKey (frames [i]);
				}
			}
			tw.duration = duration;
			tw.from = from;
			tw.to = to;
			tw.delay = delay;
			EventDelegate.Set (tw.onFinished, delegate() {
				UnityEngine.GameObject.Destroy (tw);
				if (callback != null) {
					callback (target);
				}
			});
			tw.ResetToBeginning ();
			tw.enabled = true;
		}
		
		/// <summary>
		/// Keyframe tangents are slopes, so an angle of 45 degrees gives 1 and 9 degrees gives
		/// about 0.158.
		/// </summary>
		public static float DegreesToTan (float degrees) {
			return Mathf.Tan (DegreesToRadians (degrees));
		}
		
		public static float DegreesToRadians (float degrees) {
			// 180 degrees becomes PI, and 9 degrees becomes about 0.157 radians.
			return degrees * Mathf.PI / 180;
		}
	}
}
