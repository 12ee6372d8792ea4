// Rewarded videos (AppReward's offers, the ads stand-in, the server's claim), the review prompt and the update wall.
using App.Common.Data;
using App.Common.Dialog;
using App.Common.Global;
using LitJson;
using Qualaro.Unity.Display.Window;
using UnityEngine;
using Xunit;

/// <summary>
/// Drives the rewarded video offers, the review prompt and the update dialog through the game's UI
/// with taps and waits, then checks the screen dumps, the log output and AppData. Shared helpers
/// log in user 1 at stage 1-1-1 and open an offer, whose callback stores its code in result: 0
/// after a watched video, 2 after a decline and 1 once the can't-play dialog closes. Accept runs
/// the shared accept, watch and close sequence and resets result, so several offers can run in one
/// test. ServerUser reads the server's own record of a user by posting a login form directly, apart
/// from the client's cached data.
/// </summary>
public class RewardTests : GameTest {
	const string WP = "WindowParent/";
	/// <summary>
	/// Null until an offer's callback runs, so asserting null proves the callback has not fired
	/// yet.
	/// </summary>
	int? result;

	/// <summary>
	/// Counts the occurrences of s in the log: splitting yields one more piece than there are
	/// matches, e.g. "a x b x" split on "x" gives three pieces, so 2.
	/// </summary>
	int Count (string s) { return Output.Split (s).Length - 1; }

	/// <summary>User 1 logged in, with the masters and the SQLite files the Title scene fetches.</summary>
	void LogInUser1 () {
		StartGame ();
		LogIn (null);
		LoadItemGroups ();
		// Sets all three ids in one chain so the offers and puzzle calls below refer to stage
		// 1-1-1.
		AppData.puzzleLocalData.seasonId = AppData.puzzleLocalData.episodeId = AppData.puzzleLocalData.stageId = 1;
	}

	/// <summary>User 1 at the start of stage 1-1-1, offered the start video.</summary>
	void OfferPuzzleStart () {
		LogInUser1 ();
		// What ShouldShow returns is not checked; it is called ahead of Play, as each offer in
		// this class does, and RunUntilIdle lets the offer dialog appear before the screen is
		// read.
		AppReward.ShouldShowPuzzleStartReward (1, 1, 1);
		AppReward.PlayForPuzzleStart (r => result = r);
		EngineLoop.RunUntilIdle ();
	}

	/// <summary>
	/// Gives 0 when AppData has no entry for the item, so counts taken before and after a reward
	/// compare even for an item not yet owned.
	/// </summary>
	static int Items (int id) { return AppData.itemData.GetInfoById (id)?.num ?? 0; }

	/// <summary>The user's state on the server, as its login reply gives it.</summary>
	static string ServerUser (int id) {
		// Posts execLogin with user_seq 0 straight to the API URL and returns the reply text, so
		// review_status checks see what the server stored and not what AppData holds.
		var form = new WWWForm ();
		foreach (var (name, value) in new[] { ("user_id", id.ToString ()), ("user_seq", "0"), ("category", "account"), ("command", "execLogin") })
			form.AddField (name, value);
		return new WWW (URL.API_URL, form).text;
	}

