/*
 * Carries a season's id and kind, filled either from a server JSON row or from a master-file row
 * by SetData2.
 */
using LitJson;

namespace App.Common.Data
{
	/// <summary>A season (season_mst); kind groups the seasons.</summary>
	public class SeasonMaster
	{
		public int seasonId, kind;

		public void SetData(JsonData data)
		{
			seasonId = AppData.Int(data, "season_id");
			kind = AppData.Int(data, "kind");
		}

		public void SetData2(DataRow row)
		{
			seasonId = (int)row["season_id"];
			kind = (int)row["kind"];
		}
	}
}
