using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Qualaro.Unity.Utils;
using Qualaro.Utils;
using App.Common.Data;
using App.Common.Global;
using App.Common.Tutorial;

namespace App.Puzzle.Main {
	/// <summary>
	/// The board. Setup builds the squares and pieces from the stage layout, with no line standing and a move left.
	/// A drag swaps two pieces; the swap is kept only when it makes a line of three, moves a rainbow or roulette or
	/// swaps two special pieces (a combined effect), and then uses a turn. Lines are found through ChainData, which
	/// also makes the special pieces (four: EMISSION, five: RAINBOW, crossing: SUN); they break in waves
	/// (PuzzleBreakActionData), a special piece running its effect as it breaks. The columns then drop and refill through ColumnInfo, new lines break again with the combo raised, and
	/// when the board rests the turn ends: combo telop, shuffle when no move is left, the limit checked. A hint shows
	/// a move after a while without one. Traps and other pieces come from the layout's lines; a trap that goes lets the
	/// column fall.
	/// </summary>
	public class PuzzleFieldPresenter : PuzzlePresenter {
		private const float HINT_WAIT = 5f;
		private const int RAINBOW = -2;
		private PuzzleContainerField _field;
		private PuzzlePiece[] _pieces;
		private PuzzleSquare[] _squares;
		private ColumnInfo[] _columnInfos;
		private PuzzleTrapManager _trapManager;
		private Dictionary<string, PuzzlePiece> _keys = new Dictionary<string, PuzzlePiece>();
		private Dictionary<int, Queue<int>> _drops = new Dictionary<int, Queue<int>>();
		private List<PuzzleBreakActionData> _actions = new List<PuzzleBreakActionData>();
		private List<PuzzlePiece> _hintPieces = new List<PuzzlePiece>();
		private PuzzlePiece _swapA, _swapB;
		private PuzzleSquare _itemSquare;
		private Action _onSettled;
		private int _rows, _cols, _colors, _effects, _chainId;
		private long _actionId;
		private float _hintTime;
		private bool _settling, _needsFall, _turnEnd, _moved, _shuffling, _skillCheck;

		public int mainCharaKind = -1;
		public int subCharaKind = -1;

		public PuzzlePiece[] pieces { get { return _pieces; } }
		public PuzzleSquare[] squares { get { return _squares; } }
		public ColumnInfo[] columnInfos { get { return _columnInfos; } }
		public PuzzleTrapManager trapManager { get { return _trapManager; } }
		public List<PuzzlePiece> hintPieces { get { return _hintPieces; } }
		public bool hintEnabled { get; set; }
		public int isRunEffectBreaking { get { return _effects; } }
		public bool isVoicePlay { get { return hintEnabled; } }

		public override void OnViewSetted() {
			_field = _view as PuzzleContainerField;
		}

		public override bool Setup() {
			_puzzleData = _manager.puzzleData;
			_rows = _manager.countRow;
			_cols = _manager.countColumn;
			_colors = _puzzleData.colorCount;
			string[] layout = _puzzleData.layout;
			float w = (float)_manager.fieldWidth / _cols, h = (float)_manager.fieldHeight / _rows;
			_squares = new PuzzleSquare[_rows * _cols];
			_columnInfos = new ColumnInfo[_cols];
			for (int c = 0; c < _cols; c++) {
				_columnInfos[c] = new ColumnInfo(_rows) { column = c };
			}
			for (int i = 0; i < _squares.Length; i++) {
				int r = i / _cols, c = i % _cols;
				_squares[i] = new PuzzleSquare { row = r, column = c, index = i, height = h, fieldPresenter = this,
					x = (c - (_cols - 1) / 2f) * w, y = ((_rows - 1) / 2f - r) * h, isEnable = layout[r + 1][c] != '.' };
				_columnInfos[c].SetSquare(r, _squares[i]);
			}
			_trapManager = new PuzzleTrapManager(this, _field.trapParent);
			_pieces = new PuzzlePiece[_squares.Length];
			for (int i = 0; i < _pieces.Length; i++) {
				PuzzlePiece p = QUALARO_Resourcse.InstantiateObject("Prefabs/Puzzle/PuzzlePiece", _field.pieceParent).GetComponent<PuzzlePiece>();
				p.Init(this, i, 99, -1);
				p.size = new Vector2(w, h);
				p.gameObject.SetActive(false);
				_pieces[i] = p;
				_keys[p.key] = p;
			}
			List<string[]> lines = new List<string>(layout).GetRange(_rows + 1, layout.Length - _rows - 1).ConvertAll(l => l.Split(' '));
			foreach (string[] t in lines.FindAll(t => t[0].Equals("DROP"))) {
				_drops[int.Parse(t[1])] = new Queue<int>(Array.ConvertAll(t[2].ToCharArray(), ch => ch - '0'));
			}
			lines.RemoveAll(t => t[0].Equals("DROP"));
			List<string[]> traps = lines.FindAll(t => Enum.IsDefined(typeof(PuzzleTrapType), t[2]));
			lines.RemoveAll(traps.Contains);
			int n = 0;
			foreach (PuzzleSquare s in _squares) {
				if (s.isEnable) {
					char cell = layout[s.row + 1][s.column];
					string[] line = lines.Find(t => int.Parse(t[0]) == s.row && int.Parse(t[1]) == s.column);
					_Place(_pieces[n++], s, cell == '0' ? _SafeType(s) : cell - '0', line);
				}
			}
			foreach (string[] t in traps) {
				_trapManager.SetTrap((PuzzleTrapType)Enum.Parse(typeof(PuzzleTrapType), t[2]), _squares[int.Parse(t[0]) * _cols + int.Parse(t[1])], int.Parse(t[3]));
			}
			mainCharaKind = _Kind(_manager.mainCharacterId);
			subCharaKind = _Kind(_manager.subCharacterId);
			if (_FindMovePieces() == null) {
				_ApplyShuffle(_ShuffledTypes());
			}
			return true;
		}

