/*
 * Runs the app-wide frame loop. A persistent QualaroUnity object, made on first use, drives
 * UpdateManager and the network tick each frame. SceneManager loads scenes after dropping
 * scene-bound updaters and the cached running scene. Static fields hold connectivity, server time
 * and platform name across scenes.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Qualaro.Unity.Base;
using Qualaro.Unity.Interface;

/// <summary>
/// App root: a persistent object that ticks the registered updaters each frame, loads scenes and
/// holds reachability, server time and platform name.
/// </summary>
public partial class QualaroUnity : MonoBehaviour {
	private static QualaroUnity _instance;
	public static QualaroUnity instance {
		get {
			// This never searches the scene; reading instance is what creates the object whose
			// Update ticks everything.
			if (_instance == null) {
				GameObject go = new GameObject("QualaroUnity");
				DontDestroyOnLoad(go);
				_instance = go.AddComponent<QualaroUnity>();
			}
			return _instance;
		}
	}

	public static readonly UpdateManager updateManager = new UpdateManager();
	public static readonly SceneManager sceneManager = new SceneManager();
	public static bool netReachable = true;
	/// <summary>
	/// Starts as the device's local time until it is set from elsewhere.
	/// </summary>
	public static DateTime nowTime = DateTime.Now;
	public static string platformName = "android";

	public static T GetRunningScene<T>() where T : QUALARO_Scene {
		return sceneManager.runningScene as T;
	}

	private void Update() {
		updateManager.Update(Time.deltaTime);
		_UpdateNet(Time.deltaTime);
	}

	partial void _UpdateNet(float delta);

	public class UpdateManager {
		private class Entry {
			public QUALARO_IUpdatable updater;
			public bool removeOnSceneChange;
			public int order;
		}
		private List<Entry> _entries = new List<Entry>();

		/// <summary>Lower order runs first; removeOnSceneChange drops it at the next Replace.</summary>
		public void AddUpdater(QUALARO_IUpdatable updater, bool removeOnSceneChange = true, int order = 0) {
			// Reading instance makes sure the ticking object exists; without it, added updaters
			// would never run.
			QualaroUnity ticker = instance;
			// Equal orders run in the order they were added. For example, with orders [0, 0, 5],
			// adding order 0 finds index 1 and inserts at 2.
			int index = _entries.FindLastIndex(e => e.order <= order) + 1;
			_entries.Insert(index, new Entry { updater = updater, removeOnSceneChange = removeOnSceneChange, order = order });
		}

		internal void Update(float delta) {
			// A snapshot lets updaters add or remove entries during the loop; new entries start on
			// the next frame.
			foreach (Entry e in _entries.ToArray()) {
				UnityEngine.Object obj = e.updater as UnityEngine.Object;
				// ReferenceEquals skips updaters that are not Unity objects; destroyed components
				// are removed instead of called.
				if (!ReferenceEquals(obj, null) && obj == null) {
					_entries.Remove(e);
					continue;
				}
				e.updater.OnUpdate(delta);
			}
		}

		internal void RemoveSceneUpdaters() {
			_entries.RemoveAll(e => e.removeOnSceneChange);
		}
	}

	public class SceneManager {
		private QUALARO_Scene _runningScene;
		public bool isFirstScene { get; private set; }

		public SceneManager() {
			isFirstScene = true;
		}

		public QUALARO_Scene runningScene {
			get {
				// Found again lazily after Replace clears it; the first QUALARO_Scene found is
				// used.
				if (_runningScene == null) {
					_runningScene = UnityEngine.Object.FindObjectOfType<QUALARO_Scene>();
				}
				return _runningScene;
			}
		}

		public void Replace(string sceneName, bool useAnimation) {
			isFirstScene = false;
			_runningScene = null;
			// Scene-bound updaters are dropped before loading, so none of them tick while the new
			// scene loads.
			updateManager.RemoveSceneUpdaters();
			UnityEngine.SceneManagement.SceneManager.LoadScene(sceneName);
		}
	}
}
