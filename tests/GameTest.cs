// Test base: a fresh data folder and a fresh engine for each test, driven the way the player drives the game.
using System;
using System.IO;
using System.Linq;
using App.Common.Data;
using App.Common.Dialog;
using App.Common.Display.Character;
using App.Common.Global;
using Microsoft.AspNetCore.Builder;
using pumpkin.display;
using Qualaro.Unity.Native;
using Qualaro.Unity.Utils;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior (DisableTestParallelization = true)]

public abstract class GameTest : IDisposable {
	protected readonly string dataDir = Path.Combine (Path.GetTempPath (), "apptest-" + Guid.NewGuid ().ToString ("N"));
	readonly StringWriter output = new StringWriter ();
	readonly TextWriter console = Console.Out;
	WebApplication server;

	protected GameTest () {
		Directory.CreateDirectory (dataDir);
		Environment.SetEnvironmentVariable ("APP_DATA_DIR", dataDir);
		Console.SetOut (output);
		EngineLoop.Reset ();
		QUALARO_TouchInterceptor.UnlockAll ();
		App.Common.Tutorial.TutorialManager.Finish ();
	}

	/// <summary>Starts a fresh game server stand-in on a free port and points the game at it; with from, its data files have from replaced by to.</summary>
	protected string StartServer (string from = null, string to = null) {
		string dir = null;
		if (from != null) {
			dir = Directory.CreateDirectory (Path.Combine (dataDir, "server")).FullName;
			foreach (string f in new[] { "master.sql", "user.sql", "seed.json" })
				File.WriteAllText (Path.Combine (dir, f), File.ReadAllText (Path.Combine (AppContext.BaseDirectory, "data", f)).Replace (from, to));
		}
		server = GameServerHost.Start ("http://127.0.0.1:0", dir);
		string url = server.Urls.First () + "/";
		Environment.SetEnvironmentVariable ("GAME_SERVER_URL", url);
		return url;
	}
	protected void StopServer () {
		if (server == null) return;
		server.StopAsync ().GetAwaiter ().GetResult ();
		server.DisposeAsync ().AsTask ().GetAwaiter ().GetResult ();
		server = null;
	}

	/// <summary>The SQLite files the Title scene downloads (the master one unless not), saved under dataPath/assets.</summary>
	protected static void DownloadSqlite (bool master = true) {
		string dir = QUALARO_AssetManager.dataPath + "assets/";
		Directory.CreateDirectory (dir);
		foreach (string file in master ? new[] { URL.SQLITE_FILE_NAME, URL.SQLITE_USER_FILE_NAME } : new[] { URL.SQLITE_USER_FILE_NAME })
			File.WriteAllBytes (dir + file, new WWW (URL.CDN_ORIGIN + "assets/" + file).bytes);
	}

	/// <summary>The game before login: the native link, the server (unless one runs), the SQLite files, empty data.</summary>
	protected void StartGame (bool master = true) {
		QUALARO_NativeLink.Init ();
		if (server == null) StartServer ();
		DownloadSqlite (master);
		QUALARO_Singleton<AppData>.instance.severVersion = false;
		API.InitData ();
	}

	/// <summary>The CDN's assets (the character bundles), as the Title scene downloads them.</summary>
	protected static void Download () {
		AppAsset.DownloadServerAssets (r => { }, LoadingSpinner.Open ());
		EngineLoop.RunUntilIdle ();
	}

	/// <summary>The character's own clip inside a CharacterAnimation (its label is the form shown).</summary>
	protected static MovieClip Form (Component anim) { return anim.GetComponent<CharacterAnimation> ().movieClip.getChildAt<MovieClip> (0); }

	protected static void AsUser (int id, int seq = 0) { AppSettings.userId = id; AppSettings.takeOverNum = seq; }

	/// <summary>Logs in as a new account of that nickname, or as user 1 (null); masters: GetInitializeDate first, as the Title scene does.</summary>
	protected static void LogIn (string nickname, bool masters = true) {
		if (nickname == null) AsUser (1);
		if (masters) Call (cb => API.GetInitializeDate (cb));
		if (nickname != null) Call (cb => API.CreateAccount (cb, "0101", nickname, ""));
		Call (cb => API.ExecLogin (cb));
	}

	/// <summary>The item groups from the master file, as the Title scene's login step reads them.</summary>
	protected static void LoadItemGroups () {
		SqliteDatabase db = QUALARO_SingletonMonoBehaviour<SqliteDatabase>.instance;
		db.SetSqliteDatabase (URL.SQLITE_FILE_NAME);
		AppData.itemData.SetGroupMastersFromSql (db.ExecuteQuery ("select * from item_group_mst"));
	}

	/// <summary>Logs in again as the same player, as a new start of the game does.</summary>
	protected void Restart () {
		int id = AppSettings.userId, seq = AppSettings.takeOverNum;
		EngineLoop.Reset ();
		StartGame ();
		AsUser (id, seq);
		Call (cb => API.GetInitializeDate (cb));
		Call (cb => API.ExecLogin (cb));
		UnityEngine.Random.InitState (7);
	}

	/// <summary>The player has seen every tutorial: the server keeps it in the user's tutorial_num.</summary>
	protected static void EndTutorials () {
		Call (cb => API.ChangeUserData (cb, 1, AppData.userData.GetMyInfo (), -1, -1, (uint)App.Common.Tutorial.TutorialManager.Sequence.ALL));
	}

	/// <summary>Sends the call and runs until idle; it must succeed.</summary>
	protected static void Call (Action<API.ResponseCallback> call) {
		API.Result? result = null;
		call ((r, nc) => result = r);
		EngineLoop.RunUntilIdle ();
		Assert.Equal (API.Result.SUCCESS, result);
	}

	/// <summary>Runs frames until the condition holds (true) or the time is up (false).</summary>
	protected static bool Until (Func<bool> condition, float seconds = 6f) {
		for (float t = 0; t < seconds; t += EngineLoop.FrameTime) {
			EngineLoop.Frame ();
			if (condition ()) return true;
		}
		return false;
	}

	/// <summary>Everything the game printed so far.</summary>
	protected string Output { get { return output.ToString (); } }
	protected void Load (string scene) { Player.Start (scene); }
	protected void Do (string command) { Player.Execute (command); }
	protected string Screen (string path = "") { return Player.Tree (path); }

	public virtual void Dispose () {
		EngineLoop.Reset ();
		Game.AcceptReceipts = false;
		StopServer ();
		Console.SetOut (console);
		try { Directory.Delete (dataDir, true); } catch (IOException) { }
	}
}
