/*
 * Models one board cell: its grid place, the piece linked to it, and an optional trap handler that
 * decides whether the cell can chain or break. SetPuzzleTrapType creates the handler for a trap
 * type, initialises it and shows its clip. The trap-based properties and checks fall back to
 * permissive answers when there is no trap. When the trap's last animation ends,
 * OnRecieveBrokenTrap tells the trap manager, clears the trap state, resets the old handler and
 * lets the field presenter react.
 */
using System.Collections.Generic;
using UnityEngine;
using App.Common.Data;

namespace App.Puzzle.Main {
	/// <summary>One cell of the board: its place, the piece linked to it, its column booking and the trap on it.</summary>
	public class PuzzleSquare {
		public int row, column, index;
		public float x, y, height;
		public bool isEnable = true;
		public PuzzleFieldPresenter fieldPresenter;
		private PuzzleTrapHandlerBase _trap;

		public PuzzlePiece myPiece { get; set; }
		public string reservePieceKey { get; set; } = string.Empty;
		public ColumnInfo columnInfo { get; set; }
		public bool isFixed2 { get; set; }
		public PuzzleTrapType statusTrap { get; private set; }

		public Vector2 position { get { return new Vector2(x, y); } }
		/// <summary>
		/// With no trap, a square is never fixed, always allows an object, and can always chain and
		/// break.
		/// </summary>
		public bool isFixed { get { return _trap != null && _trap.isFixed; } }
		public bool isAllowObjectExist { get { return _trap == null || _trap.isAllowObjectExist; } }
		public bool isTrapNone { get { return statusTrap == PuzzleTrapType.NONE; } }
		public bool isTrapErosion { get { return statusTrap == PuzzleTrapType.EROSION; } }
		public bool isTrapCover { get { return statusTrap == PuzzleTrapType.COVER; } }
		public bool isTrapWrapped { get { return statusTrap == PuzzleTrapType.WRAPPED; } }
		public bool isTrapMultiStageS { get { return statusTrap == PuzzleTrapType.MULTISTAGE_S; } }
		public PuzzleTrapMCWrapper trapWrapper { get { return _trap == null ? null : _trap.trapWrapper; } }

		public bool CanChain() {
			return _trap == null || _trap.CanChain();
		}

		public bool CanBreak(PuzzleDefine.BreakType breakType) {
			return _trap == null || _trap.CanBreak(breakType, myPiece);
		}

		public void BreakTrap(PuzzleDefine.BreakType breakType) {
			if (_trap != null) {
				_trap.SetBreak(breakType);
			}
		}

		public void OnUpdate(float delta) {
			if (_trap != null) {
				_trap.OnUpdate(delta);
			}
		}

		/// <summary>The trap's last animation ended: the trap manager frees the square, then the trap goes and the board may fall.</summary>
		public void OnRecieveBrokenTrap() {
			// The handler is kept in a local so it can still be reset after the field is cleared,
			// and DidBreak is called while the square still holds its trap state.
			PuzzleTrapHandlerBase trap = _trap;
			fieldPresenter.trapManager.DidBreak(this);
			statusTrap = PuzzleTrapType.NONE;
			_trap = null;
			trap.Reset();
			fieldPresenter.OnTrapBroken();
		}

		public PuzzleTrapMCWrapper SetPuzzleTrapType(PuzzleTrapType type, int value) {
			switch (type) {
			case PuzzleTrapType.COVER: _trap = new PuzzleTrapHandlerCover(); break;
			case PuzzleTrapType.EROSION: _trap = new PuzzleTrapHandlerErosion(); break;
			case PuzzleTrapType.IN_ITEM: _trap = new PuzzleTrapHandlerInItem(); break;
			case PuzzleTrapType.MULTISTAGE: _trap = new PuzzleTrapHandlerMultiStage(); break;
			case PuzzleTrapType.MULTISTAGE_S: _trap = new PuzzleTrapHandlerMultiStageS(); break;
			case PuzzleTrapType.WRAPPED: _trap = new PuzzleTrapHandlerWrapped(); break;
			// Types without a handler, NONE among them, leave any current trap and statusTrap
			// untouched and return null.
			default: return null;
			}
			statusTrap = type;
			_trap.Init(this, value);
			_trap.SetSwf();
			// The clip is named by type and two-digit index, so COVER on square 7 gives COVER_07.
			_trap.trapWrapper.name = string.Format("{0}_{1:D2}", type, index);
			_trap.Show();
			return _trap.trapWrapper;
		}

		/// <summary>Top, right, bottom, left; null off the board.</summary>
		public List<PuzzleSquare> GetPerimeterSquares4() {
			return new List<PuzzleSquare> {
				fieldPresenter.GetSquareByPosition(row - 1, column, false),
				fieldPresenter.GetSquareByPosition(row, column + 1, false),
				fieldPresenter.GetSquareByPosition(row + 1, column, false),
				fieldPresenter.GetSquareByPosition(row, column - 1, false)
			};
		}
	}
}