		/// <summary>A character's colour (its master's range): its gauge fills from broken pieces of it.</summary>
		private static int _Kind(int characterId) {
			CharacterMaster master = AppData.characterData.GetMasterById(characterId);
			return master == null ? -1 : master.range;
		}

		/// <summary>A trap has gone: what stood on it may fall and the board settles again.</summary>
		public void OnTrapBroken() {
			_needsFall = _settling = _actingFlag = true;
		}

		// ---- board access

		public PuzzlePiece GetPieceByPosition(int row, int col) {
			if (row < 0 || row >= _rows || col < 0 || col >= _cols) {
				return null;
			}
			foreach (PuzzlePiece p in _pieces) {
				if (p.row == row && p.column == col && p.handler != null) {
					return p;
				}
			}
			return null;
		}

		public PuzzleSquare GetSquareByPosition(int row, int col, bool enabledOnly) {
			if (row < 0 || row >= _rows || col < 0 || col >= _cols) {
				return null;
			}
			PuzzleSquare s = _squares[row * _cols + col];
			return enabledOnly && !s.isEnable ? null : s;
		}

		public int GetPieceTypeRandom(PuzzleBlockData.PieceType pieceType) {
			return pieceType == PuzzleBlockData.PieceType.NORMAL ? UnityEngine.Random.Range(1, _colors + 1) : 1;
		}

		/// <summary>Takes a piece off the board: its column booking is freed and it is parked (row 99, hidden) for a refill.</summary>
		public void ResetPiece(PuzzlePiece piece) {
			if (piece == null || !piece.gameObject.activeSelf) {
				return;
			}
			if (piece.column >= 0 && piece.column < _cols) {
				_columnInfos[piece.column].Sub(piece.key);
			}
			piece.HintEnable(false);
			_hintPieces.Remove(piece);
			piece.Reset();
			piece.gameObject.SetActive(false);
		}

		// ---- frame

		public override void OnUpdate(float delta) {
			foreach (PuzzleSquare s in _squares) {
				s.OnUpdate(delta);
			}
			foreach (PuzzlePiece p in _pieces) {
				if (p.gameObject.activeSelf) {
					p.OnUpdate(delta);
					if (p.isFallOutsideEnd) {
						ResetPiece(p);
						_needsFall = _settling = true;
					}
				}
			}
			if (_swapA != null) {
				_UpdateSwap();
				return;
			}
			for (int i = _actions.Count - 1; i >= 0; i--) {
				_actions[i].Update();
				if (_actions[i].isFinished) {
					foreach (PuzzlePiece p in _actions[i].pieces.ToArray()) {
						ResetPiece(p);
					}
					_actions.RemoveAt(i);
					_needsFall = true;
				}
			}
			if (_actions.Count > 0 || _effects > 0 || _shuffling || !_AllWait()) {
				return;
			}
			if (_needsFall) {
				_needsFall = false;
				if (_Fall()) {
					return;
				}
			}
			if (_settling) {
				_Settle();
			}
			else if (_turnEnd) {
				if (!_manager.pause) {
					_turnEnd = false;
					_actingFlag = false;
					TutorialManager.tutorialStepWaitFlag = false;
					_manager.achivementPresenter.CheckEnd();
				}
			}
			else {
				_UpdateHint(delta);
			}
		}

		// ---- swap

		public void OnDragedPiece(PuzzlePiece piece, QUALARO_Direction direction) {
			if (lockFlag || _actingFlag || !_manager.isModePlaying || _manager.pause) {
				return;
			}
			PuzzlePiece partner = piece.GetPerimeterPieceByDirection(direction);
			// While a tutorial step lets only some pieces be touched (their colliders), a swap takes both from those; a
			// rainbow or roulette let alone goes with any neighbour.
			if (!_Swappable(piece) || !_Swappable(partner) || !partner.GetComponent<BoxCollider2D>().enabled && !_Colourless(piece)) {
				return;
			}
			ClearHint();
			_actingFlag = true;
			_swapA = piece;
			_swapB = partner;
			PuzzleSquare sa = _SquareOf(piece), sb = _SquareOf(partner);
			piece.SetDragMove(new List<PuzzlePieceMoveInfo> { _MoveInfo(piece, sa, sb, sa.position, direction, PuzzlePieceMoveInfo.MoveType.DRAG, partner) });
			partner.SetDragMove(new List<PuzzlePieceMoveInfo> { _MoveInfo(partner, sb, sa, sb.position, _Direction(sb, sa), PuzzlePieceMoveInfo.MoveType.DRAG, piece) });
		}

