// The puzzle result as PuzzleScene opens it: stage 1-1-1 played to a clear with two stars (the layout's line of three
// scores 150), reported with endPuzzle, then PuzzleResultMainDialog over the board.
using System.Collections.Generic;
using System.Globalization;
using App.Common.Data;
using App.Puzzle.Main;
using Qualaro.Unity.Base;
using Qualaro.Unity.Display;
using UnityEngine;
using Xunit;

// The player is a new account with its default characters, both rare 1 (10% bonus each).
public class ResultTests : PuzzleTest {
	const string DIALOG = "WindowParent/PuzzleResultMainDialog(Clone)/";

	static GameObject Find (string path) { return GameObject.Find (DIALOG + path); }
	static new string Label (string path) { return Find (path).GetComponent<UILabel> ().text; }
	static int Score () { return int.Parse (Find ("LblScore").GetComponent<QUALARO_TextureLabel> ().text, NumberStyles.AllowThousands, CultureInfo.InvariantCulture); }
	static bool Tappable (string path) { return Find (path).GetComponent<Collider2D> ().enabled; }

	int score;

	/// <summary>Plays 1-1-1 with one turn to a clear at two stars until the result is up; gives the score with the character bonus.</summary>
	int Clear () {
		StartStage (1, 1, 100);
		PuzzleLocalData data = AppData.puzzleLocalData;
		data.score2 = 120;
		data.score3 = 1000000;
		Drag (7, 3, -60, 0);
		Assert.True (Until (() => Find ("") != null, 30f));
		Assert.Contains ("puzzle ended_success", Output);
		score = data.score;
		Assert.Equal (11, data.achievement);
		return score + (int)(score * 0.1f + score * 0.1f);
	}

	/// <summary>The clips' labels seen each frame from the start of the count until the buttons take taps.</summary>
	HashSet<string> PlayToTheButtons () {
		Assert.True (Until (() => Score () > score, 20f));
		var seen = new HashSet<string> ();
		Assert.True (Until (() => {
			foreach (string clip in new[] { "Star1", "Star2", "Star3", "NewRecord" })
				seen.Add (clip + ":" + Find (clip).GetComponent<QUALARO_MovieClipBehaviour> ().movieClip.currentLabel);
			return Tappable ("BtnSelect") && Tappable ("BtnCancel");
		}, 20f));
		return seen;
	}

	[Fact]
	public void AClearCountsTheScoreUpWithTheBonusLightsTheStarsAndShowsTheRecordAndRewards () {
		int total = Clear ();
		Assert.Equal ("21_matsu_01", Find ("MainChara").GetComponent<UISprite> ().spriteName);
		Assert.Equal ("21_matsu_02", Find ("SubChara").GetComponent<UISprite> ().spriteName);
		Assert.False (Tappable ("BtnSelect"));
		string bonus = null;
		Assert.True (Until (() => (bonus = GameObject.Find ("WindowParent/PuzzleResultBonusView(Clone)/LblBonus")?.GetComponent<QUALARO_TextureLabel> ().text) != null, 20f));
		Until (() => false, 0.5f);
		Assert.Equal (score, Score ());
		HashSet<string> seen = PlayToTheButtons ();
		Assert.Equal ((total - score).ToString ("#,0"), bonus);
		Assert.Equal (total, Score ());
		Assert.Contains ("Star1:Show", seen);
		Assert.Contains ("Star2:Show", seen);
		Assert.DoesNotContain ("Star3:Show", seen);
		Assert.Contains ("NewRecord:Display", seen);
		Assert.Equal (1, AppData.puzzleLocalData.highScore);

		// two stars of 30 coins at rate 1.0; the first clear gives 200 coins and a bomb; the header shows the coins before the stars'
		Assert.Equal (new[] { "クリア報酬", "", "60枚", "item_1005" }, Row ("Item0"));
		Assert.Equal (new[] { "初クリア報酬!", "", "200枚", "item_1005" }, Row ("Item1"));
		Assert.Equal (new[] { "初クリア報酬!", "", "1個", "item_201" }, Row ("Item2"));
		Assert.Equal (1260, AppData.itemData.coin);
		Assert.Equal ("1200", GameObject.Find ("Camera/HeaderFooterMainView(Clone)/Header/LblCoin").GetComponent<UILabel> ().text);
		// the first clear always offers the reward video (ratio 100)
		Assert.True (Tappable ("Balloon/BtnMovie"));
		Assert.Equal ("動画を見て\nコイン 50個もらおう！", Label ("Balloon/CmBalloon/LblMessage"));
		Assert.Empty (EngineLoop.Exceptions);
	}

	[Theory]
	[InlineData ("(2, 1, 1005, 200),", null)]
	[InlineData ("(2, 1, 1005, 200), (2, 2, 201, 1), (2, 3, 204, 1),", "item_201")]
	public void AFirstClearOfOneOrThreeRewardsShowsThemInTheRowsThereAre (string group, string second) {
		StopServer ();
		StartServer ("(2, 1, 1005, 200), (2, 2, 201, 1),", group);
		LogIn ("パズル");
		EndTutorials ();
		UnityEngine.Random.InitState (7);
		Clear ();
		PlayToTheButtons ();
		Assert.Equal (new[] { "初クリア報酬!", "", "200枚", "item_1005" }, Row ("Item1"));
		Assert.Equal (second, Find ("Item2")?.transform.Find ("Icon").GetComponent<UISprite> ().spriteName);
		Assert.Empty (EngineLoop.Exceptions);
	}

