// The puzzle's traps, skills, items, menu, continue and fail through PuzzleManager as PuzzleScene joins it. Stage 1-1-2
// (src/Resources/Puzzle/Stage/1_1_2.txt) places every trap kind beside a designed move: A drags (6,2) down (lines on the
// covers and through a cage), B drags (5,6) down (a line beside the fence, the concrete and the item box), C drags (5,5)
// left (a line beside the erosion). The other jobs play stage 1-1-1 of PuzzleTests.
using System;
using System.Collections.Generic;
using System.Linq;
using App.Common.Data;
using App.Common.Global;
using App.Puzzle.Main;
using pumpkin.display;
using UnityEngine;
using Xunit;

public class PuzzleRulesTests : PuzzleTest {
	const int NO_GOAL = 1000000;
	/// <summary>
	/// Fixes UnityEngine.Random, so the retry roll lands under the ratio of 50.
	/// </summary>
	const int SEED = 1;

	static PuzzleSquare Sq (int row, int col) { return Manager.fieldPresenter.GetSquareByPosition (row, col, false); }
	static string TrapLabel (int row, int col) { return Sq (row, col).trapWrapper.selfObject.currentLabel; }
	static string Gage () { return GameObject.Find ("UI/MainSkillGage/Num").GetComponent<Qualaro.Unity.Display.QUALARO_TextureLabel> ().text; }
	static int Num (int itemId) { return AppData.itemData.GetInfoById (itemId).num; }

	/// <summary>Drags a piece that the trap on its square holds: nothing moves.</summary>
	static void AssertFixed (int row, int col) {
		PuzzlePiece piece = At (row, col), above = At (row - 1, col);
		Drag (row, col, 0, 60);
		Settle ();
		Assert.Same (piece, At (row, col));
		Assert.Same (above, At (row - 1, col));
	}

	[Fact]
	public void CoversAndCagesAreHitByLinesNotByNeighbours () {
		StartStage (2, 20, NO_GOAL);
		Assert.Equal ("Level_2", TrapLabel (7, 0));
		Assert.Equal ("Idling", TrapLabel (6, 3));
		AssertFixed (7, 3);
		PuzzlePiece caged = At (6, 3);
		bool coverHit = false, cageFirst = false;
		Drag (6, 2, 0, -60);
		// These flags latch with |= because the break labels last only a few frames. The cage must
		// play Break before the piece inside starts to break.
		Assert.True (Until (() => {
			coverHit |= Sq (7, 0).trapWrapper != null && TrapLabel (7, 0) == "Level_2_Break";
			cageFirst |= Sq (6, 3).trapWrapper != null && TrapLabel (6, 3) == "Break" && !Breaking (caged);
			return coverHit && cageFirst && Sq (7, 1).isTrapNone && Sq (6, 3).isTrapNone && Breaking (caged);
		}));
		// Covers hit by a line lose one level and stay covers. (7,3) beside the line stays
		// wrapped.
		Assert.True (Sq (7, 0).isTrapCover);
		Assert.True (Sq (5, 2).isTrapCover);
		Assert.True (Sq (7, 3).isTrapWrapped);
		Settle ();
		Assert.Equal ("Level_1", TrapLabel (7, 0));
		Assert.Equal ("Level_1", TrapLabel (5, 2));
		Assert.Equal ("19", Label ("UI/LblLimit"));
		Assert.Empty (EngineLoop.Exceptions);
	}

	[Fact]
	public void FencesConcreteAndItemBoxesBlockAndBreakByNeighboursAndEffects () {
		StartStage (2, 20, NO_GOAL);
		// These squares hold no piece while their trap is there.
		Assert.Null (At (7, 7));
		Assert.Null (At (5, 7));
		AssertFixed (7, 6);
		PuzzlePiece boxed = At (7, 6), held = At (6, 7);
		bool fenceHit = false;
		Drag (5, 6, 0, -60);
		Assert.True (Until (() => {
			// The fence loses a level from the neighbouring line.
			fenceHit |= TrapLabel (7, 7) == "Level_2_Break";
			return fenceHit && Sq (7, 6).isTrapNone && Breaking (held);
		}));
		Settle ();
		Assert.Same (boxed, At (7, 6));
		// Once the box is broken, the piece it held can move.
		Assert.False (boxed.isFiexed);
		Assert.Equal ("Level_1", TrapLabel (5, 7));
		Assert.Null (At (7, 7));
		Assert.Null (At (6, 7));

		// The bomb's effect on the 3x3 around (5,6) breaks the concrete; the hammer on the fence's tap target breaks the fence.
		Tap ("UI/Item201");
		Assert.Equal (PuzzleManager.Mode.ITEM_SELECT, Manager.mode);
		Tap (At (5, 6).gameObject);
		Assert.True (Until (() => Sq (5, 7).isTrapNone));
		Settle ();
		// Each item starts at one, and one use leaves 0.
		Assert.Equal (0, Num (201));
		Assert.Null (At (7, 7));
		Tap ("UI/Item204");
		// The hammer is aimed at the fence's tap target, not at a piece.
		Tap (Manager.transform.Find ("MultiStage").gameObject);
		Assert.True (Until (() => Sq (7, 7).isTrapNone));
		Settle ();
		// With the traps gone, pieces fall into these squares.
		Assert.NotNull (At (7, 7));
		Assert.NotNull (At (5, 7));
		Assert.Equal (0, Num (204));
		Assert.Equal (PuzzleManager.Mode.PLAYING, Manager.mode);
		Assert.Empty (EngineLoop.Exceptions);
	}

