/*
 * Keeps the player's own profile: null until the first reply arrives, then one object updated in
 * place.
 */
using LitJson;

namespace App.Common.Data
{
	/// <summary>The player's own profile.</summary>
	public partial class UserData
	{
		private UserInfo _myInfo;

		public UserInfo GetMyInfo()
		{
			return _myInfo;
		}

		public void SetMyUserInfoFromJson(JsonData data)
		{
			if (_myInfo == null)
				_myInfo = new UserInfo();
			_myInfo.SetData(data);
		}
	}
}
