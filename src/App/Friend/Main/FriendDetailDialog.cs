/*
 * Detail dialog for one friend: it shows the friend's card and enables the heart button only when
 * the stored life send date allows it. On close it reports the tapped button to FriendMainView
 * through RetFriendDetailDialog, with 1 for remove, 2 for heart and 0 for close, together with the
 * friend's user id.
 */
using System;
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
using App.Common.Data;
using Qualaro.Utils;

namespace App.Friend.Main
{
	public class FriendDetailDialog : QUALARO_Dialog
    {
		// -------------------------------------------------------------------
		// serialize

		[SerializeField]
		private FriendShortItem _friend;
            
        // -------------------------------------------------------------------
		// private
		private FriendMainView _parent;
        private int _friendUserId;
        private int _selectedData;

        [SerializeField]
        private UniSwfButton _sprLife;
        private bool _sendHeart = false;

        // -------------------------------------------------------------------
		// method
        public void Init(FriendMainView parent, int friendUserId)
		{
			SetNotChangePosition(false);
			_parent = parent;
            _friendUserId = friendUserId;
            _friend.SetFriendUserId(friendUserId);

            ActiveLife();
		}

		#region OnTap event

		public override void OnTap(GameObject target)
		{
			AppTouch.instance.DisabledTouch(0.5f);

			switch( target.name )
			{
            case "BtnRemove":
                _selectedData = 1;
                Close();
                break;
            case "BtnHeart":
                _selectedData = 2;
                Close();
                break;
            case "BtnClose":
                _selectedData = 0;
                Close();
                break;
			}
		}
		#endregion

        /// <summary>
        /// Chooses the send date to check by the side of the record the friend is on: sendLife2
        /// when the record's userId is the friend, otherwise sendLife1. Only a result of 1 from the
        /// date-only comparison of now with that date enables the heart button, and any other
        /// result disables it. Without a record the method returns early and the button keeps its
        /// current state.
        /// </summary>
        public void ActiveLife()
        {
            DateTime today = QualaroUnity.nowTime;
            DateTime sendDate;
            FriendInfo friend = AppData.userData.GetMyFriendInfoFromFriendUserId(_friendUserId);
            if (friend == null)
            {
                return;
            }

            if (friend.userId == _friendUserId)
            {
                sendDate = QUALARO_DateUtil.DateStringToDateTime(friend.sendLife2);
            }
            else
            {
                sendDate = QUALARO_DateUtil.DateStringToDateTime(friend.sendLife1);
            }

            int compare = QUALARO_DateUtil.CompareWithIgnoreTime(today, sendDate);
            if (compare == 1)
            {
                _sendHeart = true;
                _sprLife.Disabled(false);
            }
            else
            {
                _sendHeart = false;
                _sprLife.Disabled(true);
            }
        }

		protected override void _OnClosed()
		{
            // Runs after every close, so a close without a button tap reports the last stored
            // choice, which is 0 on a new instance.
            _parent.RetFriendDetailDialog(_selectedData, _friendUserId);
			base._OnClosed ();
		}
	}
}