	[Fact]
	public void PuzzleStartOfferAcceptedPlaysTheVideoAndGivesAStartItem () {
		OfferPuzzleStart ();
		// Keeps all three start item counts, because the test cannot know beforehand which of them
		// the reward will pick.
		int[] before = { Items (101), Items (102), Items (103) };
		string offer = Screen (WP + "Dialog_RewardPuzzleStart(Clone)");
		foreach (string s in new[] { "スタートチャンス", "動画を見てアイテムを持ってスタート！", "[item_101]", "[item_102]", "[item_103]" })
			Assert.Contains (s, offer);

		Do ("tap " + WP + "Dialog_RewardPuzzleStart(Clone)/ContentRoot/BtnSelect");
		Assert.Contains ("ads: rewarded video reward-start playing", Output);
		Assert.Contains ("RewardCMView", Screen (WP));
		// The video is still playing, so the callback has not run.
		Assert.Null (result);
		// Twelve seconds lets the video run out; the callback then gives 0 and the overlay and
		// offer dialog are gone.
		Do ("wait 12");
		Assert.Equal (0, result);
		Assert.DoesNotContain ("RewardCMView", Screen ());
		Assert.DoesNotContain ("Dialog_Reward", Screen ());
		// Exactly one item is granted; its id minus 101 maps items 101 to 103 onto indexes 0 to 2,
		// e.g. item 102 gives index 1, and that item's count must have grown by one.
		RewardRecieveItem got = Assert.Single (AppData.otherData.GetRewardRecieveItems ());
		int i = got.itemId - 101;
		Assert.InRange (i, 0, 2);
		Assert.Equal (before[i] + 1, Items (got.itemId));
		// Input must be switched back on once the video overlay closes, or every later tap would
		// be dropped.
		Assert.False (UICamera.ignoreAllEvents);
		Assert.Empty (EngineLoop.Exceptions);
	}

	[Fact]
	public void PuzzleStartOfferDeclinedPlaysNothing () {
		OfferPuzzleStart ();
		Do ("tap " + WP + "Dialog_RewardPuzzleStart(Clone)/ContentRoot/BtnCancel");
		// Cancel reports 2, and no video is asked for.
		Assert.Equal (2, result);
		Assert.DoesNotContain ("ads: rewarded video", Output);
		Assert.DoesNotContain ("Dialog_Reward", Screen ());
		Assert.Empty (EngineLoop.Exceptions);
	}

	[Fact]
	public void VideoWithNoAdUnitShowsTheSorryDialog () {
		// the server lists no ad unit for the puzzle start and none for the common place
		StartServer ("(0, 'reward-common'), (1, 'reward-start'), ", "");
		OfferPuzzleStart ();
		Do ("tap " + WP + "Dialog_RewardPuzzleStart(Clone)/ContentRoot/BtnSelect");
		Assert.Contains ("動画を再生できませんでした。", Screen (WP + "DialogS_OK(Clone)"));
		Assert.DoesNotContain ("RewardCMView", Screen ());
		// The callback waits for the sorry dialog to close and only then reports 1.
		Assert.Null (result);
		Do ("tap " + WP + "DialogS_OK(Clone)/ContentRoot/BtnSelect");
		Assert.Equal (1, result);
		Assert.DoesNotContain ("ads: rewarded video", Output);

		// with no one to tell, the overlay still goes away
		AppReward.PlayForCommon ();
		Do ("wait 3");
		Assert.DoesNotContain ("RewardCMView", Screen ());
		Assert.Empty (EngineLoop.Exceptions);
	}

	/// <summary>Takes the offer (null: none), lets the video play, and closes the success dialog; returns what it showed.</summary>
	string Accept (string offer, string success) {
		// The result offer passes null because it plays the video at once, with no offer dialog to
		// tap.
		if (offer != null)
			Do ("tap " + WP + offer + "/ContentRoot/BtnSelect");
		Do ("wait 12");
		string shown = Screen (WP + success);
		// The callback fires only after the success dialog closes, not when the video ends.
		Assert.Null (result);
		Do ("tap " + WP + success + "/ContentRoot/BtnSelect");
		Assert.Equal (0, result);
		// Cleared so that the next offer in the same test starts from null again.
		result = null;
		return shown;
	}

