using System.Collections.Generic;
using UnityEngine;
using App.Common.Data;

namespace App.Puzzle.Main {
	/// <summary>
	/// The two characters' skills (target 0 main, 1 sub): a gauge each, filled by AddSkillValue; a full gauge can run.
	/// A gauge's size comes from the character's skill (SkillMaster gage), what it breaks from the skill's effect
	/// (SkillEffectMaster): the area of its kind around each target, the targets being plain pieces that the player
	/// selects (executingAction) or, for an effect without a choice, drawn at random.
	/// </summary>
	public class PuzzleSkillManager {
		private PuzzleManager _manager;
		private int[] _characterIds = new int[2];
		private int[] _values = new int[2];
		private SkillMaster[] _masters = new SkillMaster[2];
		private SkillEffectMaster[] _effects = new SkillEffectMaster[2];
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
				_effects[i] = _masters[i] == null ? null : AppData.skillData.GetSkillEffectMasterById(_masters[i].effect1);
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
			SkillEffectMaster effect = _effects[target];
			if (master == null || effect == null || _values[target] < master.gage) {
				return false;
			}
			if (start) {
				executingAction = new PuzzleSkillActionData { target = target, effectMaster = effect };
				foreach (PuzzlePiece p in _manager.fieldPresenter.pieces) {
					if (p.gameObject.activeSelf && p.isPieceNormal && p.mySquare != null && !p.isFiexed) {
						executingAction.targetSquares.Add(p.mySquare);
					}
				}
				executingAction.needsSlectCount = effect.select ? Mathf.Min(effect.num, executingAction.targetSquares.Count) : 0;
			}
			return true;
		}

		/// <summary>The gauge empties and the squares in the area of the effect's kind around a target break.</summary>
		public bool Execute() {
			SkillEffectMaster effect = executingAction.effectMaster;
			_values[executingAction.target] = 0;
			List<PuzzleSquare> targets = _selected.ConvertAll(p => p.mySquare);
			var free = new List<PuzzleSquare>(executingAction.targetSquares);
			while (!effect.select && targets.Count < effect.num && free.Count > 0) {
				int i = Random.Range(0, free.Count);
				targets.Add(free[i]);
				free.RemoveAt(i);
			}
			var area = new List<PuzzleSquare>();
			foreach (PuzzleSquare s in _manager.fieldPresenter.squares) {
				if (targets.Exists(t => _InArea(effect.kind, t, s))) {
					area.Add(s);
				}
			}
			if (targets.Count > 0) {
				_manager.fieldPresenter.BreakBySkill(area, targets[0]);
			}
			_manager.fieldPresenter.CheckSkill(executingAction.target, true);
			return true;
		}

		private bool _InArea(int kind, PuzzleSquare target, PuzzleSquare s) {
			int dr = Mathf.Abs(s.row - target.row), dc = Mathf.Abs(s.column - target.column);
			if (kind == 6) {
				PuzzlePiece p = _manager.fieldPresenter.GetPieceByPosition(s.row, s.column), t = _manager.fieldPresenter.GetPieceByPosition(target.row, target.column);
				return p != null && t != null && p.isPieceNormal && p.type == t.type;
			}
			return kind == 1 ? dr == 0 : kind == 2 ? dc == 0 : kind == 3 ? dr <= 1 && dc <= 1 : kind == 4 ? dr == dc : dr + dc == 0;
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
