/*
 * Shows the pending friend requests in a pooled, paged list and lets the user approve or refuse
 * each one. Init resets the paging state and asks the server for the friend list. Its callback
 * locks touch, builds the first page through the SetFriendList coroutine, and shows the window 0.3
 * seconds later in SetWindow, which unlocks touch again. Moving the slider near its end loads the
 * next ten entries into the same pool of rows. Tapping a row opens the confirm dialog, and
 * RetFriendApplovalDialog takes the choice, sends the server command and, after success, rebuilds
 * the list from the first page once the result dialog closes.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Qualaro;
using Qualaro.Unity;
using Qualaro.Unity.Asset;
using Qualaro.Unity.Display.Window;
using Qualaro.Unity.Net;
using Qualaro.Unity.Utils;
using App.Common.Data;
using App.Common.Dialog;
using App.Friend.List;
using App.Common.Global;
using DG.Tweening;
using UnityEngine;
using Qualaro.Utils;
using App.Common.Utils;
using App.Common.Base;

namespace App.Friend.Main
{
	public class FriendApprovalDialog : QUALARO_Dialog
    {
        // -------------------------------------------------------------------
        // public
        protected List<FriendApprovalItem> _listItems = new List<FriendApprovalItem>();
		
		// -------------------------------------------------------------------
        // serialize
		[SerializeField] private FriendApprovalItem    	_originalListItem;
		[SerializeField] private GameObject         	_friendItems;
		[SerializeField] private GameObject         	_friendList;
		[SerializeField] private UIGrid              	_friendGrid;
		[SerializeField] private FriendApprovalConfirmDialog _friendApprovalConfirmDialog;
		[SerializeField] private GameObject				_dragObject;
		[SerializeField] private UIPanel				_uiPanel;
        [SerializeField]
        private UIDragScrollView _dragScrollView;
        [SerializeField]
        private UILabel _lblApproval;
        [SerializeField]
        private UILabel _lblNoFriend;
        
        // -------------------------------------------------------------------
		// private
        private int _selectedFriendUserId = -1;
        private FriendMainView _parent;
		private GameObject _selectedItem;
		private Vector3 _gridPos;
		private Action _closedExecuteFunc;
        private LoadingSpinner _spinner;
        /// <summary>
        /// Set when the slider asks for a page, so that further slider events are ignored until
        /// SetFriendList clears it.
        /// </summary>
        private bool _lockList;
        /// <summary>
        /// Index into friendInfo where the next page starts; it grows by 10 per SetFriendList call,
        /// giving 0, 10, 20 and so on.
        /// </summary>
        private int _listStartNum;
        /// <summary>
        /// Number of rows already placed, which is where the next page continues in _listItems; it
        /// can be lower than _listStartNum because the user's own entry takes no row.
        /// </summary>
        private int _listCount;
        /// <summary>
        /// Snapshot of the pending requests taken on the first page load; null makes the next
        /// SetFriendList read it again, so every reset path clears it together with the paging
        /// counters.
        /// </summary>
        private List<FriendInfo> friendInfo;

        // -------------------------------------------------------------------
		// method
        public void Init(FriendMainView parent)
		{
            _gridPos = new Vector3(0, -70, 0);
			_dragObject.SetActive(false);
            _parent = parent;
            _listStartNum = 0;
            _listCount = 0;
            _lockList = false;
            _dragScrollView.scrollView.SetDragAmount(0, 0, false);
            _friendGrid.enabled = true;
            friendInfo = null;

            // Data comes from the server before anything is drawn; the window itself appears only
            // in SetWindow.
            InitAft();
		}

        private void InitAft()
        {
            API.GetFriendList((r, t) =>
            {
                // Touch stays locked from here until SetWindow runs, so nothing can be tapped
                // while the first page is built and the window is still hidden.
                QUALARO_TouchInterceptor.Lock();

                // Same reset as in Init, so the first page is drawn from index 0 with a snapshot
                // of the freshly fetched data.
                _listStartNum = 0;
                _listCount = 0;
                _lockList = false;
                _dragScrollView.scrollView.SetDragAmount(0, 0, false);
                _friendGrid.enabled = true;
                friendInfo = null;

                StartCoroutine(SetFriendList());

                // SetWindow is called by name through Invoke, so renaming that method stops the
                // delayed show and leaves touch locked.
                Invoke("SetWindow", 0.3f);
            }, 3);
        }

        private void SetWindow()
        {
            ShowDefault();

            QUALARO_TouchInterceptor.Unlock();
        }

        #region Animation

		private void _ScaleContent(int value)
		{
		}

		public override void ShowDefault ()
		{
			_ScaleContent(0);
			base.ShowDefault ();
		}
		
		public override void CloseDefault ()
		{
            // The parent's approval mark and the footer friend icon are refreshed before closing,
            // so they reflect approvals or refusals made here.
            _parent.SetFriendApprovalMark();
            _parent.GetScene<MtScene>().GetHeaderFooter.SetLatestIconFriend(LatestInformation.NeedsDisplayFooterFriend());
			_ScaleContent(0);
			base.CloseDefault ();
		}

        protected override void _OnOpened()
        {
            // The footer friend date is updated with true on opening; after an approval the same
            // call is made with false.
            LatestInformation.UpdateFooterFriendDate(true);
            base._OnOpened();
        }

		protected override void _OnClosed()
		{
			// The close callback runs once and is then cleared, so a later close does not run it
			// again.
			if (_closedExecuteFunc != null)
			{
				_closedExecuteFunc();
				_closedExecuteFunc = null;
			}
            // Paging state is reset on close so the next opening starts from the first page with
            // fresh data.
            _listStartNum = 0;
            _listCount = 0;
            _lockList = false;
            _dragScrollView.scrollView.SetDragAmount(0, 0, false);
            _friendGrid.enabled = true;
            friendInfo = null;
			base._OnClosed();
		}

        #endregion
		
		#region Genarate

        /// <summary>
        /// Builds one page of up to ten entries from _listStartNum, reusing or fetching row
        /// objects, then hides rows past the data, toggles the empty label and moves the page start
        /// on. All of it runs before the single yield, so the page is complete in the same frame
        /// StartCoroutine is called.
        /// </summary>
        private IEnumerator SetFriendList()
		{
            // 承認待ち件数をセット
            _lblApproval.text = string.Format("承認待ちのフレンド {0}", AppData.userData.GetMyFriendInfoBySort(3, 2).Count);

            // The spinner is created once; later pages only show it again and close it at the end.
            if (_spinner == null) {
                _spinner = LoadingSpinner.Open(null, null, 0);
            }
            else
            {
                _spinner.ShowSpinner();
            }

            // The snapshot is read only on the first page after a reset, so later pages index into
            // the same list.
            if (friendInfo == null)
            {
                friendInfo = AppData.userData.GetMyFriendInfoBySort(3, 2);
            }

            int j = _listCount;
            int i = _listStartNum;
            // Takes up to ten entries; an entry with the user's own id is skipped without using a
            // row, so a page can place fewer than ten. Example: with 23 entries and none skipped,
            // the first call places rows 0 to 9 and the second rows 10 to 19.
            for (; i < _listStartNum + 10; i++)
			{
                if (i >= friendInfo.Count)
                {
                    break;
                }

                if(friendInfo[i].userId == AppSettings.userId)
                {
                    continue;
                }

                FriendApprovalItem listItem = null;
                // With no pooled row at index j, the row is taken by name from the children of
                // _friendItems (j = 5 gives FriendApprovalItem05), moved under the grid and added
                // to the pool; a child must exist for every row index used.
                if (j >= _listItems.Count)
                {
                    GameObject item = _friendItems.transform.Find(string.Format("FriendApprovalItem{0:D2}", j)).gameObject;
                    QUALARO_GOUtil.AddChild(_friendGrid.transform, item.transform);
                    listItem = item.GetComponent<FriendApprovalItem>();
                    _listItems.Add(listItem);
                }
                else
                {
                    listItem = _listItems[j];
                }
                listItem.gameObject.SetActive(true);
				// Rows are 135 units apart going down, so row 2 sits at y = -270.
				listItem.transform.localPosition = new Vector2(0, (-135 * j));

                UserInfo info = AppData.userData.GetFriendInfoFromId(friendInfo[i].userId);
				// The number passed is the 1-based position in the data, not the row index.
				listItem.SetFriendUserId(1, friendInfo[i].userId, (i + 1));

                j++;
			}
            // Stored before the counting loop below, so the next page continues right after the
            // last placed row.
            _listCount = j;


            // The drag area is active only when more than three rows have been placed.
            _dragScrollView.gameObject.SetActive(j > 3);



            // Walks the remaining entries without drawing them: j ends as a count of all rows, so
            // pooled rows at those positions are hidden and the empty label stays hidden while any
            // entry remains. Example: 23 entries, the first page leaves j = 10, this loop brings
            // it to 23 and hides any pooled rows 10 to 22.
            for (; i < friendInfo.Count; i++)
            {
                if(friendInfo[i].friendUserId == AppSettings.userId)
                {
                    continue;
                }
                if (j < _listItems.Count)
                {
                    _listItems[j].gameObject.SetActive(false);
                }
                j++;
            }

            if (j <= 0)
            {
                _lblNoFriend.gameObject.SetActive(true);
            }
            else
            {
                _lblNoFriend.gameObject.SetActive(false);
            }

            // Pooled rows past the counted total, left over from a longer earlier list, are
            // hidden.
            while (j < _listItems.Count)
            {
                _listItems[j].gameObject.SetActive(false);
                j++;
            }


            // Only the first page scrolls back to the top; later pages keep the current scroll
            // position.
            if (_listStartNum == 0)
            {
                _dragScrollView.scrollView.SetDragAmount(0, 0, false);
            }
            
            _friendGrid.enabled = true;
            _ScaleContent(1);
            _spinner.CloseSpinner();
            // Clears the guard set by OnValueChangeList so the next slider event can load another
            // page.
            _lockList = false;

            // The next page starts ten entries further on, counting skipped own entries too.
            _listStartNum += 10;
            yield return null;
                
			
		}
		
		#endregion
		
		#region OnTap event
		
		public override void OnTap(GameObject target)
		{
            // Each tap disables touch for half a second before the button is handled.
            AppTouch.instance.DisabledTouch(0.5f);
			base.OnTap( target );

			switch( target.name ){
			case "BtnClose":
                QUALARO_TouchInterceptor.Lock();
                _friendGrid.enabled = true;
				CloseDefault ();
				break;
			}
		}

        /// <summary>
        /// Called by a row with its object and friend user id; the pair is kept so that choice 99
        /// can reopen the same confirmation.
        /// </summary>
        public void OnTapFriendApprovalItem(GameObject go, int friendUserId)
        {
            _selectedItem = go;
            _selectedFriendUserId = friendUserId;

            _FriendApprovalInternal();
		}

        private void _FriendApprovalInternal()
        {
            GameObject friendApprovalConfirmDialog = _friendApprovalConfirmDialog.gameObject;
            friendApprovalConfirmDialog.SetActive(true);

            FriendApprovalConfirmDialog confirm = friendApprovalConfirmDialog.GetComponent<FriendApprovalConfirmDialog>();
            confirm.Init(this, _selectedFriendUserId);
            confirm.ShowDefault();
			_dragObject.SetActive(false);
		}

        /// <summary>
        /// Handles the confirm dialog's choice: 3 approves and 4 refuses the selected request
        /// through ExecFriendCommand, using that same number as the command; 99 reopens the confirm
        /// dialog for the same row; any other value does nothing.
        /// </summary>
        public void RetFriendApplovalDialog(int selected)
        {
            if (selected == 3)
            {
                API.ExecFriendCommand((result, target) =>
                {
                    if (result == API.Result.SUCCESS)
                    {
                        // DialogOK
                        ShowWithDefault(PREFAB_S_OK,
                            "フレンド承認完了",
                            AppData.userData.GetFriendInfoFromId(_selectedFriendUserId).nickname + "さんと\nフレンドになりました。",
                            (type, window) =>
                            {
                                // Other window events are ignored, so the rebuild runs only once,
                                // when the result dialog has closed.
                                if (!type.Equals(QUALARO_Window.EVT_CLOSED))
                                {
                                    return;
                                }

                                _listStartNum = 0;
                                _listCount = 0;
                                _lockList = false;
                                _dragScrollView.scrollView.SetDragAmount(0, 0, false);
                                _friendGrid.enabled = true;
                                friendInfo = null;

                                StartCoroutine(SetFriendList());

                                LatestInformation.UpdateFooterFriendDate(false);

                                _parent.SetFriendApprovalMark();
                                _parent.GetScene<MtScene>().GetHeaderFooter.SetLatestIconFriend(LatestInformation.NeedsDisplayFooterFriend());
                            },
                            null);
                    }

                    // The parent list refreshes and clearing the selection run for every result;
                    // the nickname in the dialog was read before the selection is cleared.
                    _parent.SetFriendListClear();
                    _parent.SetFriendListApproval();

                    _selectedItem = null;
                    _selectedFriendUserId = -1;
                },
                _selectedFriendUserId,
                3);
            }
            else if (selected == 4)
            {
                API.ExecFriendCommand((result, target) =>
                {
                    // The refuse result dialog is shown only when the refusal succeeded.
                    if (result == API.Result.SUCCESS)
                    ShowWithDefault(PREFAB_NOBUTTON,
                        "拒否完了",
                        "フレンド申請を拒否しました。",
                        (type, window) =>
                        {
                            if (!type.Equals(QUALARO_Window.EVT_CLOSED))
                            {
                                return;
                            }
                            _listStartNum = 0;
                            _listCount = 0;
                            _lockList = false;
                            _dragScrollView.scrollView.SetDragAmount(0, 0, false);
                            _friendGrid.enabled = true;
                            friendInfo = null;

                            StartCoroutine(SetFriendList());

                            _parent.SetFriendApprovalMark();
                            _parent.GetScene<MtScene>().GetHeaderFooter.SetLatestIconFriend(LatestInformation.NeedsDisplayFooterFriend());
                        },
                        null);
                    // This clearing sits outside the if, so the selection is cleared whatever the
                    // result.
                    _selectedItem = null;
                    _selectedFriendUserId = -1;
                },
                _selectedFriendUserId,
                4);
            }
            else if (selected == 99)
            {
                // Relies on the selection still being set from the earlier tap.
                OnTapFriendApprovalItem(_selectedItem, _selectedFriendUserId);
            }
            else
            {
            }
        }


        /// <summary>
        /// Bound to the list slider: a value of 0.9 or more loads the next page, unless a page
        /// request is already flagged.
        /// </summary>
        public void OnValueChangeList(GameObject slider_object)
        {
            float val = slider_object.GetComponent<UISlider>().value;
            if (val < 0.9f || _lockList)
            {
				return;
			}
            _lockList = true;
            StartCoroutine(SetFriendList());
		}

		#endregion
	}
}
