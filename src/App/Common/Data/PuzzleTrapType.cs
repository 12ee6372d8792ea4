using UnityEngine;

namespace App.Common.Data
{
	/// <summary>
	/// パズルトラップタイプ
	/// </summary>
	public enum PuzzleTrapType
	{
		/// <summary>
		/// 空
		/// </summary>
		NONE = 0,

		/// <summary>
		/// 決められた回数もらわないと消えない
		/// </summary>
		MULTISTAGE,

		/// <summary>
		/// 低確率で出現
		/// </summary>
		WRAPPED,

		/// <summary>
		/// 玉が当たった時だけ消える
		/// </summary>
		EROSION,

		/// <summary>
		/// MULTISTAGEの小さい版
		/// </summary>
		MULTISTAGE_S,

		/// <summary>
		/// カバー
		/// </summary>
		COVER,

		/// <summary>
		/// 削る
		/// </summary>
		IN_ITEM,
	}
}
