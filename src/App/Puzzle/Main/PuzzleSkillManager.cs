using System.Collections.Generic;
using UnityEngine;

namespace App.Puzzle.Main {
	/// <summary>
	/// The two characters' skills (target 0 main, 1 sub): a gauge each, filled by AddSkillValue; a full gauge can run.
	/// A running skill (executingAction) takes the pieces selected on its target squares and breaks them.
	/// </summary>
	public class PuzzleSkillManager {
		private PuzzleManager _manager;
		private int[] _characterIds = new int[2];
		private int[] _values = new int[2];
		private int[] _gages = new int[2];
		private List<PuzzlePiece> _selected = new List<PuzzlePiece>();

		public PuzzleSkillActionData executingAction { get; private set; }
		public bool canExecuteMain { get { return CanExecute(0, false); } }
		public bool canExecuteSub { get { return CanExecute(1, false); } }

		public void Init(PuzzleManager manager, int mainCharacterId, int subCharacterId) {
			_manager = manager;
			_characterIds[0] = mainCharacterId;
			_characterIds[1] = subCharacterId;
		}

		public int GetValue(int target) {
			return _values[target];
		}

		/// <summary>target -1 fills both gauges.</summary>
		public void AddSkillValue(int value, int target) {
			for (int i = 0; i < 2; i++) {
				if (target == -1 || target == i) {
					_values[i] = Mathf.Max(0, _values[i] + value);
				}
			}
		}

		/// <summary>A gauge can run when it is full; with start the run is prepared.</summary>
		public bool CanExecute(int target, bool start) {
			if (_gages[target] <= 0 || _values[target] < _gages[target]) {
				return false;
			}
			if (start) {
				executingAction = new PuzzleSkillActionData { target = target };
			}
			return true;
		}

		public bool Execute() {
			_values[executingAction.target] = 0;
			foreach (PuzzlePiece piece in _selected) {
				_manager.fieldPresenter.BreakPieceByChangePiece(piece);
			}
			return true;
		}

		public void Clear() {
			executingAction = null;
			_selected.Clear();
		}

		public bool CheckSelectPiece(PuzzlePiece piece) {
			return executingAction != null && executingAction.targetSquares.Contains(piece.mySquare);
		}

		public bool ContainSelectPiece(PuzzlePiece piece) {
			return _selected.Contains(piece);
		}

		/// <summary>Returns 0: the piece is no longer selected.</summary>
		public int RemoveSelectPiece(PuzzlePiece piece) {
			if (_selected.Remove(piece)) {
				executingAction.needsSlectCount++;
			}
			return 0;
		}

		public bool AddSelectPiece(PuzzlePiece piece) {
			if (!CheckSelectPiece(piece) || executingAction.needsSlectCount <= 0) {
				return false;
			}
			_selected.Add(piece);
			executingAction.needsSlectCount--;
			return true;
		}
	}
}