	[Fact]
	public void ShuffleRetryResultAndLoginBonusOffersShowTheirTitlesAndItems () {
		LogInUser1 ();
		Load ("Friend");
		Call (cb => API.StartPuzzle (cb, 1, 1, 1, 0, 0, 0, 0, 0));
		// Starting the stage costs a life, leaving 4; the retry reward below brings it back to 5.
		Assert.Equal (4, AppData.lifeData.GetMyInfo ().life);

		AppReward.ShouldShowPuzzleShuffleReward (1, 1, 1);
		AppReward.PlayForPuzzleShuffle (r => result = r);
		EngineLoop.RunUntilIdle ();
		Assert.Contains ("LblTitle \"シャッフルチャンス\"", Screen (WP + "Dialog_Reward(Clone)"));
		Assert.Contains ("動画を見てシャッフル！", Screen (WP + "Dialog_Reward(Clone)"));
		string shown = Accept ("Dialog_Reward(Clone)", "Dialog_RewardSuccess2(Clone)");
		Assert.Contains ("ads: rewarded video reward-shuffle playing", Output);
		Assert.Contains ("LblTitle \"やったね！\"", shown);
		Assert.Contains ("LblBody \"シャッフルスタート！\"", shown);

		AppReward.ShouldShowPuzzleRetryReward (1, 1, 1);
		AppReward.PlayForPuzzleRetry (r => result = r);
		EngineLoop.RunUntilIdle ();
		Assert.Contains ("LblTitle \"今だけ！チャンス！\"", Screen (WP + "Dialog_Reward(Clone)"));
		shown = Accept ("Dialog_Reward(Clone)", "Dialog_RewardSuccess2(Clone)");
		Assert.Contains ("LblBody \"もう一回チャレンジ！\"", shown);
		// The retry reward gives the spent life back: 4 becomes 5.
		Assert.Equal (5, AppData.lifeData.GetMyInfo ().life);

		int coins = Items (1005);
		AppReward.ShouldShowPuzzleResultReward (1, 1, 1, true);
		AppReward.PlayForPuzzleResult (r => result = r);
		shown = Accept (null, "Dialog_RewardSuccess(Clone)");
		Assert.Contains ("ads: rewarded video reward-result playing", Output);
		Assert.Contains ("LblTitle \"報酬GET！\"", shown);
		Assert.Contains ("[item_1005]", shown);
		Assert.Contains ("LblItem \"コイン\n50枚\"", shown);
		// The coin reward shows up both in the item data and in the header's coin label.
		Assert.Equal (coins + 50, Items (1005));
		Assert.Contains ("LblCoin \"" + (coins + 50) + "\"", Screen ("HeaderFooterMainView"));

		// days stays null until GetLoginBonusData's callback runs, so RunUntilIdle must come
		// before days[0]; the first entry of the server's login_bonus_mst list then becomes the
		// master that drives the offer.
		JsonData days = null;
		Call (cb => API.ExecLoginBonus (cb, 1));
		API.GetLoginBonusData ((r, nc) => days = nc.responseJsonObject["login_bonus_mst"]);
		EngineLoop.RunUntilIdle ();
		var master = new LoginBonusMaster ();
		master.SetData (days[0]);
		coins = Items (1005);
		AppReward.ShouldShowLoginBonusReward (master);
		AppReward.PlayForLoginbonus (master, r => result = r);
		EngineLoop.RunUntilIdle ();
		Assert.Contains ("LblTitle \"コインをGETしよう\"", Screen (WP + "Dialog_Reward(Clone)"));
		Assert.Contains ("動画を見て\nコイン 100個もらおう！", Screen (WP + "Dialog_Reward(Clone)"));
		shown = Accept ("Dialog_Reward(Clone)", "Dialog_RewardSuccess(Clone)");
		Assert.Contains ("LblItem \"コイン\n100枚\"", shown);
		Assert.Contains ("LblCoin \"" + (coins + 100) + "\"", Screen ("HeaderFooterMainView"));
		Assert.Empty (EngineLoop.Exceptions);
	}

	const string REV = WP + "RevDialog(Clone)/ContentRoot/";
	/// <summary>
	/// The event type handed to the review dialog's close callback; OpenReview clears it so each
	/// answer is checked on its own.
	/// </summary>
	string closed;

	/// <summary>The review dialog for user 1, or for a new account.</summary>
	void OpenReview (bool newAccount = true) {
		// A new account keeps each answer's review_status apart from the statuses earlier answers
		// left; false keeps user 1.
		if (newAccount) Call (cb => API.CreateAccount (cb, "0101", "ミナ", ""));
		closed = null;
		ReviewDialog.Open ((type, window) => closed = type);
		EngineLoop.RunUntilIdle ();
	}

