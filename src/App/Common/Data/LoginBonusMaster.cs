using LitJson;

namespace App.Common.Data
{
	/// <summary>A day of a login bonus (login_bonus_mst): its reward and the chance of the rewarded video offer.</summary>
	public class LoginBonusMaster
	{
		public int loginBonusId;
		public int day;
		public int rewardItem;
		public int rewardItemNum;
		public int rewardRatio;

		public void SetData(JsonData data)
		{
			loginBonusId = AppData.Int(data, "login_bonus_id");
			day = AppData.Int(data, "day");
			rewardItem = AppData.Int(data, "reward_item");
			rewardItemNum = AppData.Int(data, "reward_item_num");
			rewardRatio = AppData.Int(data, "reward_ratio");
		}
	}
}
