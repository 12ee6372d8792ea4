using App.Common.Data;
using App.Common.Global;

namespace App.Common.Utils
{
	public static class AppUtil
	{
		private static readonly string[] GRADE_NAMES = { "", "ノーマル", "レア", "スーパーレア" };

		/// <summary>The character's rarity grade (character_mst.rare in the master SQLite); 0 when unknown.</summary>
		public static int GetCharacterGradeFromId(int characterId)
		{
			SqliteDatabase db = QUALARO_SingletonMonoBehaviour<SqliteDatabase>.instance;
			db.SetSqliteDatabase(URL.SQLITE_FILE_NAME);
			foreach (DataRow row in db.ExecuteQuery("select rare from character_mst where character_id = " + characterId).Rows)
				return (int)row["rare"];
			return 0;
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
