/*
 * Collects the pieces of one chain and decides which special piece, if any, the chain creates. A
 * search loop feeds pieces through AddChainPiece. That method groups them by row (horizontal) or
 * column (vertical) and marks a line's pieces as certain to break once the line holds three.
 * AddNextSearchInfo queues neighbours for the next pass, and SetNextSearch moves that queue into
 * currentSearchInfos. Cleanup runs after the search: it drops lines shorter than three, builds
 * breakDefinitePieces without duplicates, and turns one piece into a rainbow, sun or emission
 * piece.
 */
using UnityEngine;
using System.Collections.Generic;
using Qualaro.Utils;
using App.Common.Data;

namespace App.Puzzle.Main {
	/// <summary>
	/// 連鎖情報についてのデータ.
	/// </summary>
	public class ChainData {
		
		/// <summary>
		/// Kind of special piece a chain produced; it stays NONE unless Cleanup reaches its type
		/// selection.
		/// </summary>
		public enum Type {
			NONE,
			EMISSION, // 発光
			SUN, // サン
			RAINBOW, // レインボー
		}

		public int id;
		/// <summary> 連鎖チェックするリスト </summary>
		public List<SeachPieceInfo> currentSearchInfos = new List<SeachPieceInfo>();
		/// <summary> 次に連鎖チェックするリスト </summary>
		public List<SeachPieceInfo> nextSearchInfos = new List<SeachPieceInfo>();
		/// <summary> 縦方向で消える駒 </summary>
		public Dictionary<int, List<PuzzlePiece>> vPieces = new Dictionary<int, List<PuzzlePiece>>();
		/// <summary> 横方向で消える駒 </summary>
		public Dictionary<int, List<PuzzlePiece>> hPieces = new Dictionary<int, List<PuzzlePiece>>();
		/// <summary> 連鎖をチェックして、消える事が確定している駒の配列 </summary>
		public List<PuzzlePiece> breakDefinitePieces;
		/// <summary> 消える事が確定している駒のキーのリスト </summary>
		public List<string> ignoreKeys = new List<string>();
		/// <summary> ドラッグなどで動かされた駒 </summary>
		public PuzzlePiece firstPiece;
		/// <summary> ドラッグなどで動かしたかどうか </summary>
		public bool dragChain;
		/// <summary> 演出で変化する駒 </summary>
		public PuzzlePiece changeSpecialPiece;
		/// <summary> タイプ </summary>
		public Type type;
		/// <summary>
		/// Holds a list only for the moment SetNextSearch swaps the queues.
		/// </summary>
		private List<SeachPieceInfo> _swapSearchInfos;
		/// <summary>
		/// Pieces marked definite as lines form; a piece on both a row line and a column line is
		/// added twice, and Cleanup removes the duplicate with a HashSet.
		/// </summary>
		private List<PuzzlePiece> _tempBreakDefinitePieces = new List<PuzzlePiece>();
		private bool _hBreak;
		private bool _vBreak;

		/// <summary>
		/// Longest row and longest column line lengths, which Cleanup uses to require five in a
		/// single line for a rainbow.
		/// </summary>
		private int _hBreakCount;
		private int _vBreakCount;

		public ChainData( int aId, PuzzlePiece piece ) {
			id = aId;
			firstPiece = piece;
		}

		public bool isFlashChain {
			get { return type.Equals( Type.EMISSION ); }
		}

		public bool isSunChain {
			get { return type.Equals( Type.SUN ); }
		}

		public bool isRainbowChain {
			get { return type.Equals( Type.RAINBOW ); }
		}

		public bool isNormalChain {
			// True for three or more definite pieces; it reads the list Cleanup builds, so Cleanup
			// must have got past its early return first.
			get { return breakDefinitePieces.Count >= 3; }
		}

		/// <summary>
		/// 連鎖次の判定の用意をする.
		/// </summary>
		public void SetNextSearch() {
			// Moves the queued neighbours into currentSearchInfos and leaves nextSearchInfos as a
			// fresh empty list for the following pass.
			_swapSearchInfos = currentSearchInfos;
			currentSearchInfos = nextSearchInfos;
			nextSearchInfos = _swapSearchInfos;
			nextSearchInfos = new List<SeachPieceInfo>();
		}

