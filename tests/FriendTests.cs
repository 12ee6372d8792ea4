// The Friend scene: approval list, approve / refuse, the friend detail's heart and the cancel confirm, against the server stand-in.
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using App.Common.Data;
using App.Common.Global;
using Xunit;

public class FriendTests : GameTest {
	/// <summary>
	/// The confirm dialog is a child of the approval dialog, not of WindowParent.
	/// </summary>
	const string LIST = "WindowParent/FriendApprovalDialog(Clone)/", CONFIRM = LIST + "ConfirmDialog/ContentRoot/";

	public FriendTests () {
		StartGame ();
		LogIn ("ミナ"); // with the masters: the friends' characters' stars
	}

	/// <summary>
	/// Each tap is followed by wait 1, so dialog animations and server replies have finished before
	/// the next assert.
	/// </summary>
	void Tap (string path) { Do ("tap " + path); Do ("wait 1"); }
	string Thumbnail (string row) { return Screen (row + "/Thumbnail").Replace ("\r", ""); }
	/// <summary>
	/// Counts only rows named with two digits, FriendApprovalItem00 onward; other children of the
	/// grid are not counted.
	/// </summary>
	int Rows () { return Regex.Matches (Screen (LIST + "ContentRoot/ScrollView/Grid"), "FriendApprovalItem\\d\\d").Count; }
	/// <summary>
	/// Asks the server for one kind of list and reads the ids back from AppData, sorted by
	/// GetMyFriendInfoBySort with 2. In these tests kind 1 lists friends, 2 sent requests and 3
	/// pending approvals.
	/// </summary>
	List<int> ServerRows (int kind) {
		Call (cb => API.GetFriendList (cb, kind));
		return AppData.userData.GetMyFriendInfoBySort (kind, 2).ConvertAll (f => f.otherUserId);
	}

	void OpenApprovalList () {
		Load ("Friend");
		Tap ("FriendMainView/BtnApproval");
	}

	[Fact]
	public void ApprovalListShowsThePendingRequestsInPagesOfTen () {
		Load ("Friend");
		// 11 pending requests: the list first shows ten rows, and dragging to the end brings in
		// the eleventh, ハナ.
		Assert.Contains ("LblNum \"11\"", Screen ("FriendMainView"));
		Assert.Contains ("IconLatest", Screen ("HeaderFooterMainView"));
		Tap ("FriendMainView/BtnApproval");
		Assert.Contains ("LblApproval \"承認待ちのフレンド 11\"", Screen (LIST));
		Assert.Equal (10, Rows ());
		Assert.Contains ("\"ナツ\"", Screen (LIST));
		Assert.DoesNotContain ("\"ハナ\"", Screen (LIST));
		Do ("drag " + LIST + "ContentRoot/DragScrollView 0 1000");
		Assert.Equal (11, Rows ());
		Assert.Contains ("\"ハナ\"", Screen (LIST));
		// Closing removes the new-requests icon and leaves UICamera accepting events again.
		Tap (LIST + "ContentRoot/BtnClose");
		Assert.DoesNotContain ("FriendApprovalDialog", Screen ());
		Assert.DoesNotContain ("IconLatest", Screen ());
		Assert.False (UICamera.ignoreAllEvents);
	}

	[Fact]
	public void RowsShowTheFriendsLeadingCharacterWithTheStarsTheFriendHasIt () {
		Load ("Friend");
		// ハル holds レッド at evolution 2 (two stars); the player holds no レッド
		Assert.Equal ("Thumbnail [11001-2]\n  Rares\n    rare02\n", Thumbnail ("FriendMainView/FriendList/Friend101"));
		Tap ("FriendMainView/FriendList/Friend101");
		Assert.Equal ("Thumbnail [11001-2]\n  Rares\n    rare02\n", Thumbnail ("WindowParent/FriendDetailDialog(Clone)/ContentRoot/Friend"));
		Tap ("WindowParent/FriendDetailDialog(Clone)/ContentRoot/BtnClose");
		Tap ("FriendMainView/BtnApproval");
		Assert.Equal ("Thumbnail [21001-1]\n  Rares\n    rare01\n", Thumbnail (LIST + "ContentRoot/ScrollView/Grid/FriendApprovalItem00"));
	}

	[Fact]
	public void ApprovingMakesBothPlayersFriendsAndShowsTheDoneDialog () {
		OpenApprovalList ();
		Tap (LIST + "ContentRoot/ScrollView/Grid/FriendApprovalItem00");
		Assert.Contains ("LblName \"ナツ\"", Screen (CONFIRM));
		// Approving ナツ (id 102, shown by the new Friend102 row) moves ナツ to the friends list on
		// screen and on the server. The pending count drops from 11 to 10 once the done dialog
		// closes.
		Tap (CONFIRM + "BtnApproval");
		Assert.Contains ("LblTitle \"フレンド承認完了\"", Screen ("WindowParent"));
		Assert.Contains ("ナツさんと\nフレンドになりました。", Screen ("WindowParent"));
		Assert.Contains ("Friend102", Screen ("FriendMainView/FriendList"));
		Tap ("WindowParent/DialogS_OK(Clone)/ContentRoot/BtnSelect");
		Assert.Contains ("承認待ちのフレンド 10", Screen (LIST));
		Assert.Contains ("LblNum \"10\"", Screen ("FriendMainView"));
		Assert.Equal (new[] { 101, 102 }, ServerRows (1));
		Assert.DoesNotContain (102, ServerRows (3));
	}

