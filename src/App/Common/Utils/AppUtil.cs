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

		public static string GetCharacterGradeName(int grade)
		{
			return grade > 0 && grade < GRADE_NAMES.Length ? GRADE_NAMES[grade] : string.Empty;
		}
	}
}
