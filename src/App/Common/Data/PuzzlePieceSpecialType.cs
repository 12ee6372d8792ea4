using UnityEngine;

namespace App.Common.Data
{
	/// <summary>
	/// 玉の特殊タイプ
	/// </summary>
	public enum PuzzlePieceSpecialType
	{
		/// <summary>
		/// なし
		/// </summary>
		NONE = 0,

		/// <summary>
		/// 発射台からの発射時、現在の状態に関係なく次に発射される玉になる
		/// </summary>
		EMISSION,

		/// <summary>
		/// 周辺玉(上下左右)を溶かしたあとは火力が未使用になる。
		/// </summary>
		SUN,

		/// <summary>
		/// 同色で玉が消えなかった場合はルーレットよって次の行動を決める（10%がルーレット停止前に次々の色に切り替わり、orangeの場合v.001発生源以外の玉をオレンジに変えることも可能あと5%は周辺玉(上下左右)を溶かしたあとは火力が未使用になる。）
		/// </summary>
		ROULETTE,

		/// <summary>
		/// 同色で玉が消えなかった場合は虹色に変わり7色の繋がってる玉をカウントする。あと3%でステージ部分も虹色に変わる。
		/// </summary>
		RAINBOW
	}
}
