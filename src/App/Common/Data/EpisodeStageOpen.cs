/*
 * Reads a stage-open notice row, from server JSON or from a master-file row, into four integer
 * fields.
 */
using LitJson;

namespace App.Common.Data
{
	/// <summary>A stage's first-appearance notice (episode_stage_open_mst), num-th of the stage.</summary>
	public class EpisodeStageOpen
	{
		public int seasonId, episodeId, stageId, num;

		public void SetData(JsonData data)
		{
			seasonId = AppData.Int(data, "season_id");
			episodeId = AppData.Int(data, "episode_id");
			stageId = AppData.Int(data, "stage_id");
			num = AppData.Int(data, "num");
		}

		/// <summary>
		/// Unlike SetData, which gives 0 for a missing key through AppData.Int, this reads each
		/// column by a direct cast.
		/// </summary>
		public void SetData2(DataRow row)
		{
			seasonId = (int)row["season_id"];
			episodeId = (int)row["episode_id"];
			stageId = (int)row["stage_id"];
			num = (int)row["num"];
		}
	}
}
