namespace App.Common.Data
{
	/// <summary>The num-th item of an item group (item_group_mst): count of the item kindId.</summary>
	public class ItemGroupMaster
	{
		public int itemGroupId, num, kindId, count;

		public void SetData2(DataRow row)
		{
			itemGroupId = (int)row["item_group_id"];
			num = (int)row["num"];
			kindId = (int)row["kind_id"];
			count = (int)row["count"];
		}
	}
}
