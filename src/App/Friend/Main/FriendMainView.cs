using UnityEngine;
using Qualaro.Unity.Base;
using Qualaro.Unity.Display.Window;
using Qualaro.Unity.Utils;
using App.Common.Base;
using App.Common.Data;
using App.Common.Global;
using App.Common.Utils;
using App.Friend.List;

namespace App.Friend.Main {
	/// <summary>
	/// The friend screen: the friends (a tap opens the friend's detail), the approval button with the number of
	/// requests waiting, and the button to the requests sent. Its dialogs open from Prefabs/Friend in the window parent.
	/// </summary>
	public class FriendMainView : QUALARO_SceneView {
		[SerializeField] private GameObject _approvalMark;
		[SerializeField] private UILabel _lblApprovalMark;
		[SerializeField] private Transform _friendList;

		public static T Open<T>(string prefab) where T : Component {
			return QUALARO_Resourcse.InstantiateObject("Prefabs/Friend/" + prefab, QUALARO_Window.windowParent).GetComponent<T>();
		}

		public override void Init(QUALARO_Scene scene) {
			base.Init(scene);
			API.GetFriendList((result, target) => {
				SetFriendApprovalMark();
				SetFriendListClear();
				SetFriendListApproval();
				GetScene<MtScene>().GetHeaderFooter.SetLatestIconFriend(LatestInformation.NeedsDisplayFooterFriend());
			}, 0);
		}

		/// <summary>The mark on the approval button: the number of requests waiting, hidden at none.</summary>
		public void SetFriendApprovalMark() {
			int count = AppData.userData.GetMyFriendInfoBySort(3, 2).Count;
			_approvalMark.SetActive(count > 0);
			_lblApprovalMark.text = count.ToString();
		}

		public void SetFriendListClear() {
			foreach (Transform row in _friendList) {
				Destroy(row.gameObject);
			}
		}

		/// <summary>One row per friend (Friend&lt;id&gt;), in the server's order.</summary>
		public void SetFriendListApproval() {
			foreach (FriendInfo friend in AppData.userData.GetMyFriendInfoBySort(1, 2)) {
				FriendShortItem.Add(_friendList, friend.otherUserId, _OpenDetail);
			}
		}

		public override void OnTap(GameObject target) {
			switch (target.name) {
			case "BtnApproval":
				FriendApprovalDialog approval = Open<FriendApprovalDialog>("FriendApprovalDialog");
				// its close button locks touch until the dialog has closed
				approval.windowDelegate = (type, window) => {
					if (type == QUALARO_Window.EVT_CLOSED) {
						QUALARO_TouchInterceptor.Unlock();
					}
				};
				approval.Init(this);
				break;
			case "BtnRequest":
				FriendRequestDialog request = Open<FriendRequestDialog>("FriendRequestDialog");
				request.Init();
				request.ShowDefault();
				break;
			}
		}

		private void _OpenDetail(int friendUserId) {
			FriendDetailDialog detail = Open<FriendDetailDialog>("FriendDetailDialog");
			detail.Init(this, friendUserId);
			detail.ShowDefault();
		}

		/// <summary>The detail dialog's choice: 1 ends the friendship, 2 sends a heart (once a day), 0 nothing.</summary>
		public void RetFriendDetailDialog(int selected, int friendUserId) {
			if (selected != 1 && selected != 2) {
				return;
			}
			string nickname = AppData.userData.GetFriendInfoFromId(friendUserId).nickname;
			API.ExecFriendCommand((result, target) => {
				if (result != API.Result.SUCCESS) {
					return;
				}
				SetFriendListClear();
				SetFriendListApproval();
				QUALARO_Dialog.ShowWithDefault(QUALARO_Dialog.PREFAB_S_OK,
					selected == 1 ? "フレンド解除" : "ハート送信",
					nickname + (selected == 1 ? "さんとの\nフレンドを解除しました。" : "さんに\nハートを送りました。"), null);
			}, friendUserId, selected == 1 ? 5 : 2);
		}
	}
}
