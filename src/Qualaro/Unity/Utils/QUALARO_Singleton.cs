namespace Qualaro.Unity.Utils {
	/// <summary>One lazily made instance of a plain class.</summary>
	public class QUALARO_Singleton<T> where T : class, new() {
		private static T _instance;
		public static T instance {
			get {
				if (_instance == null) {
					_instance = new T();
				}
				return _instance;
			}
		}
	}
}
