using System;
using System.Collections.Generic;
using UnityEngine;
using App.Common.Data;
using Qualaro.Unity.Utils;
using App.Common.Global;

namespace App.Common.Tutorial {
	/// <summary>The step data handed to a sequence's callback.</summary>
	public class TutorialSequenceData {
		public TutorialManager.Sequence sequence;
		public int step;
	}

	/// <summary>
	/// The tutorial sequences: each is a bit of the user's tutorial_num once done. One runs at a time; its callback
	/// gets "step" for each step and "end" after the last. The steps of each sequence, how each goes on and its message
	/// are in Resources "Tutorial/TutorialSteps" (sequence, step, tap or act, message): a tap step goes on when the
	/// window ("TutorialWindow", its CameraBack) is tapped, an act step waits (tutorialStepWaitFlag) for the player's
	/// action on the board and goes on when that is done. Hints are objects on the window.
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
			GACHA = 1 << 12,
			/// <summary>Every sequence: NeedsBegin(ALL) holds while any of them is not done.</summary>
			ALL = (1 << 13) - 1,
		}

		private static List<string[]> _steps;
		private static Action<string, TutorialSequenceData> _callback;
		private static GameObject _window;
		private static Dictionary<int, GameObject> _hints = new Dictionary<int, GameObject>();
		private static bool _stepWait;

		public static Sequence currentSequence { get; private set; }
		public static int currentSequenceNum { get; private set; }

		/// <summary>Set while an act step waits for the player; clearing it (the action done) takes the step's hints away and goes on.</summary>
		public static bool tutorialStepWaitFlag {
			get { return _stepWait; }
			set {
				bool done = _stepWait && !value;
				_stepWait = value;
				if (done) {
					HideHintAll();
					_Next();
				}
			}
		}

		/// <summary>The stage tutorials and the gacha's that follows them are all done.</summary>
		public static bool isEnded {
			get { return !NeedsBegin(Sequence.STAGE01 | Sequence.STAGE02 | Sequence.STAGE03 | Sequence.GACHA); }
		}

		/// <summary>Some of the sequences are not in the user's tutorial_num yet.</summary>
		public static bool NeedsBegin(Sequence sequence) {
			return (AppData.userData.GetMyInfo().tutorialNum & (uint)sequence) != (uint)sequence;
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
			Step(startStep);
		}

		public static void SetTutorialSequenceEventCallback(Action<string, TutorialSequenceData> callback) {
			_callback = callback;
		}

		/// <summary>Shows the step (-1: the current one again) in the window, then hands it to the callback.</summary>
		public static void Step(int step) {
			if (step >= 0) {
				currentSequenceNum = step;
			}
			string[] data = _Find(currentSequenceNum, false);
			if (_window == null) {
				_window = QUALARO_Resourcse.InstantiateObject("Prefabs/Tutorial/TutorialWindow", null);
				_window.name = "TutorialWindow";
				EventDelegate.Set(_window.transform.Find("CameraBack").GetComponent<UIButton>().onClick, _OnTapWindow);
			}
			bool act = data != null && data[2].Equals("act");
			_window.transform.Find("Window").gameObject.SetActive(true);
			_window.transform.Find("Window/LblMessage").GetComponent<UILabel>().text = data != null ? data[3] : currentSequence + " " + currentSequenceNum;
			_window.transform.Find("CameraBack").gameObject.SetActive(!act);
			_stepWait = act;
			_Notify("step");
		}

		/// <summary>Records the sequence as done on the server (the user's tutorial_num), then calls back.</summary>
		public static void Save(Sequence sequence, Action callback, bool showSpinner) {
			API.ChangeUserData((result, connection) => {
				if (result == API.Result.SUCCESS && callback != null) {
					callback();
				}
			}, 1, AppData.userData.GetMyInfo(), -1, -1, (uint)sequence, !showSpinner);
		}

		/// <summary>Ends the sequence: no step is current, so a step number left from it opens no later step's path.</summary>
		public static void Finish() {
			currentSequence = Sequence.NONE;
			currentSequenceNum = 0;
			_callback = null;
			_stepWait = stepLock = false;
			HideHintAll();
			if (_window != null) {
				UnityEngine.Object.Destroy(_window);
				_window = null;
			}
		}

		/// <summary>A hint of the type at the position on the window; the same index moves the hint there.</summary>
		public static void ShowHint(TutorialHintType type, Vector3 position, int index, float scale) {
			if (_window == null) {
				return;
			}
			GameObject hint;
			if (!_hints.TryGetValue(index, out hint) || hint == null) {
				_hints[index] = hint = new GameObject("Hint" + index);
				hint.transform.SetParent(_window.transform, false);
				hint.AddComponent<UISprite>();
			}
			hint.GetComponent<UISprite>().spriteName = type.ToString();
			hint.transform.localPosition = position;
			hint.transform.localScale = Vector3.one * scale;
		}

		public static void HideHintAll() {
			foreach (GameObject hint in _hints.Values) {
				UnityEngine.Object.Destroy(hint);
			}
			_hints.Clear();
		}

		/// <summary>Closes the step's message; the next step opens it again.</summary>
		public static void CloseWindow() {
			if (_window != null) {
				_window.transform.Find("Window").gameObject.SetActive(false);
				_window.transform.Find("CameraBack").gameObject.SetActive(false);
			}
		}

		private static void _OnTapWindow() {
			if (!stepLock && !_stepWait) {
				_Next();
			}
		}

		/// <summary>The sequence's next step, or its end after the last.</summary>
		private static void _Next() {
			string[] next = _Find(currentSequenceNum, true);
			if (next != null) {
				Step(int.Parse(next[1]));
				return;
			}
			CloseWindow();
			_Notify("end");
		}

		/// <summary>The step of the current sequence (with after, the first one after it) in the step list.</summary>
		private static string[] _Find(int step, bool after) {
			if (_steps == null) {
				_steps = new List<string[]>();
				foreach (string line in Resources.Load<TextAsset>("Tutorial/TutorialSteps").text.Replace("\r", "").Split('\n')) {
					if (line.Length > 0) {
						_steps.Add(line.Split('\t'));
					}
				}
			}
			string name = currentSequence.ToString();
			return _steps.Find(s => s[0].Equals(name) && (after ? int.Parse(s[1]) > step : int.Parse(s[1]) == step));
		}

		private static void _Notify(string type) {
			if (_callback != null) {
				_callback(type, new TutorialSequenceData { sequence = currentSequence, step = currentSequenceNum });
			}
		}
	}
}