	[Fact]
	public void ReviewStarsLeadToTheStoreAndTheThanksAndTheOtherAnswersAreKept () {
		LogInUser1 ();
		OpenReview (false);
		// The Review button takes no tap until a star has been chosen.
		Assert.False (GameObject.Find (REV + "Review").GetComponent<BoxCollider2D> ().enabled);
		Do ("tap " + REV + "Star5");
		// Counts the lit star sprites: tapping the fifth star lights all five.
		Assert.Equal (5, Screen (REV).Split ("10_review_star_on").Length - 1);
		Do ("tap " + REV + "Review");
		Assert.Contains ("OpenURL " + URL.StoreUrl, Output);
		string thanks = Screen (WP + "Dialog_ReviewReward(Clone)");
		Assert.Contains ("LblTitle \"ありがとうございます！\"", thanks);
		Assert.Contains ("レビューへのお礼として\nジュエル5個を\nポストへお送りしました。", thanks);
		Assert.Contains ("[item_1002]", thanks);
		Assert.Contains ("ItemCount1 [90_5]", thanks);
		Assert.Contains ("ItemCount10 [90_x]", thanks);
		Assert.DoesNotContain ("RevDialog", Screen ());
		Do ("tap " + WP + "Dialog_ReviewReward(Clone)/ContentRoot/BtnSelect");
		Assert.Equal (QUALARO_Window.EVT_CLOSED, closed);
		// The server records status 1 once the review path reaches the store.
		Assert.Contains ("\"review_status\":\"1\"", ServerUser (1));

		// two stars: asked again; OK goes to the store too
		OpenReview ();
		Do ("tap " + REV + "Star2");
		Do ("tap " + REV + "Review");
		Assert.Contains ("レビューのお願い", Screen (WP + "PlsRevDialog(Clone)"));
		// The store has opened once so far, for the five-star review; OK on the ask-again dialog
		// opens it a second time.
		Assert.Equal (1, Count ("OpenURL " + URL.StoreUrl));
		Do ("tap " + WP + "PlsRevDialog(Clone)/ContentRoot/BtnSelect");
		Assert.Equal (2, Count ("OpenURL " + URL.StoreUrl));
		Assert.Contains ("ありがとうございます！", Screen (WP + "Dialog_ReviewReward(Clone)"));
		Assert.Contains ("\"review_status\":\"1\"", ServerUser (AppSettings.userId));

		OpenReview ();
		Do ("tap " + REV + "NotNow");
		Assert.Equal (QUALARO_Window.EVT_CLOSED, closed);
		// Not now is kept as status 0 and never as status 2.
		Assert.Contains ("\"review_status\":\"0\"", ServerUser (AppSettings.userId));

		OpenReview ();
		Do ("tap " + REV + "NoFuture");
		Assert.Equal (QUALARO_Window.EVT_CLOSED, closed);
		Assert.DoesNotContain ("RevDialog", Screen ());
		Assert.Contains ("\"review_status\":\"2\"", ServerUser (AppSettings.userId));

		// opened with no one to tell: closing the ask-again dialog without OK closes it all
		Call (cb => API.CreateAccount (cb, "0101", "ミナ", ""));
		// Opened with no callback, so cancelling the ask-again dialog must close the review dialog
		// without anything to report to.
		ReviewDialog.Open ();
		EngineLoop.RunUntilIdle ();
		Do ("tap " + REV + "Star2");
		Do ("tap " + REV + "Review");
		Do ("tap " + WP + "PlsRevDialog(Clone)/ContentRoot/BtnCancel");
		Assert.DoesNotContain ("RevDialog", Screen ());
		Assert.Empty (EngineLoop.Exceptions);
	}

	[Fact]
	public void UpdateWallOpensTheStoreOnATap () {
		string closed = null;
		UpdateDialog.Open ((type, window) => closed = type);
		EngineLoop.RunUntilIdle ();
		Do ("tap " + WP + "UpdateMainte3(Clone)/ContentRoot/BtnSelect");
		Assert.Equal (QUALARO_Window.EVT_CLOSED, closed);
		// One tap both closes the wall with the closed event and opens the store exactly once.
		Assert.Equal (1, Count ("OpenURL " + URL.StoreUrl));
	}
}
