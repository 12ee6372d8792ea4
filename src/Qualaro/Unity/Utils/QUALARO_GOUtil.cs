using UnityEngine;

namespace Qualaro.Unity.Utils {
	public static class QUALARO_GOUtil {
		public static void AddChild(Transform parent, Transform child) {
			child.SetParent(parent, false);
		}

		/// <summary>Sets the local x and y, keeping z.</summary>
		public static void SetPosition(this GameObject go, float x, float y) {
			go.transform.localPosition = new Vector3(x, y, go.transform.localPosition.z);
		}
	}
}
