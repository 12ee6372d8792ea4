// Stand-in for Unity's PlayerPrefs: kept in memory, loaded from and saved (on Save and on Application.Quit) to playerprefs.json in Application.persistentDataPath.
using System.Collections.Generic;
using System.IO;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace UnityEngine {
	public static class PlayerPrefs {
		class Store {
			public Dictionary<string, int> i { get; set; } = new Dictionary<string, int> ();
			public Dictionary<string, float> f { get; set; } = new Dictionary<string, float> ();
			public Dictionary<string, string> s { get; set; } = new Dictionary<string, string> ();
			public void Remove (string key) { i.Remove (key); f.Remove (key); s.Remove (key); }
		}
		static readonly JsonSerializerOptions options = new JsonSerializerOptions { NumberHandling = JsonNumberHandling.AllowNamedFloatingPointLiterals };
		static Store store;
		static string FilePath => Path.Combine (Application.persistentDataPath, "playerprefs.json");
		static Store S {
			get {
				if (store == null) store = File.Exists (FilePath) ? JsonSerializer.Deserialize<Store> (File.ReadAllText (FilePath), options) ?? new Store () : new Store ();
				return store;
			}
		}

		internal static void Reload () { store = null; }
		public static int GetInt (string key, int defaultValue = 0) => S.i.TryGetValue (key, out int v) ? v : defaultValue;
		public static float GetFloat (string key, float defaultValue = 0f) => S.f.TryGetValue (key, out float v) ? v : defaultValue;
		public static string GetString (string key, string defaultValue = "") => S.s.TryGetValue (key, out string v) ? v : defaultValue;
		public static void SetInt (string key, int value) { S.Remove (key); S.i[key] = value; }
		public static void SetFloat (string key, float value) { S.Remove (key); S.f[key] = value; }
		public static void SetString (string key, string value) { S.Remove (key); S.s[key] = value; }
		public static void Save () {
			Directory.CreateDirectory (Application.persistentDataPath);
			File.WriteAllText (FilePath, JsonSerializer.Serialize (S, options));
		}
	}
}