		private void _UpdateSwap() {
			PuzzlePiece a = _swapA, b = _swapB;
			if (a.isReturnReplaceEnd && b.isReturnReplaceEnd) {
				a.SetWait();
				b.SetWait();
				_Link(a);
				_Link(b);
				_swapA = _swapB = null;
				_actingFlag = false;
				return;
			}
			if (!a.isReplaceEnd || !b.isReplaceEnd) {
				return;
			}
			a.SetWait();
			b.SetWait();
			PuzzleSquare sa = _SquareOf(a), sb = _SquareOf(b);
			_Link(a);
			_Link(b);
			PuzzlePiece colourless = _Colourless(a) ? a : _Colourless(b) ? b : null;
			bool combined = !a.handler.isSpecialNone && !b.handler.isSpecialNone;
			var chains = new List<ChainData>();
			if (colourless == null && !combined) {
				foreach (PuzzlePiece p in new[] { a, b }) {
					ChainData chain = _FindChain(p, true);
					if (chain != null) {
						chains.Add(chain);
					}
				}
				if (chains.Count == 0) {
					a.SetDragReturnMove(new List<PuzzlePieceMoveInfo> { _MoveInfo(a, sa, sb, sa.position, _Direction(sa, sb), PuzzlePieceMoveInfo.MoveType.RETURN, b) });
					b.SetDragReturnMove(new List<PuzzlePieceMoveInfo> { _MoveInfo(b, sb, sa, sb.position, _Direction(sb, sa), PuzzlePieceMoveInfo.MoveType.RETURN, a) });
					return;
				}
			}
			string key = sa.reservePieceKey;
			sa.reservePieceKey = sb.reservePieceKey;
			sb.reservePieceKey = key;
			_swapA = _swapB = null;
			_manager.scoreCalcrator.nowCombo = 1;
			_moved = true;
			if (_puzzleData.isPuzzleTypeTurn) {
				_manager.achivementPresenter.AddLimitValue(-1, false, false, false);
			}
			_manager.animationPresenter.NormalAction();
			if (combined) {
				_Combine(a, b);
			}
			else if (colourless != null) {
				// A rainbow or roulette takes the colour it was swapped with (none: any colour).
				colourless.handler.statusSpecialValue = (colourless == a ? b : a).colorType;
				_BreakOne(colourless);
			}
			else {
				_BreakChains(chains);
			}
		}

		/// <summary>
		/// Two special pieces swapped go off as one, centred where the dragged piece went, by the pair: two emissions
		/// (EMISSION2) clear its row and column, an emission and a sun (EMISSION_SUN) three rows and three columns, two suns
		/// (SUN2) the 5x5 around; a rainbow or roulette with another special (ROULETTE) turns every piece of that special's
		/// colour into it and sets them off, with another rainbow or roulette it clears the board.
		/// </summary>
		private void _Combine(PuzzlePiece a, PuzzlePiece b) {
			PuzzlePieceHandlerBase x = a.handler, y = b.handler;
			PuzzlePiece partner = _Colourless(a) ? b : a;
			PuzzleDefine.SpecialEffectType effect = _Colourless(a) || _Colourless(b) ? PuzzleDefine.SpecialEffectType.ROULETTE
				: x.isSpecialSun && y.isSpecialSun ? PuzzleDefine.SpecialEffectType.SUN2
				: x.isSpecialSun || y.isSpecialSun ? PuzzleDefine.SpecialEffectType.EMISSION_SUN : PuzzleDefine.SpecialEffectType.EMISSION2;
			var area = new List<PuzzleSquare>();
			if (effect == PuzzleDefine.SpecialEffectType.ROULETTE && !_Colourless(partner)) {
				area.Add(_SquareOf(a));
				area.Add(_SquareOf(b));
				_Convert(area, partner.type, partner.handler.statusSpecial);
			}
			else {
				foreach (PuzzleSquare s in _squares) {
					int dr = Mathf.Abs(s.row - a.row), dc = Mathf.Abs(s.column - a.column);
					if (effect == PuzzleDefine.SpecialEffectType.ROULETTE || (effect == PuzzleDefine.SpecialEffectType.EMISSION2 ? dr * dc == 0
						: effect == PuzzleDefine.SpecialEffectType.EMISSION_SUN ? dr <= 1 || dc <= 1 : dr <= 2 && dc <= 2)) {
						area.Add(s);
					}
				}
			}
			x.doneSpecialEffectFlag = y.doneSpecialEffectFlag = true;
			a.isRunEffectBreaking = true;
			_BreakArea(area, null, a.row, a.column);
			_PlayEffect(effect, a.position, a);
		}

		/// <summary>The plain pieces of the colour become the special (an emission's beam at random) and join the area.</summary>
		private void _Convert(List<PuzzleSquare> area, int colour, PuzzlePieceSpecialType special) {
			foreach (PuzzlePiece q in _PlainPieces()) {
				if (q.type == colour) {
					q.handler.SetSpecialType(special, special == PuzzlePieceSpecialType.EMISSION ? UnityEngine.Random.Range(1, 3) : -1);
					area.Add(q.mySquare);
				}
			}
		}

		private static bool _Colourless(PuzzlePiece p) {
			return p.handler.isSpecialRainbow || p.handler.isSpecialRoulette;
		}

		// ---- lines

		private bool _Chainable(PuzzlePiece p) {
			return p != null && p.handler != null && p.isWait && p.isPieceNormal && p.type > 0 && (p.mySquare == null || p.mySquare.CanChain());
		}

		private bool _Swappable(PuzzlePiece p) {
			return p != null && p.handler != null && p.isWait && p.row >= 0 && !p.isFiexed;
		}