		/// <summary>
		/// 連鎖駒を登録する.
		/// </summary>
		/// <param name="piece">Piece.</param>
		public void AddChainPiece( PuzzlePiece piece, int type ) {
			// Any type other than PIECE_SEARCH_TYPE_HORIZON is handled as vertical.
			if( type == PuzzleDefine.PIECE_SEARCH_TYPE_HORIZON ) {
				if( !hPieces.ContainsKey( piece.row ) ) {
					hPieces.Add( piece.row, new List<PuzzlePiece>() );
				}
				// Adding the same piece twice to a row changes nothing here, but the piece still
				// goes into ignoreKeys below.
				if( hPieces[ piece.row ].IndexOf( piece ) == -1 ) {
					hPieces[ piece.row ].Add( piece );
					int count = hPieces[ piece.row ].Count;
					if( count >= 3 ) {
						// Example: pieces a, b and c join row 4. On c the count reaches 3, so all
						// three are recorded and marked. A fourth piece d is then recorded alone,
						// and _hBreakCount becomes 4.
						if( count == 3 ) {
							_tempBreakDefinitePieces.AddRange( hPieces[ piece.row ] );
							for( int i = 0; i < count; i++ ) {
								hPieces[ piece.row ][ i ].SetBreakStatusDefinite();
							}
						}
						else {
							_tempBreakDefinitePieces.Add( piece );
							piece.SetBreakStatusDefinite();
						}
						_hBreak = true;
						// Records the length of the longest line.
						_hBreakCount = Mathf.Max( _hBreakCount, count );
					}
				}
			}
			else {
				// Vertical lines are keyed by column and follow the same rules as the row case
				// above.
				if( !vPieces.ContainsKey( piece.column ) ) {
					vPieces.Add( piece.column, new List<PuzzlePiece>() );
				}
				if( vPieces[ piece.column ].IndexOf( piece ) == -1 ) {
					vPieces[ piece.column ].Add( piece );
					int count = vPieces[ piece.column ].Count;
					if( count >= 3 ) {
						if( count == 3 ) {
							_tempBreakDefinitePieces.AddRange( vPieces[ piece.column ] );
							for( int i = 0; i < count; i++ ) {
								vPieces[ piece.column ][ i ].SetBreakStatusDefinite();
							}
						}
						else {
							_tempBreakDefinitePieces.Add( piece );
							piece.SetBreakStatusDefinite();
						}
						_vBreak = true;
						_vBreakCount = Mathf.Max( _vBreakCount, count );
					}
				}
			}
			// Every piece passed in, whether or not it completes a line, is kept out of later
			// search queuing.
			AddIgnorePiece( piece );
		}

		/// <summary>
		/// 消える事が確定している駒のキーのリストに追加する.
		/// </summary>
		/// <param name="piece">Piece.</param>
		public void AddIgnorePiece( PuzzlePiece piece ) {
			// Keys stay unique through a linear search, so each call costs time proportional to
			// the list length.
			if( ignoreKeys.IndexOf( piece.key ) == -1 ) {
				ignoreKeys.Add( piece.key );
			}
		}

		/// <summary>
		/// 連鎖駒の配列を取得.
		/// </summary>
		/// <returns>The pieces.</returns>
		/// <param name="rowCol">Row col.</param>
		/// <param name="type">Type.</param>
		public List<PuzzlePiece> GetPieces( int rowCol, int type ) {
			// Returns the stored list itself, not a copy, or null when that row or column has no
			// entry.
			if( type == PuzzleDefine.PIECE_SEARCH_TYPE_VERTICAL ) {
				return vPieces.ContainsKey( rowCol ) ? vPieces[ rowCol ] : null;
			}
			return hPieces.ContainsKey( rowCol ) ? hPieces[ rowCol ] : null;
		}

