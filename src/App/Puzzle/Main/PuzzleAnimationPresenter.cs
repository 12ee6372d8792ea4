namespace App.Puzzle.Main {
	/// <summary>The characters beside the board: their clear and skill animations.</summary>
	public class PuzzleAnimationPresenter : PuzzlePresenter {
		private PuzzleContainerUI _ui;

		public override void OnViewSetted() {
			_ui = _view as PuzzleContainerUI;
		}

		public void CLear() {
			foreach (var character in _ui.characters) {
				character.GotoAndPlay("Clear");
			}
		}

		public void SkillBefore(int target) {
			if (target < _ui.characters.Count) {
				_ui.characters[target].GotoAndPlay("Skill");
			}
		}
	}
}