		/// <summary>The unbroken row (or column) of pieces of p's colour through p.</summary>
		private List<PuzzlePiece> _Run(PuzzlePiece p, int axis) {
			var run = new List<PuzzlePiece>();
			if (!_Chainable(p)) {
				return run;
			}
			run.Add(p);
			int dr = axis == PuzzleDefine.PIECE_SEARCH_TYPE_VERTICAL ? 1 : 0, dc = 1 - dr;
			for (int sign = -1; sign <= 1; sign += 2) {
				for (int k = 1; ; k++) {
					PuzzlePiece q = GetPieceByPosition(p.row + sign * k * dr, p.column + sign * k * dc);
					if (!_Chainable(q) || q.type != p.type) {
						break;
					}
					run.Add(q);
				}
			}
			return run;
		}

		/// <summary>Every line joined to first, searched round by round: each line of three or more is added per axis.</summary>
		private ChainData _FindChain(PuzzlePiece first, bool drag) {
			if (!_Chainable(first)) {
				return null;
			}
			ChainData chain = new ChainData(++_chainId, first) { dragChain = drag };
			chain.AddNextSearchInfo(QUALARO_Direction.NONE, null, first);
			chain.SetNextSearch();
			while (chain.currentSearchInfos.Count > 0) {
				foreach (SeachPieceInfo info in chain.currentSearchInfos) {
					_AddRun(chain, info.piece, PuzzleDefine.PIECE_SEARCH_TYPE_HORIZON, QUALARO_Direction.RIGHT);
					_AddRun(chain, info.piece, PuzzleDefine.PIECE_SEARCH_TYPE_VERTICAL, QUALARO_Direction.BOTTOM);
				}
				chain.SetNextSearch();
			}
			chain.Cleanup();
			return chain.GetChainPieces() == null ? null : chain;
		}

		private void _AddRun(ChainData chain, PuzzlePiece p, int axis, QUALARO_Direction direction) {
			List<PuzzlePiece> run = _Run(p, axis);
			if (run.Count < 3) {
				return;
			}
			foreach (PuzzlePiece q in run) {
				if (q != p) {
					chain.AddNextSearchInfo(direction, p, q);
				}
				chain.AddChainPiece(q, axis);
			}
		}

		private List<ChainData> _FindAllChains() {
			var found = new HashSet<PuzzlePiece>();
			var chains = new List<ChainData>();
			foreach (PuzzleSquare s in _squares) {
				PuzzlePiece p = GetPieceByPosition(s.row, s.column);
				if (p == null || found.Contains(p) || _Run(p, PuzzleDefine.PIECE_SEARCH_TYPE_HORIZON).Count < 3 && _Run(p, PuzzleDefine.PIECE_SEARCH_TYPE_VERTICAL).Count < 3) {
					continue;
				}
				ChainData chain = _FindChain(p, false);
				if (chain != null) {
					found.UnionWith(chain.GetChainPieces());
					if (chain.changeSpecialPiece != null) {
						found.Add(chain.changeSpecialPiece);
					}
					chains.Add(chain);
				}
			}
			return chains;
		}

		// ---- breaking

		private PuzzleBreakActionData _NewAction(PuzzleDefine.BreakType breakType) {
			var action = new PuzzleBreakActionData(++_actionId) { breakType = breakType };
			_actions.Add(action);
			return action;
		}

		/// <summary>Breaks a piece in the action (its trap is hit too); each piece taken adds to the score.</summary>
		private void _AddBreak(PuzzleBreakActionData action, PuzzlePiece p, PuzzleDefine.BreakType breakType, float delay) {
			PuzzleSquare s = p.mySquare;
			if (p.SetBreak(action.id, breakType, delay)) {
				action.AddPiece(p, breakType);
				p.SetBreakPiece();
				_puzzleData.UpdateProgressValue((int)p.pieceType, p.type);
				_puzzleData.score += _manager.scoreCalcrator.GetScore(1);
				_manager.achivementPresenter.UpdateScore();
			}
			if (s != null) {
				s.BreakTrap(breakType);
			}
		}

		/// <summary>The lines break; the special piece a line made stays; the squares around are hit as adjacent.</summary>
		private void _BreakChains(List<ChainData> chains) {
			_settling = _actingFlag = true;
			_manager.animationPresenter.BreakPiece();
			PuzzleBreakActionData action = _NewAction(PuzzleDefine.BreakType.CHAIN);
			var around = new HashSet<PuzzleSquare>();
			foreach (ChainData chain in chains) {
				action.chainType = chain.type;
				if (chain.changeSpecialPiece != null) {
					chain.changeSpecialPiece.SetChangeSpecialPiece();
				}
				foreach (PuzzlePiece p in chain.GetChainPieces()) {
					_AddBreak(action, p, PuzzleDefine.BreakType.CHAIN, 0f);
					around.UnionWith(_SquareOf(p).GetPerimeterSquares4());
				}
			}
			foreach (PuzzleSquare s in around) {
				PuzzlePiece p = s == null ? null : GetPieceByPosition(s.row, s.column);
				if (p != null) {
					_AddBreak(action, p, PuzzleDefine.BreakType.ADJACENT, 0.1f);
				}
				else if (s != null) {
					s.BreakTrap(PuzzleDefine.BreakType.ADJACENT);
				}
			}
		}

		private void _BreakOne(PuzzlePiece piece) {
			_settling = _actingFlag = true;
			_AddBreak(_NewAction(PuzzleDefine.BreakType.EFFECT), piece, PuzzleDefine.BreakType.EFFECT, 0f);
		}

		public void BreakPieceByChangePiece(PuzzlePiece piece) {
			_BreakOne(piece);
		}

