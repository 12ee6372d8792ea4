/*
 * Caches prefabs loaded from Resources by path and instantiates copies of them, parented when a
 * parent is given.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Qualaro.Unity.Utils {
	/// <summary>Instantiates Resources prefabs under a parent, keeping the loaded prefabs until ClearObject.</summary>
	public static class QUALARO_Resourcse {
		private static Dictionary<string, GameObject> _prefabs = new Dictionary<string, GameObject>();

		public static GameObject InstantiateObject(string resourcesPath, Transform parent) {
			GameObject prefab;
			// A cached prefab that has since been unloaded compares null and is loaded again.
			if (!_prefabs.TryGetValue(resourcesPath, out prefab) || prefab == null) {
				prefab = Resources.Load(resourcesPath) as GameObject;
				_prefabs[resourcesPath] = prefab;
			}
			// When nothing exists at the path, prefab is null and Instantiate throws.
			GameObject go = Object.Instantiate(prefab) as GameObject;
			if (parent != null) {
				// Passing false keeps the prefab's local position, rotation and scale under the
				// new parent.
				go.transform.SetParent(parent, false);
			}
			return go;
		}

		public static void ClearObject() {
			_prefabs.Clear();
		}
	}
}
