using System;
using System.Collections.Generic;
using UnityEngine;
using Qualaro.Unity.Display.Window;
using App.Common.Data;

namespace App.Common.Tutorial {
	/// <summary>The step data handed to a sequence's callback.</summary>
	public class TutorialSequenceData {
		public TutorialManager.Sequence sequence;
		public int step;
	}

	/// <summary>
	/// The tutorial sequences: each is a bit of the user's tutorial_num once done. One runs at a time; its callback
	/// gets "step" for each step and "end" when it finishes. Hints are markers under the window parent.
	/// </summary>
	public static partial class TutorialManager {
		[Flags]
		public enum Sequence : uint {
			NONE = 0,
			STAGE01 = 1 << 0,
			STAGE02 = 1 << 1,
			STAGE03 = 1 << 2,
			PUZZLE_TRAP_WRAPPED = 1 << 3,
			PUZZLE_TRAP_EROSION = 1 << 4,
			PUZZLE_TRAP_MULTI_S = 1 << 5,
			PUZZLE_TRAP_COVER = 1 << 6,
			PUZZLE_EXTEND = 1 << 7,
			PUZZLE_TARGET_ITEM1 = 1 << 8,
			PUZZLE_TARGET_ITEM2 = 1 << 9,
			PUZZLE_TARGET_ITEM3 = 1 << 10,
			PUZZLE_TIME_STAGE = 1 << 11,
		}

		private static uint _saved;
		private static Action<string, TutorialSequenceData> _callback;
		private static Dictionary<int, GameObject> _hints = new Dictionary<int, GameObject>();

		public static Sequence currentSequence { get; private set; }
		public static int currentSequenceNum { get; private set; }
		public static bool tutorialStepWaitFlag { get; set; }

		/// <summary>The stage tutorials are all done.</summary>
		public static bool isEnded {
			get { return !NeedsBegin(Sequence.STAGE01) && !NeedsBegin(Sequence.STAGE02) && !NeedsBegin(Sequence.STAGE03); }
		}

		public static bool NeedsBegin(Sequence sequence) {
			return (((uint)AppData.userData.GetMyInfo().tutorialNum | _saved) & (uint)sequence) == 0;
		}

		public static bool IsNotExecuting() {
			return currentSequence == Sequence.NONE;
		}

		public static bool IsExecuting(Sequence sequence) {
			return currentSequence == sequence;
		}

		public static void Begin(Sequence sequence, Action<string, TutorialSequenceData> callback, int startStep = 0) {
			currentSequence = sequence;
			_callback = callback;
			currentSequenceNum = startStep;
			_Notify("step");
		}

		public static void SetTutorialSequenceEventCallback(Action<string, TutorialSequenceData> callback) {
			_callback = callback;
		}

		/// <summary>Goes to the step (-1: the current one again).</summary>
		public static void Step(int step) {
			if (step >= 0) {
				currentSequenceNum = step;
			}
			_Notify("step");
		}

		/// <summary>Records the sequence as done, then calls back.</summary>
		public static void Save(Sequence sequence, Action callback, bool showSpinner) {
			_saved |= (uint)sequence;
			if (callback != null) {
				callback();
			}
		}

		public static void Finish() {
			currentSequence = Sequence.NONE;
			_callback = null;
			tutorialStepWaitFlag = false;
		}

		public static void ShowHint(TutorialHintType type, Vector3 position, int index, float scale) {
			GameObject hint;
			if (!_hints.TryGetValue(index, out hint) || hint == null) {
				_hints[index] = hint = new GameObject("TutorialHint" + index);
				hint.transform.SetParent(QUALARO_Window.windowParent, false);
			}
			hint.transform.localPosition = position;
			hint.transform.localScale = Vector3.one * scale;
		}

		public static void HideHintAll() {
			foreach (GameObject hint in _hints.Values) {
				UnityEngine.Object.Destroy(hint);
			}
			_hints.Clear();
		}

		/// <summary>The step's message is done with: the sequence goes on without waiting.</summary>
		public static void CloseWindow() {
			tutorialStepWaitFlag = false;
		}

		private static void _Notify(string type) {
			if (_callback != null) {
				_callback(type, new TutorialSequenceData { sequence = currentSequence, step = currentSequenceNum });
			}
		}
	}
}
