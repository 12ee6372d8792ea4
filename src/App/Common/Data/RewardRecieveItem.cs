using LitJson;

namespace App.Common.Data
{
	/// <summary>An item granted by a reward claim (server update_items row).</summary>
	public class RewardRecieveItem
	{
		public int itemId;
		public int count;

		public void SetData(JsonData data)
		{
			itemId = AppData.Int(data, "item_id");
			count = AppData.Int(data, "count");
		}
	}
}
