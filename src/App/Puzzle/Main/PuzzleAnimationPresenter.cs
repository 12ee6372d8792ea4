using App.Common.Data;
using App.Common.Display.Character;

namespace App.Puzzle.Main {
	/// <summary>
	/// The characters beside the board (main, sub; none without a character): they jump at a move and at breaks, the
	/// skill's character before and after its cut-in, all at the clear.
	/// </summary>
	public class PuzzleAnimationPresenter : PuzzlePresenter {
		private PuzzleContainerUI _ui;
		private int _skillTarget;

		public override void OnViewSetted() {
			_ui = _view as PuzzleContainerUI;
		}

		public override bool Setup() {
			int[] ids = { _manager.mainCharacterId, _manager.subCharacterId };
			for (int i = 0; i < _ui.characters.Count; i++) {
				CharacterAnimation character = _ui.characters[i];
				character.gameObject.SetActive(ids[i] != 0);
				if (ids[i] != 0) {
					character.SetData(ids[i], AppData.characterData.GetInfoById(ids[i]).selectImageLevel);
					character.direction = i;
				}
			}
			return true;
		}

		public override void OnUpdate(float delta) {
			_ForEach(c => c.OnUpdate(delta));
		}

		public void NormalAction() {
			_ForEach(c => c.NormalAction());
		}

		public void BreakPiece() {
			_ForEach(c => c.BreakPiece());
		}

		public void SkillBefore(int target) {
			_skillTarget = target;
			if (_ui.characters[target].gameObject.activeSelf) {
				_ui.characters[target].SkillBefore();
			}
		}

		/// <summary>The cut-in is over: the skill's character jumps back.</summary>
		public void SkillCutinAfter() {
			if (_ui.characters[_skillTarget].gameObject.activeSelf) {
				_ui.characters[_skillTarget].SkillCutinAfter();
			}
		}

		public void CLear() {
			_ForEach(c => c.Clear());
		}

		private void _ForEach(System.Action<CharacterAnimation> action) {
			foreach (CharacterAnimation character in _ui.characters) {
				if (character.gameObject.activeSelf) {
					action(character);
				}
			}
		}
	}
}
