/*
 * Reads a player's profile from a server JSON row.
 */
using LitJson;

namespace App.Common.Data
{
	/// <summary>A player's profile (server user_info).</summary>
	public class UserInfo
	{
		public int userId;
		public string nickname;
		public string introduction;
		public int characterId;
		public int characterIdSub;
		public uint tutorialNum;

		public void SetData(JsonData data)
		{
			userId = AppData.Int(data, "user_id");
			nickname = AppData.Str(data, "nickname");
			introduction = AppData.Str(data, "introduction");
			characterId = AppData.Int(data, "character_id");
			characterIdSub = AppData.Int(data, "character_id_sub");
			// A null string reads as 0; the value is parsed as unsigned, so a negative or
			// non-numeric value throws.
			tutorialNum = uint.Parse(AppData.Str(data, "tutorial_num") ?? "0");
		}
	}
}
