using LitJson;

namespace App.Common.Data
{
	/// <summary>An item (item_mst): effect and effect2 are turns and seconds added, or a coin rate in percent.</summary>
	public class ItemMaster
	{
		public int itemId;
		public string name;
		public int kind;
		public int effect;
		public int effect2;

		public void SetData(JsonData data)
		{
			itemId = AppData.Int(data, "item_id");
			name = AppData.Str(data, "name");
			kind = AppData.Int(data, "kind");
			effect = AppData.Int(data, "effect");
			effect2 = AppData.Int(data, "effect2");
		}
	}
}
