// The API client, request queue and resource loader against the game server stand-in, as the game's screens call them.
using System;
using System.Collections.Generic;
using System.IO;
using App.Common.Data;
using App.Common.Global;
using Qualaro.Unity.Net;
using Qualaro.Unity.Utils;
using UnityEngine;
using Xunit;
using NC = Qualaro.Unity.Net.QUALARO_NetConnection;

public class ApiTests : GameTest {
	/// <summary>
	/// Every Result handed to a callback, in arrival order. Tests compare the whole list, so a
	/// callback that never ran shows up as a missing entry rather than as a failure value.
	/// </summary>
	readonly List<API.Result> results = new List<API.Result> ();

	// the user SQLite file only: the master one is the download under test
	public ApiTests () { StartGame (false); }

	/// <summary>
	/// Hides GameTest's Call so that replies are collected in this class's list. Running the engine
	/// loop until idle lets the request and its callback finish before the next assert.
	/// </summary>
	new void Call (Action<API.ResponseCallback> call) { call ((r, nc) => results.Add (r)); EngineLoop.RunUntilIdle (); }

	[Fact]
	public void NewAccountLogsInAndHoldsTheUserItemsAndLivesTheServerSent () {
		Call (cb => API.CreateAccount (cb, "0101", "ミナ", "やあ"));
		Call (cb => API.ExecLogin (cb));
		Assert.Equal (new[] { API.Result.SUCCESS, API.Result.SUCCESS }, results);
		Assert.Equal (113, AppSettings.userId);
		Assert.Equal ("ミナ", AppData.userData.GetMyInfo ().nickname);
		Assert.Equal (1000, AppData.itemData.GetInfoById (1005).num);
		Assert.Equal (5, AppData.lifeData.GetMyInfo ().life);
		Assert.True (API.isAlreadyLogin ());
	}

	[Fact]
	public void MainDataHoldsTheServersCurrentState () {
		AsUser (1, 0);
		// AppData.Init runs between the two calls, so the 700 checked below (300 used out of 1000)
		// has to come from GetMainData's reply.
		Call (cb => API.UseItems (cb, new Dictionary<int, int> { { 1005, 300 } }, false));
		AppData.Init ();
		Call (cb => API.GetMainData (cb));
		Assert.Equal (new[] { API.Result.SUCCESS, API.Result.SUCCESS }, results);
		Assert.Equal ("テスト", AppData.userData.GetMyInfo ().nickname);
		Assert.Equal (700, AppData.itemData.GetInfoById (1005).num);
		Assert.Equal (5, AppData.lifeData.GetMyInfo ().life);
		Assert.DoesNotContain ("LoadingSpinner", Screen ());
	}

	[Fact]
	public void ErrorReplyOpensTheRetryDialogAndOkSendsAgain () {
		// User 999 has no account, so login fails. The retry dialog opens and no result is
		// reported while it is up.
		AsUser (999, 0);
		Call (cb => API.ExecLogin (cb));
		Assert.Contains ("再送信しますか", Screen ("WindowParent"));
		Assert.Empty (results);
		// Switching to a known user before tapping OK proves the resend reads the user id again:
		// the reply is user 1's, and the call finally reports SUCCESS.
		AppSettings.userId = 1;
		Do ("tap WindowParent/DialogErrorRetry(Clone)/ContentRoot/BtnSelect");
		Assert.Equal (new[] { API.Result.SUCCESS }, results);
		Assert.Equal ("テスト", AppData.userData.GetMyInfo ().nickname);
		Assert.DoesNotContain ("DialogErrorRetry", Screen ());
	}

	[Fact]
	public void PuzzleErrorOnlyOffersToSendAgain () {
		AsUser (1, 0);
		// Using 1500 when 1000 are held is refused. With the last argument true, the error dialog
		// offers a resend button and no cancel.
		Call (cb => API.UseItems (cb, new Dictionary<int, int> { { 1005, 1500 } }, true));
		Assert.Contains ("再送信します。", Screen ("WindowParent"));
		Assert.DoesNotContain ("BtnCancel", Screen ());
		Call (cb => API.GetPresent (cb, 0, 1, 0));
		Do ("tap WindowParent/DialogError(Clone)/ContentRoot/BtnSelect");
		// Results are checked only after the tap. Two SUCCESS entries and item 1005 at 0 show that
		// the resent item use went through along with GetPresent.
		Assert.Equal (new[] { API.Result.SUCCESS, API.Result.SUCCESS }, results);
		Assert.Equal (0, AppData.itemData.GetInfoById (1005).num);
	}

	[Fact]
	public void UnreachableServerOpensTheServerDownDialogAndFreesTheQueue () {
		// With the server stopped, the request fails at the connection. That opens the server-down
		// dialog, not the retry one, and reports no result. A call succeeding after StartServer
		// shows the queue was released.
		StopServer ();
		Call (cb => API.GetServerTime (cb));
		Assert.Contains ("サーバーエラー", Screen ("WindowParent"));
		Assert.DoesNotContain ("DialogErrorRetry", Screen ());
		Assert.Empty (results);
		StartServer ();
		Call (cb => API.GetServerTime (cb));
		Assert.Equal (new[] { API.Result.SUCCESS }, results);
	}

	[Fact]
	public void ReplyTimeSetsTheGameClock () {
		// MinValue makes any update visible. The reply's time must land within a minute of the
		// local clock.
		QualaroUnity.nowTime = DateTime.MinValue;
		Call (cb => API.GetServerTime (cb));
		Assert.InRange (QualaroUnity.nowTime, DateTime.Now.AddMinutes (-1), DateTime.Now.AddMinutes (1));
	}

