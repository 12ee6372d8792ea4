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
	// The puzzle board moves its pieces in its own update, with no coroutine: until a move, its chain and its combo telop have settled, the game is busy.
	static Player () {
		EngineLoop.AddBusyCheck (BoardActing);
	}

	static bool BoardActing () {
		PuzzleManager m = PuzzleManager.instance;
		return m != null && m.mode < PuzzleManager.Mode.END_CHEKING && m.fieldPresenter?.isActing == true && (!m.pause || ((PuzzleContainerUI)m.effectPresenter.view).comboTelop.gameObject.activeSelf);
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
		// A board's chain and telops hold the command however long they last.
		do EngineLoop.RunUntilIdle (); while (BoardActing ());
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
		// A touch target that code has moved (a board's piece) and a tutorial's hint show where they stand.
		Vector3 at = t.localPosition;
		Collider2D c2 = t.GetComponent<Collider2D> ();
		if ((c2 != null || t.parent?.name == "TutorialWindow") && (at.x != 0 || at.y != 0)) sb.Append (" (").Append (Mathf.RoundToInt (at.x)).Append (',').Append (Mathf.RoundToInt (at.y)).Append (')');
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
		// A touch target that can't be touched now (a closed stage, a piece a tutorial step leaves out).
		Collider c3 = t.GetComponent<Collider> ();
		if (c2 != null && !c2.enabled || c3 != null && !c3.enabled) sb.Append (" <disabled>");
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