	string[] Row (string item) {
		return new[] { Label (item + "/LblClearBonus"), Label (item + "/LblClearBonusS"), Label (item + "/LblItemCnt"), Find (item + "/Icon").GetComponent<UISprite> ().spriteName };
	}

	[Fact]
	public void ATapOnTheCountSkipsIt () {
		int total = Clear ();
		Assert.True (Until (() => Score () > score, 20f));
		Assert.True (Score () < total);
		Assert.True (UICamera.Tap (Find ("TouchEventObj")));
		// the count's next step takes the skip, the one after ends the count (30 steps without it)
		EngineLoop.Frame ();
		EngineLoop.Frame ();
		Assert.Equal (total, Score ());
		Assert.Empty (EngineLoop.Exceptions);
	}

	[Fact]
	public void BtnSelectOpensTheStageDialogAndReplaysTheStage () {
		Clear ();
		PlayToTheButtons ();
		Assert.True (UICamera.Tap (Find ("BtnSelect")));
		Do ("wait 2");
		Assert.Null (Find (""));
		GameObject stage = GameObject.Find ("WindowParent/MapSelectedStageDialog(Clone)");
		Assert.True (stage.activeInHierarchy);
		Assert.Equal ("ステージ 1", stage.transform.Find ("ContentRoot/LblStage").GetComponent<UILabel> ().text);
		Assert.True (UICamera.Tap (stage.transform.Find ("ContentRoot/BtnStart").gameObject));
		Assert.True (Until (() => PuzzleManager.instance != null && PuzzleManager.instance.mode == PuzzleManager.Mode.PLAYING, 20f));
		Assert.Null (Find (""));
		Assert.Equal (0, AppData.puzzleLocalData.score);
		Assert.Equal (4, AppData.lifeData.GetMyInfo ().life);
		Assert.Empty (EngineLoop.Exceptions);
	}

	[Fact]
	public void BtnCancelLoadsTheMapWhichOffersTheNextStageAndKeepsTheOneAfterLocked () {
		Clear ();
		PlayToTheButtons ();
		Assert.True (UICamera.Tap (Find ("BtnCancel")));
		Do ("wait 1");
		Assert.NotNull (GameObject.Find ("MapScene"));
		Assert.Null (GameObject.Find ("PuzzleScene"));
		string map = Screen ("MapMainView");
		Assert.Contains ("LblEpisode \"はじまりの街 ★2\"", map);
		Assert.Contains ("LblStage \"ステージ 1 ★★☆\"", map);
		Assert.Contains ("LblStage \"ステージ 2 ☆☆☆\"", map);
		Assert.False (UICamera.Tap (GameObject.Find ("MapMainView/Stages/Stage3")));
		Assert.True (UICamera.Tap (GameObject.Find ("MapMainView/Stages/Stage2")));
		Do ("wait 1");
		Assert.Equal ("ステージ 2", GameObject.Find ("WindowParent/MapSelectedStageDialog(Clone)/ContentRoot/LblStage").GetComponent<UILabel> ().text);
		Do ("tap WindowParent/MapSelectedStageDialog(Clone)/ContentRoot/BtnClose");
		Assert.Null (GameObject.Find ("WindowParent/MapSelectedStageDialog(Clone)"));
		Assert.NotNull (GameObject.Find ("MapMainView/Stages/Stage2"));
		Assert.Empty (EngineLoop.Exceptions);
	}

	[Fact]
	public void TheScreenShowsTwoLitStarsAndTheCountedScore () {
		int total = Clear ();
		Assert.Contains ("Star1 <>", Screen (DIALOG.TrimEnd ('/')));
		PlayToTheButtons ();
		string screen = Screen (DIALOG.TrimEnd ('/'));
		Assert.Contains ("LblScore \"" + total.ToString ("#,0") + "\"", screen);
		Assert.Contains ("Star2 <Idling2>", screen);
		Assert.Contains ("Star3 <>", screen);
	}

	[Fact]
	public void ANewStartShowsTheClearedStageAndTheRewardsTheServerKept () {
		Clear ();
		Restart ();
		Load ("Map");
		string map = Screen ("MapMainView");
		Assert.Contains ("LblEpisode \"はじまりの街 ★2\"", map);
		Assert.Contains ("LblStage \"ステージ 1 ★★☆\"", map);
		Assert.True (UICamera.Tap (GameObject.Find ("MapMainView/Stages/Stage2")));
		Assert.Contains ("LblCoin \"1260\"", Screen ("HeaderFooterMainView"));
		Assert.Equal (2, AppData.itemData.GetInfoById (201).num);
		Assert.Empty (EngineLoop.Exceptions);
	}
}
