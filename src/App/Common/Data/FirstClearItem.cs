using LitJson;

namespace App.Common.Data
{
	/// <summary>An item the last stage's first clear gave (server endPuzzle first_clear row).</summary>
	public class FirstClearItem
	{
		public int itemId, num;

		public void SetData(JsonData data)
		{
			itemId = AppData.Int(data, "item_id");
			num = AppData.Int(data, "num");
		}
	}
}
