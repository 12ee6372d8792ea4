/*
 * Queries device facts from native code and asks for runtime permissions. The version name,
 * rooted-device check and free-space queries are synchronous: each sends one command, reads the
 * immediate answer, and returns a fixed fallback in the editor or on failure. A permission request
 * is asynchronous: its callback is held in a field until RecieveMessage passes the
 * REQUEST_PERMISSION reply to _RequestPermissionCallback.
 */
using Qualaro.Unity.Native.Object;

namespace Qualaro.Unity.Native.Module
{
	public class QUALARO_SystemModule : QUALARO_LinkModule
	{
		public const string MOD_NAME = "SYSTEM";

		public const string CMD_GET_VERSION_NAME = "GET_VERSION_NAME";

		public const string CMD_CHECK_CUSTOM_DEVICE = "CHECK_CUSTOM_DEVICE";

		public const string CMD_GET_FREE_BYTES = "GET_FREE_BYTES";

		public const string CMD_REQ_PERMISSION = "REQUEST_PERMISSION";

		/// <summary>
		/// Holds at most one pending permission callback. A newer request overwrites an older one
		/// that has not been answered.
		/// </summary>
		private RequestPermissionCallback _requestPermissionCallback;

		public QUALARO_SystemModule() : base(MOD_NAME)
		{
		}

		public override string SendMessage(QUALARO_LinkObject param)
		{
			return string.Empty;
		}
		public override string RecieveMessage(QUALARO_LinkObject param)
		{
			switch (param.commandName) {
				case CMD_REQ_PERMISSION:
					_RequestPermissionCallback(param);
					break;
			}
			return string.Empty;
		}

		/// <summary>
		/// バージョン名取得
		/// </summary>
		public string GetVersionName()
		{
			QUALARO_LinkObject command = QUALARO_LinkObject.Create(MOD_NAME, CMD_GET_VERSION_NAME);
			string result = QUALARO_NativeLink.Unity2NativeEvent(command);
			QUALARO_LinkObject obj = QUALARO_LinkObject.Create(result);
			if (obj.isEditor) {
				return "0.0.0";
			}
			if (obj.isSuccess) {
				return (string)obj["version_name"];
			}
			return "0.0.0";
		}

		/// <summary>
		/// デバイスが改造済みか
		/// </summary>
		public bool IsCustomDevice()
		{
			QUALARO_LinkObject command = QUALARO_LinkObject.Create(MOD_NAME, CMD_CHECK_CUSTOM_DEVICE);
			string result = QUALARO_NativeLink.Unity2NativeEvent(command);
			QUALARO_LinkObject obj = QUALARO_LinkObject.Create(result);
			if (obj.isEditor) {
				return false;
			}
			if (obj.isSuccess) {
				// Only the exact string YES counts as rooted, and any other value yields false.
				return ((string)obj["is_rooted"]).Equals("YES");
			}
			return false;
		}

		/// <summary>
		/// 指定パスの空き容量を取得
		/// </summary>
		public long GetFreeBytes(string path)
		{
			QUALARO_LinkObject command = QUALARO_LinkObject.Create(MOD_NAME, CMD_GET_FREE_BYTES);
			command.AddData("path", path);
			string result = QUALARO_NativeLink.Unity2NativeEvent(command);
			QUALARO_LinkObject obj = QUALARO_LinkObject.Create(result);
			if (obj.isEditor) {
				// The editor always reports 1000000000 bytes. On a device, a successful answer
				// must carry free_bytes as a decimal string, or long.Parse throws.
				return 1000000000L;
			}
			if (obj.isSuccess) {
				return long.Parse((string)obj["free_bytes"]);
			}
			// A failed native answer reports 0 free bytes.
			return 0L;
		}

		/// <summary>
		/// パーミッション要求
		/// </summary>
		public void RequestPermission(NativePermission permission, RequestPermissionCallback callback=null)
		{
			// The immediate answer is not read here, because the grant arrives later through
			// RecieveMessage. Passing null clears any earlier pending callback.
			_requestPermissionCallback = callback;
			QUALARO_LinkObject command = QUALARO_LinkObject.Create(MOD_NAME, CMD_REQ_PERMISSION);
			// The permission travels as the integer value of the NativePermission enum.
			command.AddData("permission", (int)permission);
			string _result = QUALARO_NativeLink.Unity2NativeEvent(command);
			QUALARO_LinkObject _obj = QUALARO_LinkObject.Create(_result);
		}

		protected void _RequestPermissionCallback(QUALARO_LinkObject param)
		{
			// The reply must echo the permission as an integer, which is passed back so the caller
			// can tell which request was answered.
			int permission = (int)param["permission"];
			int grant = 0;
			if (param.isSuccess) {
				// Grant defaults to -1 (denied) on error or when "grant" is absent.
				grant = param.Keys.Contains("grant") ? (int)param["grant"] : -1;
			} else {
				grant = -1;
			}
			if (_requestPermissionCallback != null) {
				// Cleared before the call, so a repeated reply does not fire the callback twice and
				// a request made from the callback keeps its own.
				RequestPermissionCallback callback = _requestPermissionCallback;
				_requestPermissionCallback = null;
				callback(permission, grant);
			}
		}
	}
}
