// The Title scene, the game's start: splash, setup, registration or login, asset download, on to the Map scene.
using System.IO;
using App.Common.Data;
using App.Common.Global;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

/// <summary>
/// Runs the Title scene end to end against the local server: the splash, registration or login, the
/// asset download and the switch to the Map scene, along with its failure paths. Each test starts
/// the server, sets or leaves the saved user id, loads the scene and drives it with taps and typed
/// text. It then checks the screen dump, the active scene, AppSettings.userId and the files under
/// dataDir. Server faults come from stopping the server partway through, and the loading view's
/// debug label shows which setup step was reached.
/// </summary>
public class TitleTests : GameTest {
	const string REG = "WindowParent/RegNewDialog/ContentRoot/";
	const string TAKE_OVER = "WindowParent/TakeOverView(Clone)/ContentRoot/";

	[Fact]
	public void FirstStartSkipsTheSplashRegistersAndDownloadsTheAssetsOnToTheMap () {
		StartServer ();
		SceneManager.LoadNow ("Title");
		// Half a second lets the splash appear before it is skipped.
		EngineLoop.Run (0.5f);
		Assert.Contains ("SplashDT", Screen ("TitleSplashView"));
		// Tap returns whether the skip object took the tap.
		Assert.True (UICamera.Tap (GameObject.Find ("TitleSplashView/Skip")));
		EngineLoop.Run (0.4f);
		// skipped, the splash ends with the back sheet's fade, not after 4.7 s
		Assert.Null (GameObject.Find ("TitleSplashView"));
		Do ("wait 3");
		Assert.Contains ("LblVersion \"Ver.1.0.0\"", Screen ("TitleMainView"));
		Assert.Contains ("Title <Display>", Screen ("TitleMainView"));

		Do ("tap TitleMainView/Panel/BtnStart");
		Assert.Contains ("ユーザー登録", Screen ("WindowParent/RegNewDialog"));
		Do ("tap " + REG + "BtnOK");
		Assert.Contains ("ニックネームを入力してください。", Screen ("WindowParent/DialogS_OK(Clone)"));
		// An empty nickname is refused before any account is made, so the saved id stays -1.
		Assert.Equal (-1, AppSettings.userId);
		Do ("tap WindowParent/DialogS_OK(Clone)/ContentRoot/BtnSelect");

		Do ("type " + REG + "InputNickname ミナト");
		Do ("tap " + REG + "BtnOK");
		Assert.Equal ("Map", SceneManager.GetActiveScene ().name);
		Assert.Equal ("ミナト", AppData.userData.GetMyInfo ().nickname);
		Assert.Equal (AppData.userData.GetMyInfo ().userId, AppSettings.userId);
		// -1 means no account; registration must replace it with the id that AppData's user record
		// also holds.
		Assert.NotEqual (-1, AppSettings.userId);
		// The downloads land under dataDir/assets: both SQLite databases, the asset list, a
		// scenario file and an asset bundle.
		foreach (string file in new[] { "master.sqlite", "user.sqlite", "assets_info_puzz2.json", "xj/v5/10001.txt", "ab/00/chara11001" })
			Assert.True (File.Exists (Path.Combine (dataDir, "assets", file)), file);
		Assert.Empty (EngineLoop.Exceptions);
	}

	[Fact]
	public void ReturningPlayerSendsThePushTokenAndLogsInOnToTheMap () {
		StartServer ();
		AppSettings.userId = 1;
		// Saving the prefs makes user 1 a returning player, so Start logs in instead of opening
		// registration.
		PlayerPrefs.Save ();
		Load ("Title");
		Do ("wait 3");
		Do ("tap TitleMainView/Panel/BtnStart");
		Assert.Equal ("Map", SceneManager.GetActiveScene ().name);
		Assert.True (API.isAlreadyLogin ());
		Assert.Equal ("テスト", AppData.userData.GetMyInfo ().nickname);
		// The device_token file shows that the push token step ran during login.
		Assert.True (File.Exists (Path.Combine (dataDir, "device_token")));
		Assert.DoesNotContain ("RegNewDialog", Output);
		Assert.Empty (EngineLoop.Exceptions);
	}

	[Fact]
	public void AMadeUpSavedReceiptIsResentAtTheStartAndGivesNothing () {
		StartServer ();
		AsUser (1);
		// A receipt the server will not accept, saved as though a purchase was left unsent, so the
		// Title scene offers to resend it.
		AppData.shopData.SetSavedReceiptInfo (new ReceiptInfo { num = 1, receipt = "{\"productId\":\"jewel_010\",\"purchaseState\":0,\"purchaseToken\":\"made-up\"}" });
		Load ("Title");
		Do ("wait 3");
		Assert.Contains ("再送信しますか？", Screen ("WindowParent/DialogErrorRetry(Clone)"));
		// Cancel declines the resend; the start still goes on, and the receipt must not have
		// granted any matsu.
		Do ("tap WindowParent/DialogErrorRetry(Clone)/ContentRoot/BtnCancel");
		Do ("wait 3");
		Do ("tap TitleMainView/Panel/BtnStart");
		Assert.Equal ("Map", SceneManager.GetActiveScene ().name);
		Assert.Equal (0, AppData.itemData.matsu);
	}

