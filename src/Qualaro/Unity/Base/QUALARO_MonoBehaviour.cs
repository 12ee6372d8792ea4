using UnityEngine;
using Qualaro.Unity.Interface;

namespace Qualaro.Unity.Base {
	/// <summary>
	/// Base of the app's components. OnUpdate is not a Unity message: it runs when the object is
	/// registered with QualaroUnity.updateManager or called by its owner. OnTap is called by an
	/// NGUI EventDelegate with the tapped object.
	/// </summary>
	public class QUALARO_MonoBehaviour : MonoBehaviour, QUALARO_IUpdatable {
		protected virtual void Awake() {
		}

		protected virtual void OnDestroy() {
		}

		public virtual void OnUpdate(float delta) {
		}

		public virtual void OnFixedUpdate(float delta) {
		}

		public virtual void OnTap(GameObject target) {
		}
	}
}
