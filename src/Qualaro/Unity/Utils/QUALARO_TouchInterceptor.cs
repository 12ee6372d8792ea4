namespace Qualaro.Unity.Utils {
	/// <summary>
	/// Blocks every UI touch while a counted Lock is held or the absolute lock is on.
	/// </summary>
	public static class QUALARO_TouchInterceptor {
		private static int _lockCount;
		private static bool _absolute;

		public static void Lock() {
			_lockCount++;
			_Apply();
		}

		public static void Unlock() {
			if (_lockCount > 0) {
				_lockCount--;
			}
			_Apply();
		}

		public static void LockAbsolute() {
			_absolute = true;
			_Apply();
		}

		public static void UnlockAbsolute() {
			_absolute = false;
			_Apply();
		}

		public static void UnlockAll() {
			_lockCount = 0;
			_absolute = false;
			_Apply();
		}

		private static void _Apply() {
			UICamera.ignoreAllEvents = _lockCount > 0 || _absolute;
		}
	}
}
