using UnityEngine;
using Qualaro.Unity.Net;

namespace Qualaro.Unity.Net
{
	/// <summary>
	/// 取得するリソース種別
	/// </summary>
	public enum ResourceType
	{
		/// <summary>
		/// なんでもバイトで
		/// </summary>
		BYTE,

		/// <summary>
		/// テクスチャ（画像）
		/// </summary>
		TEXTURE,

		/// <summary>
		/// MP3音楽ファイル
		/// </summary>
		MP3,

		/// <summary>
		/// WAVE音楽ファイル
		/// </summary>
		WAV,

		/// <summary>
		/// Unityのアセットバンドル
		/// </summary>
		ASSET_BUNDLE,

		/// <summary>
		/// 動画ファイル
		/// </summary>
		MOVIE,

		/// <summary>
		/// テキスト
		/// </summary>
		TEXT
	}
}
