/*
 * Sends share requests to native code and reports the outcome through one callback stored under
 * the SHARE command. ShareTo stores the callback, then either posts the request to native code or,
 * when the network is unreachable, builds an error reply itself. Both kinds of reply reach the
 * callback through RecieveMessage.
 */
using Qualaro.Unity.Native.Object;
using Qualaro.Unity.Utils;

namespace Qualaro.Unity.Native.Module
{
	public class QUALARO_SocialModule : QUALARO_LinkModule
	{
		public const string MOD_NAME = "SOCIAL";

		public const string CMD_SHARE = "SHARE";


		public QUALARO_SocialModule() : base(MOD_NAME)
		{
		}

		public override string SendMessage(QUALARO_LinkObject param)
		{
			return string.Empty;
		}

		public override string RecieveMessage(QUALARO_LinkObject param)
		{
			switch (param.commandName) {
				case CMD_SHARE:
					_ShareCallback(param);
					break;
			}
			return string.Empty;
		}

		public enum Service {
			ALL = 0,
			TWITTER = 1
		}

		/// <summary>
		/// Share always targets Service.ALL and, like ShareTo, returns true whether or not the
		/// share succeeds.
		/// </summary>
		public bool Share(string message, string url = null, string textureUrl = null, QUALARO_NativeEventDelegate callback = null) {
			ShareTo(Service.ALL, message, url, textureUrl, callback);
			return true;
		}

		public bool ShareTo(Service type, string message, string url = null, string textureUrl = null, QUALARO_NativeEventDelegate callback = null) {
			_AddCallback(CMD_SHARE, callback);
			// When offline, a reply with result ERROR and reason NETWORK_NOT_REACHABLE is
			// delivered after 0.5 seconds, and native code is never contacted.
			if (QualaroUnity.netReachable) {
				var json = QUALARO_LinkObject.Create(MOD_NAME, CMD_SHARE);
				json.AddData("type", ((int)type).ToString());
				json.AddData("message", message);
				json.AddData("url", string.IsNullOrEmpty(url) ? string.Empty : url); 
				json.AddData("textureUrl", string.IsNullOrEmpty(textureUrl) ? string.Empty : textureUrl);
				string result = QUALARO_NativeLink.Unity2NativeEvent(json);
				var obj = QUALARO_LinkObject.Create(result);
				if (obj.isEditor) {
					QUALARO_Action.CallWaitForSeconds(0.5f, () => {
						RecieveMessage(obj);
					} );
				}
			} else {
				QUALARO_Action.CallWaitForSeconds(0.5f, () => {
					QUALARO_LinkObject obj = QUALARO_LinkObject.Create(QUALARO_LinkObject.CreateNoneResultJson(MOD_NAME, CMD_SHARE, true));
					obj.result = QUALARO_LinkObject.ERROR;
					obj.reason = "NETWORK_NOT_REACHABLE";
					RecieveMessage(obj);
				} );
			}
			return true;
		}

		private void _ShareCallback(QUALARO_LinkObject param) {
			_Notify(CMD_SHARE, param);
		}
	}
}
