using System.Collections.Generic;
using LitJson;

namespace App.Common.Data
{
	/// <summary>The player's friend rows and the profiles of the players they name, from the friend API replies.</summary>
	public partial class UserData
	{
		private List<FriendInfo> _friendInfos = new List<FriendInfo>();
		private Dictionary<int, UserInfo> _friendUserInfos = new Dictionary<int, UserInfo>();

		/// <summary>The reply's rows replace the held rows of that kind (0 = all); its profiles are added.</summary>
		public void SetFriendInfosFromJson(JsonData data, int kind)
		{
			_friendInfos.RemoveAll(f => kind == 0 || f.kind == kind);
			JsonData rows = data["friend_info"];
			for (int i = 0; i < rows.Count; i++)
			{
				FriendInfo info = new FriendInfo();
				info.SetData(rows[i]);
				_friendInfos.Add(info);
			}
			SetFriendUserInfosFromJson(data["friend_user_info"]);
			SetFriendCharacterInfosFromJson(data["friend_character_info"]);
		}

		public void SetFriendUserInfosFromJson(JsonData data)
		{
			for (int i = 0; i < data.Count; i++)
			{
				UserInfo info = new UserInfo();
				info.SetData(data[i]);
				_friendUserInfos[info.userId] = info;
			}
		}

		/// <summary>
		/// The rows of kind (1 friends, 2 requests sent, 3 requests received). They are held in the server's order, the
		/// order they were made, which is sort 2 (FRIEND_TAB.DATE, oldest first).
		/// </summary>
		public List<FriendInfo> GetMyFriendInfoBySort(int kind, int sort)
		{
			return _friendInfos.FindAll(f => f.kind == kind);
		}

		/// <summary>The row with that player, or null.</summary>
		public FriendInfo GetMyFriendInfoFromFriendUserId(int friendUserId)
		{
			return _friendInfos.Find(f => f.otherUserId == friendUserId);
		}

		/// <summary>That player's profile, or null when no reply named them.</summary>
		public UserInfo GetFriendInfoFromId(int userId)
		{
			UserInfo info;
			return _friendUserInfos.TryGetValue(userId, out info) ? info : null;
		}
	}
}
