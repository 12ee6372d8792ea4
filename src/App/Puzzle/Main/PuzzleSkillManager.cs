using System.Collections.Generic;
using UnityEngine;
using App.Common.Data;

namespace App.Puzzle.Main {
	/// <summary>
	/// The two characters' skills (target 0 main, 1 sub): a gauge each, filled by AddSkillValue; a full gauge can run.
	/// A gauge's size and what it breaks come from the character's skill (SkillMaster gage, effect1): the player selects
	/// effect1 plain pieces (executingAction) and they break.
	/// </summary>
	public class PuzzleSkillManager {
		private PuzzleManager _manager;
		private int[] _characterIds = new int[2];
		private int[] _values = new int[2];
		private SkillMaster[] _masters = new SkillMaster[2];
		private List<PuzzlePiece> _selected = new List<PuzzlePiece>();

		public PuzzleSkillActionData executingAction { get; private set; }
		public bool canExecuteMain { get { return CanExecute(0, false); } }
		public bool canExecuteSub { get { return CanExecute(1, false); } }

		public void Init(PuzzleManager manager, int mainCharacterId, int subCharacterId) {
			_manager = manager;
			_characterIds[0] = mainCharacterId;
			_characterIds[1] = subCharacterId;
			for (int i = 0; i < 2; i++) {
				CharacterEvolutionMaster evo = AppData.characterData.GetInfoById(_characterIds[i]).evoMaster;
				_masters[i] = evo == null ? null : evo.skillMaster;
			}
		}

		/// <summary>The character's skill; null without a character.</summary>
		public SkillMaster GetMaster(int target) {
			return _masters[target];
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
			SkillMaster master = _masters[target];
			if (master == null || _values[target] < master.gage) {
				return false;
			}
			if (start) {
				executingAction = new PuzzleSkillActionData { target = target, effectMaster = master };
				foreach (PuzzlePiece p in _manager.fieldPresenter.pieces) {
					if (p.gameObject.activeSelf && p.isPieceNormal && p.mySquare != null && !p.isFiexed) {
						executingAction.targetSquares.Add(p.mySquare);
					}
				}
				executingAction.needsSlectCount = Mathf.Min(master.effect1, executingAction.targetSquares.Count);
			}
			return true;
		}

		public bool Execute() {
			_values[executingAction.target] = 0;
			foreach (PuzzlePiece piece in _selected) {
				_manager.fieldPresenter.BreakPieceByChangePiece(piece);
			}
			_manager.fieldPresenter.CheckSkill(executingAction.target, true);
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