	[Fact]
	public void ErosionSpreadsOneSquareATurnUnlessOneWasBroken () {
		StartStage (2, 20, NO_GOAL);
		Func<int> erosions = () => Manager.fieldPresenter.squares.Count (s => s.isTrapErosion);
		Assert.Equal (1, erosions ());
		Assert.Equal ("Idling", TrapLabel (7, 4)); // its Create has played
		AssertFixed (7, 4);
		PuzzlePiece eroded = At (7, 4);
		Drag (5, 5, -60, 0);
		Assert.True (Until (() => Sq (7, 4).isTrapNone && Breaking (eroded)));
		Settle ();
		Assert.Equal (0, erosions ());
		// Move A breaks no erosion, so the erosion spreads into one square next to (7,4).
		Drag (6, 2, 0, -60);
		Settle ();
		Assert.Equal (1, erosions ());
		Assert.True (Sq (6, 4).isTrapErosion || Sq (7, 5).isTrapErosion);
		Assert.Empty (EngineLoop.Exceptions);
	}

	[Fact]
	public void TheScreenShowsColoursAndTrapsAndTwoDragsInARowBothLand () {
		StartStage (2, 20, NO_GOAL);
		string screen = Screen ("PuzzleManager/Field");
		// Positions use 70 px per cell, centred on the board. (6,2) is ((2 − 3.5)·70, −(6 −
		// 3.5)·70) = (−105,−175).
		Assert.Contains (At (6, 2).name + " (-105,-175) <Idling> PieceMC <Piece0" + At (6, 2).type + ">", screen);
		Assert.Contains ("COVER_56 <Level_2>", screen);
		Assert.Contains ("MULTISTAGE_63 (245,-245)", screen);
		// Each Do drag runs to completion, so both moves count: 20 → 18.
		Do ("drag PuzzleManager/Field/Pieces/" + At (6, 2).name + " 0 -60");
		Do ("drag PuzzleManager/Field/Pieces/" + At (5, 6).name + " 0 -60");
		Assert.Equal ("18", Label ("UI/LblLimit"));
		Assert.Contains ("COVER_56 <Level_1>", Screen ("PuzzleManager/Field"));
		Assert.Empty (EngineLoop.Exceptions);
	}

	[Fact]
	public void ATimeStagesPanelsShowTheirColourOnTheirColourLayer () {
		StartStage (3, 60, NO_GOAL);
		Assert.Contains (At (0, 0).name + " (-245,245) <Idling> PieceMC <Piece_Time> ColorMC <Piece0" + At (0, 0).type + ">", Screen ("PuzzleManager/Field"));
	}