		/// <summary>
		/// 次に連鎖チェックをするためのデータを登録
		/// </summary>
		/// <param name="direction">Direction.</param>
		/// <param name="srcPiece">Source piece.</param>
		/// <param name="piece">Piece.</param>
		public bool AddNextSearchInfo( QUALARO_Direction direction, PuzzlePiece srcPiece, PuzzlePiece piece ) {
			// Returns false when nothing was queued; a piece is skipped if it is null, already
			// definite, in ignoreKeys, or already queued under the same key.
			if( piece == null ) {
				return false;
			}
			// 消える事が確定している駒は飛ばす
			if( piece.isBreakStatusDefinite ) {
				return false;
			}
			// 消える事が確定している駒のリストに入っていたら飛ばす
			if( ignoreKeys.IndexOf( piece.key ) != -1 ) {
				return false;
			}
			// 指定する駒のキーが一致する場合は飛ばす
			foreach( SeachPieceInfo s in nextSearchInfos ) {
				if( s.piece.key.Equals( piece.key ) ) {
					return false;
				}
			}
			SeachPieceInfo info = new SeachPieceInfo();
			info.direction = direction;
			info.srcPiece = srcPiece;
			info.piece = piece;
			nextSearchInfos.Add( info );
			return true;
		}

		/// <summary>
		/// Puzzlepieceの配列から削除する.
		/// </summary>
		/// <param name="piece">Piece.</param>
		private void _RemovePieceInBreaks( PuzzlePiece piece ) {
			// Taking the converted piece out of both lists keeps it on the board while the rest of
			// the chain breaks.
			_tempBreakDefinitePieces.Remove( piece );
			if( breakDefinitePieces != null ) {
				breakDefinitePieces.Remove( piece );
			}
		}

		/// <summary>
		/// 次に連鎖チェックをするためのデータを削除.
		/// </summary>
		/// <param name="seachInfo">Seach info.</param>
		public void RemoveSearchInfo( SeachPieceInfo seachInfo ) {
			nextSearchInfos.Remove( seachInfo );
		}
		
		public PuzzlePiece[] GetChainPieces() {
			// Null until Cleanup has built the list.
			return breakDefinitePieces == null ? null : breakDefinitePieces.ToArray();
		}

