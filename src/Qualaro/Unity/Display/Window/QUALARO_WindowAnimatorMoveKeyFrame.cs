/*
 * Window animator that slides a window sideways by one screen width with
 * QUALARO_Action.MoveToKeyFrame. It turns the tween's completion callback into a coroutine that
 * QUALARO_Window can wait on.
 */
using System;
using System.Collections;
using UnityEngine;
using Qualaro.Unity.Utils;

namespace Qualaro.Unity.Display.Window {
	/// <summary>Slides a window in from the right and out to the left on the keyframed move curves.</summary>
	public class QUALARO_WindowAnimatorMoveKeyFrame : QUALARO_IWindowAnimator {
		public IEnumerator PlayOpen(QUALARO_Window window, float duration = 0.4f, float delay = 0.2f, Action callack = null) {
			Vector3 to = window.transform.localPosition;
			// The window starts Screen.width to the right of its current local position and moves
			// back to that position.
			yield return _Move(window.gameObject, duration, to + new Vector3(Screen.width, 0f, 0f), to, delay, QUALARO_Action.easeInMoves);
			if (callack != null) {
				callack();
			}
		}

		public IEnumerator PlayClose(QUALARO_Window window, float duration = 0.4f, float delay = 0.2f) {
			Vector3 from = window.transform.localPosition;
			// The window ends one screen width to the left. Its position is not restored
			// afterwards.
			yield return _Move(window.gameObject, duration, from, from - new Vector3(Screen.width, 0f, 0f), delay, QUALARO_Action.easeOutMoves);
		}

		private IEnumerator _Move(GameObject target, float duration, Vector3 from, Vector3 to, float delay, System.Collections.Generic.List<Keyframe> frames) {
			bool done = false;
			QUALARO_Action.MoveToKeyFrame(target, duration, from, to, delay, frames, t => done = true);
			// Checks once per frame until the tween's callback sets done.
			while (!done) {
				yield return null;
			}
		}
	}
}