	[Fact]
	public void QueuedRequestsRunOneAtATimeInOrder () {
		var log = new List<string> ();
		// Assigned after both requests are queued and before the engine runs. The callbacks read
		// second.www, which stays null until the second request has started.
		NC second = null;
		NC Queue (string name) {
			var p = new Dictionary<string, string> { { "category", "account" }, { "command", "createAccount" }, { "nickname", name } };
			NC nc = NC.Create (NC.RequestType.POST, URL.API_URL, p, (type, t) => {
				if (type == NC.EventType.FINISHED)
					log.Add (name + (string)t.responseJsonObject["user_info"]["user_id"] + (second.www == null ? " alone" : ""));
			});
			nc.AddRequestQueue ();
			return nc;
		}
		Queue ("ア");
		second = Queue ("イ");
		EngineLoop.RunUntilIdle ();
		Assert.Equal (new[] { "ア113 alone", "イ114" }, log);
	}

	[Fact]
	public void ResourceLoaderLoadsOnceAndAnswersEveryWaitingCaller () {
		// Each URL is asked for twice before the engine runs. The loader must fetch each once and
		// hand the same object to both callers, which Assert.Same checks.
		string html = URL.HELP_URL, png = string.Format (URL.GACHA_BANNER_TEXTURE, 1);
		var got = new List<object> ();
		foreach (string url in new[] { html, html, png, png })
			QUALARO_ResourceLoader.Load (url == png ? ResourceType.TEXTURE : ResourceType.TEXT, url, (u, r) => got.Add (r));
		EngineLoop.RunUntilIdle ();
		Assert.Equal (4, got.Count);
		Assert.Contains ("ヘルプ", (string)got[0]);
		Assert.Same (got[0], got[1]);
		Assert.Equal (1, Assert.IsType<Texture2D> (got[2]).width);
		Assert.Same (got[2], got[3]);
		// With the server down, a fresh load of the PNG still yields the same texture, so it is
		// served from what the loader kept.
		StopServer ();
		QUALARO_ResourceLoader.Load (ResourceType.TEXTURE, png, (u, r) => got.Add (r));
		EngineLoop.RunUntilIdle ();
		Assert.Same (got[2], got[4]);
	}

	[Fact]
	public void MissingResourceReportsAnErrorToEveryCallerAndIsNotKept () {
		string url = URL.CDN_ORIGIN + "gacha/banner_9.png";
		int errors = 0, loads = 0;
		for (int i = 0; i < 2; i++)
			QUALARO_ResourceLoader.Load (ResourceType.TEXTURE, url, (u, r) => loads++, u => { errors++; return false; });
		EngineLoop.RunUntilIdle ();
		QUALARO_ResourceLoader.Load (ResourceType.TEXTURE, url, (u, r) => loads++, u => { errors++; return false; });
		EngineLoop.RunUntilIdle ();
		Assert.Equal ((0, 3), (loads, errors));
	}

	// unknown account: the user cancels, the id is forgotten; taken over (another device's seq): a notice, then ERROR once
	[Theory]
	[InlineData (999, 0, "DialogErrorRetry", "BtnCancel", -1, false)]
	[InlineData (1, 5, "DialogMS_ONLY2", "BtnSelect", 1, false)]
	[InlineData (1, 5, "DialogMS_ONLY2", "BtnSelect", 1, true)]
	public void ErrorReasonsEndTheCallWithTheirDialog (int user, int seq, string dialog, string button, int userAfter, bool start) {
		AsUser (user, seq);
		if (start) Call (cb => API.StartPuzzle (cb, 1, 1, 1, 0, 0, 0, 0, 0)); else Call (cb => API.ExecLogin (cb));
		// The dialog is named per row and tapped under WindowParent. The single ERROR result shows
		// the call ends there and is not sent again.
		Do ("tap WindowParent/" + dialog + "(Clone)/ContentRoot/" + button);
		Assert.Equal (new[] { API.Result.ERROR }, results);
		Assert.Equal (userAfter, AppSettings.userId);
	}

	[Fact]
	public void NewMasterVersionIsDownloadedAndMarksTheSqliteFilesForDownload () {
		// Version 0 makes the server's version 1 count as new. The master SQLite file is
		// downloaded and the stored version becomes 1.
		AppSettings.severVersion = 0;
		API.InitData ();
		Call (cb => API.GetInitializeDate (cb));
		Assert.Equal (new[] { API.Result.SUCCESS }, results);
		Assert.Equal (1, AppSettings.severVersion);
		Assert.True (File.Exists (QUALARO_AssetManager.dataPath + "assets/" + URL.SQLITE_FILE_NAME));
		Assert.NotNull (AppData.itemData.GetMasterById (1005));
		Assert.True (QUALARO_Singleton<AppData>.instance.severVersion);
	}

	// the server's own settings: maintenance on, or a newer app required; the call ends at that dialog
	[Theory]
	[InlineData ("\"maintenance\":\"0\"", "\"maintenance\":\"1\"", "ただいまメンテナンス中です。")]
	[InlineData ("\"app_version\":\"1.0.0\"", "\"app_version\":\"2.0.0\"", "UpdateMainte3")]
	public void ServerSettingsStopTheCallWithTheirDialog (string setting, string changed, string shown) {
		StopServer ();
		// The server restarts with each row's first setting string replaced by the second. No
		// result and no retry dialog show that the call stops at that dialog.
		StartServer (setting, changed);
		AsUser (1, 0);
		Call (cb => API.GetMainData (cb));
		Assert.Contains (shown, Screen ());
		Assert.DoesNotContain ("DialogErrorRetry", Screen ());
		Assert.Empty (results);
	}
}
