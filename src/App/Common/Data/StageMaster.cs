using LitJson;

namespace App.Common.Data
{
	/// <summary>A stage of an episode (episode_stage_mst).</summary>
	public class StageMaster
	{
		public int seasonId, episodeId, stageId;

		public void SetData(JsonData data)
		{
			seasonId = AppData.Int(data, "season_id");
			episodeId = AppData.Int(data, "episode_id");
			stageId = AppData.Int(data, "stage_id");
		}

		public void SetData2(DataRow row)
		{
			seasonId = (int)row["season_id"];
			episodeId = (int)row["episode_id"];
			stageId = (int)row["stage_id"];
		}
	}
}
