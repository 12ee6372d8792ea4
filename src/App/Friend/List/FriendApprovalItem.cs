using UnityEngine;
using App.Common.Data;
using App.Common.Display.Character;
using App.Friend.Main;

namespace App.Friend.List {
	/// <summary>A row of the approval list: the requester's nickname, leading character and its stars; a tap opens the approve/refuse confirm.</summary>
	public class FriendApprovalItem : MonoBehaviour {
		[SerializeField] private UILabel _lblName;
		[SerializeField] private CharacterThumbnail _thumbnail;
		private int _userId;

		/// <summary>type 1: a request waiting for approval; index counts the rows from 1.</summary>
		public void SetFriendUserId(int type, int userId, int index) {
			_userId = userId;
			_lblName.text = AppData.userData.GetFriendInfoFromId(userId).nickname;
			CharacterInfo leader = FriendShortItem.ShowLeader(_thumbnail, userId);
			if (leader.opened) {
				_thumbnail.isRare2(true, leader);
			}
		}

		private void OnClick() {
			GetComponentInParent<FriendApprovalDialog>().OnTapFriendApprovalItem(gameObject, _userId);
		}
	}
}
