using System.Globalization;
using LitJson;
using UnityEngine;

namespace App.Common.Data
{
	/// <summary>
	/// The game's data in memory, one holder per kind, filled from the server's replies (every value
	/// arrives as a string). The plain singleton instance (QUALARO_Singleton&lt;AppData&gt;) carries
	/// severVersion: true when the server's master data version changed, so the SQLite files are
	/// downloaded again.
	/// </summary>
	public partial class AppData
	{
		public bool severVersion;

		public static UserData userData { get; private set; }
		public static ItemData itemData { get; private set; }
		public static LifeData lifeData { get; private set; }
		public static CharacterData characterData { get; private set; }
		public static SkillData skillData { get; private set; }
		public static OtherData otherData { get; private set; }
		public static ScenarioData scenarioData { get; private set; }
		public static ShopData shopData { get; private set; }
		public static PuzzleData puzzleData { get; private set; }
		public static MapData mapData { get; private set; }
		public static PuzzleLocalData puzzleLocalData { get; private set; }

		static AppData()
		{
			Init();
		}

		/// <summary>Empties every holder.</summary>
		public static void Init()
		{
			userData = new UserData();
			itemData = new ItemData();
			lifeData = new LifeData();
			characterData = new CharacterData();
			skillData = new SkillData();
			otherData = new OtherData();
			scenarioData = new ScenarioData();
			shopData = new ShopData();
			puzzleData = new PuzzleData();
			mapData = new MapData();
			puzzleLocalData = new PuzzleLocalData();
		}

		/// <summary>The master tables of the initialize reply.</summary>
		public static void SetMastersFromJson(JsonData data)
		{
			itemData.SetMastersFromJson(data["item_mst"]);
			shopData.SetMastersFromJson(data["shop_mst"]);
			characterData.SetMastersFromJson(data);
			skillData.SetMastersFromJson(data["skill_mst"]);
			skillData.SetEffectMastersFromJson(data["skill_effect_mst"]);
			otherData.SetFixedPhraseMastersFromJson(data["fixed_phrase_mst"]);
			otherData.SetAdvertmentMastersFromJson(data["advertment_mst"]);
		}

		public static bool Has(JsonData data, string key)
		{
			return data != null && data.IsObject && data.Keys.Contains(key) && data[key] != null;
		}

		public static string Str(JsonData data, string key)
		{
			return Has(data, key) ? data[key].ToString() : null;
		}

		public static int Int(JsonData data, string key)
		{
			return Has(data, key) ? int.Parse(data[key].ToString(), CultureInfo.InvariantCulture) : 0;
		}

		/// <summary>A value kept across restarts in PlayerPrefs as JSON; null when none.</summary>
		public static T Load<T>(string key) where T : class
		{
			string json = PlayerPrefs.GetString(key, string.Empty);
			return json == string.Empty ? null : JsonMapper.ToObject<T>(json);
		}

		public static void Save(string key, object value)
		{
			PlayerPrefs.SetString(key, value == null ? string.Empty : JsonMapper.ToJson(value));
			PlayerPrefs.Save();
		}
	}
}
