using LitJson;

namespace App.Common.Data
{
	/// <summary>The player's progress in an episode (server episode_info, user file's episode_info): open and clear 0/1, achievement the stars.</summary>
	public class EpisodeInfo
	{
		public int seasonId, episodeId, open, clear, achievement;

		public void SetData(JsonData data)
		{
			seasonId = AppData.Int(data, "season_id");
			episodeId = AppData.Int(data, "episode_id");
			open = AppData.Int(data, "open");
			clear = AppData.Int(data, "clear");
			achievement = AppData.Int(data, "achievement");
		}

		public void SetData2(DataRow row)
		{
			seasonId = (int)row["season_id"];
			episodeId = (int)row["episode_id"];
			open = (int)row["open"];
			clear = (int)row["clear"];
			achievement = (int)row["achievement"];
		}
	}
}
