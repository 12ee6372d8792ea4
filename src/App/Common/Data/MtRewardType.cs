namespace App.Common.Data
{
	/// <summary>
	/// リワード種類別
	/// </summary>
	public enum MtRewardType
	{
		/// <summary>
		/// パズルスタートリワード
		/// </summary>
		PUZZLE_START = 1,

		/// <summary>
		/// パズルシャッフルリワード
		/// </summary>
		PUZZLE_SHUFFLE = 2,

		/// <summary>
		/// パズルリトライリワード
		/// </summary>
		PUZZLE_RETRY = 3,

		/// <summary>
		/// パズルリザルトリワード
		/// </summary>
		PUZZLE_RESULT = 4,

		/// <summary>
		/// ログインボーナスリワード
		/// </summary>
		LOGIN_BONUS = 5
	}
}
