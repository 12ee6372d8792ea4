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
		public static float fixedDeltaTime { get; set; } = 0.02f;
		public static float realtimeSinceStartup { get; private set; }
		public static float timeSinceLevelLoad { get { return time - levelLoad; } }
		public static float timeScale { get; set; } = 1f;
		public static int frameCount { get; private set; }
		static float levelLoad;
		internal static void Advance (float dt) {
			frameCount++;
			unscaledDeltaTime = dt;
			deltaTime = dt * timeScale;
			time += deltaTime;
			unscaledTime += dt;
			realtimeSinceStartup += dt;
		}
		internal static void LevelLoaded () { levelLoad = time; }
		internal static void Reset () { time = unscaledTime = deltaTime = unscaledDeltaTime = realtimeSinceStartup = levelLoad = 0; timeScale = 1; frameCount = 0; }
	}

	public enum RuntimePlatform { OSXEditor = 0, OSXPlayer = 1, WindowsPlayer = 2, WindowsEditor = 7, IPhonePlayer = 8, Android = 11, LinuxPlayer = 13 }
	public enum NetworkReachability { NotReachable, ReachableViaCarrierDataNetwork, ReachableViaLocalAreaNetwork }
	public enum SystemLanguage { Japanese = 22, English = 10 }

	public static class Application {
		public static string persistentDataPath {
			get {
				string dir = Environment.GetEnvironmentVariable ("APP_DATA_DIR");
				dir = Path.GetFullPath (string.IsNullOrEmpty (dir) ? ".appdata" : dir);
				Directory.CreateDirectory (dir);
				return dir;
			}
		}
		public static string temporaryCachePath { get { string d = Path.Combine (persistentDataPath, "cache"); Directory.CreateDirectory (d); return d; } }
		public static string dataPath { get { return AppContext.BaseDirectory.TrimEnd ('/'); } }
		public static string streamingAssetsPath { get { return Path.Combine (dataPath, "StreamingAssets"); } }
		public static RuntimePlatform platform { get { return RuntimePlatform.Android; } }
		public static bool isPlaying { get { return true; } }
		public static bool isEditor { get { return false; } }
		public static bool isMobilePlatform { get { return true; } }
		public static string version { get { return Environment.GetEnvironmentVariable ("APP_VERSION") ?? "1.0.0"; } }
		public static SystemLanguage systemLanguage { get { return SystemLanguage.Japanese; } }
		public static NetworkReachability internetReachability { get { return NetworkReachability.ReachableViaLocalAreaNetwork; } }
		public static int targetFrameRate { get; set; }
		public static bool runInBackground { get; set; }
		public static void OpenURL (string url) { Debug.Log ("OpenURL " + url); }
		public static void CaptureScreenshot (string filename) {
			string path = persistentDataPath + "/" + filename.TrimStart ('/');
			File.WriteAllBytes (path, Texture2D.BlankPng);
			Debug.Log ("CaptureScreenshot " + path);
		}
		/// <summary>As the Unity player quits: the PlayerPrefs are written.</summary>
		public static void Quit () { Debug.Log ("Application.Quit"); PlayerPrefs.Save (); }
	}

	public static class Debug {
		public static bool isDebugBuild { get { return true; } }
		static void Write (string text) { lock (typeof (Debug)) Console.Out.WriteLine (text); }
		public static void Log (object message) { Write (message?.ToString () ?? "Null"); }
		public static void Log (object message, Object context) { Log (message); }
		public static void LogFormat (string format, params object[] args) { Log (string.Format (format, args)); }
		public static void LogWarning (object message) { Write ("Warning: " + message); }
		public static void LogWarning (object message, Object context) { LogWarning (message); }
		public static void LogError (object message) { Write ("Error: " + message); }
		public static void LogError (object message, Object context) { LogError (message); }
		public static void LogErrorFormat (string format, params object[] args) { LogError (string.Format (format, args)); }
		public static void LogException (Exception e) { EngineLoop.Report (e); }
		public static void Assert (bool condition, object message = null) { if (!condition) LogError ("Assertion failed " + message); }
		public static void DrawLine (Vector3 a, Vector3 b, Color c = default (Color), float d = 0) { }
	}

	public static class Screen {
		public static int width { get { return 640; } }
		public static int height { get { return 1136; } }
		public static float dpi { get { return 326f; } }
		public static bool fullScreen { get; set; } = true;
		public static int sleepTimeout { get; set; }
		public static ScreenOrientation orientation { get; set; } = ScreenOrientation.Portrait;
	}
	public enum ScreenOrientation { Portrait = 1, PortraitUpsideDown = 2, LandscapeLeft = 3, LandscapeRight = 4, AutoRotation = 5 }
	public static class SleepTimeout { public const int NeverSleep = -1; public const int SystemSetting = -2; }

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
		public static bool Exists (string pathWithExtension) { return File.Exists (Path.Combine (Root, pathWithExtension)); }
		public static void UnloadAsset (Object asset) { }
		public static void UnloadUnusedAssets () { }
	}

	[AttributeUsage (AttributeTargets.Field)] public sealed class SerializeField : Attribute { }
	[AttributeUsage (AttributeTargets.Field)] public sealed class HideInInspector : Attribute { }
	[AttributeUsage (AttributeTargets.Field)] public sealed class TooltipAttribute : Attribute { public TooltipAttribute (string tooltip) { } }
	[AttributeUsage (AttributeTargets.Field)] public sealed class HeaderAttribute : Attribute { public HeaderAttribute (string header) { } }
	[AttributeUsage (AttributeTargets.Field)] public sealed class RangeAttribute : Attribute { public RangeAttribute (float min, float max) { } }
	[AttributeUsage (AttributeTargets.Field)] public sealed class MultilineAttribute : Attribute { public MultilineAttribute (int lines = 3) { } }
	[AttributeUsage (AttributeTargets.Class)] public sealed class ExecuteInEditMode : Attribute { }
	[AttributeUsage (AttributeTargets.Class)] public sealed class AddComponentMenu : Attribute { public AddComponentMenu (string menu) { } }
	[AttributeUsage (AttributeTargets.Class)] public sealed class DisallowMultipleComponent : Attribute { }
	[AttributeUsage (AttributeTargets.Class, AllowMultiple = true)]
	public sealed class RequireComponent : Attribute {
		public Type m_Type0;
		public RequireComponent (Type requiredComponent) { m_Type0 = requiredComponent; }
	}
}

namespace UnityEngine.SceneManagement {
	public struct Scene {
		public string name { get; internal set; }
		public bool isLoaded { get { return name != null; } }
		public GameObject[] GetRootGameObjects () { return EngineLoop.RootObjects (); }
	}
	public enum LoadSceneMode { Single, Additive }

	public static class SceneManager {
		static Scene active;
		public static Scene GetActiveScene () { return active; }
		public static string ScenesRoot { get { return System.IO.Path.Combine (AppContext.BaseDirectory, "Scenes"); } }
		/// <summary>Loads at the start of the next frame, as Unity does.</summary>
		public static void LoadScene (string sceneName, LoadSceneMode mode = LoadSceneMode.Single) { EngineLoop.pendingScene = sceneName; }
		public static void LoadScene (int index) { }
		/// <summary>Destroys the objects not kept with DontDestroyOnLoad and instantiates Scenes/NAME.json.</summary>
		public static void LoadNow (string sceneName) {
			foreach (GameObject go in EngineLoop.RootObjects ()) if (!go.keep) EngineLoop.DestroyNow (go);
			active = new Scene { name = sceneName };
			Time.LevelLoaded ();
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
