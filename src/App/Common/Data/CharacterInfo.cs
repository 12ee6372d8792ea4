using LitJson;

namespace App.Common.Data
{
	/// <summary>A character the player (or a friend) holds (server character_info); characterId -1 when there is none.</summary>
	public class CharacterInfo
	{
		public int characterId = -1;
		public int exp;
		public int evolution;
		/// <summary>The evolution whose image shows for the main and sub character.</summary>
		public int selectImageLevel;
		/// <summary>Held, so its image shows (a closed one shows the silhouette).</summary>
		public bool opened;

		public CharacterMaster master { get { return AppData.characterData.GetMasterById(characterId); } }
		public CharacterEvolutionMaster evoMaster { get { return AppData.characterData.GetEvolutionMasterByIdAndEvo(characterId, evolution); } }

		/// <summary>The character at evolution 1, not held.</summary>
		public static CharacterInfo CreateDefault(int characterId)
		{
			return new CharacterInfo { characterId = characterId, evolution = 1, selectImageLevel = 1 };
		}

		public void SetData(JsonData data)
		{
			characterId = AppData.Int(data, "character_id");
			exp = AppData.Int(data, "exp");
			evolution = selectImageLevel = AppData.Int(data, "evolution");
			opened = true;
		}
	}
}