	[Fact]
	public void RefusingRemovesTheRequestAndAFailedRefusalIsNotReportedAsDone () {
		OpenApprovalList ();
		Tap (LIST + "ContentRoot/ScrollView/Grid/FriendApprovalItem00");
		Tap (CONFIRM + "BtnRefuse");
		Assert.Contains ("LblTitle \"拒否完了\"", Screen ("WindowParent"));
		Tap ("WindowParent/DialogS_NOBUTTON(Clone)/ContentRoot/Bg");
		Assert.Contains ("承認待ちのフレンド 10", Screen (LIST));
		Assert.DoesNotContain ("\"ナツ\"", Screen (LIST));
		// Ten pending approvals are left on the server, and 102 did not become a friend.
		Assert.Equal (10, ServerRows (3).Count);
		Assert.DoesNotContain (102, ServerRows (1));

		// アキ's request is refused elsewhere while the confirm is open, so this refusal fails on the server
		Tap (LIST + "ContentRoot/ScrollView/Grid/FriendApprovalItem00");
		Assert.Contains ("LblName \"アキ\"", Screen (CONFIRM));
		// This direct call is the refusal made elsewhere. The tap that follows then fails and
		// opens the retry dialog.
		Call (cb => API.ExecFriendCommand (cb, 103, 4));
		Tap (CONFIRM + "BtnRefuse");
		Assert.Contains ("再送信しますか", Screen ("WindowParent"));
		Tap ("WindowParent/DialogErrorRetry(Clone)/ContentRoot/BtnCancel");
		// Cancelling the retry must not show the refusal-done dialog.
		Assert.DoesNotContain ("拒否完了", Screen ());
	}

	[Fact]
	public void TheDetailDialogsHeartIsEnabledOnceADayAndItsResultReachesTheMainView () {
		Load ("Friend");
		Assert.Contains ("LblName \"ハル\"", Screen ("FriendMainView/FriendList/Friend101"));
		Tap ("FriendMainView/FriendList/Friend101");
		Assert.Contains ("BtnHeart <Idling>", Screen ("WindowParent/FriendDetailDialog(Clone)"));
		Tap ("WindowParent/FriendDetailDialog(Clone)/ContentRoot/BtnHeart");
		Assert.DoesNotContain ("FriendDetailDialog", Screen ());
		Assert.Contains ("ハルさんに\nハートを送りました。", Screen ("WindowParent"));
		// sendLife2 holds the day the heart was sent. Today's date there is what disables the
		// button on the next opening.
		Assert.Equal (DateTime.Now.Date, DateTime.Parse (AppData.userData.GetMyFriendInfoFromFriendUserId (101).sendLife2).Date);
		Tap ("WindowParent/DialogS_OK(Clone)/ContentRoot/BtnSelect");

		Tap ("FriendMainView/FriendList/Friend101");
		Assert.Contains ("BtnHeart <Disabled>", Screen ("WindowParent/FriendDetailDialog(Clone)"));
		Tap ("WindowParent/FriendDetailDialog(Clone)/ContentRoot/BtnHeart");
		// The disabled heart refuses the tap and nothing is sent. Closing leaves no DialogS_OK,
		// and the server's friend list is unchanged.
		Assert.Contains ("BtnHeart: not touchable now", Output);
		Tap ("WindowParent/FriendDetailDialog(Clone)/ContentRoot/BtnClose");
		Assert.DoesNotContain ("FriendDetailDialog", Screen ());
		Assert.DoesNotContain ("DialogS_OK", Screen ());
		Assert.Equal (new[] { 101 }, ServerRows (1));
	}

	[Fact]
	public void TheCancelConfirmReportsOkOrClose () {
		// Player 1 is sent a request first, so the request dialog has a Friend1 row to cancel.
		Call (cb => API.ExecFriendCommand (cb, 1, 1));
		Load ("Friend");
		const string REQ = "WindowParent/FriendRequestDialog(Clone)/ContentRoot/", OK = "WindowParent/FriendCancelConfirmDialog(Clone)/ContentRoot/";
		Tap ("FriendMainView/BtnRequest");
		Assert.Contains ("LblName \"テスト\"", Screen (REQ + "FriendList/Friend1"));
		Tap (REQ + "FriendList/Friend1");
		Assert.Contains ("LblName \"テスト\"", Screen (OK));
		// Close keeps the request both on screen and on the server. OK, below, cancels it on both
		// and leaves the empty-list message.
		Tap (OK + "BtnClose");
		Assert.DoesNotContain ("FriendCancelConfirmDialog", Screen ());
		Assert.Contains ("Friend1", Screen (REQ + "FriendList"));
		Assert.Equal (new[] { 1 }, ServerRows (2));

		Tap (REQ + "FriendList/Friend1");
		Tap (OK + "BtnOK");
		Assert.DoesNotContain ("FriendCancelConfirmDialog", Screen ());
		Assert.DoesNotContain ("Friend1", Screen (REQ + "FriendList"));
		Assert.Contains ("申請中のフレンドはいません", Screen (REQ));
		Assert.Empty (ServerRows (2));
	}
}
