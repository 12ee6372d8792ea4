/*
 * A break action that also sorts its pieces by why they break. Chain pieces and effect pieces go
 * to separate lists, each created on first use; pieces with other break types are kept only in the
 * base list. Removal follows the same split once the base class has accepted it.
 */
using System.Collections.Generic;
using UnityEngine;
using App.Puzzle.Main;
using App.Puzzle.Data;
using App.Common.Data;
using App.Common.Global;

namespace App.Puzzle.Main {
	/// <summary>
	/// アクションデータ(消去).
	/// </summary>
	public class PuzzleBreakActionData : PuzzleActionData {

		/// <summary> 連鎖駒 </summary>
		public List<PuzzlePiece> chainPieces;
		/// <summary> 演出で消えた駒 </summary>
		public List<PuzzlePiece> effectPieces;
		/// <summary> アイテムが使われた駒 </summary>
		public PuzzlePiece triggerPiece;

		public PuzzleDefine.BreakType breakType;
		public ChainData.Type chainType;
		public PuzzleDefine.SpecialEffectType specialEffectType;

		public PuzzleBreakActionData( long id ) : base( id ) {
			// Type 0 marks this action as a break in the base type field.
			type = 0;
		}

		/// <summary>
		/// ピースの追加.
		/// </summary>
		/// <returns>The piece.</returns>
		public override bool AddPiece( PuzzlePiece piece, PuzzleDefine.BreakType breakType ) {
			if( !base.AddPiece( piece, breakType ) ) {
				return false;
			}

			if( breakType.Equals( PuzzleDefine.BreakType.CHAIN ) ) {
				if( chainPieces == null )		chainPieces = new List<PuzzlePiece>();
				chainPieces.Add( piece );
			}
			else if( breakType.Equals( PuzzleDefine.BreakType.EFFECT ) ) {
				if( effectPieces == null )		effectPieces = new List<PuzzlePiece>();
				effectPieces.Add( piece );
			}
			
			return true;
		}

		/// <summary>
		/// ピースの削除.
		/// </summary>
		/// <returns>The piece.</returns>
		public override bool RemovePiece( PuzzlePiece piece ) {
			if( !base.RemovePiece( piece ) ) {
				return false;
			}

			// Only the first list holding the piece is cleaned, since AddPiece puts a piece into
			// at most one of them.
			if( chainPieces != null && chainPieces.IndexOf( piece ) != -1 ) {
				chainPieces.Remove( piece );
			}
			else if( effectPieces != null && effectPieces.IndexOf( piece ) != -1 ) {
				effectPieces.Remove( piece );
			}
			return true;
		}
	}
}
