using LitJson;

namespace App.Common.Data
{
	/// <summary>A season the player has (server season_info); its master is read from the master file.</summary>
	public class SeasonInfo
	{
		public int seasonId;

		public SeasonMaster master {
			get { return AppData.mapData.GetSeasonMasterById(seasonId); }
		}

		public void SetData(JsonData data)
		{
			seasonId = AppData.Int(data, "season_id");
		}
	}
}
