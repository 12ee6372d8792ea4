using System;
using UnityEngine;
using Qualaro.Unity.Utils;
using App.Common.Data;
using App.Common.Display.Character;

namespace App.Friend.List {
	/// <summary>One player's line (the nickname, the leading character and its stars); as a list row a tap calls back with the player's id.</summary>
	public class FriendShortItem : MonoBehaviour {
		[SerializeField] private UILabel _lblName;
		[SerializeField] private CharacterThumbnail _thumbnail;
		private int _friendUserId;
		private Action<int> _onTap;

		public void SetFriendUserId(int friendUserId) {
			_friendUserId = friendUserId;
			UserInfo info = AppData.userData.GetFriendInfoFromId(friendUserId);
			_lblName.text = info != null ? info.nickname : string.Empty;
			if (ShowLeader(_thumbnail, friendUserId).opened) {
				_thumbnail.isRare(true, friendUserId);
			}
		}

		/// <summary>The player's leading character, as that player holds it, on the thumbnail (hidden when none is held).</summary>
		public static CharacterInfo ShowLeader(CharacterThumbnail thumbnail, int friendUserId) {
			UserInfo info = AppData.userData.GetFriendInfoFromId(friendUserId);
			CharacterInfo leader = AppData.userData.GetFriendCharacterInfoFromId(friendUserId, info != null ? info.characterId : 0);
			thumbnail.gameObject.SetActive(leader.opened);
			if (leader.opened) {
				thumbnail.Init();
				thumbnail.SetOpenImage(leader.characterId, leader.evolution);
			}
			return leader;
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
