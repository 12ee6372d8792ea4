namespace Qualaro.Unity.Media
{
	/// <summary>
	/// オーディオイベント種別
	/// </summary>
	public enum QUALARO_AudioEventType
	{
		/// <summary>
		/// リソース取得完了
		/// </summary>
		LOAD_COMPLETE,

		/// <summary>
		/// 音量変わった
		/// </summary>
		VOLUME_CAHNGED,

		/// <summary>
		/// 再生
		/// </summary>
		PLAY,

		/// <summary>
		/// 再生完了
		/// </summary>
		ENDED,

		/// <summary>
		/// 停止
		/// </summary>
		STOP,

		/// <summary>
		/// ファイルが存在しません
		/// </summary>
		FILE_NOT_FOUND
	}
}
