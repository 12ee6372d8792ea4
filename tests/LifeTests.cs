// Lives (AppLife over QUALARO_LifeManager, against the server's life rules) and sharing (AppSocial through the device).
using System;
using System.IO;
using App.Common.Data;
using App.Common.Global;
using Qualaro.Unity.Native;
using Qualaro.Unity.Native.Module;
using Qualaro.Utils;
using UnityEngine;
using Xunit;

/// <summary>
/// Each test acts as seeded user 1 without a login; AsUser only sets the user id and resets
/// takeOverNum to 0.
/// </summary>
public class LifeTests : GameTest {
	const string STAGE = "WindowParent/MapSelectedStageDialog(Clone)/ContentRoot/";
	public LifeTests () {
		StartGame ();
		AsUser (1);
	}

	/// <summary>
	/// Each StartPuzzle call uses one life on the server: two calls leave 5 − 2 = 3.
	/// </summary>
	void StartPuzzles (int count) {
		for (int i = 0; i < count; i++)
			Call (cb => API.StartPuzzle (cb, 1, 1, 1, 0, 0, 0, 0, 0));
	}

	static DateTime Date (string date) { return QUALARO_DateUtil.DateStringToDateTime (date); }
	/// <summary>
	/// The life info as last loaded from the server; Life is the singleton that counts lives
	/// between server calls.
	/// </summary>
	static LifeInfo Info { get { return AppData.lifeData.GetMyInfo (); } }
	static AppLife Life { get { return QUALARO_SingletonMonoBehaviour<AppLife>.instance; } }

	[Fact]
	public void ThreeLivesShowTheTimeToTheNextAndOneComesBack () {
		StartPuzzles (2);
		// A life comes back every 30 minutes: 20 minutes after the last update, 10:00 remains, and
		// 605 seconds later the fourth life is back with about 29 minutes to the next.
		QualaroUnity.nowTime = Date (Info.lifeUpdateTime).AddMinutes (20);
		AppLife.Setup ();
		EngineLoop.Frame ();
		Assert.Equal (3, Life.currentLife);
		Assert.Equal ("10:00", Life.secondToNextString);
		EngineLoop.Run (605);
		Assert.Equal (4, Life.currentLife);
		Assert.StartsWith ("29:", Life.secondToNextString);
	}

	[Fact]
	public void InfinityTimeShowsInfiniteLivesUntilItEnds () {
		StartPuzzles (3);
		Call (cb => API.HealLife (cb, 2));
		StartPuzzles (1);
		Assert.Equal (2, Info.life);
		AppLife.Setup ();
		// The infinity period lasts an hour from lifeInfinityTime: at 59 minutes, 01:00 remains;
		// Run(65) passes that minute, so the flag drops and the shown count falls from 5 to 4.
		QualaroUnity.nowTime = Date (Info.lifeInfinityTime).AddMinutes (59);
		EngineLoop.Frame ();
		Assert.True (Life.isInfinity);
		Assert.Equal (5, Life.currentLife);
		Assert.Equal ("01:00", Life.secondToNextString);
		EngineLoop.Run (65);
		Assert.False (Life.isInfinity);
		Assert.Equal (4, Life.currentLife);
	}

	[Fact]
	public void PausedCountKeepsItsOwnTimer () {
		StartPuzzles (2);
		AppLife.Setup ();
		EngineLoop.Frame ();
		Assert.Equal (3, Life.currentLife);
		Assert.Equal (0, Life.currentLifeBack);
		// While stopped, new server counts go to the back fields: after a third start the back
		// count is 2 with a fresh wait of 1700 to 1800 seconds, while the shown count stays 3.
		Life.isStop = true;
		StartPuzzles (1);
		Assert.Equal (2, Life.currentLifeBack);
		Assert.InRange (Life.secondToNextBack, 1700, 1800);
		Assert.Equal (3, Life.currentLife);
		Life.isStop = false;
		// One frame after the stop is lifted, the shown count takes the back count.
		EngineLoop.Frame ();
		Assert.Equal (2, Life.currentLife);
	}

	[Fact]
	public void TheHeaderCountsTheLivesDownAndTheFooterOpensGachaFriendAndMap () {
		LogIn (null);
		Load ("Map");
		// User 1 starts with 5 lives, no wait and 1000 coins.
		Assert.Contains ("LblLife \"5\"\n    LblLifeTime \"00:00\"\n    LblCoin \"1000\"", Screen ("HeaderFooterMainView"));
		StartPuzzles (1);
		Do ("tap HeaderFooterMainView/Footer/BtnGacha");
		Assert.NotNull (GameObject.Find ("GachaScene"));
		string header = Screen ("HeaderFooterMainView/Header");
		Assert.Contains ("LblLife \"4\"", header);
		// Three seconds later the header has changed, and the wait to the next life reads 29:5x.
		Do ("wait 3");
		Assert.NotEqual (header, Screen ("HeaderFooterMainView/Header"));
		Assert.Contains ("LblLifeTime \"29:5", Screen ("HeaderFooterMainView/Header"));
		Do ("tap HeaderFooterMainView/Footer/BtnFriend");
		Assert.NotNull (GameObject.Find ("FriendScene"));
		Do ("tap HeaderFooterMainView/Footer/BtnMap");
		Assert.NotNull (GameObject.Find ("MapScene"));
	}

