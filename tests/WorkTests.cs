// The Work scenes, the developers' test screens: the dialog chain, the ad, share, scenario and tutorial layers, the API, store and loading tests.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using App.Common.Data;
using App.Common.Dialog;
using App.Common.Global;
using App.Common.Tutorial;
using GoogleMobileAds.Api;
using LitJson;
using Qualaro.Unity.Display.Window;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

/// <summary>
/// Exercises the developer test scenes Work, APITest, PurchaseTest and SwfTest by tapping their
/// buttons and checking the log lines that the ads, share and store layers print. Start sets up
/// what these scenes expect: the server running, user 1 saved, the SQLite files in place and the
/// scene manager's first-scene flag set back to true. Each test then checks dialogs, layers,
/// AppData or native replies. The API test depends on the order of its button list, since later
/// checks build on the coin totals that earlier ones leave.
/// </summary>
public class WorkTests : GameTest {
	const string DIALOG = "WindowParent/DialogM_OK(Clone)";

	/// <summary>The seeded player's device after the Title scene: logged in once, the SQLite files downloaded; the scene is the app's first.</summary>
	void Start (string scene, bool settle = true) {
		StartServer ();
		AppSettings.userId = 1;
		DownloadSqlite ();
		// a fresh app start: no scene replaced yet (an earlier test in this process may have)
		typeof (QualaroUnity.SceneManager).GetProperty ("isFirstScene").SetValue (QualaroUnity.sceneManager, true);
		// Without settling, the scene loads at once, so the loading test can count frames from its
		// very first one.
		if (settle) Load (scene); else SceneManager.LoadNow (scene);
	}

	/// <summary>Also the generic dialog's test, through its first caller: OK closes it, and the chain's callback opens the next on "closed".</summary>
	[Fact]
	public void WorkLogsInAndShowsTheDialogChainEachOpeningTheNextOnClose () {
		Start ("Work");
		Assert.True (API.isAlreadyLogin ());
		Assert.Equal ("テスト", AppData.userData.GetMyInfo ().nickname);
		// The chain shows four dialogs with 1, 4, 7 and 10 body lines; each must be alone in
		// WindowParent when it is shown.
		foreach (int lines in new[] { 1, 4, 7, 10 }) {
			string screen = Screen ("WindowParent");
			Assert.Contains ("LblTitle \"受け取り失敗\"", screen);
			Assert.Contains ("LblBody \"1行目", screen);
			Assert.Contains (lines + "行目\"", screen);
			Assert.Single (GameObject.Find ("WindowParent").GetComponentsInChildren<QUALARO_Dialog> ());
			QUALARO_Dialog dialog = GameObject.Find (DIALOG).GetComponent<QUALARO_Dialog> ();
			Do ("tap " + DIALOG + "/ContentRoot/BtnSelect");
			// Read through a reference to a destroyed component; Unity's overloaded == then
			// reports it as null, which proves the dialog was destroyed.
			Assert.True (dialog.isLastTapOk);
			Assert.True (dialog == null);
		}
		Assert.Contains ("LblBody \"日付が変わりました。\"", Screen ("WindowParent"));
		Do ("tap WindowParent/DialogL_ONLY(Clone)/ContentRoot/BtnSelect");
		Assert.Empty (GameObject.Find ("WindowParent").GetComponentsInChildren<QUALARO_Dialog> ());
		Assert.Empty (EngineLoop.Exceptions);
	}

	[Fact]
	public void EachMainTestButtonOpensItsLayerAndCloseHidesIt () {
		Start ("Work");
		foreach (string name in new[] { "Advertment", "Share", "Scenario", "Tutorial" }) {
			Assert.Null (GameObject.Find ("MainTestView/" + name + "Layer"));
			Do ("tap MainTestView/" + name + "Button");
			// The layer shows up in the view's dump only after its button is tapped.
			Assert.Contains ("  " + name + "Layer", Screen ("MainTestView"));
			Do ("tap MainTestView/" + name + "Layer/CloseButton");
			Assert.Null (GameObject.Find ("MainTestView/" + name + "Layer"));
		}
	}

