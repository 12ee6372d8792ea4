using LitJson;

namespace App.Common.Data
{
	/// <summary>The review reward (review_mst): its title and the item group sent to the present box.</summary>
	public class ReviewMaster
	{
		public string title;
		public int itemGroupId;

		public void SetData(JsonData data)
		{
			title = AppData.Str(data, "title");
			itemGroupId = AppData.Int(data, "item_group_id");
		}
	}
}
