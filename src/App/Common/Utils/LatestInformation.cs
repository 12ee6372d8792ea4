using System.Collections.Generic;
using App.Common.Data;

namespace App.Common.Utils
{
	/// <summary>The "new" badges, from what the player has already seen (kept in PlayerPrefs).</summary>
	public static partial class LatestInformation
	{
		private const string KEY_FOOTER_FRIEND = "LatestFooterFriend";

		/// <summary>True while a received friend request is one the player has not seen in the approval list.</summary>
		public static bool NeedsDisplayFooterFriend()
		{
			List<int> seen = AppData.Load<List<int>>(KEY_FOOTER_FRIEND) ?? new List<int>();
			return AppData.userData.GetMyFriendInfoBySort(3, 2).Exists(f => !seen.Contains(f.userId));
		}

		/// <summary>seen (the approval list opened): every received request is now seen; else the seen ones no longer pending are dropped.</summary>
		public static void UpdateFooterFriendDate(bool seen)
		{
			List<int> pending = AppData.userData.GetMyFriendInfoBySort(3, 2).ConvertAll(f => f.userId);
			if (!seen)
				pending = (AppData.Load<List<int>>(KEY_FOOTER_FRIEND) ?? new List<int>()).FindAll(pending.Contains);
			AppData.Save(KEY_FOOTER_FRIEND, pending);
		}
	}
}