		public void BreakPieceByErosion(PuzzlePiece piece) {
			_BreakOne(piece);
		}

		/// <summary>
		/// A special piece breaking: EMISSION clears its row (HORIZON beam) or column, SUN the eight around it,
		/// RAINBOW every piece of one colour (the one it was swapped with, else any), ROULETTE turns the pieces of that
		/// colour into emissions that go off. Hits join the piece's action.
		/// </summary>
		public void ExecuteSpecialEffect(PuzzlePiece piece) {
			PuzzlePieceHandlerBase h = piece.handler;
			var area = new List<PuzzleSquare>();
			PuzzleDefine.SpecialEffectType effect;
			if (h.isSpecialFlash) {
				bool across = h.statusSpecialValue == PuzzleDefine.PIECE_SEARCH_TYPE_HORIZON;
				effect = across ? PuzzleDefine.SpecialEffectType.H_BREAK : PuzzleDefine.SpecialEffectType.V_BREAK;
				for (int k = 0; k < (across ? _cols : _rows); k++) {
					area.Add(across ? GetSquareByPosition(piece.row, k, false) : GetSquareByPosition(k, piece.column, false));
				}
			}
			else if (h.isSpecialSun) {
				effect = PuzzleDefine.SpecialEffectType.SUN;
				for (int k = 0; k < 9; k++) {
					area.Add(GetSquareByPosition(piece.row + k / 3 - 1, piece.column + k % 3 - 1, false));
				}
			}
			else if (h.isSpecialRoulette) {
				effect = PuzzleDefine.SpecialEffectType.ROULETTE;
				_Convert(area, h.statusSpecialValue > 0 ? h.statusSpecialValue : _AnyColor(), PuzzlePieceSpecialType.EMISSION);
			}
			else if (h.isSpecialRainbow) {
				effect = PuzzleDefine.SpecialEffectType.RAINBOW;
				int color = h.statusSpecialValue > 0 ? h.statusSpecialValue : _AnyColor();
				foreach (PuzzleSquare s in _squares) {
					PuzzlePiece q = GetPieceByPosition(s.row, s.column);
					if (q != null && q.isPieceNormal && q.type == color) {
						area.Add(s);
					}
				}
			}
			else {
				return;
			}
			piece.isRunEffectBreaking = true;
			_BreakArea(area, piece, piece.row, piece.column);
			if (h.isSpecialSun && !h.executeSun) {
				// A SUN's first blast: its wrapper plays "Out" once and the piece stays flashing, out of the action, until _Settle.
				h.executeSun = true;
				h.SetSpecialEffect(effect);
				piece.SetWait(true);
			}
			_PlayEffect(effect, piece.position, piece);
		}

		/// <summary>An effect hits the squares, later the farther they are: their pieces break, empty squares' traps are hit.</summary>
		private void _BreakArea(List<PuzzleSquare> area, PuzzlePiece piece, int row, int column) {
			_settling = _actingFlag = true;
			PuzzleBreakActionData action = (piece == null ? null : _actions.Find(a => a.id == piece.actionId)) ?? _NewAction(PuzzleDefine.BreakType.EFFECT);
			foreach (PuzzleSquare s in area) {
				PuzzlePiece q = s == null ? null : GetPieceByPosition(s.row, s.column);
				if (q != null && q != piece) {
					_AddBreak(action, q, PuzzleDefine.BreakType.EFFECT, 0.05f * (Mathf.Abs(s.row - row) + Mathf.Abs(s.column - column)));
				}
				else if (q == null && s != null) {
					s.BreakTrap(PuzzleDefine.BreakType.EFFECT);
				}
			}
		}

		/// <summary>A skill's area breaks, later the farther from its first target.</summary>
		public void BreakBySkill(List<PuzzleSquare> area, PuzzleSquare from) {
			_BreakArea(area, null, from.row, from.column);
		}

		public void ShowBreakMultiStage(Vector2 position, PuzzleSquare square, int index) {
			_PlayEffect(PuzzleDefine.SpecialEffectType.SUN, position, null);
		}

		private void _PlayEffect(PuzzleDefine.SpecialEffectType type, Vector2 position, PuzzlePiece piece) {
			_effects++;
			_field.StartCoroutine(_Effect(type, position, piece));
		}

		private IEnumerator _Effect(PuzzleDefine.SpecialEffectType type, Vector2 position, PuzzlePiece piece) {
			// A SUN piece's blasts play its own wrapper (made at the first), which ends after the second.
			PuzzlePieceEffectMCWrapper wrapper = type == PuzzleDefine.SpecialEffectType.SUN && piece != null ? piece.handler.effectMcWrapper : PuzzlePieceEffectMCWrapper.Create(type);
			wrapper.fieldContainer = _field;
			if (wrapper.selfObject.parent == null) {
				wrapper.AddChildTo(_field.effectParent.movieClip, position.x, -position.y);
			}
			else {
				wrapper.x = position.x;
				wrapper.y = -position.y;
			}
			wrapper.Show();
			// A SUN's blast ends with its play; the others with isEnded (SUN2 after its second half).
			while (!wrapper.isAnimationEnded || type != PuzzleDefine.SpecialEffectType.SUN && !wrapper.isEnded) {
				yield return null;
			}
			if (piece == null || wrapper.isEnded) {
				wrapper.Destroy();
			}
			if (piece != null) {
				piece.isRunEffectBreaking = false;
			}
			_effects--;
		}

