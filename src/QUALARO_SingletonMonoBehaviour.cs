using UnityEngine;
using Qualaro.Unity.Base;

/// <summary>
/// The component of type T found in the scene, or else one added to a new persistent GameObject
/// named after T.
/// </summary>
public class QUALARO_SingletonMonoBehaviour<T> : QUALARO_MonoBehaviour where T : MonoBehaviour {
	private static T _instance;
	public static T instance {
		get {
			if (_instance == null) {
				_instance = FindObjectOfType<T>();
				if (_instance == null) {
					GameObject go = new GameObject(typeof(T).Name);
					DontDestroyOnLoad(go);
					_instance = go.AddComponent<T>();
				}
			}
			return _instance;
		}
	}
}