	[Fact]
	public void AFullSkillGaugeTappedRunsTheRowSkillWithoutAChoiceAndItsCharacterJumps () {
		StartStage (1, 20, NO_GOAL);
		// The gauge shows what is left to fill, 20 − value.
		Assert.Equal ("20", Gage ());
		Drag (7, 3, -60, 0);
		Settle ();
		int value = Manager.skillManager.GetValue (0);
		Assert.True (value >= 3);
		Assert.Equal ((20 - value).ToString (), Gage ());

		// Topping it up to 20 leaves "0", and the Tap prompt shows.
		Manager.AddSkillValue (20 - value, 0);
		Settle ();
		Assert.Equal ("0", Gage ());
		Assert.True (GameObject.Find ("UI/MainSkillGage/Tap").activeSelf);
		MovieClip jump = Form (GameObject.Find ("UI/MainCharacter").transform).getChildByName<MovieClip> ("JumpMC");
		Tap ("UI/MainSkillGage");
		// F2 plays on the tap, and F3 plays once pieces break.
		Assert.StartsWith ("F2", jump.currentLabel);
		bool asked = false;
		var broken = new List<PuzzlePiece> ();
		Assert.True (Until (() => {
			asked |= Manager.isModeSkillSelect;
			broken = Manager.fieldPresenter.pieces.Where (Breaking).ToList ();
			return broken.Count > 0;
		}));
		Assert.False (asked);
		Assert.StartsWith ("F3", jump.currentLabel);
		// One whole row, 8 pieces wide.
		Assert.Equal (8, broken.Count);
		Assert.Single (broken.Select (p => p.row).Distinct ());
		Settle ();
		Assert.Equal (PuzzleManager.Mode.PLAYING, Manager.mode);
		value = Manager.skillManager.GetValue (0);
		Assert.True (value < 20);
		Assert.Equal ((20 - value).ToString (), Gage ());
		// The skill costs no turn. The 19 comes from the first drag.
		Assert.Equal ("19", Label ("UI/LblLimit"));
		Assert.Empty (EngineLoop.Exceptions);
	}

	[Fact]
	public void ABreakItemUsedOnAPieceBreaksItAndLowersTheCount () {
		StartStage (1, 20, NO_GOAL);
		Assert.Equal ("1", Label ("UI/Item204/LblValue"));
		Tap ("UI/Item204");
		Assert.Equal (PuzzleManager.Mode.ITEM_SELECT, Manager.mode);
		Assert.Contains ("アイテムを使う場所を選んでください", Label ("UI/MenuCover/LblDescription"));
		PuzzlePiece target = At (3, 3);
		Tap (target.gameObject);
		Assert.True (Until (() => Breaking (target)));
		Settle ();
		Assert.Equal (PuzzleManager.Mode.PLAYING, Manager.mode);
		Assert.Equal ("0", Label ("UI/Item204/LblValue"));
		Assert.Equal (0, Num (204));
		// The continue record follows each item: 204 is spent, 201 is untouched.
		Assert.Equal (0, AppData.itemData.continueItemInfoData.item204Num);
		Assert.Equal (1, AppData.itemData.continueItemInfoData.item201Num);
		Assert.Equal ("20", Label ("UI/LblLimit"));
		// a stage started next leaves the count the device keeps
		Call (cb => API.StartPuzzle (cb, 1, 1, 1, 0, 0, 0, 0, 0));
		Assert.Equal (0, Num (204));

		// None left: the shop offers one; bought with jewels, it is ready to use.
		Tap ("UI/Item204");
		Assert.True (Until (() => GameObject.Find ("WindowParent/ItemPurchaseDialog(Clone)") != null));
		// The price is 3 jewels per item.
		Assert.Contains ("ジュエル3個で1個買いますか？", Screen ("WindowParent"));
		Tap ("WindowParent/ItemPurchaseDialog(Clone)/ContentRoot/BtnSelect");
		Assert.True (Until (() => Manager.mode == PuzzleManager.Mode.ITEM_SELECT));
		Assert.Equal (new[] { 1, 7 }, new[] { Num (204), Num (1002) });
		Assert.Empty (EngineLoop.Exceptions);
	}

	[Fact]
	public void AnItemWithTooFewJewelsAsksToBuyJewelsAndBuysNothing () {
		// The purchases leave one jewel (item 1002), under that price. The UseItems call leaves no
		// item 204.
		for (int i = 0; i < 3; i++) Call (cb => API.PurchaseItem (cb, 2, 1, 1));
		Call (cb => API.UseItems (cb, new Dictionary<int, int> { { 204, 1 } }, true));
		StartStage (1, 20, NO_GOAL);
		Tap ("UI/Item204");
		Assert.True (Until (() => GameObject.Find ("WindowParent/ItemPurchaseDialog(Clone)") != null));
		Tap ("WindowParent/ItemPurchaseDialog(Clone)/ContentRoot/BtnSelect");
		Assert.True (Until (() => GameObject.Find ("WindowParent/DialogS_OKC(Clone)") != null));
		Assert.Contains ("ジュエルが足りません", Screen ("WindowParent"));
		Tap ("WindowParent/DialogS_OKC(Clone)/ContentRoot/BtnSelect");
		Assert.True (Until (() => GameObject.Find ("WindowParent/MatsuPurchaseDialog(Clone)") != null));
		Tap ("WindowParent/MatsuPurchaseDialog(Clone)/ContentRoot/BtnCancel");
		Assert.True (Until (() => GameObject.Find ("WindowParent/ItemPurchaseDialog(Clone)") == null && !Manager.pause));
		Assert.Equal (PuzzleManager.Mode.PLAYING, Manager.mode);
		// A fresh login reloads the server's counts and shows nothing was bought.
		Call (cb => API.ExecLogin (cb));
		Assert.Equal (new[] { 0, 1 }, new[] { Num (204), Num (1002) });
		Assert.Empty (EngineLoop.Exceptions);
	}