		private int _AnyColor() {
			var colors = new List<int>();
			foreach (PuzzlePiece p in _pieces) {
				if (_Chainable(p)) {
					colors.Add(p.type);
				}
			}
			return colors.Count > 0 ? colors[UnityEngine.Random.Range(0, colors.Count)] : 1;
		}

		// ---- drop and refill

		/// <summary>
		/// Per column from the bottom up, each piece drops into the lowest free square below it (holes are passed,
		/// traps and fixed pieces hold what is above them); the free squares left at the top get new pieces from above.
		/// </summary>
		private bool _Fall() {
			bool moved = false;
			foreach (ColumnInfo info in _columnInfos) {
				int c = info.column;
				var free = new List<int>();
				for (int r = _rows - 1; r >= 0; r--) {
					string key = info.GetKey(r);
					PuzzlePiece p;
					if (key.Equals("DISABLE")) {
						continue;
					}
					if (key.Length == 0) {
						free.Add(r);
					}
					else if (!_keys.TryGetValue(key, out p) || p.isFiexed || !p.CanFall()) {
						free.Clear();
					}
					else if (free.Count > 0) {
						int to = free[0];
						free.RemoveAt(0);
						free.Add(r);
						info.Sub(key);
						info.Add(to, key);
						p.SetFall(_FallPath(p, r, to, c, _squares[r * _cols + c].position));
						moved = true;
					}
				}
				for (int i = 0; i < free.Count; i++) {
					PuzzlePiece p = Array.Find(_pieces, x => !x.gameObject.activeSelf);
					Vector2 start = _squares[c].position + new Vector2(0f, (i + 1) * _squares[c].height);
					p.gameObject.SetActive(true);
					p.row = -(i + 1);
					p.column = c;
					p.ResetSquareRef();
					QUALARO_GOUtil.SetPosition(p.gameObject, start.x, start.y);
					p.PrepareWithPieceType(PuzzleBlockData.PieceType.NORMAL, _drops.ContainsKey(c) && _drops[c].Count > 0 ? _drops[c].Dequeue() : GetPieceTypeRandom(PuzzleBlockData.PieceType.NORMAL));
					info.Add(free[i], p.key);
					p.SetFall(_FallPath(p, -(i + 1), free[i], c, start));
					moved = true;
				}
			}
			return moved;
		}

		private List<PuzzlePieceMoveInfo> _FallPath(PuzzlePiece p, int from, int to, int c, Vector2 start) {
			var path = new List<PuzzlePieceMoveInfo>();
			PuzzleSquare prev = from >= 0 ? _squares[from * _cols + c] : null;
			Vector2 position = start;
			for (int r = Mathf.Max(from + 1, 0); r <= to; r++) {
				PuzzleSquare s = _squares[r * _cols + c];
				path.Add(_MoveInfo(p, prev, s, position, QUALARO_Direction.BOTTOM, PuzzlePieceMoveInfo.MoveType.FALL, null));
				prev = s;
				position = s.position;
			}
			return path;
		}

		private PuzzlePieceMoveInfo _MoveInfo(PuzzlePiece p, PuzzleSquare from, PuzzleSquare to, Vector2 fromPosition, QUALARO_Direction direction, PuzzlePieceMoveInfo.MoveType type, PuzzlePiece partner) {
			var info = new PuzzlePieceMoveInfo { piece = p, partner = partner, square = to, row = to.row, column = to.column, position = to.position,
				prevSquare = from, prevRow = from == null ? -1 : from.row, prevColumn = to.column, prevPosition = fromPosition, direction = direction, type = type };
			info.Update();
			return info;
		}

		// ---- rest

		/// <summary>The board rests: new lines break with the combo raised, else the turn (or the last bonus) ends.</summary>
		private void _Settle() {
			foreach (PuzzleSquare s in _squares) {
				s.myPiece = null;
			}
			foreach (PuzzlePiece p in _pieces) {
				if (p.gameObject.activeSelf) {
					_Link(p);
				}
			}
			// A SUN that went off once goes off again now that the board has fallen.
			PuzzlePiece[] suns = Array.FindAll(_pieces, p => p.gameObject.activeSelf && p.handler != null && p.handler.executeSun && p.isWait);
			if (suns.Length > 0) {
				PuzzleBreakActionData action = _NewAction(PuzzleDefine.BreakType.EFFECT);
				foreach (PuzzlePiece p in suns) {
					if (p.SetBreak(action.id, PuzzleDefine.BreakType.EFFECT)) {
						action.AddPiece(p, PuzzleDefine.BreakType.EFFECT);
					}
				}
				if (action.pieces.Count > 0) {
					return;
				}
			}
			List<ChainData> chains = _FindAllChains();
			if (chains.Count > 0) {
				_manager.scoreCalcrator.nowCombo++;
				_BreakChains(chains);
				return;
			}
			_settling = false;
			if (_onSettled != null) {
				Action onSettled = _onSettled;
				_onSettled = null;
				onSettled();
				return;
			}
			if (_moved) {
				_moved = false;
				_trapManager.AddErosion();
			}
			_turnEnd = true;
			if (_FindMovePieces() == null) {
				StartShuffle(false, 0.5f);
			}
			_manager.ShowComboTelop();
			_manager.scoreCalcrator.nowCombo = 0;
		}

		public bool CanRunLastBonus() {
			return Array.Exists(_pieces, p => p.gameObject.activeSelf && p.handler != null && !p.handler.isSpecialNone);
		}

