// Stand-in for Unity's runtime services: Time, Application, Debug, Screen, Resources, SceneManager, attributes.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine {
	public static class Time {
		public static float time { get; private set; }
		public static float unscaledTime { get; private set; }
		public static float deltaTime { get; private set; }
		public static float unscaledDeltaTime { get; private set; }
		public static float realtimeSinceStartup { get; private set; }
		public static float timeScale { get; set; } = 1f;
		public static int frameCount { get; private set; }
		internal static void Advance (float dt) {
			frameCount++;
			unscaledDeltaTime = dt;
			deltaTime = dt * timeScale;
			time += deltaTime;
			unscaledTime += dt;
			// This grows only by the dt of each advanced frame, unlike Unity, where it reads the
			// real clock.
			realtimeSinceStartup += dt;
		}
		internal static void Reset () { time = unscaledTime = deltaTime = unscaledDeltaTime = realtimeSinceStartup = 0; timeScale = 1; frameCount = 0; }
	}

	public enum RuntimePlatform { OSXEditor = 0, Android = 11 }

	public static class Application {
		public static string persistentDataPath {
			get {
				string dir = Environment.GetEnvironmentVariable ("APP_DATA_DIR");
				dir = Path.GetFullPath (string.IsNullOrEmpty (dir) ? ".appdata" : dir);
				Directory.CreateDirectory (dir);
				return dir;
			}
		}
		/// <summary>
		/// Fixed to Android whatever the host, while Unity reports the platform it runs on.
		/// </summary>
		public static RuntimePlatform platform { get { return RuntimePlatform.Android; } }
		public static bool isPlaying { get { return true; } }
		public static string version { get { return Environment.GetEnvironmentVariable ("APP_VERSION") ?? "1.0.0"; } }
		/// <summary>
		/// Only logs the URL, where Unity opens it.
		/// </summary>
		public static void OpenURL (string url) { Debug.Log ("OpenURL " + url); }
		/// <summary>
		/// Writes a blank PNG rather than the rendered screen as Unity does.
		/// </summary>
		public static void CaptureScreenshot (string filename) {
			string path = persistentDataPath + "/" + filename.TrimStart ('/');
			try { File.WriteAllBytes (path, Texture2D.BlankPng); } // as in Unity, a failed write is logged, not thrown
			catch (Exception e) when (e is IOException || e is UnauthorizedAccessException) { Debug.LogError ("CaptureScreenshot: " + e.Message); return; }
			Debug.Log ("CaptureScreenshot " + path);
		}
		/// <summary>As the Unity player quits: the PlayerPrefs are written.</summary>
		public static void Quit () { Debug.Log ("Application.Quit"); PlayerPrefs.Save (); }
	}

	public static class Debug {
		static void Write (string text) { lock (typeof (Debug)) Console.Out.WriteLine (text); }
		public static void Log (object message) { Write (message?.ToString () ?? "Null"); }
		public static void LogWarning (object message) { Write ("Warning: " + message); }
		public static void LogError (object message) { Write ("Error: " + message); }
		public static void LogException (Exception e) { EngineLoop.Report (e); }
	}

	public static class Screen {
		/// <summary>
		/// Fixed at 640, unlike Unity's real screen width.
		/// </summary>
		public static int width { get { return 640; } }
		public static bool fullScreen { get; set; } = true;
	}

	public static class Resources {
		static readonly Dictionary<string, Object> cache = new Dictionary<string, Object> ();
		public static string Root { get { return Path.Combine (AppContext.BaseDirectory, "Resources"); } }
		static readonly string[] textExt = { ".txt", ".xml", ".bytes", ".html", ".json", ".csv" };

		public static Object Load (string path) { return Load (path, typeof (Object)); }
		public static T Load<T> (string path) where T : Object { return Load (path, typeof (T)) as T; }
		public static Object Load (string path, Type type) {
			string key = path + "|" + type.Name;
			if (cache.TryGetValue (key, out Object hit) && hit != null) return hit;
			Object o = null;
			string f = Path.Combine (Root, path);
			if (type.IsAssignableFrom (typeof (GameObject)) && File.Exists (f + ".json")) o = ViewLoader.Build (File.ReadAllText (f + ".json"));
			if (o == null && type.IsAssignableFrom (typeof (Texture2D)) && File.Exists (f + ".png")) { var t = new Texture2D (2, 2); t.LoadImage (File.ReadAllBytes (f + ".png")); o = t; }
			if (o == null && type.IsAssignableFrom (typeof (AudioClip)))
				foreach (string e in new[] { ".wav", ".mp3" }) if (o == null && File.Exists (f + e)) o = AudioClip.FromFile (f + e);
			if (o == null && (type.IsAssignableFrom (typeof (TextAsset)) || typeof (TextAsset).IsAssignableFrom (type)))
				foreach (string e in textExt) if (o == null && File.Exists (f + e)) o = new TextAsset (File.ReadAllBytes (f + e));
			// Any path gives a new empty Shader or Material, where Unity returns null for a
			// missing asset.
			if (o == null && (type == typeof (Shader) || type == typeof (Material))) o = (Object)Activator.CreateInstance (type);
			if (o == null) return null;
			o.name = Path.GetFileName (path);
			return cache[key] = o;
		}
		internal static GameObject LoadView (string path) { return Load (path, typeof (GameObject)) as GameObject; }
		/// <summary>The text of a file under Resources, given with its extension, or null.</summary>
		public static string LoadText (string pathWithExtension) {
			string f = Path.Combine (Root, pathWithExtension);
			return File.Exists (f) ? File.ReadAllText (f) : null;
		}
		/// <summary>
		/// Does nothing here, and the cache keeps the object, while Unity frees the asset.
		/// </summary>
		public static void UnloadAsset (Object asset) { }
	}

	[AttributeUsage (AttributeTargets.Field)] public sealed class SerializeField : Attribute { }
	[AttributeUsage (AttributeTargets.Field)] public sealed class TooltipAttribute : Attribute { public TooltipAttribute (string tooltip) { } }
	[AttributeUsage (AttributeTargets.Class, AllowMultiple = true)]
	public sealed class RequireComponent : Attribute {
		public Type m_Type0;
		public RequireComponent (Type requiredComponent) { m_Type0 = requiredComponent; }
	}
}

