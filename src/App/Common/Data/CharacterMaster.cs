using LitJson;

namespace App.Common.Data
{
	/// <summary>A character (character_mst): range is its colour (also id / 10000), rare its grade.</summary>
	public class CharacterMaster
	{
		public int characterId, kind, range, rare;
		public string name;

		public void SetData(JsonData data)
		{
			characterId = AppData.Int(data, "character_id");
			name = AppData.Str(data, "name");
			kind = AppData.Int(data, "kind");
			range = AppData.Int(data, "range");
			rare = AppData.Int(data, "rare");
		}
	}
}
