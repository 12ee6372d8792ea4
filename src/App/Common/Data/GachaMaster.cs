using LitJson;

namespace App.Common.Data
{
	/// <summary>A lottery (gacha_mst): kind is its Type, itemId what it costs, use1/use10/use99 the cost of 1, 10 and the daily draw; canExec 0 when nothing is left to draw.</summary>
	public class GachaMaster
	{
		public enum Type { NORMAL = 1, PREMIUM, TICKET, TUTORIAL }

		public int gachaId, kind, itemId, use1, use10, use99, canExec;

		public void SetData(JsonData data)
		{
			gachaId = AppData.Int(data, "gacha_id");
			kind = AppData.Int(data, "kind");
			itemId = AppData.Int(data, "item_id");
			use1 = AppData.Int(data, "use1");
			use10 = AppData.Int(data, "use10");
			use99 = AppData.Int(data, "use99");
			canExec = AppData.Int(data, "can_exec");
		}

		public int GetConsumeVal(int gachaType)
		{
			return gachaType == 99 ? use99 : gachaType == 10 ? use10 : use1;
		}
	}
}
