// The start: plays the Unity player's part. Loads a scene's view file, runs frames and reads commands.
using System;
using System.IO;
using System.Linq;
using System.Text;
using UnityEngine;
using UnityEngine.SceneManagement;
using pumpkin.display;
using App.Puzzle.Main;
using Qualaro.Unity.Display;

public static class Player {
	// The puzzle board moves its pieces in its own update, with no coroutine: until a move and its chain have settled, the game is busy.
	static Player () {
		EngineLoop.AddBusyCheck (() => PuzzleManager.instance != null && !PuzzleManager.instance.pause && PuzzleManager.instance.mode < PuzzleManager.Mode.END_CHEKING && PuzzleManager.instance.fieldPresenter?.isActing == true);
	}

	public static int Main (string[] args) {
		string scene = args.FirstOrDefault (a => !a.StartsWith ("--")) ?? "Title";
		int s = Array.IndexOf (args, "--script");
		TextReader input = s >= 0 && s + 1 < args.Length ? new StreamReader (args[s + 1]) : Console.In;
		Start (scene, false);
		string line;
		while ((line = input.ReadLine ()) != null) {
			if (line.Trim ().Length == 0 || line.TrimStart ().StartsWith ("#")) continue;
			Console.WriteLine ("> " + line.Trim ());
			if (!Execute (line)) return 0;
		}
		Application.Quit ();
		return 0;
	}

	/// <summary>Loads the first scene as the Unity player does; runs its first frame, or until it settles.</summary>
	public static void Start (string scene, bool settle = true) {
		SceneManager.LoadNow (scene);
		if (settle) EngineLoop.RunUntilIdle (); else EngineLoop.Frame ();
	}

	/// <summary>Runs one command; false on quit.</summary>
	public static bool Execute (string line) {
		string[] p = line.Trim ().Split (' ', 2);
		string rest = p.Length > 1 ? p[1].Trim () : "";
		switch (p[0]) {
		case "quit": Application.Quit (); return false;
		case "wait": EngineLoop.Run (float.Parse (rest, System.Globalization.CultureInfo.InvariantCulture)); break;
		case "load": SceneManager.LoadScene (rest); break;
		case "tree": Console.Write (Tree (rest)); return true;
		case "tap": {
				GameObject go = Find (rest);
				if (go != null && !UICamera.Tap (go)) Console.WriteLine ("tap " + rest + ": not touchable now");
				break;
			}
		case "drag": {
				string[] a = rest.Split (' ');
				GameObject go = Find (a[0]);
				var inv = System.Globalization.CultureInfo.InvariantCulture;
				if (go != null && !UICamera.Drag (go, new Vector2 (float.Parse (a[1], inv), float.Parse (a[2], inv)))) Console.WriteLine ("drag " + a[0] + ": not touchable now");
				break;
			}
		case "type": {
				string[] a = rest.Split (' ', 2);
				UIInput field = Find (a[0])?.GetComponent<UIInput> ();
				if (field == null) { Console.WriteLine ("type: no input at " + a[0]); break; }
				field.value = a.Length > 1 ? a[1] : "";
				field.Submit ();
				break;
			}
		default: Console.WriteLine ("unknown command " + p[0] + " (tap, drag, type, wait, load, tree, quit)"); return true;
		}
		EngineLoop.RunUntilIdle ();
		return true;
	}

	public static GameObject Find (string path) {
		GameObject go = GameObject.Find (path);
		if (go == null) Console.WriteLine ("no active object at " + path);
		return go;
	}

	/// <summary>The live active hierarchy with each label's text, sprite name and clip label: the screen.</summary>
	public static string Tree (string path = "") {
		var sb = new StringBuilder ();
		if (path.Length > 0) { GameObject go = Find (path); if (go != null) Tree (go.transform, 0, sb); }
		else foreach (GameObject root in EngineLoop.RootObjects ()) if (root.activeSelf) Tree (root.transform, 0, sb);
		return sb.ToString ();
	}

	static void Tree (Transform t, int depth, StringBuilder sb) {
		sb.Append (' ', depth * 2).Append (t.name);
		// A touch target that code has moved (a board's piece) shows where it stands.
		Vector3 at = t.localPosition;
		if (t.GetComponent<Collider2D> () != null && (at.x != 0 || at.y != 0)) sb.Append (" (").Append (Mathf.RoundToInt (at.x)).Append (',').Append (Mathf.RoundToInt (at.y)).Append (')');
		UILabel label = t.GetComponent<UILabel> ();
		if (label != null) sb.Append (" \"").Append (label.text).Append ('"');
		QUALARO_TextureLabel digits = t.GetComponent<QUALARO_TextureLabel> ();
		if (digits != null) sb.Append (" \"").Append (digits.text).Append ('"');
		UISprite sprite = t.GetComponent<UISprite> ();
		if (sprite != null) sb.Append (" [").Append (sprite.spriteName).Append (']');
		MovieClipBehaviour clip = t.GetComponent<MovieClipBehaviour> ();
		if (clip != null && clip.movieClip != null) {
			sb.Append (" <").Append (clip.movieClip.currentLabel).Append ('>');
			InnerClips (clip.movieClip, sb);
		}
		sb.AppendLine ();
		foreach (Transform c in t) if (c.gameObject.activeSelf) Tree (c, depth + 1, sb);
	}

	/// <summary>The labels of the clips inside a clip, depth first (a piece's colour, a trap's state), by name or else by symbol.</summary>
	static void InnerClips (MovieClip mc, StringBuilder sb) {
		for (int i = 0; i < mc.numChildren; i++) {
			MovieClip c = mc.getChildAt<MovieClip> (i);
			if (c == null) continue;
			if (c.currentLabel != null) sb.Append (' ').Append (c.name ?? c.getSymbolName ()).Append (" <").Append (c.currentLabel).Append ('>');
			InnerClips (c, sb);
		}
	}
}
