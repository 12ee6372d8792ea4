/*
 * Tracks the pieces taking part in one action, identified by id, and counts how many have
 * finished. Pieces join through AddPiece or AddPieces. Update, called repeatedly, drops pieces
 * that now belong to another action or have gone idle, and records the finished ones. isFinished
 * compares that finished count with totalCount.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

namespace App.Puzzle.Main {
	/// <summary>
	/// アクションデータ.
	/// </summary>
	public class PuzzleActionData {

		public int type = -1;
		public long id = -1;
		public int count;
		public int totalCount;

		public List<PuzzlePiece> pieces = new List<PuzzlePiece>();
		public List<PuzzlePiece> noManagePieces = new List<PuzzlePiece>( );
		/// <summary>
		/// Indices of pieces that reported the end of their action, each recorded once.
		/// </summary>
		private List<int> _endKeys = new List<int>();

		public PuzzleActionData( long aId ) {
			id = aId;
			count = 0;
		}

		/// <summary>
		/// 更新.
		/// </summary>
		public void Update() {
			PuzzlePiece p = null;
			for( int i = 0; i < pieces.Count; i++ ) {
				// A piece now carrying a different actionId is handed to noManagePieces and
				// removed; i steps back so the element shifted into slot i is not skipped.
				if( id != pieces[ i ].actionId ) {
					p = pieces[ i ];
					noManagePieces.Add( pieces[ i ] );
					if( RemovePiece( p ) ) {
						i--;
					}
				}
				else if( pieces[ i ].isActionEnd ) {
					if( _endKeys.IndexOf( pieces[ i ].index ) == -1 ) {
						_endKeys.Add( pieces[ i ].index );
						count = _endKeys.Count;
					}
				}
				else if( pieces[ i ].isWait || pieces[ i ].status == PuzzlePiece.Status.NONE ) {
					pieces[ i ].presenter.ResetPiece( pieces[ i ] );
					if( RemovePiece( pieces[ i ] ) ) {
						i--;
					}
				}
				else {
					
				}
			}
		}

		/// <summary>
		/// PuzzlePieceの追加.
		/// </summary>
		/// <returns>The piece.</returns>
		public virtual bool AddPiece( PuzzlePiece piece, PuzzleDefine.BreakType breakType ) {
			if( piece == null ) {
				return false;
			}
			// Duplicates are rejected, and totalCount follows the list size.
			if( pieces.IndexOf( piece ) != -1 ) {
				return false;
			}
			pieces.Add( piece );
			totalCount = pieces.Count;
			return true;
		}

		/// <summary>
		/// PuzzlePieceの配列を追加.
		/// </summary>
		/// <returns><c>true</c>, if pieces was added, <c>false</c> otherwise.</returns>
		/// <param name="aPieces">Pieces.</param>
		public bool AddPieces( List<PuzzlePiece> aPieces, PuzzleDefine.BreakType breakType ) {
			bool isAdded = false;
			foreach( PuzzlePiece piece in aPieces ) {
				if( AddPiece( piece, breakType ) ) {
					isAdded = true;
				}
			}
			return isAdded;
		}

		/// <summary>
		/// PuzzlePieceの削除.
		/// </summary>
		/// <returns>The piece.</returns>
		public virtual bool RemovePiece( PuzzlePiece piece ) {
			if( piece == null ) {
				return false;
			}

			bool isRemoved = false;

			// 消したPuzzlePieceのEndKeysにも登録されていたら削除する
			if( _endKeys.IndexOf( piece.index ) != -1 ) {
				_endKeys.Remove( piece.index );
			}
			if( pieces.IndexOf( piece ) != -1 ) {
				isRemoved = true;
				pieces.Remove( piece );
			}

			totalCount = pieces.Count;
			count = _endKeys.Count;
			return isRemoved;
		}

		/// <summary>
		/// 指定したPuzzlePieceが存在しているか.
		/// </summary>
		/// <returns><c>true</c>, if piece was containsed, <c>false</c> otherwise.</returns>
		/// <param name="piece">Piece.</param>
		public bool ContainsPiece( PuzzlePiece piece ) {
			if( piece == null ) {
				return false;
			}

			return pieces.IndexOf( piece ) == -1 ? false : true;
		}

		/// <summary>
		/// 完了しているか.
		/// </summary>
		/// <value><c>true</c> if is finished; otherwise, <c>false</c>.</value>
		public bool isFinished {
			// With no pieces, 0 >= 0 makes an empty action count as finished at once.
			get { return count >= totalCount; }
		}
	}
}
