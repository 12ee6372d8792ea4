// A logged-in player on the puzzle board, through PuzzleManager as PuzzleScene joins it (the puzzle, tutorial and result tests).
using System;
using App.Common.Data;
using App.Map.Main;
using App.Puzzle.Main;
using UnityEngine;
using Xunit;

public abstract class PuzzleTest : GameTest {
	protected PuzzleTest (bool tutorialsDone = true) {
		StartGame ();
		LogIn ("パズル");
		if (tutorialsDone) EndTutorials ();
		Download ();
		UnityEngine.Random.InitState (7);
	}

	protected static PuzzleManager Manager { get { return PuzzleManager.instance; } }
	protected static PuzzlePiece At (int row, int col) { return Manager.fieldPresenter.GetPieceByPosition (row, col); }
	protected static string Label (string path) { return GameObject.Find (path).GetComponent<UILabel> ().text; }
	protected static bool Breaking (PuzzlePiece p) { return p != null && (p.isBreak || p.isAction || p.isActionEnd || !p.gameObject.activeSelf); }

	/// <summary>A tap as soon as touch is back (taps lock it for a moment).</summary>
	protected static void Tap (GameObject go) { Assert.True (Until (() => UICamera.Tap (go))); }
	protected static void Tap (string path) { Tap (GameObject.Find (path)); }

	/// <summary>Runs frames until the board rests after a move.</summary>
	protected static void Settle () {
		Assert.True (Until (() => !Manager.fieldPresenter.isActing && !Manager.pause, 30f));
	}

	/// <summary>Stage 1-1-N as the stage dialog makes it (the master's values), with the limit and goal given.</summary>
	protected void StartStage (int stage, int limit = 20, int score1 = 1000) {
		PuzzleLocalData data = MapSelectedStageDialog.CreateLocalData (1, 1, stage);
		data.limit = limit;
		data.score1 = score1;
		AppData.SetPuzzleLocalData (data);
		Load ("Puzzle");
		Do ("wait 4");
		Assert.Equal (PuzzleManager.Mode.PLAYING, Manager.mode);
	}

	/// <summary>Runs until a new play of the stage runs; with the tutorials done its start may first offer a video for a start item, declined here.</summary>
	protected static void UntilANewPlayRuns (PuzzleManager first) {
		const string OFFER = "WindowParent/Dialog_RewardPuzzleStart(Clone)";
		Assert.True (Until (() => Manager != null && Manager != first && (Manager.isRunning || GameObject.Find (OFFER) != null), 10f));
		if (!Manager.isRunning) Assert.True (Until (() => UICamera.Tap (GameObject.Find (OFFER + "/ContentRoot/BtnCancel"))));
		Assert.True (Until (() => Manager.isRunning));
	}

	protected static void Drag (int row, int col, int dx, int dy) {
		Assert.True (UICamera.Drag (At (row, col).gameObject, new Vector2 (dx, dy)));
	}

	/// <summary>Drags the first piece whose swap with its right or lower neighbour makes a line.</summary>
	protected static void DragAMove () {
		Func<int, int, int> type = (r, c) => At (r, c) != null && At (r, c).isPieceNormal ? At (r, c).type : -1;
		Func<int[,], int, int, bool> line = (g, r, c) => {
			int t = g[r, c], h = 1, v = 1;
			for (int k = c - 1; k >= 0 && g[r, k] == t; k--) h++;
			for (int k = c + 1; k < 8 && g[r, k] == t; k++) h++;
			for (int k = r - 1; k >= 0 && g[k, c] == t; k--) v++;
			for (int k = r + 1; k < 8 && g[k, c] == t; k++) v++;
			return t > 0 && (h >= 3 || v >= 3);
		};
		for (int i = 0; i < 128; i++) {
			int r = i / 16, c = i / 2 % 8, r2 = r + i % 2, c2 = c + 1 - i % 2;
			if (r2 > 7 || c2 > 7) continue;
			var g = new int[8, 8];
			for (int k = 0; k < 64; k++) g[k / 8, k % 8] = type (k / 8, k % 8);
			(g[r, c], g[r2, c2]) = (g[r2, c2], g[r, c]);
			if (g[r, c] > 0 && g[r2, c2] > 0 && (line (g, r, c) || line (g, r2, c2))) {
				Drag (r, c, (c2 - c) * 60, (r - r2) * 60);
				return;
			}
		}
		Assert.Fail ("no move");
	}
}
