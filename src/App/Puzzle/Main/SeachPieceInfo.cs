/*
 * Queue entry for the chain search: a piece, the piece it was reached from, and the direction.
 */
using UnityEngine;
using Qualaro.Utils;

namespace App.Puzzle.Main {
	/// <summary>
	/// 駒を探す情報についてのデータ.
	/// </summary>
	public class SeachPieceInfo {
		public QUALARO_Direction direction;
		public PuzzlePiece srcPiece;
		public PuzzlePiece piece;
	}
}
