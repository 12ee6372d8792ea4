using LitJson;

namespace App.Common.Data
{
	/// <summary>A stage of an episode (episode_stage_mst).</summary>
	public class StageMaster
	{
		public int seasonId, episodeId, stageId;
		/// <summary>1 turns, 2 seconds; the turns or seconds; the scores of 1, 2 and 3 stars.</summary>
		public int puzzleType, limitValue, score1, score2, score3;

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
			puzzleType = (int)row["puzzle_type"];
			limitValue = (int)row["limit_value"];
			score1 = (int)row["score1"];
			score2 = (int)row["score2"];
			score3 = (int)row["score3"];
		}
	}
}
