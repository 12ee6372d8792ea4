using LitJson;

namespace App.Common.Data
{
	/// <summary>A friend row (server friend_info): userId asked friendUserId; sendLife1 / sendLife2 are the last hearts each side sent.</summary>
	public class FriendInfo
	{
		public int userId;
		public int friendUserId;
		/// <summary>Seen from the player: 1 friends, 2 request sent, 3 request received.</summary>
		public int kind;
		public string sendLife1;
		public string sendLife2;

		/// <summary>The other player's id.</summary>
		public int otherUserId {
			get { return userId == AppSettings.userId ? friendUserId : userId; }
		}

		public void SetData(JsonData data)
		{
			userId = AppData.Int(data, "user_id");
			friendUserId = AppData.Int(data, "friend_user_id");
			kind = AppData.Int(data, "kind");
			sendLife1 = AppData.Str(data, "send_life1");
			sendLife2 = AppData.Str(data, "send_life2");
		}
	}
}
