/*
 * Holds one stage's ad-reward chances and item ids. They are filled field for field either from
 * server JSON (SetData) or from a master-file row (SetData2), and both read the same column names.
 */
using LitJson;

namespace App.Common.Data
{
	/// <summary>A stage's ad rewards (episode_stage_reward_mst): the chances (0..100) of offering each reward, the three start items and the result item.</summary>
	public class StageRewardMaster
	{
		/// <summary>
		/// Together these three ids name the stage that the rewards belong to.
		/// </summary>
		public int seasonId, episodeId, stageId;
		/// <summary>
		/// Each is a chance out of 100 of offering that reward: at the start, on shuffle, on retry,
		/// and on clear, split into the first clear and repeat clears.
		/// </summary>
		public int rewardStartRatio, rewardShuffleRatio, rewardRetryRatio, rewardClearFirstRatio, rewardClearRepeatRatio;
		/// <summary>
		/// resultItemNum is the count of resultItem; the three start items carry no count here.
		/// </summary>
		public int startItem1, startItem2, startItem3, resultItem, resultItemNum;

		public void SetData(JsonData data)
		{
			seasonId = AppData.Int(data, "season_id");
			episodeId = AppData.Int(data, "episode_id");
			stageId = AppData.Int(data, "stage_id");
			rewardStartRatio = AppData.Int(data, "reward_start_ratio");
			rewardShuffleRatio = AppData.Int(data, "reward_shuffle_ratio");
			rewardRetryRatio = AppData.Int(data, "reward_retry_ratio");
			rewardClearFirstRatio = AppData.Int(data, "reward_clear_first_ratio");
			rewardClearRepeatRatio = AppData.Int(data, "reward_clear_repeat_ratio");
			startItem1 = AppData.Int(data, "start_item1");
			startItem2 = AppData.Int(data, "start_item2");
			startItem3 = AppData.Int(data, "start_item3");
			resultItem = AppData.Int(data, "result_item");
			resultItemNum = AppData.Int(data, "result_item_num");
		}

		/// <summary>
		/// Mirrors SetData for master-file rows, so a new column has to be added to both.
		/// </summary>
		public void SetData2(DataRow row)
		{
			seasonId = (int)row["season_id"];
			episodeId = (int)row["episode_id"];
			stageId = (int)row["stage_id"];
			rewardStartRatio = (int)row["reward_start_ratio"];
			rewardShuffleRatio = (int)row["reward_shuffle_ratio"];
			rewardRetryRatio = (int)row["reward_retry_ratio"];
			rewardClearFirstRatio = (int)row["reward_clear_first_ratio"];
			rewardClearRepeatRatio = (int)row["reward_clear_repeat_ratio"];
			startItem1 = (int)row["start_item1"];
			startItem2 = (int)row["start_item2"];
			startItem3 = (int)row["start_item3"];
			resultItem = (int)row["result_item"];
			resultItemNum = (int)row["result_item_num"];
		}
	}
}
