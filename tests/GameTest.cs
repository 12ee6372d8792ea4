// Test base: a fresh data folder and a fresh engine for each test, driven the way the player drives the game.
using System;
using System.IO;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior (DisableTestParallelization = true)]

public abstract class GameTest : IDisposable {
	protected readonly string dataDir = Path.Combine (Path.GetTempPath (), "apptest-" + Guid.NewGuid ().ToString ("N"));
	readonly StringWriter output = new StringWriter ();
	readonly TextWriter console = Console.Out;

	protected GameTest () {
		Directory.CreateDirectory (dataDir);
		Environment.SetEnvironmentVariable ("APP_DATA_DIR", dataDir);
		Console.SetOut (output);
		EngineLoop.Reset ();
	}

	/// <summary>Everything the game printed so far.</summary>
	protected string Output { get { return output.ToString (); } }
	protected void Load (string scene) { Player.Start (scene); }
	protected void Do (string command) { Player.Execute (command); }
	protected string Screen (string path = "") { return Player.Tree (path); }

	public virtual void Dispose () {
		EngineLoop.Reset ();
		Console.SetOut (console);
		try { Directory.Delete (dataDir, true); } catch (IOException) { }
	}
}
