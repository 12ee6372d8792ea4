using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Qualaro.Unity.Base {
	/// <summary>
	/// Root component of a scene. Start runs Init once; Init collects the scene views under the
	/// scene's root objects by GameObject name. While updateEnabled, OnUpdate runs every frame.
	/// </summary>
	public class QUALARO_Scene : QUALARO_MonoBehaviour {
		private static Camera _cameraMain;
		public static Camera cameraMain {
			get {
				if (_cameraMain == null) {
					_cameraMain = Camera.main;
				}
				return _cameraMain;
			}
		}

		protected Dictionary<string, QUALARO_SceneView> _sceneViews = new Dictionary<string, QUALARO_SceneView>();

		public bool updateEnabled { get; set; }

		private void Start() {
			Init();
		}

		private void Update() {
			if (updateEnabled) {
				OnUpdate(Time.deltaTime);
			}
		}

		public virtual bool Init() {
			foreach (GameObject root in SceneManager.GetActiveScene().GetRootGameObjects()) {
				foreach (QUALARO_SceneView view in root.GetComponentsInChildren<QUALARO_SceneView>(true)) {
					_sceneViews[view.gameObject.name] = view;
				}
			}
			return true;
		}

		public virtual void OnSetupedSceneView(QUALARO_SceneView target) {
		}

		public T GetSceneView<T>(string name) where T : QUALARO_SceneView {
			QUALARO_SceneView view;
			return _sceneViews.TryGetValue(name, out view) ? view as T : null;
		}

		/// <summary>Marks the end of the scene's setup; there is no load animation to end here.</summary>
		public void finishInitialize() {
		}
	}
}
