using System.Collections.Generic;
using LitJson;

namespace App.Common.Data
{
	/// <summary>The characters of the players the friend replies name (friend_character_info, rows with user_id).</summary>
	public partial class UserData
	{
		private Dictionary<string, CharacterInfo> _friendCharacterInfos = new Dictionary<string, CharacterInfo>();

		public void SetFriendCharacterInfosFromJson(JsonData data)
		{
			for (int i = 0; i < data.Count; i++)
			{
				CharacterInfo info = new CharacterInfo();
				info.SetData(data[i]);
				_friendCharacterInfos[AppData.Int(data[i], "user_id") + "-" + info.characterId] = info;
			}
		}

		/// <summary>That friend's character, or an info whose characterId is -1.</summary>
		public CharacterInfo GetFriendCharacterInfoFromId(int friendUserId, int characterId)
		{
			CharacterInfo info;
			return _friendCharacterInfos.TryGetValue(friendUserId + "-" + characterId, out info) ? info : new CharacterInfo();
		}
	}
}