	[Fact]
	public void AdvertButtonsReachTheAdsPlugin () {
		Start ("Work");
		const string LAYER = "MainTestView/AdvertmentLayer/";
		Do ("tap MainTestView/AdvertmentButton");
		// The typed text names the unit that the reward buttons below load and play.
		Do ("type " + LAYER + "Input zone7");
		foreach (string button in new[] { "BannerButton", "BannerHideButton", "NativeExpressButton", "NativeExpressHideButton", "InterstitialButton", "InterstitialHideButton",
			"AppLovinButton", "VunvleButton", "PuzzleResultButton", "LoginBonusButton", "PuzzleBeforeButton", "PuzzleShuffleButton", "PuzzleRecoverLifeButton", "OtherButton" })
			Do ("tap " + LAYER + button);
		const string UNIT = "ca-app-pub-0000000000000000/";
		foreach (string line in new[] { "banner " + UNIT + "banner shown", "banner " + UNIT + "banner hidden", "native express " + UNIT + "native shown",
			"native express " + UNIT + "native hidden", "interstitial " + UNIT + "interstitial shown", "interstitial " + UNIT + "interstitial closed",
			"interstitial " + UNIT + "interstitialAppLovin shown", "interstitial " + UNIT + "interstitialVungle shown", "interstitial " + UNIT + "interstitialPuzzleResult shown",
			"interstitial " + UNIT + "interstitialLoginBonus shown", "interstitial " + UNIT + "interstitialPuzzleBefore shown", "interstitial " + UNIT + "interstitialPuzzleShuffle shown",
			"interstitial " + UNIT + "interstitialRecoverLife shown", "interstitial " + UNIT + "interstitialOther shown" })
			Assert.Contains ("ads: " + line, Output);
		// the mediation loads the typed unit's video, the reward button plays it; AdColony loads and plays its own
		Do ("tap " + LAYER + "MediationButton");
		// The mediation button has loaded a video, so the reward button has one to play.
		Assert.True (RewardBasedVideoAd.Instance.IsLoaded ());
		Do ("tap " + LAYER + "RewardButton");
		Assert.Contains ("ads: rewarded video zone7 playing", Output);
		Do ("wait 15");
		Do ("type " + LAYER + "Input zone8");
		Do ("tap " + LAYER + "AdColonyButton");
		Assert.Contains ("ads: rewarded video zone8 playing", Output);
		Do ("wait 15");
		// Both videos have been played, so none is left loaded.
		Assert.False (RewardBasedVideoAd.Instance.IsLoaded ());
		Assert.Contains ("残り 44 秒", Output);
		Assert.Empty (EngineLoop.Exceptions);
	}

	[Fact]
	public void ShareButtonSharesAScreenshot () {
		Start ("Work");
		Do ("tap MainTestView/ShareButton");
		Do ("tap MainTestView/ShareLayer/ShareButton");
		Do ("wait 2");
		Assert.Contains ("CaptureScreenshot " + dataDir, Output);
		Assert.Contains ("share: ", Output);
		Do ("tap MainTestView/ShareLayer/CloseButton");
		Assert.Null (GameObject.Find ("MainTestView/ShareLayer"));
	}

	[Fact]
	public void ScenarioButtonPlaysTheScenarioFileALineATapAndComesBack () {
		Start ("Work");
		// Downloads the server assets so the scenario file exists before the scenario layer lists
		// it.
		AppAsset.DownloadServerAssets (r => { }, LoadingSpinner.Open ());
		Do ("wait 1");
		const string BUTTON = "MainTestView/ScenarioLayer/ScenarioButton", PLAYER = "WindowParent/ScenarioPlayer(Clone)";
		Do ("tap MainTestView/ScenarioButton");
		Assert.Contains ("Label \"10001.txt\"", Screen ("MainTestView/ScenarioLayer"));
		Do ("tap " + BUTTON);
		Assert.Null (GameObject.Find (BUTTON));
		string[] lines = File.ReadAllLines (Path.Combine (dataDir, "assets/xj/v5/10001.txt"));
		// The file has two lines; each is shown alone, and a tap moves on to the next.
		Assert.Equal (2, lines.Length);
		foreach (string line in lines) {
			Assert.Contains ("ScenarioPlayer(Clone) \"" + line + "\"", Screen ("WindowParent"));
			Do ("tap " + PLAYER);
		}
		Assert.Null (GameObject.Find (PLAYER));
		Assert.NotNull (GameObject.Find (BUTTON));
		// a file that is not there: the button only comes back
		Do ("type MainTestView/ScenarioLayer/Input 99999.txt");
		Do ("tap " + BUTTON);
		Assert.NotNull (GameObject.Find (BUTTON));
		Assert.Null (GameObject.Find (PLAYER));
	}

