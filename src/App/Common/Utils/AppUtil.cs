using App.Common.Data;

namespace App.Common.Utils
{
	public static class AppUtil
	{
		private static readonly string[] GRADE_NAMES = { "", "ノーマル", "レア", "スーパーレア" };

		/// <summary>The character's rarity grade (its master's rare); 0 when unknown.</summary>
		public static int GetCharacterGradeFromId(int characterId)
		{
			CharacterMaster master = AppData.characterData.GetMasterById(characterId);
			return master == null ? 0 : master.rare;
		}

		/// <summary>The character's range (its colour, character_mst.range): the id's ten-thousands, e.g. 21002 gives 2.</summary>
		public static int GetCharacterRangeFromId(int characterId)
		{
			return characterId / 10000;
		}

		/// <summary>The rarity stars of the character at that evolution; 0 for none (the closed image's sprite name).</summary>
		public static int GetCharacterRarity(int characterId, int evolution)
		{
			CharacterEvolutionMaster master = AppData.characterData.GetEvolutionMasterByIdAndEvo(characterId, evolution);
			return master == null ? 0 : master.star;
		}

		public static string GetCharacterGradeName(int grade)
		{
			return grade > 0 && grade < GRADE_NAMES.Length ? GRADE_NAMES[grade] : string.Empty;
		}
	}
}
