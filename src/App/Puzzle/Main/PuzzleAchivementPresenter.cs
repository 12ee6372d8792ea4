using UnityEngine;
using Qualaro.Unity.Event;
using App.Common.Data;
using App.Common.Tutorial;

namespace App.Puzzle.Main {
	/// <summary>
	/// The limit and the goal: a turn stage spends a turn per kept swap, a time stage counts its seconds down while
	/// playing. When the limit is used up the stage ends (CheckEnd); it is complete when the score reached the first
	/// star. Also shows the score, the limit, the gauges, the item buttons (named "Item" + item id) and the cover; gauge
	/// and item taps come as events.
	/// </summary>
	public class PuzzleAchivementPresenter : PuzzlePresenter, QUALARO_IEventReciever {
		private PuzzleContainerUI _ui;
		private float _limit;
		private bool _endAfterTutorial;

		public bool isEnd { get; set; }
		public bool isComplete { get { return _puzzleData.score >= _puzzleData.score1; } }
		public int limit { get { return Mathf.CeilToInt(_limit); } }

		public override void RegisterManagerAndRecieveEvents(PuzzleManager manager) {
			base.RegisterManagerAndRecieveEvents(manager);
			QUALARO_EventManager.GetDefault().Register("use_item", this);
			QUALARO_EventManager.GetDefault().Register("tap_character", this);
		}

		public void OnEvent(QUALARO_Event e) {
			// A presenter of a puzzle scene that has gone stays registered; its manager is then destroyed.
			if (_manager == null) {
				return;
			}
			PuzzleEvent pe = e as PuzzleEvent;
			if (e.key.Equals("use_item")) {
				_manager.UseItemWrappper(pe.text, pe.value);
			}
			else if (pe.text.EndsWith("SkillGage")) {
				_ExecuteSkill(pe.text);
			}
			else {
				_ShowDetailDialog(pe.text);
			}
		}

		public override void OnViewSetted() {
			_ui = _view as PuzzleContainerUI;
		}

		public override bool Setup() {
			_puzzleData = _manager.puzzleData;
			_limit = _puzzleData.limit;
			if (_ui.scoreGage != null) {
				float max = _puzzleData.score3;
				_ui.scoreGage.Init(new float[] { _puzzleData.score1 / max, _puzzleData.score2 / max, 1f }, _puzzleData.score1, _puzzleData.score2, _puzzleData.score3);
			}
			for (int i = 0; i < _ui.skillGages.Count; i++) {
				SkillMaster master = _manager.skillManager.GetMaster(i);
				_ui.skillGages[i].gameObject.SetActive(master != null);
				if (master != null) {
					_ui.skillGages[i].Init(master.skillId);
				}
			}
			UpdateSkillDisplay();
			foreach (var button in _ui.itemButtons) {
				button.Init(AppData.itemData.GetMasterById(int.Parse(button.name.Substring(4))));
			}
			UpdateItemButtons();
			UpdateScore();
			_UpdateLimit();
			return true;
		}

		/// <summary>A time stage's clock, which stands still while a tutorial runs; a limit reached in a tutorial ends the stage once it is over.</summary>
		public override void OnUpdate(float delta) {
			if (!_manager.isRunning || !_manager.isModePlaying || _manager.pause || !TutorialManager.IsNotExecuting()) {
				return;
			}
			if (_endAfterTutorial) {
				_endAfterTutorial = false;
				CheckEnd();
			}
			if (!_puzzleData.isPuzzleTypeTime || _limit <= 0f) {
				return;
			}
			_limit = Mathf.Max(0f, _limit - delta);
			_UpdateLimit();
			if (_limit <= 0f && !_manager.fieldPresenter.isActing) {
				CheckEnd();
			}
		}

		public void AddLimitValue(int value, bool useAnimation, bool b2, bool b3) {
			_limit = Mathf.Max(0f, _limit + value);
			if (_limit > 0f) {
				isEnd = false;
			}
			_UpdateLimit();
		}

		/// <summary>With the limit used up the stage ends once the board rests (a trap that goes during the last move's
		/// breaking leaves the end to the board's own check when it rests).</summary>
		public void CheckEnd() {
			if (isEnd || _limit > 0f || _manager.fieldPresenter.isActing) {
				return;
			}
			if (!TutorialManager.IsNotExecuting()) {
				_endAfterTutorial = true;
				return;
			}
			isEnd = true;
			_OnPuzzleLimit();
		}

		public bool CheckUseItem() {
			return _limit <= 0f;
		}

		public bool CanRunLastBonus() {
			return _limit > 0f;
		}

		/// <summary>The score shown, and the stars it reaches (1, 11, 111) kept with it, the last bonus's points included.</summary>
		public void UpdateScore() {
			int score = _puzzleData.score;
			_puzzleData.achievement = score >= _puzzleData.score3 ? 111 : score >= _puzzleData.score2 ? 11 : score >= _puzzleData.score1 ? 1 : 0;
			_ui.lblScore.text = score.ToString();
			if (_ui.scoreGage != null) {
				_ui.scoreGage.SetScoreGame(_puzzleData.score);
			}
		}

		/// <summary>The gauges (main, sub) of the characters there are.</summary>
		public void UpdateSkillDisplay() {
			for (int i = 0; i < _ui.skillGages.Count; i++) {
				if (_ui.skillGages[i].gameObject.activeSelf) {
					_ui.skillGages[i].SetSkillValue(_manager.skillManager.GetValue(i));
				}
			}
		}

		public void UpdateItemButtons() {
			foreach (var button in _ui.itemButtons) {
				button.UpdateItemValueText();
			}
		}

		public void SetShuffleBtnEnabled(bool enabled, bool hide) {
			_ui.btnShuffle.SetActive(enabled && !hide);
		}

		public void HideCover() {
			_ui.menuCover.SetDisplay(false);
		}

		public void SetCoverDisplayForItem() {
			_ShowCover("アイテムを使う場所を選んでください", true);
		}

		public void SetCoverDisplayForSkill(SkillEffectMaster effectMaster, int count) {
			_ShowCover(effectMaster.name + "\nあと" + count + "個選んでください", false);
		}

		private void _ShowCover(string text, bool closeButton) {
			_ui.menuCover.SetText(text);
			_ui.menuCover.SetBtnDisplay(closeButton);
			_ui.menuCover.SetDisplay(true);
		}

		private void _UpdateLimit() {
			_ui.lblLimit.text = limit.ToString();
		}

		protected virtual void _OnPuzzleLimit() {
			_manager.OnPuzzleLimit();
		}

		/// <summary>A full gauge tapped ("MainSkillGage" is the main character's) starts that character's skill.</summary>
		protected virtual void _ExecuteSkill(string objectName) {
			int target = objectName.Equals("MainSkillGage") ? 0 : 1;
			if (_manager.PrepareExecuteSkill(target)) {
				_manager.StartSkillEffect(target, target == 0 ? _manager.mainCharacterId : _manager.subCharacterId, 0, target);
			}
		}

		/// <summary>A tap on a character's picture ("MainCharacter" is the main one's) shows its detail; the play waits until it closes.</summary>
		protected virtual void _ShowDetailDialog(string objectName) {
			if (!_manager.isModePlaying || _manager.pause) {
				return;
			}
			_manager.pause = true;
			_ui.characterList.OpenDetailDialog(objectName.StartsWith("Main") ? _manager.mainCharacterId : _manager.subCharacterId, (type, window) => {
				if (type.Equals("closed")) {
					_manager.pause = false;
				}
			}, null);
		}
	}
}
