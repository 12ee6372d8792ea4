using System.Collections.Generic;

namespace App.Puzzle.Main {
	/// <summary>
	/// 盤面の列に対しての情報.
	/// </summary>
	public class ColumnInfo {

		/// <summary> 列 </summary>
		public int column;
		/// <summary> 盤面の駒の総数 </summary>
		public int count;
		/// <summary> 盤面の駒の最大数 </summary>
		public int maxCount;
		/// <summary> 盤面の駒の最終行 </summary>
		public int totalRow;
		/// <summary> 出現する行 </summary>
		public int appearRow = 99;
		/// <summary> 出現する行の中で最も下の行 </summary>
		public int lowerLimitRow = 99;
		/// <summary> 盤面の駒の情報候補 </summary>
		public Dictionary<int, PuzzleSquare> squares = new Dictionary<int, PuzzleSquare>();

		public ColumnInfo( int r ) {
			totalRow = r;
		}

		/// <summary>
		/// 現在の盤面でマージンのある数を取得
		/// </summary>
		/// <value>The clearance count.</value>
		public int clearanceCount {
			// Free cells = enabled squares minus booked ones; for example 8 - 5 = 3.
			get { return maxCount - count; }
		}

		/// <summary>
		/// 下側のマージン.
		/// </summary>
		/// <value>The lower clearance index.</value>
		public int lowerClearanceIndex {
			get {
				// Walks up from the bottom row past occupied cells; returns -1 when the whole
				// column is taken.
				int index = totalRow - 1;
				while( Exists( index ) ) {
					index--;
				}
				return index;
			}
		}

		/// <summary>
		/// マスを設定する.
		/// </summary>
		/// <param name="r">Row.</param>
		/// <param name="square">Square.</param>
		public void SetSquare( int r, PuzzleSquare square ) {
			if( !squares.ContainsKey( r ) ) {
				squares.Add( r, square );
			}
			else {
				if( squares[ r ].isEnable ) {
					maxCount--;
				}
				squares[ r ] = square;
			}
			// Only enabled squares add to maxCount, and lowerLimitRow keeps the lowest row among
			// them.
			if( square.isEnable ) {
				maxCount++;
				if( lowerLimitRow == 99 || lowerLimitRow < square.row ) {
					lowerLimitRow = square.row;
				}
			}
			else {
				SetDisable( r );
			}
			squares[ r ].columnInfo = this;
		}

		/// <summary>
		/// マスを取得する.
		/// </summary>
		/// <returns>The square.</returns>
		/// <param name="r">Row.</param>
		public PuzzleSquare GetSquare( int r ) {
			return squares.ContainsKey( r ) ? squares[ r ] : null;
		}

		/// <summary>
		/// 有効に.
		/// </summary>
		/// <param name="r">Row.</param>
		public void SetEnable( int r ) {
			squares[ r ].reservePieceKey = string.Empty;
		}

		/// <summary>
		/// 無効に.
		/// </summary>
		/// <param name="r">Row.</param>
		public void SetDisable( int r ) {
			// Reserved keys mark blocked squares, so Exists treats them as taken.
			squares[ r ].reservePieceKey = "DISABLE";
		}

		/// <summary>
		/// 罠に.
		/// </summary>
		/// <param name="r">Row.</param>
		public void SetTrap( int r ) {
			squares[ r ].reservePieceKey = "TRAP";
		}

		/// <summary>
		/// キーを取得.
		/// </summary>
		/// <returns>The key.</returns>
		/// <param name="r">Row.</param>
		public string GetKey( int r ) {
			return squares.ContainsKey( r ) ? squares[ r ].reservePieceKey : string.Empty;
		}