	[Fact]
	public void TheMenuPausesAndResumesRetryRestartsTheStageAndBackToTheMapLoadsMap () {
		StartStage (1, 20, NO_GOAL);
		Tap ("UI/BtnMenu");
		Assert.True (Until (() => GameObject.Find ("WindowParent/PuzzleMenuDialog(Clone)") != null));
		Assert.True (Manager.pause);
		PuzzlePiece piece = At (7, 3);
		// A drag during the menu's pause moves nothing.
		Drag (7, 3, -60, 0);
		Do ("wait 1");
		Assert.Same (piece, At (7, 3));
		Tap ("WindowParent/PuzzleMenuDialog(Clone)/ContentRoot/BtnResume");
		Assert.True (Until (() => GameObject.Find ("WindowParent/PuzzleMenuDialog(Clone)") == null));
		Assert.False (Manager.pause);
		// Sending the app to the background shows the pause cover.
		GameObject.Find ("PuzzleManager").SendMessage ("OnApplicationPause", true);
		Assert.True (GameObject.Find ("PauseObj").activeSelf);
		GameObject.Find ("PuzzleManager").SendMessage ("OnApplicationPause", false);

		int life = AppData.lifeData.GetMyInfo ().life;
		PuzzleManager first = Manager;
		Tap ("UI/BtnMenu");
		Tap ("WindowParent/PuzzleMenuDialog(Clone)/ContentRoot/BtnRetry");
		Assert.True (Until (() => GameObject.Find ("WindowParent/DialogS_OKC(Clone)") != null));
		Assert.Contains ("ライフを１つ消費して", Screen ("WindowParent"));
		Tap ("WindowParent/DialogS_OKC(Clone)/ContentRoot/BtnSelect");
		// A retry costs one life and resets the turn limit to 20.
		UntilANewPlayRuns (first);
		Assert.Equal (life - 1, AppData.lifeData.GetMyInfo ().life);
		Assert.Equal ("20", Label ("UI/LblLimit"));

		Tap ("UI/BtnMenu");
		Tap ("WindowParent/PuzzleMenuDialog(Clone)/ContentRoot/BtnToMap");
		Assert.True (Until (() => GameObject.Find ("WindowParent/DialogS_OKC(Clone)") != null));
		Assert.Contains ("ギブアップして", Screen ("WindowParent"));
		Tap ("WindowParent/DialogS_OKC(Clone)/ContentRoot/BtnSelect");
		Assert.True (Until (() => GameObject.Find ("MapScene") != null && Manager == null, 10f));
		Assert.Empty (EngineLoop.Exceptions);
	}

	[Fact]
	public void PlainLinesMissTheTurnStagesGoalAndAContinuePaidWithJewelsPlaysOn () {
		StartStage (1, 20, NO_GOAL);
		// Nineteen moves are played out. The twentieth is left unsettled so the out-of-turns
		// dialog comes up.
		for (int i = 0; i < 19; i++) {
			DragAMove ();
			Settle ();
		}
		DragAMove ();
		Assert.True (Until (() => GameObject.Find ("WindowParent/ItemUseDialog(Clone)") != null, 30f));
		Assert.Contains ("所持数 0", Screen ("WindowParent"));
		Tap ("WindowParent/ItemUseDialog(Clone)/ContentRoot/BtnSelect");
		// A continue gives 5 turns. With no item 301 it is paid in jewels.
		Assert.True (Until (() => Label ("UI/LblLimit") == "5" && !Manager.pause, 10f));
		Assert.Equal (PuzzleManager.Mode.PLAYING, Manager.mode);
		Assert.Equal (new[] { 0, 8 }, new[] { Num (301), Num (1002) });
		Assert.Empty (EngineLoop.Exceptions);
	}

