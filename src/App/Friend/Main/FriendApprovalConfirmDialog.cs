using UnityEngine;
using Qualaro.Unity.Display.Window;
using App.Common.Global;
using App.Friend.List;

namespace App.Friend.Main {
	/// <summary>Asks whether to approve or refuse one request; on close the choice goes back: 3 approve, 4 refuse, 0 neither.</summary>
	public class FriendApprovalConfirmDialog : QUALARO_Dialog {
		[SerializeField] private FriendShortItem _friend;
		private FriendApprovalDialog _parent;
		private int _selected;

		public void Init(FriendApprovalDialog parent, int friendUserId) {
			_parent = parent;
			_selected = 0;
			_friend.SetFriendUserId(friendUserId);
		}

		public override void OnTap(GameObject target) {
			AppTouch.instance.DisabledTouch(0.5f);
			_selected = target.name == "BtnApproval" ? 3 : target.name == "BtnRefuse" ? 4 : 0;
			Close();
		}

		protected override void _OnClosed() {
			_parent.RetFriendApplovalDialog(_selected);
			base._OnClosed();
		}
	}
}
