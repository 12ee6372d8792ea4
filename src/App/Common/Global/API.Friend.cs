using System.Collections.Generic;
using LitJson;

using App.Common.Data;

namespace App.Common.Global
{
public partial class API {

	#region <フレンド>------------------------------

	/// <summary>The friend rows of kind (1 friends, 2 requests sent, 3 requests received, 0 all) with the other players' profiles.</summary>
	public static void GetFriendList( ResponseCallback callback, int kind )
	{
		Dictionary<string, string> parameters = new Dictionary<string, string>() {
			{ "kind", kind.ToString() }
		};

		_Send("friend", "getFriendList", parameters, callback, delegate(JsonData jsonData) {
			AppData.userData.SetFriendInfosFromJson(jsonData, kind);
		}, () => GetFriendList(callback, kind));
	}

	/// <summary>The player with that friend code; the reply's search_user_info holds the profile.</summary>
	public static void SearchFriend( ResponseCallback callback, string friendCode )
	{
		Dictionary<string, string> parameters = new Dictionary<string, string>() {
			{ "friend_code", friendCode }
		};

		_Send("friend", "searchFriend", parameters, callback, delegate(JsonData jsonData) {
			AppData.userData.SetFriendUserInfosFromJson(jsonData["search_user_info"]);
		}, () => SearchFriend(callback, friendCode));
	}

	/// <summary>command 1 sends a request, 2 a heart (once a day), 3 approves, 4 refuses, 5 cancels or unfriends; the reply holds every friend row.</summary>
	public static void ExecFriendCommand( ResponseCallback callback, int friendUserId, int command )
	{
		Dictionary<string, string> parameters = new Dictionary<string, string>() {
			{ "friend_user_id", friendUserId.ToString() },
			{ "friend_command", command.ToString() }
		};

		_Send("friend", "execFriendCommand", parameters, callback, delegate(JsonData jsonData) {
			AppData.userData.SetFriendInfosFromJson(jsonData, 0);
		}, () => ExecFriendCommand(callback, friendUserId, command));
	}

	#endregion
}

}
