/*
 * Holds one piece's move: where it was, where it is going, the piece it swaps with, and what
 * caused the move. Update derives the offsets between the current and previous positions, plus
 * half of each offset's absolute size.
 */
using UnityEngine;
using Qualaro.Utils;

namespace App.Puzzle.Main {
	/// <summary>
	/// PuzzlePieceを移動し、入れ替えたい駒に対し入れ替わる情報を持つデータ.
	/// </summary>
	public class PuzzlePieceMoveInfo {

		public enum MoveType {
			DRAG, // ドラッグによる移動
			RETURN, // 行使不能状態により戻る
			FALL, // 落下
		}

		public PuzzleSquare square;
		public int row;
		public int column;
		public Vector2 position;
		public int prevRow;
		public int prevColumn;
		public PuzzleSquare prevSquare;
		public Vector2 prevPosition;
		public PuzzlePiece piece; // ドラッグしている駒
		public PuzzlePiece partner; // 入れ替る駒
		public QUALARO_Direction direction;
		public bool isAbsolute; // 絶対移動かどうか
		public MoveType type;
		public float diffX;
		public float diffY;
		public float diffXHalf;
		public float diffYHalf;
		public PuzzlePiece dragPiece;

		public PuzzlePieceMoveInfo() {
		}

		/// <summary>
		/// 更新.
		/// </summary>
		public void Update() {
			// マイナスに行ってしまう可能性があるので足しておく
			diffX = QUALARO_Math.GetDiff( position.x + 1000, prevPosition.x + 1000 );
			diffY = QUALARO_Math.GetDiff( position.y + 1000, prevPosition.y + 1000 );
			// The half values are never negative; for example, a diffX of -40 gives 20.
			diffXHalf = Mathf.Abs( diffX ) / 2;
			diffYHalf = Mathf.Abs( diffY ) / 2;
		}

		/// <summary>
		/// ログ.
		/// </summary>
		public void Log() {
		}
	}
}