	[Fact]
	public void OutOfTurnsWithAContinueItemPlaysOnWithMoreTurns () {
		Call (cb => API.PurchaseItem (cb, 3, 3, 1));
		Assert.Equal (1, Num (301));
		StartStage (1, 1, NO_GOAL);
		Drag (7, 3, -60, 0);
		Assert.True (Until (() => GameObject.Find ("WindowParent/ItemUseDialog(Clone)") != null, 30f));
		Assert.Contains ("コンティニューを使いますか？", Screen ("WindowParent"));
		Assert.Contains ("所持数 1", Screen ("WindowParent"));
		Tap ("WindowParent/ItemUseDialog(Clone)/ContentRoot/BtnSelect");
		Assert.True (Until (() => Label ("UI/LblLimit") == "5" && !Manager.pause, 10f));
		Assert.Equal (PuzzleManager.Mode.PLAYING, Manager.mode);
		Assert.Equal (0, Num (301));
		DragAMove ();
		Settle ();
		Assert.Equal ("4", Label ("UI/LblLimit"));
		// No end of the puzzle is reported.
		Assert.DoesNotContain ("ended_", Output);
		Assert.Empty (EngineLoop.Exceptions);
	}

	[Fact]
	public void OutOfTurnsWithoutAContinueItemFailsAndTheRetryAdGivesTheLifeTheStartNeeds () {
		for (int i = 0; i < 3; i++) Call (cb => API.PurchaseItem (cb, 2, 1, 1));
		// Too few jewels to pay for the continue.
		Assert.True (AppData.itemData.matsuTotal < 2);
		// Five starts spend every life, so the retry needs the ad.
		for (int i = 0; i < 5; i++) Call (cb => API.StartPuzzle (cb, 1, 1, 1, 0, 0, 0, 0, 0));
		StartStage (1, 1, NO_GOAL);
		PuzzleManager first = Manager;
		Drag (7, 3, -60, 0);
		Assert.True (Until (() => GameObject.Find ("WindowParent/ItemUseDialog(Clone)") != null, 30f));
		Assert.Contains ("所持数 0", Screen ("WindowParent"));
		Tap ("WindowParent/ItemUseDialog(Clone)/ContentRoot/BtnSelect");
		Assert.True (Until (() => GameObject.Find ("WindowParent/DialogS_OKC(Clone)") != null));
		Assert.Contains ("ジュエルが足りません", Screen ("WindowParent"));
		Tap ("WindowParent/DialogS_OKC(Clone)/ContentRoot/BtnCancel");
		Assert.True (Until (() => GameObject.Find ("WindowParent/ItemUseDialog(Clone)") != null));
		Tap ("WindowParent/ItemUseDialog(Clone)/ContentRoot/BtnCancel");
		Assert.True (Until (() => GameObject.Find ("WindowParent/PuzzleFailedDialog(Clone)") != null));
		Tap ("WindowParent/PuzzleFailedDialog(Clone)/ContentRoot/BtnSelect");
		Assert.True (Until (() => GameObject.Find ("WindowParent/MapSelectedStageDialog/ContentRoot/BtnStart") != null));
		Assert.Equal ("ステージ 1", Label ("WindowParent/MapSelectedStageDialog/ContentRoot/LblStage"));
		// no item 1007: the retry offers the ad (a roll under the stage's retry ratio, 50)
		UnityEngine.Random.InitState (SEED);
		Tap ("WindowParent/MapSelectedStageDialog/ContentRoot/BtnStart");
		Assert.True (Until (() => GameObject.Find ("WindowParent/Dialog_Reward(Clone)") != null));
		Assert.Contains ("今だけ！チャンス！", Screen ("WindowParent/Dialog_Reward(Clone)"));
		Tap ("WindowParent/Dialog_Reward(Clone)/ContentRoot/BtnSelect");
		// Fifteen seconds lets the ad play through.
		Do ("wait 15");
		Assert.Contains ("ads: rewarded video reward-retry playing", Output);
		Assert.True (Until (() => GameObject.Find ("WindowParent/Dialog_RewardSuccess2(Clone)") != null));
		// The ad grants one life, and the new start spends it.
		Assert.Equal (1, AppData.lifeData.GetMyInfo ().life);
		Tap ("WindowParent/Dialog_RewardSuccess2(Clone)/ContentRoot/BtnSelect");
		UntilANewPlayRuns (first);
		Assert.Equal (0, AppData.lifeData.GetMyInfo ().life);
		Assert.Equal ("20", Label ("UI/LblLimit"));
		// "ended_faild" is spelled as the game prints it.
		Assert.DoesNotContain ("ended_faild", Output);
		Assert.Empty (EngineLoop.Exceptions);
	}
}