	[Fact]
	public void ALifeIsBackByTheServerClockAndAStartWithNoneSaysSo () {
		// every account's last use 31 minutes ago with no life left: one has come back
		StopServer ();
		// The seed data is rewritten so every account with a full, never-updated life count
		// instead has 0 lives, last updated 31 minutes ago.
		StartServer ("\"life\":\"5\",\"life_back\":\"5\",\"life_update_time\":\"\"",
			"\"life\":\"0\",\"life_back\":\"0\",\"life_update_time\":\"" + DateTime.Now.AddMinutes (-31).ToString ("yyyy-MM-dd HH:mm:ss") + "\"");
		LogIn (null);
		// 31 minutes is past one 30-minute interval, so exactly one life is back at login.
		Assert.Equal (1, Info.life);
		// The first start uses the returned life, and the second finds none.
		for (int i = 0; i < 2; i++) {
			Load ("Map");
			Do ("tap MapMainView/Stages/Stage1");
			Do ("tap " + STAGE + "BtnStart");
		}
		Assert.Contains ("LblLife \"0\"", Screen ("HeaderFooterMainView"));
		// The next life is due at 60 minutes, 60 − 31 = 29 minutes away, so the remaining time
		// starts with 2.
		Assert.Contains ("LblTitle \"ライフがありません\"\n    LblBody \"次のライフまで 2", Screen ("WindowParent/DialogS_OK(Clone)"));
		// Running out of lives is shown as the no-life dialog and not as a server error with
		// retry.
		Assert.DoesNotContain ("DialogErrorRetry", Screen ());
		Do ("tap WindowParent/DialogS_OK(Clone)/ContentRoot/BtnSelect");
		Assert.NotNull (GameObject.Find (STAGE + "BtnStart"));
		Assert.Equal (0, Info.life);
	}

	[Fact]
	public void SharePuzzleFillsThePhraseAndSharesTheScreenshot () {
		QUALARO_NativeLink.AddModule<QUALARO_SocialModule> ();
		Call (cb => API.GetInitializeDate (cb));
		int? result = null;
		// The arguments give stage 3, achievement 11 shown as two stars, and the score with digit
		// grouping; touch is blocked until the share finishes.
		AppSocial.ShareTwitterPuzzle (3, 11, 1234567, r => result = r);
		Assert.True (UICamera.ignoreAllEvents);
		EngineLoop.RunUntilIdle ();
		Assert.Equal (0, result);
		Assert.Contains ("share: ステージ3を★★でクリア！スコア1,234,567", Output);
		// The share writes exactly one screenshot into the data folder.
		Assert.Single (Directory.GetFiles (dataDir, "*_share_ss.png"));
		Assert.False (UICamera.ignoreAllEvents);
	}

	[Fact]
	public void ShareWithNoScreenshotWrittenReportsFailureAndFreesTouch () {
		QUALARO_NativeLink.AddModule<QUALARO_SocialModule> ();
		// A folder takes the screenshot's file name, so the capture cannot write its file.
		Directory.CreateDirectory (Path.Combine (dataDir, "puzzmatsu2_share_ss.png")); // the capture can't write its file
		int? result = null;
		AppSocial.ShareTwitterPuzzle (3, 11, 1234567, r => result = r);
		EngineLoop.Run (7f);
		// A result of 1 reports failure and 0 success; touch is freed either way.
		Assert.Equal (1, result);
		Assert.False (UICamera.ignoreAllEvents);
		Assert.DoesNotContain ("share:", Output);
	}

	[Fact]
	public void DeniedPermissionShowsTheDialogAndReportsFailure () {
		QUALARO_NativeLink.AddModule<QUALARO_SocialModule> ();
		int? result = null;
		AppSocial.ShareTwitterPuzzle (3, 11, 1234567, r => result = r);
		// the user refuses: the device's answer (Android's PERMISSION_DENIED) reaches the native link first
		QUALARO_NativeLink.instance.Unity2NativeEventCallback ("{\"result\":\"SUCCESS\",\"module\":\"SYSTEM\",\"command\":\"REQUEST_PERMISSION\",\"is_editor\":\"NO\",\"permission\":0,\"grant\":-1}");
		EngineLoop.RunUntilIdle ();
		Assert.Contains ("写真へのアクセスが", Screen ("WindowParent"));
		// The callback waits until the player closes the dialog, and only then reports failure.
		Assert.Null (result);
		Do ("tap WindowParent/DialogM_OK(Clone)/ContentRoot/BtnSelect");
		Assert.Equal (1, result);
		Assert.DoesNotContain ("share:", Output);
	}
}
