using App.Common.Data;

namespace App.Puzzle.Main {
	/// <summary>A coloured piece: it breaks in a line or by an effect, and as a special piece runs its effect when it breaks.</summary>
	public class PuzzlePieceHandlerNormal : PuzzlePieceHandlerBase {
		protected override bool _SetBreakByChain() {
			return true;
		}

		protected override bool _SetBreakByEffect() {
			return true;
		}

		/// <summary>In item selection the release uses the item on the piece's square.</summary>
		public override bool OnRelease() {
			return _piece.presenter.SelectForItem(_piece.mySquare) || base.OnRelease();
		}

		/// <summary>A rainbow or roulette piece loses its colour: it matches nothing and goes off when swapped.</summary>
		public override void SetSpecialType(PuzzlePieceSpecialType type, int subtype = -1, bool useAnimation = true, int skillType = -1) {
			base.SetSpecialType(type, subtype, useAnimation, skillType);
			_statusSpecial = type;
			_statusSpecialValue = subtype;
			if (type == PuzzlePieceSpecialType.RAINBOW || type == PuzzlePieceSpecialType.ROULETTE) {
				_piece.type = 0;
			}
			SetSpecialTypeViewNoAnimation(type, subtype, skillType, false);
		}

		/// <summary>Inner clip labels: EMISSION_H / EMISSION_V (beam axis), SUN, RAINBOW, ROULETTE; the view stays as set between calls.</summary>
		public override void SetSpecialTypeViewNoAnimation(PuzzlePieceSpecialType type = PuzzlePieceSpecialType.NONE, int subtype = -1, int skillType = -1, bool isOnUUpdate = false) {
			if (isOnUUpdate) {
				return;
			}
			if (type == PuzzlePieceSpecialType.NONE) {
				_piece.SetDefaultView();
			}
			else {
				_piece.ChangePieceMcLabel(type + (type != PuzzlePieceSpecialType.EMISSION ? "" : subtype == PuzzleDefine.PIECE_SEARCH_TYPE_HORIZON ? "_H" : "_V"));
			}
		}

		public override void RunActionForBreak() {
			if (!isSpecialNone && !_doneSpecialEffectFlag) {
				_doneSpecialEffectFlag = true;
				_piece.presenter.ExecuteSpecialEffect(_piece);
			}
			PlayAnimation(_piece.isWait ? "sun_flashing" : "out");
		}
	}
}
