using LitJson;

namespace App.Common.Data
{
	/// <summary>A rewarded video's ad unit (advertment_mst), one per place the game offers it.</summary>
	public class AdvertmentMaster
	{
		public enum ADMASTERID
		{
			COMMON,
			PUZZLE_START,
			PUZZLE_SHUFFLE,
			PUZZLE_RETRY,
			PUZZLE_RESULT,
			LOGIN_BONUS,
		}

		public int advertmentId;
		public string unitId;

		public void SetData(JsonData data)
		{
			advertmentId = AppData.Int(data, "advertment_id");
			unitId = AppData.Str(data, "unit_id");
		}
	}
}