		/// <summary>Every special piece left on the board goes off; onEnd runs when the board rests.</summary>
		public void RunLastBonus(Action onEnd) {
			_onSettled = onEnd;
			_settling = _actingFlag = true;
			PuzzleBreakActionData action = _NewAction(PuzzleDefine.BreakType.EFFECT);
			foreach (PuzzlePiece p in _pieces) {
				if (p.gameObject.activeSelf && p.handler != null && !p.handler.isSpecialNone) {
					_AddBreak(action, p, PuzzleDefine.BreakType.EFFECT, 0f);
				}
			}
		}

		// ---- moves, shuffle, hints

		/// <summary>The colours on the board (0 empty or fixed, -1 a piece that matches nothing, RAINBOW) and which can be swapped.</summary>
		private int[] _Grid(Dictionary<PuzzlePiece, int> types, out bool[] movable) {
			int[] grid = new int[_squares.Length];
			movable = new bool[grid.Length];
			foreach (PuzzlePiece p in _pieces) {
				if (!p.gameObject.activeSelf || p.handler == null || p.row < 0 || p.row >= _rows) {
					continue;
				}
				int i = p.row * _cols + p.column, t;
				if (types == null || !types.TryGetValue(p, out t)) {
					t = p.type;
				}
				grid[i] = _Colourless(p) ? RAINBOW : _Chainable(p) ? t : -1;
				movable[i] = _Swappable(p);
			}
			return grid;
		}

		private bool _Line(int[] g, int i) {
			int t = g[i], r = i / _cols, c = i % _cols, h = 1, v = 1;
			if (t <= 0) {
				return false;
			}
			for (int k = c - 1; k >= 0 && g[r * _cols + k] == t; k--) h++;
			for (int k = c + 1; k < _cols && g[r * _cols + k] == t; k++) h++;
			for (int k = r - 1; k >= 0 && g[k * _cols + c] == t; k--) v++;
			for (int k = r + 1; k < _rows && g[k * _cols + c] == t; k++) v++;
			return h >= 3 || v >= 3;
		}

		private int[] _FindMove(int[] g, bool[] movable) {
			for (int i = 0; i < g.Length; i++) {
				for (int d = 0; d < 2 && movable[i]; d++) {
					int j = d == 0 ? (i % _cols + 1 < _cols ? i + 1 : -1) : (i + _cols < g.Length ? i + _cols : -1);
					if (j < 0 || !movable[j]) {
						continue;
					}
					if (g[i] == RAINBOW || g[j] == RAINBOW) {
						return new[] { i, j };
					}
					int t = g[i];
					g[i] = g[j];
					g[j] = t;
					bool line = _Line(g, i) || _Line(g, j);
					g[j] = g[i];
					g[i] = t;
					if (line) {
						return new[] { i, j };
					}
				}
			}
			return null;
		}

		private PuzzlePiece[] _FindMovePieces() {
			bool[] movable;
			int[] move = _FindMove(_Grid(null, out movable), movable);
			return move == null ? null : new[] { GetPieceByPosition(move[0] / _cols, move[0] % _cols), GetPieceByPosition(move[1] / _cols, move[1] % _cols) };
		}

		/// <summary>New colours for the plain pieces, the same colours mixed, so that no line stands and a move is left.</summary>
		private Dictionary<PuzzlePiece, int> _ShuffledTypes() {
			List<PuzzlePiece> list = _PlainPieces();
			var types = new Dictionary<PuzzlePiece, int>();
			for (int tries = 0; tries < 100; tries++) {
				List<int> colors = list.ConvertAll(p => p.type);
				for (int i = 0; i < list.Count; i++) {
					int j = UnityEngine.Random.Range(i, colors.Count);
					types[list[i]] = colors[j];
					colors[j] = colors[i];
				}
				bool[] movable;
				int[] g = _Grid(types, out movable);
				bool line = false;
				for (int i = 0; i < g.Length && !line; i++) {
					line = _Line(g, i);
				}
				if (!line && _FindMove(g, movable) != null) {
					break;
				}
			}
			return types;
		}

		private List<PuzzlePiece> _PlainPieces() {
			return new List<PuzzlePiece>(Array.FindAll(_pieces, p => _Swappable(p) && _Chainable(p) && p.handler.isSpecialNone));
		}

		private void _ApplyShuffle(Dictionary<PuzzlePiece, int> types) {
			foreach (KeyValuePair<PuzzlePiece, int> kv in types) {
				kv.Key.Change(PuzzleBlockData.PieceType.NORMAL, kv.Value);
			}
		}

		public void StartShuffle(bool reward, float delay) {
			_shuffling = _actingFlag = true;
			_field.StartCoroutine(_Shuffle(delay));
		}

		private IEnumerator _Shuffle(float delay) {
			yield return new WaitForSeconds(delay);
			AppSound.PlaySE(AppSound.SEType.PzlShuffle);
			Dictionary<PuzzlePiece, int> types = _ShuffledTypes();
			foreach (PuzzlePiece p in types.Keys) {
				p.ChangeBef(p.pieceType, p.type);
			}
			yield return new WaitForSeconds(0.3f);
			_ApplyShuffle(types);
			_shuffling = false;
			_turnEnd = true;
		}

		private void _UpdateHint(float delta) {
			if (!hintEnabled || !_manager.isModePlaying || _manager.pause || _hintPieces.Count > 0) {
				return;
			}
			_hintTime += delta;
			PuzzlePiece[] move = _hintTime < HINT_WAIT ? null : _FindMovePieces();
			if (move != null) {
				foreach (PuzzlePiece p in move) {
					p.HintEnable(true);
					_hintPieces.Add(p);
				}
			}
		}

