// The tutorials through PuzzleManager as PuzzleScene joins it, for a new player: stage 1's scripted sequence on its
// fixed board (src/Resources/Puzzle/Stage/1_1_1.txt), a trap's sequence on stage 2, and what the server keeps of them.
using System.Linq;
using App.Common.Data;
using App.Common.Global;
using App.Common.Tutorial;
using App.Puzzle.Main;
using UnityEngine;
using Xunit;

/// <summary>
/// Plays the tutorial sequences as a new player would, using PuzzleTest's stage start and board
/// helpers. PlayStep is the shared driver: it reads the current step number, does the tap on the
/// window or the drag on the touchable pieces, then waits until the step number changes or the
/// tutorial stops. The tests check the step number, the hint positions, which pieces take a touch,
/// the move limit label, and the tutorial bits kept in AppData and on the server.
/// </summary>
public class TutorialTests : PuzzleTest {
	public TutorialTests () : base (false) { }

	static GameObject Window (string path) { return GameObject.Find ("TutorialWindow/" + path); }
	static string Message () { return Window ("Window/LblMessage").GetComponent<UILabel> ().text; }
	/// <summary>
	/// Pieces on the board (a row below 0 is off it), active and with an enabled collider, which
	/// are the ones the current step lets the player touch.
	/// </summary>
	static PuzzlePiece[] Touchable () { return Manager.fieldPresenter.pieces.Where (p => p.gameObject.activeSelf && p.row >= 0 && p.GetComponent<BoxCollider2D> ().enabled).ToArray (); }

	/// <summary>The player's part in the step: a tap on the window, or the move (or skill) the step lets through.</summary>
	static void PlayStep () {
		int step = TutorialManager.currentSequenceNum;
		// A CameraBack object means the step is waiting for a tap on the window and not a move.
		if (Window ("CameraBack") != null) Assert.True (UICamera.Tap (Window ("CameraBack")));
		else {
			PuzzlePiece[] on = Touchable ();
			// With two touchable pieces the drag goes from the first toward the second: the column
			// difference gives x, and the row difference is inverted because rows grow downward
			// while y grows up, e.g. (3,5) to (3,6) gives (60, 0), a drag to the right. With one
			// piece each direction is tried until one advances the step.
			PuzzlePiece a = on[0], b = on.Length > 1 ? on[1] : null;
			foreach (var d in b != null ? new[] { new Vector2 ((b.column - a.column) * 60, (a.row - b.row) * 60) } : new[] { Vector2.right, Vector2.left, Vector2.up, Vector2.down }) {
				Assert.True (UICamera.Drag (a.gameObject, d * 60));
				if (Until (() => TutorialManager.currentSequenceNum != step || TutorialManager.IsNotExecuting (), 10f)) break;
			}
		}
		// Fails the test if the step neither advances nor ends within ten seconds.
		Assert.True (Until (() => TutorialManager.currentSequenceNum != step || TutorialManager.IsNotExecuting (), 10f));
	}

	[Fact]
	public void StageOneRunsItsSequenceOnThePlayersMovesAndTheStageEndKeepsIt () {
		StartStage (1, 10);
		Assert.True (AppData.puzzleLocalData.isTutorial);
		Assert.NotNull (Manager.GetPresentor<PuzzleTutorialAchivementPresenter> ());
		Assert.True (TutorialManager.IsExecuting (TutorialManager.Sequence.STAGE01));
		// The sequence is already at step 3 on the first message.
		Assert.Equal (3, TutorialManager.currentSequenceNum);
		Assert.Equal ("パズルの遊び方を説明します", Message ());
		// No piece takes a touch while a message step waits for a tap.
		Assert.Empty (Touchable ());
		PlayStep ();

		// Step 4: hints on the three pieces of the line, only the two to swap take a touch, the window takes none.
		Assert.Equal (4, TutorialManager.currentSequenceNum);
		Assert.Null (Window ("CameraBack"));
		Assert.Equal (new[] { "CIRCLE_S", "CIRCLE_S", "CIRCLE_S" }, Enumerable.Range (0, 3).Select (i => Window ("Hint" + i).GetComponent<UISprite> ().spriteName));
		// A hint sits 110 below the piece it marks.
		Assert.Equal (At (3, 6).transform.localPosition + new Vector3 (0, -110), Window ("Hint2").transform.localPosition);
		Assert.Equal (new[] { At (3, 5), At (3, 6) }, Touchable ().OrderBy (p => p.column));
		// A drag on a piece the step does not allow is refused.
		Assert.False (UICamera.Drag (At (2, 0).gameObject, new Vector2 (60, 0)));
		PlayStep ();
		Assert.Equal (5, TutorialManager.currentSequenceNum);
		Assert.Equal (At (3, 2).transform.localPosition + new Vector3 (0, -110), Window ("Hint0").transform.localPosition);
		// The step's swap counts as a real move, as the limit label shows.
		Assert.Equal ("9", Label ("UI/LblLimit"));

		int last = 0;
		// Plays every remaining step, keeping the number of the last one before the sequence
		// ended.
		while (!TutorialManager.IsNotExecuting ()) { last = TutorialManager.currentSequenceNum; PlayStep (); }
		Assert.Equal (16, last);
		Assert.Null (GameObject.Find ("TutorialWindow"));
		// With the sequence over, all 64 pieces take a touch again.
		Assert.Equal (64, Touchable ().Length);
		// The sequence is only marked for the update; it is not ended until the stage end sends
		// it.
		Assert.Equal ((uint)TutorialManager.Sequence.STAGE01, AppData.puzzleLocalData.updateTutorialNum);
		Assert.False (TutorialManager.isEnded);

		// The last turn ends the stage; endPuzzle takes the sequence into the player's tutorial_num.
		Assert.Equal ("1", Label ("UI/LblLimit"));
		DragAMove ();
		Assert.True (Until (() => Output.Contains ("puzzle ended_"), 30f));
		Assert.True (Until (() => !TutorialManager.NeedsBegin (TutorialManager.Sequence.STAGE01)));
		Restart ();
		// After the restart the player data comes back from the server, so this checks what
		// endPuzzle stored.
		Assert.Equal (1u, AppData.userData.GetMyInfo ().tutorialNum);
		StartStage (1);
		Assert.True (TutorialManager.IsNotExecuting ());
		Assert.Null (GameObject.Find ("TutorialWindow"));
		Assert.Empty (EngineLoop.Exceptions);
	}