	[Fact]
	public void TutorialInputStartsThatSequence () {
		Start ("Work");
		Do ("tap MainTestView/TutorialButton");
		Do ("type MainTestView/TutorialLayer/Input 4");
		Do ("tap MainTestView/TutorialLayer/ShareButton");
		// The typed number picks the sequence, here STAGE03 from step 0; Finish stops it so the
		// static manager does not carry it into later tests.
		Assert.True (TutorialManager.IsExecuting (TutorialManager.Sequence.STAGE03));
		Assert.Equal (0, TutorialManager.currentSequenceNum);
		TutorialManager.Finish ();
	}

	[Fact]
	public void EveryApiTestButtonSendsItsRequestAndTheServersAnswerLandsInAppData () {
		Start ("APITest");
		// the player has cleared stage 1-1-1 on the server, so the screen's stage 1-1-2 is open
		var form = new WWWForm ();
		// Clears stage 1-1-1 directly on the server, so the screen's stage 1-1-2 is open to the
		// EndPuzzle button.
		foreach (var (name, value) in new[] { ("user_id", "1"), ("user_seq", "0"), ("category", "main"), ("command", "endPuzzle"), ("season_id", "1"), ("episode_id", "1"),
			("stage_id", "1"), ("clear_flg", "1"), ("achievement", "1"), ("score", "100"), ("coin_rate", "1") })
			form.AddField (name, value);
		Assert.Contains ("\"success\":\"0\"", new WWW (URL.API_URL, form).text);
		// APITestView.Init starts again from empty data
		Assert.False (API.isAlreadyLogin ());
		Func<int, int> num = id => AppData.itemData.GetInfoById (id).num;
		// A running coin total: set from the login, then raised by 100 for the login bonus and
		// 1000 for the purchase, reset after the gacha, and expected to grow by 500 with the
		// present.
		int coins = 0;
		// GetLoginBonusData and GetPresentList keep nothing: the callers read their answers
		var checks = new List<(string button, Action check)> {
			("ExecLogin", () => { Assert.Equal ("テスト", AppData.userData.GetMyInfo ().nickname); coins = num (1005); }),
			("ChangeUserData", () => Assert.Equal ("i", AppData.userData.GetMyInfo ().nickname)),
			("GetLoginBonusData", null),
			("ExecLoginBonus", () => Assert.Equal (coins += 100, num (1005))),
			("GetMainData", () => Assert.Equal ("i", AppData.userData.GetMyInfo ().nickname)),
			("PurchaseItem", () => Assert.Equal (new[] { coins += 1000, 5 }, new[] { num (1005), num (1002) })),
			("UseItems", () => Assert.Equal (8, num (1004))),
			("UpdateItems", () => Assert.Equal (1, num (101))),
			("EndPuzzle", () => Assert.True (num (1005) > coins)),
			("EndScenario", () => Assert.Equal (6, num (1002))),
			("UseItemsExp", () => Assert.True (AppData.characterData.GetInfoById (11001).exp > 0)),
			("GetGachaData", () => Assert.NotNull (AppData.gachaData.GetGachaMasterById (1))),
			("ExecGacha", () => { Assert.Single (AppData.gachaData.results); coins = num (1005); }),
			("GetFriendList", () => Assert.NotNull (AppData.userData.GetMyFriendInfoFromFriendUserId (101))),
			("GetPresentList", null),
			("GetPresent", () => Assert.Equal (coins + 500, num (1005))),
		};
		// Runs in list order, since later checks rely on earlier answers; a null check only
		// asserts that no error dialog came up.
		foreach (var (button, check) in checks) {
			Do ("tap MainTestView/" + button);
			Assert.False (Screen ("WindowParent").Contains ("DialogError"), button);
			check?.Invoke ();
		}
		Assert.True (API.isAlreadyLogin ());
		// what the server refuses (a made-up receipt, an unknown code or user, too little exp, a full life, an 11-letter name, characters chosen twice) gets the retry dialog
		foreach (string button in new[] { "PurchaseMatsu", "SearchFriend", "ExecFriendCommand", "UseItemsEvolution", "HealLife", "CreateAccount", "SelectInitCharacter" }) {
			Do ("tap MainTestView/" + button);
			Assert.Contains ("再送信しますか？", Screen ("WindowParent/DialogErrorRetry(Clone)"));
			ErrorDialog dialog = GameObject.Find ("WindowParent/DialogErrorRetry(Clone)").GetComponent<ErrorDialog> ();
			Do ("tap WindowParent/DialogErrorRetry(Clone)/ContentRoot/BtnCancel");
			// Cancel leaves isLastTapOk false, and the dialog is destroyed afterwards.
			Assert.False (dialog.isLastTapOk);
			Assert.True (dialog == null);
		}
		Assert.Empty (EngineLoop.Exceptions);
	}