namespace UnityEngine.SceneManagement {
	public struct Scene {
		public string name { get; internal set; }
		public GameObject[] GetRootGameObjects () { return EngineLoop.RootObjects (); }
	}
	public enum LoadSceneMode { Single }

	public static class SceneManager {
		static Scene active;
		public static Scene GetActiveScene () { return active; }
		public static string ScenesRoot { get { return System.IO.Path.Combine (AppContext.BaseDirectory, "Scenes"); } }
		/// <summary>Loads at the start of the next frame, as Unity does.</summary>
		public static void LoadScene (string sceneName, LoadSceneMode mode = LoadSceneMode.Single) { EngineLoop.pendingScene = sceneName; }
		/// <summary>Destroys the objects not kept with DontDestroyOnLoad and instantiates Scenes/NAME.json.</summary>
		public static void LoadNow (string sceneName) {
			foreach (GameObject go in EngineLoop.RootObjects ()) if (!go.keep) EngineLoop.DestroyNow (go);
			active = new Scene { name = sceneName };
			string file = System.IO.Path.Combine (ScenesRoot, sceneName + ".json");
			if (!System.IO.File.Exists (file)) { Debug.Log ("scene " + sceneName + ": no view file"); return; }
			Debug.Log ("scene " + sceneName);
			GameObject holder = ViewLoader.Build (System.IO.File.ReadAllText (file));
			var roots = new List<Transform> ();
			foreach (Transform t in holder.transform) roots.Add (t);
			foreach (Transform t in roots) t.SetParent (null);
			foreach (Transform t in roots) ViewLoader.Activate (t.gameObject);
		}
	}
}
