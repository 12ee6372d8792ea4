using System;
using System.Collections;
using UnityEngine;
using Qualaro.Unity.Base;
using Qualaro.Unity.Utils;

namespace App.Puzzle.Main {
	/// <summary>The telops and effects over the board: combo, clear, last bonus, skill tap marks, cut-in and glitter.</summary>
	public class PuzzleEffectPresenter : PuzzlePresenter {
		private PuzzleContainerUI _ui;

		public override void OnViewSetted() {
			_ui = _view as PuzzleContainerUI;
		}

		public virtual void ShowComboTelop(int combo, Action callback = null) {
			_ui.comboTelop.Show(combo, callback);
		}

		/// <summary>Plays the clear telop; its end moves the end sequence on.</summary>
		public void ShowClear(int mainCharId) {
			_manager.StartCoroutine(_Play(_ui.clearTelop, "Clear", () => _manager.DoEventAfterEnd()));
		}

		/// <summary>The special pieces left on the board go off; when the board settles the end sequence moves on.</summary>
		public void ShowLastBonus(int subCharId) {
			_manager.fieldPresenter.RunLastBonus(() => _manager.DoEventAfterEnd());
		}

		public void ShowSkillTap(int target) {
			_SetTap(target, true);
		}

		public void HideTap(int target) {
			_SetTap(target, false);
		}

		/// <summary>After the cut-in the skill waits for its targets (none to choose: it runs at once).</summary>
		public void ShowSkillCutin(int executeId, int supportId, int direction) {
			QUALARO_Action.CallWaitForSeconds(1f, () => {
				_manager.animationPresenter.SkillCutinAfter();
				if (_manager.skillManager.executingAction.needsSlectCount > 0) {
					_manager.SetSkillSelectMode();
				}
				_manager.SelectPieceForSkill();
			});
		}

		/// <summary>The glitter flies from a broken piece to the gauge; it arrives after a short flight.</summary>
		public void SetSkillGlitter(int kind, Vector2 position, int target, Action onArrive, int index) {
			QUALARO_Action.CallWaitForSeconds(0.4f, onArrive);
		}

		private void _SetTap(int target, bool value) {
			if (target >= 0 && target < _ui.skillTaps.Count) {
				_ui.skillTaps[target].SetActive(value);
			}
		}

		private IEnumerator _Play(QUALARO_MovieClipBehaviour clip, string label, Action onEnd) {
			clip.gameObject.SetActive(true);
			clip.GotoAndPlay(label);
			while (clip.movieClip.isPlaying) {
				yield return null;
			}
			onEnd();
		}
	}
}