	[Fact]
	public void HelpOpensTheHelpPageAndTakeOverMovesAnAccountHere () {
		StartServer ();
		// the take-over password set for account 1 on the old device
		var form = new WWWForm ();
		// Sets the take-over password for account 1 directly on the server, as the old device
		// would.
		foreach (var (name, value) in new[] { ("user_id", "1"), ("user_seq", "0"), ("category", "account"), ("command", "setTakeover"), ("password", "pass1234") })
			form.AddField (name, value);
		Assert.Contains ("\"success\":\"0\"", new WWW (URL.API_URL, form).text);
		Load ("Title");
		Do ("wait 3");

		Do ("tap TitleMainView/Panel/BtnHelp");
		Assert.Contains ("web view: " + URL.HELP_URL, Output);

		Do ("tap TitleMainView/Panel/BtnTakeOver");
		Assert.Contains ("データ引継ぎ", Screen ("WindowParent/TakeOverView(Clone)"));
		Do ("type " + TAKE_OVER + "InputUserId 1");
		Do ("type " + TAKE_OVER + "InputPassword pass1234");
		Do ("tap " + TAKE_OVER + "BtnOK");
		// The confirmation names the account the id and password found.
		Assert.Contains ("「テスト」の", Screen ("WindowParent/DialogS_OKC(Clone)"));
		Do ("tap WindowParent/DialogS_OKC(Clone)/ContentRoot/BtnSelect");
		Assert.Contains ("データの引継ぎが完了しました。", Screen ("WindowParent/DialogS_OK(Clone)"));
		Assert.Equal (1, AppSettings.userId);
		Do ("tap WindowParent/DialogS_OK(Clone)/ContentRoot/BtnSelect");
		Do ("tap TitleMainView/Panel/BtnStart");
		Assert.Equal ("Map", SceneManager.GetActiveScene ().name);
		Assert.Equal ("テスト", AppData.userData.GetMyInfo ().nickname);
	}

	[Fact]
	public void AnAccountTakenOverElsewhereGetsOneNoticeAtTheStartThenIsForgotten () {
		StartServer ();
		AsUser (1, 5);
		Load ("Title");
		Do ("wait 3");
		// Exactly one notice appears, not one per setup step.
		Assert.Single (System.Text.RegularExpressions.Regex.Matches (Screen (), "引継ぎ処理済み"));
		Do ("tap WindowParent/DialogMS_ONLY2(Clone)/ContentRoot/BtnSelect");
		Assert.DoesNotContain ("ContentRoot", Screen ("WindowParent"));
		Assert.Equal (-1, AppSettings.userId); // forgotten: the next start registers a new player
	}

	[Fact]
	public void WithTheServerStoppedTheSetupStopsAtTheServerDownDialog () {
		StartServer ();
		StopServer ();
		Load ("Title");
		Do ("wait 3");
		// API.GetInitializeDate (step 3): a server that does not answer gets the server-down dialog and no callback
		string screen = Screen ("WindowParent");
		Assert.Contains ("サーバーに接続できませんでした。", screen);
		// The debug label shows the setup stopped at step 3.
		Assert.Contains ("LblDebug \"3\"", screen);
		Do ("tap WindowParent/DialogM_OK(Clone)/ContentRoot/BtnSelect");
		// Ten seconds after the dialog closes, nothing has retried: no new dialog and no title
		// screen, and the label and scene are unchanged.
		Do ("wait 10");
		Assert.DoesNotContain ("DialogM_OK", Screen ("WindowParent"));
		Assert.Contains ("LblDebug \"3\"", Screen ("WindowParent"));
		Assert.Null (GameObject.Find ("TitleMainView"));
		Assert.Equal ("Title", SceneManager.GetActiveScene ().name);
	}

	[Fact]
	public void AFailedDatabaseDownloadSaysSoAndRunsAgainOnceTheDialogCloses () {
		StartServer ();
		Load ("Title");
		// the server stops once the master database has come (step 5), so the user database fails
		Assert.True (Until (() => GameObject.Find ("WindowParent/LoadingView(Clone)/LblDebug")?.GetComponent<UILabel> ().text == "5-1", 10f));
		StopServer ();
		Do ("wait 1");
		Assert.Contains ("もう一度お試しください", Screen ("WindowParent/DialogError(Clone)"));
		// The server is back before the dialog closes, so the rerun of the setup can finish.
		StartServer ();
		Do ("tap WindowParent/DialogError(Clone)/ContentRoot/BtnSelect");
		Do ("wait 3");
		Do ("tap TitleMainView/Panel/BtnStart");
		Do ("type " + REG + "InputNickname ミナト");
		Do ("tap " + REG + "BtnOK");
		Assert.Equal ("Map", SceneManager.GetActiveScene ().name);
		Assert.True (File.Exists (Path.Combine (dataDir, "assets", "user.sqlite")));
		Assert.Empty (EngineLoop.Exceptions);
	}

	[Fact]
	public void ContinueItemsTheServerRefusesAtTheLoginEndInTheErrorAndTheStartButton () {
		StartServer ();
		AsUser (99); // an account the server doesn't know
		// A pending continue item is sent at login, and the server refuses it for the unknown
		// account.
		AppData.itemData.continueItemInfoData = new ItemContinueInfo { item201Num = 1 };
		Load ("Title");
		Do ("wait 3");
		Do ("tap TitleMainView/Panel/BtnStart");
		// Declining the retry leads to the error dialog; the spinner must then be gone and the
		// start button's collider enabled so the player can try again.
		Do ("tap WindowParent/DialogErrorRetry(Clone)/ContentRoot/BtnCancel");
		Assert.Contains ("もう一度お試しください", Screen ("WindowParent/DialogError(Clone)"));
		Assert.DoesNotContain ("LoadingSpinner", Screen ("WindowParent"));
		Assert.True (GameObject.Find ("TitleMainView/Panel/BtnStart").GetComponent<Collider2D> ().enabled);
	}
}
