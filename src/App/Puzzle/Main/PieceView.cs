using Qualaro.Unity.Base;
using App.Common.Data;
using pumpkin.display;

namespace App.Puzzle.Main {
	/// <summary>
	/// The piece's clip: the outer clip plays the states (Idling, Wait, Out, Tap, Release), the inner clip "PieceMC"
	/// shows the kind: "Piece01".."Piece06" for the colours, the special looks, the other kinds by name.
	/// </summary>
	public class PieceView : QUALARO_MovieClipBehaviour {
		protected PuzzleBlockData.PieceType _pieceType;
		protected bool _isShuffle;
		protected int _value;
		private int _type = -1;
		private int _typeBef = -1;
		private MovieClip _pieceMc;

		public PuzzleBlockData.PieceType pieceType {
			get { return _pieceType; }
			set { _pieceType = value; }
		}

		/// <summary>The colour (or the kind of a non-normal piece); -1 when the piece is off the board.</summary>
		public int type {
			get { return _type; }
			set {
				if (_type != -1) {
					_typeBef = _type;
				}
				_type = value;
			}
		}

		public int typeBef { get { return _typeBef; } }

		/// <summary>The layout's value: the turns of an extend piece, the points of a skill piece.</summary>
		public int value { get { return _value; } }

		/// <summary>The colour a character's skill gauge counts, for normal pieces.</summary>
		public int colorType { get { return _pieceType == PuzzleBlockData.PieceType.NORMAL ? _type : -1; } }

		public MovieClip pieceMc {
			get {
				if (_pieceMc == null && movieClip != null) {
					_pieceMc = movieClip.getChildByName<MovieClip>("PieceMC");
				}
				return _pieceMc;
			}
		}

		public virtual void PrepareWithPieceType(PuzzleBlockData.PieceType pt, int t = -1, int val = -1, int type = 0) {
			_pieceType = pt;
			this.type = t;
			_value = val;
			_SetSwf();
		}

		protected virtual void _SetSwf() {
			SetDefaultView();
		}

		public void SetDefaultView() {
			_isShuffle = false;
			GotoAndStop("Idling");
			ChangePieceMcLabel(string.Format("{0}{1:D2}", _pieceType == PuzzleBlockData.PieceType.NORMAL ? "Piece" : _pieceType.ToString(), _type));
		}

		/// <summary>A look that names no colour (a special, a time stage's panel) shows the piece's colour on its layer "ColorMC".</summary>
		public void ChangePieceMcLabel(string label) {
			if (pieceMc != null) {
				pieceMc.gotoAndStop(label);
				bool unnamed = _pieceType == PuzzleBlockData.PieceType.NORMAL && _type > 0 && !label.StartsWith("Piece0");
				pieceMc.getChildByName<MovieClip>("ColorMC").gotoAndStop(unnamed ? string.Format("Piece{0:D2}", _type) : (object)1);
			}
		}

		public void SetShuffle() {
			GotoAndStop("Wait");
		}
	}
}
