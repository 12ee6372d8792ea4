// A logged-in player on the puzzle board, through PuzzleManager as PuzzleScene joins it (PuzzleTests, PuzzleRulesTests).
using App.Common.Data;
using App.Map.Main;
using App.Puzzle.Main;
using UnityEngine;
using Xunit;

public abstract class PuzzleTest : GameTest {
	protected PuzzleTest () {
		StartGame ();
		LogIn ("パズル");
		Download ();
		UnityEngine.Random.InitState (7);
	}

	protected static PuzzleManager Manager { get { return PuzzleManager.instance; } }
	protected static PuzzlePiece At (int row, int col) { return Manager.fieldPresenter.GetPieceByPosition (row, col); }
	protected static string Label (string path) { return GameObject.Find (path).GetComponent<UILabel> ().text; }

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

	protected static void Drag (int row, int col, int dx, int dy) {
		Assert.True (UICamera.Drag (At (row, col).gameObject, new Vector2 (dx, dy)));
	}
}