		public void ClearHint() {
			foreach (PuzzlePiece p in _hintPieces) {
				p.HintEnable(false);
			}
			_hintPieces.Clear();
			_hintTime = 0f;
		}

		// ---- items and skills

		/// <summary>In item selection a tap on a square the item accepts uses the item there.</summary>
		public bool SelectForItem(PuzzleSquare square) {
			if (square == null || !_manager.isModeItemSelect || !_manager.useItem || !_manager.checkPieceByItem(_manager.selectedItemId, square)) {
				return false;
			}
			_itemSquare = square;
			_manager.UseItem(true);
			return true;
		}

		/// <summary>
		/// The item used: the boosters chosen for the stage put 101 an EMISSION, 102 a SUN, 103 a RAINBOW on a random plain
		/// piece; on the selected square 201 breaks the 3x3 around it, 202 its row, 203 its column, 204 the square; 205 shuffles.
		/// </summary>
		public void ExecuteItemEffect() {
			int id = _manager.selectedItemId;
			if (id >= 201 && id <= 204) {
				var area = new List<PuzzleSquare>();
				for (int k = 0; k < _squares.Length; k++) {
					int r = k / _cols, c = k % _cols, dr = Math.Abs(r - _itemSquare.row), dc = Math.Abs(c - _itemSquare.column);
					if (id == 201 ? dr <= 1 && dc <= 1 : id == 202 ? dr == 0 : id == 203 ? dc == 0 : dr + dc == 0) {
						area.Add(_squares[k]);
					}
				}
				_BreakArea(area, null, _itemSquare.row, _itemSquare.column);
				return;
			}
			if (id == 205) {
				StartShuffle(false, 0f);
			}
			List<PuzzlePiece> plain = _PlainPieces();
			if (id < 101 || id > 103 || plain.Count == 0) {
				return;
			}
			PuzzlePiece p = plain[UnityEngine.Random.Range(0, plain.Count)];
			p.handler.SetSpecialType(id == 101 ? PuzzlePieceSpecialType.EMISSION : id == 102 ? PuzzlePieceSpecialType.SUN : PuzzlePieceSpecialType.RAINBOW, id == 101 ? UnityEngine.Random.Range(1, 3) : -1);
		}

		/// <summary>A gauge changed: it is redrawn once the board rests.</summary>
		public void CheckSkill(int target, bool now) {
			_skillCheck = true;
		}

		public void CheckSkillUpdate() {
			if (_skillCheck && !_actingFlag) {
				_skillCheck = false;
				_manager.achivementPresenter.UpdateSkillDisplay();
			}
		}

		// ---- helpers

		/// <summary>A plain piece of the type, or the kind a layout line names (see PuzzleLocalData); a special one keeps the type.</summary>
		private void _Place(PuzzlePiece p, PuzzleSquare s, int type, string[] line) {
			p.gameObject.SetActive(true);
			p.row = s.row;
			p.column = s.column;
			QUALARO_GOUtil.SetPosition(p.gameObject, s.x, s.y);
			PuzzleBlockData.PieceType kind = PuzzleBlockData.PieceType.NORMAL;
			int value = line == null ? 0 : int.Parse(line[3]);
			bool special = line != null && !Enum.TryParse(line[2], out kind);
			p.PrepareWithData(special ? new PuzzleBlockData { pieceType = 80, subPieceType = (int)PuzzleBlockData.PieceType.NORMAL, subType = type }
				: new PuzzleBlockData { pieceType = (int)kind, type = line == null ? type : kind == PuzzleBlockData.PieceType.ITEM ? value : 1, value = value });
			if (special) {
				p.handler.SetSpecialType((PuzzlePieceSpecialType)Enum.Parse(typeof(PuzzlePieceSpecialType), line[2]), value);
			}
			_columnInfos[s.column].Add(s.row, p.key);
			_Link(p);
		}

		/// <summary>A random colour that makes no line with the two pieces to the left or above.</summary>
		private int _SafeType(PuzzleSquare s) {
			int t;
			do {
				t = GetPieceTypeRandom(PuzzleBlockData.PieceType.NORMAL);
			} while (_SameType(s.row, s.column - 1, s.row, s.column - 2, t) || _SameType(s.row - 1, s.column, s.row - 2, s.column, t));
			return t;
		}

		private bool _SameType(int r1, int c1, int r2, int c2, int t) {
			PuzzlePiece a = GetPieceByPosition(r1, c1), b = GetPieceByPosition(r2, c2);
			return a != null && b != null && a.type == t && b.type == t;
		}

		private void _Link(PuzzlePiece p) {
			p.ResetSquareRef();
			_ = p.mySquare;
		}

		private PuzzleSquare _SquareOf(PuzzlePiece p) {
			return _squares[p.row * _cols + p.column];
		}

		private static QUALARO_Direction _Direction(PuzzleSquare from, PuzzleSquare to) {
			return to.row < from.row ? QUALARO_Direction.TOP : to.row > from.row ? QUALARO_Direction.BOTTOM : to.column > from.column ? QUALARO_Direction.RIGHT : QUALARO_Direction.LEFT;
		}

		private bool _AllWait() {
			foreach (PuzzlePiece p in _pieces) {
				if (p.gameObject.activeSelf && !p.isWait) {
					return false;
				}
			}
			return true;
		}
	}
}
