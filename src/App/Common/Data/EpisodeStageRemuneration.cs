/*
 * Holds one stage reward row, filled either from a server JSON row by SetData or from a
 * master-file row by SetData2, with the same five fields.
 */
using LitJson;

namespace App.Common.Data
{
	/// <summary>A stage's clear reward (episode_stage_remuneration_mst): num 0 first clear, 1..3 the stars; itemGroupId names the items.</summary>
	public class EpisodeStageRemuneration
	{
		public int seasonId, episodeId, stageId, num, itemGroupId;

		public void SetData(JsonData data)
		{
			// A missing or null key gives 0 here, as AppData.Int returns 0 then.
			seasonId = AppData.Int(data, "season_id");
			episodeId = AppData.Int(data, "episode_id");
			stageId = AppData.Int(data, "stage_id");
			num = AppData.Int(data, "num");
			itemGroupId = AppData.Int(data, "item_group_id");
		}

		public void SetData2(DataRow row)
		{
			// Each cast unboxes the cell, so it must hold an int.
			seasonId = (int)row["season_id"];
			episodeId = (int)row["episode_id"];
			stageId = (int)row["stage_id"];
			num = (int)row["num"];
			itemGroupId = (int)row["item_group_id"];
		}
	}
}
