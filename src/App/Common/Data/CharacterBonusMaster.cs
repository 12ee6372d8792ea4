using LitJson;

namespace App.Common.Data
{
	/// <summary>The score bonus in percent a character of that grade gives (character_bonus_mst).</summary>
	public class CharacterBonusMaster
	{
		public int rare, bonus;

		public void SetData(JsonData data)
		{
			rare = AppData.Int(data, "rare");
			bonus = AppData.Int(data, "bonus");
		}
	}
}
