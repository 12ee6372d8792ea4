using Qualaro.Unity.Display;

namespace Qualaro.Unity.Base {
	/// <summary>
	/// A view of a scene; the scene calls Init, and the view reports back with
	/// _scene.OnSetupedSceneView when it is ready.
	/// </summary>
	public class QUALARO_SceneView : QUALARO_View {
		protected QUALARO_Scene _scene;

		public virtual void Init(QUALARO_Scene scene) {
			_scene = scene;
		}

		public T GetScene<T>() where T : QUALARO_Scene {
			return _scene as T;
		}
	}
}
