using System;
using UnityEngine;
using Qualaro.Unity.Utils;
using App.Common.Data;

namespace App.Friend.List {
	/// <summary>One player's line (the nickname); as a list row a tap calls back with the player's id.</summary>
	public class FriendShortItem : MonoBehaviour {
		[SerializeField] private UILabel _lblName;
		private int _friendUserId;
		private Action<int> _onTap;

		public void SetFriendUserId(int friendUserId) {
			_friendUserId = friendUserId;
			UserInfo info = AppData.userData.GetFriendInfoFromId(friendUserId);
			_lblName.text = info != null ? info.nickname : string.Empty;
		}

		/// <summary>A new row named Friend&lt;id&gt; under list.</summary>
		public static void Add(Transform list, int friendUserId, Action<int> onTap) {
			FriendShortItem item = QUALARO_Resourcse.InstantiateObject("Prefabs/Friend/FriendShortItem", list).GetComponent<FriendShortItem>();
			item.gameObject.name = "Friend" + friendUserId;
			item._onTap = onTap;
			item.SetFriendUserId(friendUserId);
		}

		private void OnClick() {
			if (_onTap != null) {
				_onTap(_friendUserId);
			}
		}
	}
}
