using pumpkin.display;

namespace App.Puzzle.Main {
	/// <summary>A skill piece: broken by an effect or beside a line, it adds its value to both skill gauges.</summary>
	public class PuzzlePieceHandlerSkill : PuzzlePieceHandlerBase {
		protected override bool _SetBreakByEffect() {
			return true;
		}

		protected override bool _SetBreakByAdjacent() {
			return true;
		}

		public override void RunActionForBreak() {
			_piece.presenter.manager.AddSkillValue(_piece.value, -1);
			PlayAnimation("out");
		}
	}

	/// <summary>An extend piece: broken by an effect or beside a line, it adds its value to the limit.</summary>
	public class PuzzlePieceHandlerExtend : PuzzlePieceHandlerBase {
		protected override bool _SetBreakByEffect() {
			return true;
		}

		protected override bool _SetBreakByAdjacent() {
			return true;
		}

		public override void RunActionForBreak() {
			_piece.presenter.manager.achivementPresenter.AddLimitValue(_piece.value, false, false, false);
			PlayAnimation("out");
		}
	}

	/// <summary>A target item: it never breaks; landing on the lowest row of its column it leaves the board and counts.</summary>
	public class PuzzlePieceHandlerItem : PuzzlePieceHandlerBase {
		public override void OnFalled() {
			if (_piece.isOnTheLowerLimit) {
				_piece.FallOutside();
			}
		}

		public override bool OnAnimationEnded(MovieClip mc, string label) {
			if (!label.Equals("Out")) {
				return false;
			}
			_piece.presenter.puzzleData.UpdateProgressValue((int)_piece.pieceType, _piece.type);
			_piece.OnFallOutsideFinished();
			return true;
		}
	}

	/// <summary>The tap target of a trap on an empty square: in item selection its release uses the item there.</summary>
	public class PuzzlePieceHandlerTrap : PuzzlePieceHandlerBase {
		public override bool OnRelease() {
			return _piece.presenter.SelectForItem(_piece.mySquare);
		}
	}
}
