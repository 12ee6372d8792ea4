/*
 * Shows the requests the player has sent, fetched from the server, as FriendShortItem rows.
 * Tapping a row stores that user and opens FriendCancelConfirmDialog, whose choice comes back
 * through RetFriendCancelDialog; a confirmed cancel sends command 5 and rebuilds the list on
 * success.
 */
using System.Collections.Generic;
using UnityEngine;
using Qualaro.Unity.Display.Window;
using App.Common.Data;
using App.Common.Global;
using App.Friend.List;

namespace App.Friend.Main {
	/// <summary>The requests the player has sent; a tap on one asks whether to cancel it.</summary>
	public class FriendRequestDialog : QUALARO_Dialog {
		[SerializeField] private Transform _friendList;
		[SerializeField] private UILabel _lblNoFriend;
		/// <summary>
		/// The row last tapped, which RetFriendCancelDialog cancels, so _OpenCancelConfirm sets it
		/// before the confirm opens.
		/// </summary>
		private int _friendUserId;

		public void Init() {
			API.GetFriendList((result, target) => _SetList(), 2);
		}

		private void _SetList() {
			foreach (Transform row in _friendList) {
				Destroy(row.gameObject);
			}
			List<FriendInfo> sent = AppData.userData.GetMyFriendInfoBySort(2, 2);
			foreach (FriendInfo friend in sent) {
				FriendShortItem.Add(_friendList, friend.otherUserId, _OpenCancelConfirm);
			}
			// The empty-list label shows only when no request is pending.
			_lblNoFriend.gameObject.SetActive(sent.Count == 0);
		}

		private void _OpenCancelConfirm(int friendUserId) {
			_friendUserId = friendUserId;
			FriendCancelConfirmDialog confirm = FriendMainView.Open<FriendCancelConfirmDialog>("FriendCancelConfirmDialog");
			confirm.Init(this, friendUserId);
			confirm.ShowDefault();
		}

		/// <summary>The cancel confirm's choice: 1 cancels the request on the server, 0 keeps it.</summary>
		public void RetFriendCancelDialog(int selected) {
			if (selected != 1) {
				return;
			}
			API.ExecFriendCommand((result, target) => {
				// On failure the list is left as it was.
				if (result == API.Result.SUCCESS) {
					_SetList();
				}
			}, _friendUserId, 5);
		}
	}
}
