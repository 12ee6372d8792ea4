// Test base: a fresh data folder and a fresh engine for each test, driven the way the player drives the game.
using System;
using System.IO;
using System.Linq;
using Microsoft.AspNetCore.Builder;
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
	}

	/// <summary>Starts a fresh game server stand-in on a free port and points the game at it.</summary>
	protected string StartServer () {
		server = GameServerHost.Start ("http://127.0.0.1:0");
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

	/// <summary>Everything the game printed so far.</summary>
	protected string Output { get { return output.ToString (); } }
	protected void Load (string scene) { Player.Start (scene); }
	protected void Do (string command) { Player.Execute (command); }
	protected string Screen (string path = "") { return Player.Tree (path); }

	public virtual void Dispose () {
		EngineLoop.Reset ();
		StopServer ();
		Console.SetOut (console);
		try { Directory.Delete (dataDir, true); } catch (IOException) { }
	}
}
