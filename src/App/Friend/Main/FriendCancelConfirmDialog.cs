/*
 * Confirmation dialog for one friend's user id, shown with that friend's short card. It reports 1
 * for the OK button and 0 for the close button to the FriendRequestDialog that opened it, through
 * RetFriendCancelDialog once the window closes.
 */
using Qualaro;
using Qualaro.Unity;
using Qualaro.Unity.Display.Window;
using Qualaro.Unity.Utils;
using App.Friend.List;
using App.Common.Dialog;
using App.Common.Global;
using App.Common.Display.Controls;
using DG.Tweening;
using UnityEngine;
using Qualaro.Unity.Display.Event;
using Qualaro.Unity.Display.Util;
using Qualaro.Unity.Display;

namespace App.Friend.Main
{
	public class FriendCancelConfirmDialog : QUALARO_Dialog
    {
		// -------------------------------------------------------------------
		// serialize

		[SerializeField]
		private FriendShortItem _friend;
            
        // -------------------------------------------------------------------
		// private
		private FriendRequestDialog _parent;
        private int _friendUserId;
		private int _selectedData;

        // -------------------------------------------------------------------
		// method
        public void Init(FriendRequestDialog parent, int friendUserId)
		{
			_parent = parent;
            _friendUserId = friendUserId;
			_friend.SetFriendUserId(friendUserId);
			
			SetNotChangePosition(false);
		}
		
		#region OnTap event

		public override void OnTap(GameObject target)
		{
			AppTouch.instance.DisabledTouch(0.5f);

			switch( target.name )
			{
			case "BtnOK":
				_selectedData = 1;
				Close();
				break;
			case "BtnClose":
				_selectedData = 0;
				Close();
				break;
			}
		}
		#endregion
            
        protected override void _OnClosed()
		{
			// The result goes to the parent after every close; if the window closed without a
			// button tap, the last stored value is sent, which is 0 on a new instance.
			_parent.RetFriendCancelDialog(_selectedData);
			base._OnClosed ();
		}
	}
}