		/// <summary>
		/// クリーンナップする.
		/// </summary>
		public void Cleanup() {
			// すでに無くなったデータを削除
			List<int> keys = new List<int>( vPieces.Keys );
			// Keys are copied first because removing from a Dictionary while enumerating it
			// throws.
			foreach( int key in keys ) {
				if( vPieces[ key ].Count < 3 ) {
					vPieces.Remove( key );
				}
			}
			keys = new List<int>( hPieces.Keys );
			foreach( int key in keys ) {
				if( hPieces[ key ].Count < 3 ) {
					hPieces.Remove( key );
				}
			}
			// When no line of three is left, nothing is rebuilt, and breakDefinitePieces and type
			// keep their earlier values.
			if( vPieces.Keys.Count == 0 && hPieces.Keys.Count == 0 ) {
				return;
			}

			// 配列の重複を無くす
			HashSet<PuzzlePiece> tempSet = new HashSet<PuzzlePiece>(  _tempBreakDefinitePieces );
			// A HashSet has no defined order, so the pieces only get a row and column order from
			// the sort below.
			PuzzlePiece[] sortArray = new PuzzlePiece[ tempSet.Count ];
			tempSet.CopyTo( sortArray, 0 );
			breakDefinitePieces = new List<PuzzlePiece>( sortArray );

			// When the moved piece is already special, the list stays unsorted and no special type
			// is chosen, so type keeps its earlier value.
			if( !firstPiece.handler.isSpecialNone ) {
				return;
			}
			// 配列をソート
			breakDefinitePieces.Sort( ( a, b ) => {
				// Sorts by row first, then by column, both ascending; for example (2,5) comes
				// before (3,0), which comes before (3,1).
				if( a.row < b.row ) {
					return -1;
				}
				else if( a.row == b.row ) {
					return a.column < b.column ? -1 : 1;
				}
				return 1;
			} );

			// 消える駒が確定しているかの判定
			PuzzlePiece changePiece = dragChain ? firstPiece : null;
			// A rainbow needs at least five definite pieces and one row or column line of five or
			// more; a cross of two three-piece lines does not qualify.
			if( ( _vBreak && breakDefinitePieces.Count >= 5 && _vBreakCount >= 5 ) || ( _hBreak && breakDefinitePieces.Count >= 5 && _hBreakCount >= 5 ) ) {
				if( changePiece == null ) {
					// The middle index uses integer division before Ceil: 5 pieces give index 2,
					// and 6 pieces give index 3.
					PuzzlePiece p = breakDefinitePieces[ (int)Mathf.Ceil( (float)( breakDefinitePieces.Count / 2 ) ) ];
					// If the middle piece is already special, the first plain piece in sorted
					// order is used instead.
					if( !p.handler.isSpecialNone ) {
						int length = breakDefinitePieces.Count;
						for( int i = 0; i < length; i++ ) {
							if( breakDefinitePieces[ i ].handler.isSpecialNone ) {
								changePiece = breakDefinitePieces[ i ];
								break;
							}
						}
					}
					else {
						changePiece = p;
					}
				}
				changePiece.handler.SetSpecialType( PuzzlePieceSpecialType.RAINBOW );
				_RemovePieceInBreaks( changePiece );
				changePiece.SetWait( false );
				type = Type.RAINBOW;
			}
			else if( _vBreak && _hBreak && isNormalChain ) {
				if( changePiece == null ) {
					bool isBreak = false;
					// Walks the row lines looking for a piece whose column also holds a vertical
					// line, which is the crossing point.
					foreach( KeyValuePair<int, List<PuzzlePiece>> kv in hPieces ) {
						List<PuzzlePiece> ps = kv.Value;
						int length = ps.Count;
						for( int i = 0; i < length; i++ ) {
							if( vPieces.ContainsKey( ps[ i ].column ) ) {
								if( !ps[ i ].handler.isSpecialNone ) {
									if( changePiece == null ) {
										// When the crossing piece is already special, a random
										// plain piece from that row is chosen instead.
										List<PuzzlePiece> plain = ps.FindAll( x => x.handler.isSpecialNone );
										changePiece = plain.Count > 0 ? plain[ UnityEngine.Random.Range( 0, plain.Count ) ] : ps[ UnityEngine.Random.Range( 0, ps.Count ) ];
									}
									isBreak = true;
									break;
								}
								// The first plain crossing piece found becomes the sun.
								changePiece = ps[ i ];
								isBreak = true;
								break;
							}
						}
						if( isBreak ) {
							break;
						}
					}
				}
				changePiece.handler.SetSpecialType( PuzzlePieceSpecialType.SUN );
				_RemovePieceInBreaks( changePiece );
				changePiece.SetWait( false );
				type = Type.SUN;
			}
			else if( breakDefinitePieces.Count >= 4 ) {
				// The emission gets the axis opposite the line: a vertical break gives
				// PIECE_SEARCH_TYPE_HORIZON, and otherwise the type is vertical.
				int sType = _vBreak ? PuzzleDefine.PIECE_SEARCH_TYPE_HORIZON : PuzzleDefine.PIECE_SEARCH_TYPE_VERTICAL;
				if( changePiece == null ) {
					// Without a drag, the second piece in sorted order is preferred, with the
					// first plain piece as the fallback.
					PuzzlePiece p = breakDefinitePieces[ 1 ];
					if( !p.handler.isSpecialNone ) {
						int length = breakDefinitePieces.Count;
						for( int i = 0; i < length; i++ ) {
							if( breakDefinitePieces[ i ].handler.isSpecialNone ) {
								changePiece = breakDefinitePieces[ i ];
								break;
							}
						}
					}
					else {
						changePiece = p;
					}
				}
				changePiece.handler.SetSpecialType( PuzzlePieceSpecialType.EMISSION, sType );
				_RemovePieceInBreaks( changePiece );
				changePiece.SetWait( false );
				type = Type.EMISSION;
			}
			else {
				type = Type.NONE;
			}

			// changeSpecialPiece is set only when a special type was chosen.
			if( type != Type.NONE ) {
				changeSpecialPiece = changePiece;
			}
		}

		/// <summary>
		/// 連鎖情報を適用する.
		/// </summary>
		public void Apply() {
		}

		/// <summary>
		/// ログ.
		/// </summary>
		public void Log() {
			// Returns at once when Cleanup has not built a list.
			PuzzlePiece[] ps = GetChainPieces();
			if( ps == null ) {
				return;
			}
			string str = string.Empty;
			for( int i = 0; i < ps.Length; i++ ) {
				str += str.Equals( string.Empty ) ? ps[ i ].index.ToString() : ", " + ps[ i ].index;
			}
		}
	}
}
