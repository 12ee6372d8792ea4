using System.Collections.Generic;
using LitJson;

using App.Common.Data;

namespace App.Common.Global
{
public partial class API {

	/// <summary>
	/// Takes over the account of another device by its user id and take-over password: exec 0 only
	/// checks them (its nickname is kept in AppSettings), 1 moves the account to this device.
	/// </summary>
	public static void ExecTakeover( ResponseCallback callback, int takeOverUserId, string password, int exec )
	{
		Dictionary<string, string> parameters = new Dictionary<string, string>() {
			{ "take_over_user_id", takeOverUserId.ToString() },
			{ "password", password },
			{ "exec", exec.ToString() }
		};

		_Send("account", "execTakeover", parameters, callback, delegate(JsonData jsonData) {
			AppSettings.takeOverUserId = takeOverUserId;
			AppSettings.takeOverNickName = AppData.Str(jsonData["user_info"], "nickname");
			if(exec == 1)
			{
				AppSettings.userId = takeOverUserId;
				AppSettings.takeOverNum = AppData.Int(jsonData, "user_seq");
			}
		}, () => ExecTakeover(callback, takeOverUserId, password, exec));
	}
}

}
