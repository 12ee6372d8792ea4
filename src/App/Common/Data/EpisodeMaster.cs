/*
 * Reads one episode's season, number and title, either from a server JSON row through AppData's
 * parsers or from a master-file row by direct casts.
 */
using LitJson;

namespace App.Common.Data
{
	/// <summary>An episode of a season (episode_mst).</summary>
	public class EpisodeMaster
	{
		public int seasonId, episodeId;
		public string title;

		public void SetData(JsonData data)
		{
			seasonId = AppData.Int(data, "season_id");
			episodeId = AppData.Int(data, "episode_id");
			title = AppData.Str(data, "title");
		}

		public void SetData2(DataRow row)
		{
			seasonId = (int)row["season_id"];
			episodeId = (int)row["episode_id"];
			title = (string)row["title"];
		}
	}
}