		/// <summary>
		/// 有効かどうか.
		/// </summary>
		/// <returns><c>true</c>, if enable was ised, <c>false</c> otherwise.</returns>
		/// <param name="r">Row.</param>
		/// <param name="ignoreOutside">If set to <c>true</c> ignore outside.</param>
		public bool IsEnable( int r, bool ignoreOutside = true ) {
			if( r < 0 ) {
				// Rows above the board count as enabled by default, so pieces that spawn above it
				// can be placed.
				return ignoreOutside ? true : false;
			}
			if( r >= totalRow ) {
				return false;
			}
			return squares.ContainsKey( r ) ? !squares[ r ].reservePieceKey.Equals( "DISABLE" ) : false;
		}

		/// <summary>
		/// キーが存在するかどうか.
		/// </summary>
		/// <returns><c>true</c>, if exists was ised, <c>false</c> otherwise.</returns>
		/// <param name="r">Row.</param>
		public bool Exists( int r ) {
			if( r < 0 || r >= totalRow ) {
				return false;
			}
			// Throws when a row inside the range has no square.
			return !squares[ r ].reservePieceKey.Equals( string.Empty );
		}

		/// <summary>
		/// 追加.
		/// </summary>
		/// <param name="r">Row.</param>
		public bool Add( int r, string key ) {
			// Does not check whether the square is already booked; count is held at maxCount.
			if( !IsEnable( r, false ) ) {
				return false;
			}
			count++;
			if( count > maxCount ) {
				count = maxCount;
			}
			squares[ r ].reservePieceKey = key;
			return true;
		}

		/// <summary>
		/// 減算.
		/// </summary>
		/// <param name="key">Key.</param>
		public void Sub( string key ) {
			// Only the first square with a matching key is freed.
			foreach( KeyValuePair<int, PuzzleSquare> kv in squares ) {
				if( kv.Value.reservePieceKey.Equals( key ) ) {
					kv.Value.reservePieceKey = string.Empty;
					count--;
					if( count < 0 ) {
						count = 0;
					}
					break;
				}
			}
		}

		/// <summary>
		/// 減算.
		/// </summary>
		/// <param name="row">Row.</param>
		public void Sub( int row ) {
			foreach( KeyValuePair<int, PuzzleSquare> kv in squares ) {
				if( kv.Value.row == row ) {
					kv.Value.reservePieceKey = string.Empty;
					count--;
					if( count < 0 ) {
						count = 0;
					}
					break;
				}
			}
		}

		/// <summary>
		/// キーが存在するか.
		/// </summary>
		/// <returns><c>true</c>, if key was containsed, <c>false</c> otherwise.</returns>
		/// <param name="key">Key.</param>
		public bool ContainsKey( string key ) {
			foreach( KeyValuePair<int, PuzzleSquare> kv in squares ) {
				if( kv.Value.reservePieceKey.Equals( key ) ) {
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// クリーンナップ.
		/// </summary>
		public void CleanUp() {
			foreach( KeyValuePair<int, PuzzleSquare> kv in squares ) {
				// Blocked and unbooked squares are skipped; other bookings are freed when the
				// square's piece is gone or no longer holds the booking key.
				if( !IsEnable( kv.Key, false ) || kv.Value.reservePieceKey.Equals( string.Empty ) ) {
					continue;
				}
				bool isSub = false;
				PuzzleSquare square = kv.Value;
				if( square.myPiece == null ) {
					isSub = true;
				}
				else if( !square.myPiece.key.Equals( square.reservePieceKey ) ) {
					isSub = true;
				}
				if( isSub ) {
					count--;
					if( count < 0 ) {
						count = 0;
					}
					square.reservePieceKey = string.Empty;
				}
			}
		}

		/// <summary>
		/// 指定した列が出現列かどうか.
		/// </summary>
		/// <returns><c>true</c> if this instance is appear row the specified row; otherwise, <c>false</c>.</returns>
		/// <param name="row">Row.</param>
		public bool IsAppearRow( int row ) {
			return appearRow == row;
		}

		/// <summary>
		/// 出現列を指定している.
		/// </summary>
		/// <returns><c>true</c> if this instance is appear column; otherwise, <c>false</c>.</returns>
		public bool IsAppearColumn() {
			return appearRow != 99;
		}
	}
}
