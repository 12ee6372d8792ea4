using LitJson;

namespace App.Common.Data
{
	/// <summary>How many of an item the player has (server item_info row).</summary>
	public class ItemInfo
	{
		public int itemId;
		public int num;

		public void SetData(JsonData data)
		{
			itemId = AppData.Int(data, "item_id");
			num = AppData.Int(data, "num");
		}
	}
}