	/// <summary>
	/// Added to the native link object so that each message delivered to it under this method name
	/// is recorded in order.
	/// </summary>
	class NativeReplies : MonoBehaviour {
		public List<string> replies = new List<string> ();
		void Unity2NativeEventCallback (string message) { replies.Add (message); }
	}

	[Fact]
	public void PurchaseTestButtonsReachTheStoreWhichAnswersUnpaid () {
		Start ("PurchaseTest");
		var replies = GameObject.Find ("QUALARO_NativeLink").AddComponent<NativeReplies> ().replies;
		foreach (string button in new[] { "BtnInitPaymentService", "BtnGetProducts", "BtnPurchase", "BtnConsume", "BtnRestore" })
			Do ("tap MainTestView/" + button);
		// Each JSON reply becomes "result command reason", with an empty reason when none is sent,
		// so success lines end in a space.
		Assert.Equal (new[] { "SUCCESS INIT_PAYMENT_SERVICE ", "SUCCESS GET_PRODUCTS ", "ERROR PURCHASE USER_CANCELED", "ERROR CONSUME ITEM_NOT_OWNED", "ERROR RESTORE ITEM_NOT_OWNED" },
			replies.Select (r => JsonMapper.ToObject (r)).Select (r => r["result"] + " " + r["command"] + " " + (r.Keys.Contains ("reason") ? r["reason"] : "")));
		Assert.Empty (EngineLoop.Exceptions);
	}

	[Fact]
	public void LoadingTestCountsOneToTenOfTenAndHides () {
		Start ("SwfTest", false);
		const string VIEW = "WindowParent/LoadingView(Clone)";
		var counts = new List<string> ();
		// Steps eight seconds at 30 frames per second and records the label text only when it
		// differs from the last one, so counts holds each shown value once.
		for (float t = 0; t < 8f; t += 1f / 30f) {
			EngineLoop.Frame ();
			GameObject label = GameObject.Find (VIEW + "/Progress/LblCount");
			string text = label == null ? null : label.GetComponent<UILabel> ().text;
			if (text != null && (counts.Count == 0 || counts[counts.Count - 1] != text))
				counts.Add (text);
		}
		Assert.Equal (new[] { "1/10", "2/10", "3/10", "4/10", "5/10", "6/10", "7/10", "8/10", "9/10", "10/10" }, counts);
		// The view must be gone once the count has reached 10/10.
		Assert.Null (GameObject.Find (VIEW));
	}
}