	[Fact]
	public void AStageWhoseTutorialWillRunOffersNoBoostersOthersDo () {
		const string DIALOG = "WindowParent/MapSelectedStageDialog(Clone)/ContentRoot/";
		Load ("Map");
		Do ("tap MapMainView/Stages/Stage1");
		// A stage whose tutorial will run shows no booster, uses no item and leaves booster 101 at
		// 1.
		Assert.Null (GameObject.Find (DIALOG + "Booster101"));
		Tap (DIALOG + "BtnStart");
		Assert.True (Until (() => TutorialManager.IsExecuting (TutorialManager.Sequence.STAGE01), 10f));
		Assert.Empty (AppData.puzzleLocalData.useItemIds);
		Assert.Equal (1, AppData.itemData.GetInfoById (101).num);

		// Marks STAGE01 done on the server and stops the running sequence, so stage 1 no longer
		// runs its tutorial and offers boosters.
		Call (cb => API.ChangeUserData (cb, 1, AppData.userData.GetMyInfo (), -1, -1, (uint)TutorialManager.Sequence.STAGE01));
		TutorialManager.Finish ();
		Load ("Map");
		Do ("tap MapMainView/Stages/Stage1");
		Do ("tap " + DIALOG + "Booster101");
		Assert.True (GameObject.Find (DIALOG + "Booster101/Check").activeSelf);
	}

	[Fact]
	public void AStepRefusesASwapTowardAPieceItDoesNotLetBeTouched () {
		StartStage (1);
		PlayStep ();
		Drag (3, 5, 0, -60); // (3,5) is let, (4,5) below it is not
		Do ("wait 2");
		// The refused swap leaves the step at 4 and the move limit unchanged.
		Assert.Equal (4, TutorialManager.currentSequenceNum);
		Assert.Equal ("20", Label ("UI/LblLimit"));
		PlayStep ();
		Assert.Equal (5, TutorialManager.currentSequenceNum);
	}

	[Fact]
	public void ATrapSequenceShowsItsTrapOnceAndTheServerKeepsIt () {
		// tutorialNum is a bit set: 7 sets its three lowest bits, and together with GACHA this
		// makes isEnded true.
		uint done = 7 | (uint)TutorialManager.Sequence.GACHA;
		Call (cb => API.ChangeUserData (cb, 1, AppData.userData.GetMyInfo (), -1, -1, done));
		Assert.True (TutorialManager.isEnded);
		StartStage (2);
		Assert.True (TutorialManager.IsExecuting (TutorialManager.Sequence.PUZZLE_TRAP_COVER));
		PuzzleSquare cover = Manager.fieldPresenter.GetSquareByPosition (5, 2, false);
		// The hint sits 110 below the covered square.
		Assert.Equal (new Vector3 (cover.x, cover.y - 110), Window ("Hint0").transform.localPosition);
		Assert.Equal ("印のところにおおわれたマスがあるよ", Message ());
		PlayStep ();
		Assert.Equal (1, TutorialManager.currentSequenceNum);
		PlayStep ();
		Assert.True (TutorialManager.IsNotExecuting ());
		Assert.Null (GameObject.Find ("TutorialWindow"));
		// The cover sequence's bit is added to the bits already set.
		Assert.Equal (done | (uint)TutorialManager.Sequence.PUZZLE_TRAP_COVER, AppData.userData.GetMyInfo ().tutorialNum);

		// After a new start the next trap's sequence runs, not the cover's again.
		Restart ();
		StartStage (2);
		Assert.True (TutorialManager.IsExecuting (TutorialManager.Sequence.PUZZLE_TRAP_MULTI_S));
		Assert.Empty (EngineLoop.Exceptions);
	}
}
