using LitJson;

namespace App.Common.Data
{
	/// <summary>An episode's reward step (episode_remutation_mst): score is the stars gathered in the episode.</summary>
	public class EpisodeRemuneration
	{
		public int seasonId, episodeId, score;

		public void SetData(JsonData data)
		{
			seasonId = AppData.Int(data, "season_id");
			episodeId = AppData.Int(data, "episode_id");
			score = AppData.Int(data, "score");
		}

		public void SetData2(DataRow row)
		{
			seasonId = (int)row["season_id"];
			episodeId = (int)row["episode_id"];
			score = (int)row["score"];
		}
	}
}
