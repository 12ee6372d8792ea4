/*
 * Reuses the multi-stage trap's countdown, tap object and animations unchanged, except that
 * isAllowObjectExist returns true, so placing this trap does not reset the square's piece or block
 * its column row.
 */
using UnityEngine;

namespace App.Puzzle.Main
{
	/// <summary>中にアイテムが入ったトラップ.</summary>
	public class PuzzleTrapHandlerInItem : PuzzleTrapHandlerMultiStage
	{
		// =========================================================================
		// ■                             メソッド定義
		// =========================================================================
		/// <summary>オブジェクトが存在を許可するか.</summary>
		public override bool isAllowObjectExist
		{
			get{ return true; }
		}

		
		// =========================================================================
		// ■                       コンストラクタ定義
		// =========================================================================
		public PuzzleTrapHandlerInItem(){}
	}
}
