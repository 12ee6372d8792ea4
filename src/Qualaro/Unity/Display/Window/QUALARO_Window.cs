/*
 * Opens and closes windows under one shared parent object, tweening them with QUALARO_Action or
 * with a pluggable animator coroutine. Each open path ends in _OnOpened, which tells
 * windowDelegate "opened". Each close path ends in _OnClosed, which hides the object, tells the
 * delegate "closed" and destroys the object when autoDestroy is set. Subclasses that override
 * these two methods call base to keep those steps.
 */
using System.Collections;
using UnityEngine;
using Qualaro.Unity.Utils;

namespace Qualaro.Unity.Display.Window {
	/// <summary>
	/// A window opened under windowParent. Show fades it in (or scales it when isFade is off) and
	/// then raises "opened"; Close fades it out, raises "closed" and destroys it when autoDestroy.
	/// </summary>
	public class QUALARO_Window : QUALARO_View {
		public delegate void WindowDelegate(string type, QUALARO_Window window);

		public const string EVT_OPENED = "opened";
		public const string EVT_CLOSED = "closed";

		private const float DURATION = 0.2f;

		private static Transform _windowParent;
		/// <summary>The scene's object named "WindowParent"; one is made when the scene has none.</summary>
		public static Transform windowParent {
			get {
				// Unity's null check also catches a parent destroyed by a scene load, so the
				// parent is looked up again in the new scene.
				if (_windowParent == null) {
					GameObject go = GameObject.Find("WindowParent");
					if (go == null) {
						go = new GameObject("WindowParent");
					}
					_windowParent = go.transform;
				}
				return _windowParent;
			}
		}

		public WindowDelegate windowDelegate { get; set; }
		/// <summary>
		/// Set this to false to keep the window for a later Show after it closes.
		/// </summary>
		public bool autoDestroy = true;
		public bool isFade = true;
		/// <summary>
		/// With the default true, Show keeps the prefab's placement; false moves the window to its
		/// parent's origin.
		/// </summary>
		protected bool _notChangePosition = true;

		public void SetNotChangePosition(bool value) {
			_notChangePosition = value;
		}

		public virtual void ShowDefault() {
			Show();
		}

		public virtual void CloseDefault() {
			Close();
		}

		public void Show() {
			gameObject.SetActive(true);
			if (!_notChangePosition) {
				transform.localPosition = Vector3.zero;
			}
			if (isFade) {
				// The window fades from alpha 0 to 1 over 0.2 s with no delay; the tween's
				// argument is ignored.
				QUALARO_Action.FadeToKeyFrame(gameObject, DURATION, 0f, 1f, 0f, QUALARO_Action.easeInFades, t => _OnOpened());
			} else {
				QUALARO_Action.BoundScaleTo(gameObject, DURATION, Vector3.one, 0f, QUALARO_Action.easeInScales, t => _OnOpened());
			}
		}

		public void Close() {
			if (isFade) {
				QUALARO_Action.FadeToKeyFrame(gameObject, DURATION, 1f, 0f, 0f, QUALARO_Action.easeOutFades, t => _OnClosed());
			} else {
				QUALARO_Action.BoundScaleTo(gameObject, DURATION, Vector3.one, 0f, QUALARO_Action.easeOutScales, t => _OnClosed());
			}
		}

		public void ShowWithAnimation<T>() where T : QUALARO_IWindowAnimator, new() {
			gameObject.SetActive(true);
			// The animator gets a fixed 0.4 s duration and 0.2 s delay, and it calls _OnOpened
			// itself when done.
			StartCoroutine(new T().PlayOpen(this, 0.4f, 0.2f, _OnOpened));
		}

		public void CloseWithAnimation<T>() where T : QUALARO_IWindowAnimator, new() {
			StartCoroutine(_CloseWith(new T().PlayClose(this)));
		}

		private IEnumerator _CloseWith(IEnumerator animation) {
			// Waiting on the nested coroutine makes _OnClosed run only after the close animation
			// has finished.
			yield return StartCoroutine(animation);
			_OnClosed();
		}

		protected virtual void _OnOpened() {
			if (windowDelegate != null) {
				windowDelegate(EVT_OPENED, this);
			}
		}

		protected virtual void _OnClosed() {
			// The callback sees an already inactive window. Destroy takes effect at the end of the
			// frame, so the callback can still read the window.
			gameObject.SetActive(false);
			if (windowDelegate != null) {
				windowDelegate(EVT_CLOSED, this);
			}
			if (autoDestroy) {
				Destroy(gameObject);
			}
		}
	}
}
