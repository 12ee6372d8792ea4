using LitJson;

namespace App.Common.Data
{
	/// <summary>The player's progress in a stage (server stage_info, user file's stage_info): open and clear 0/1, achievement 0, 1, 11 or 111 for 0 to 3 stars.</summary>
	public class StageInfo
	{
		public int seasonId, episodeId, stageId, open, clear, achievement;

		public void SetData(JsonData data)
		{
			seasonId = AppData.Int(data, "season_id");
			episodeId = AppData.Int(data, "episode_id");
			stageId = AppData.Int(data, "stage_id");
			open = AppData.Int(data, "open");
			clear = AppData.Int(data, "clear");
			achievement = AppData.Int(data, "achievement");
		}

		public void SetData2(DataRow row)
		{
			seasonId = (int)row["season_id"];
			episodeId = (int)row["episode_id"];
			stageId = (int)row["stage_id"];
			open = (int)row["open"];
			clear = (int)row["clear"];
			achievement = (int)row["achievement"];
		}
	}
}
