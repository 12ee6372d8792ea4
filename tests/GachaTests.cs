// The Gacha scene: tabs with their balances, confirmed draws, shortages, the daily draw, the detail page and the tutorial's draw, against the server stand-in.
using System.Linq;
using System.Text.RegularExpressions;
using App.Common.Display.Character;
using App.Common.Data;
using App.Common.Global;
using App.Common.Tutorial;
using Qualaro.Unity.Native;
using Qualaro.Unity.Native.Module;
using UnityEngine;
using Xunit;

/// <summary>
/// Each test gets a brand-new account from the constructor, so every balance starts at the seeded
/// values the assertions count from: 1000 coins, 10 cherries, 0 paid and 10 free jewels.
/// </summary>
public class GachaTests : GameTest {
	/// <summary>
	/// Scene-tree paths for Tap and Screen; the dialog paths end in ContentRoot/ so a button name
	/// can be appended directly.
	/// </summary>
	const string MAIN = "GachaMainView/", EXEC = "WindowParent/GachaExecDialog(Clone)/ContentRoot/", RESULT = "WindowParent/GachaResultDialog(Clone)/ContentRoot/";
	/// <summary>
	/// Each tab's grid has its own page number (page_1, page_3, page_2), and only the selected
	/// tab's page is in the tree, which lets the first test check tab switching by a page's
	/// absence.
	/// </summary>
	const string NORMAL = MAIN + "Normal/Pages/Grid/page_1/", TICKET = MAIN + "Ticket/Pages/Grid/page_3/", PREMIUM = MAIN + "Premium/Pages/";
	const string SHOP = "WindowParent/MatsuPurchaseDialog(Clone)/ContentRoot/";

	/// <summary>
	/// StartGame(false) downloads only the user SQLite file; the tutorial tests fetch the master
	/// file themselves before loading Map.
	/// </summary>
	public GachaTests () {
		// the user SQLite file the Title scene downloads (login writes the map data into it)
		StartGame (false);
		// With a nickname, LogIn calls GetInitializeDate, CreateAccount and ExecLogin in turn, so
		// no test sees another test's purchases or draws.
		LogIn ("ミナ");
		Download (); // the drawn characters' animations
	}

	/// <summary>
	/// Waits one second so dialogs and tab pages finish opening, then fails at once on any engine
	/// exception, so a failure points at the tap that caused it.
	/// </summary>
	void Tap (string path) { Do ("tap " + path); Do ("wait 1"); Assert.Empty (EngineLoop.Exceptions); }
	/// <summary>
	/// Reloads main data from the server first, so the value is the server's balance and not a
	/// figure the scene has cached.
	/// </summary>
	int Coins () { Call (cb => API.GetMainData (cb)); return AppData.itemData.coin; }
	/// <summary>
	/// The confirm dialog's tree is read before BtnSelect is tapped, because confirming closes it;
	/// the returned text lets callers check its title, cost and question.
	/// </summary>
	string Exec (string button) {
		Tap (button);
		string dialog = Screen (EXEC);
		Tap (EXEC + "BtnSelect");
		return dialog;
	}
	/// <summary>
	/// Closes each result dialog so the next tap reaches the tab again.
	/// </summary>
	void Draws (string button, int times) { for (int i = 0; i < times; i++) { Exec (button); Tap (RESULT + "BtnSelect"); } }

	[Fact]
	public void TheThreeTabsShowTheirPagesWithTheBalance () {
		Load ("Gacha");
		Assert.Contains ("LblCost \"所持数：1000枚\"", Screen (NORMAL));
		Assert.Contains ("Icon [item_1005]", Screen (NORMAL));
		// The Ticket tab carries a new badge while the Normal tab is open.
		Assert.Contains ("Badge [icon_new]", Screen (MAIN + "Ticket"));
		Assert.DoesNotContain ("page_3", Screen ());
		Tap (MAIN + "TabTicket");
		Assert.Contains ("LblCost \"所持数：10個\"", Screen (MAIN + "Ticket/Pages/Grid/page_3"));
		Assert.DoesNotContain ("page_1", Screen ());
		Tap (MAIN + "TabPremium");
		// The Premium balance lists paid and free jewels separately.
		Assert.Contains ("LblCost \"所持数：有償0個 無償10個\"", Screen (PREMIUM + "Grid/page_2"));
		Assert.Contains ("BtnPlay1dayGacha", Screen (PREMIUM + "Daily"));
		Assert.DoesNotContain ("page_3", Screen ());
		Tap (MAIN + "TabNormal");
		Assert.Contains ("所持数：1000枚", Screen (NORMAL));
	}

	[Fact]
	public void OneAndTenDrawsConfirmTakeTheCostAndShowTheDrawnCharactersToShare () {
		EndTutorials (); // so 10-draws, the daily draw and the detail page react
		Load ("Gacha");
		// One normal draw costs 100 coins: 1000 − 100 = 900 afterwards.
		string dialog = Exec (NORMAL + "BtnPlay1");
		Assert.Contains ("LblTitle \"ノーマルガチャ\"", dialog);
		Assert.Contains ("LblCost \"100\"", dialog);
		Assert.Contains ("ガチャを1回ひきますか？", dialog);
		Assert.Contains ("LblTitle \"ガチャ結果\"", Screen (RESULT));
		Assert.Single (AppData.gachaData.results);
		Assert.Contains ("所持数：900枚", Screen (NORMAL));
		Tap (RESULT + "BtnSelect");

		// The ten-draw shows a cost of 900, so 900 − 900 leaves 0 coins.
		dialog = Exec (NORMAL + "BtnPlay10");
		Assert.Contains ("LblCost \"900\"", dialog);
		Assert.Contains ("ガチャを10回ひきますか？", dialog);
		var results = AppData.gachaData.results;
		Assert.Equal (10, results.Count);
		Assert.Contains ("所持数：0枚", Screen (NORMAL));
		// Every result key must be a character id that the character data resolves back to itself.
		Assert.All (results, r => Assert.Equal (r.Key, AppData.characterData.GetInfoById (r.Key).characterId));
		// each drawn character's animation in its form, its name and a NEW mark for the new ones
		CharacterAnimation[] shown = GameObject.Find (RESULT + "Grid").GetComponentsInChildren<CharacterAnimation> ();
		// The result grid holds one animation per result, in draw order.
		Assert.Equal (results.ConvertAll (r => r.Key), shown.Select (a => a.characterId));
		Assert.All (shown, a => Assert.Equal ("Stop1", Form (a).currentLabel));
		string screen = Screen (RESULT + "Grid");
		// A result's Value is true for a newly owned character, and only those get a NEW mark.
		Assert.Equal (results.Count (r => r.Value), Regex.Matches (screen, "New \"NEW!\"").Count);
		Assert.Contains ("LblName \"" + AppData.characterData.GetMasterById (results[9].Key).name + "\"", screen);
		QUALARO_NativeLink.AddModule<QUALARO_SocialModule> (); // as the Title scene's setup does
		Tap (RESULT + "BtnShare");
		Do ("wait 2");
		// Any of the six normal characters can come last, so the share text is matched against all
		// six names.
		Assert.Matches ("share: ガチャ10連でノーマルの(レッド|ブルー|グリーン|イエロー|パープル|ピンク)が出た！", Output);
		Tap (RESULT + "BtnSelect");
		Assert.DoesNotContain ("GachaResultDialog", Screen ());
		// The server balance agrees with the scene: 0 coins after both draws.
		Assert.Equal (0, Coins ());
	}

	[Fact]
	public void DuplicatesGiveCherriesThatTheCherryTabShows () {
		EndTutorials ();
		Load ("Gacha");
		Exec (NORMAL + "BtnPlay10"); // ten draws of six characters, two of them owned: six or more duplicates
		// A false Value marks a duplicate.
		int duplicates = AppData.gachaData.results.Count (r => !r.Value);
		// With only four characters left to gain, at most four of the ten draws are new, so at
		// least six are duplicates.
		Assert.InRange (duplicates, 6, 10);
		Tap (RESULT + "BtnSelect");
		Tap (MAIN + "TabTicket");
		// Each duplicate adds one cherry to the starting 10.
		Assert.Contains ("LblCost \"所持数：" + (10 + duplicates) + "個\"", Screen (TICKET));
		Call (cb => API.GetMainData (cb));
		Assert.Equal (10 + duplicates, AppData.itemData.cherry);
	}

	[Fact]
	public void WithAllItsCharactersOwnedTheCherryDrawShowsTheNoticeAndTakesNothing () {
		Load ("Gacha");
		Tap (MAIN + "TabTicket");
		Draws (TICKET + "BtnPlay1", 4); // only characters not owned yet: the four
		Tap (TICKET + "BtnPlay1");
		// The fifth tap opens the notice instead of the confirm dialog.
		Assert.DoesNotContain ("GachaExecDialog", Screen ());
		Assert.Contains ("今はひけないよ！", Screen ("WindowParent/DialogS_OK(Clone)"));
		// Four draws at one cherry each: 10 − 4 = 6, and the refused draw takes nothing.
		Assert.Contains ("所持数：6個", Screen (TICKET));
	}

	[Fact]
	public void TooFewCoinsShowsTheShortageDialogAndTakesNothing () {
		EndTutorials ();
		Load ("Gacha");
		Draws (NORMAL + "BtnPlay1", 2); // too few to own all six, which would stop the draw first
		Tap (NORMAL + "BtnPlay10");
		Assert.DoesNotContain ("GachaExecDialog", Screen ());
		Assert.Contains ("LblTitle \"コインが足りないよ！\"", Screen ("WindowParent/DialogS_OK(Clone)"));
		Tap ("WindowParent/DialogS_OK(Clone)/ContentRoot/BtnSelect");
		// 1000 − 2 × 100 = 800 coins; the refused ten-draw leaves that unchanged on the server and
		// on the tab.
		Assert.Equal (800, Coins ());
		Assert.Contains ("所持数：800枚", Screen (NORMAL));
	}

	[Fact]
	public void ThePremiumShortageOffersTheShopWhichStaysUnpaid () {
		EndTutorials ();
		Load ("Gacha");
		Tap (MAIN + "TabPremium");
		// The daily draw costs a paid jewel, so the 10 free jewels do not cover it and the
		// shortage dialog names paid jewels.
		Tap (PREMIUM + "Daily/BtnPlay1dayGacha");
		Assert.Contains ("有償ジュエルが足りません。", Screen ("WindowParent/DialogS_OKC(Clone)"));
		// Confirming the shortage dialog opens the shop.
		Tap ("WindowParent/DialogS_OKC(Clone)/ContentRoot/BtnSelect");
		Assert.Contains ("LblProduct \"ジュエル10個 120円\"", Screen (SHOP + "BtnProduct1"));
		Tap (SHOP + "BtnCancel");
		// Ten free jewels are not enough for a premium ten-draw either.
		Tap (PREMIUM + "Grid/page_2/BtnPlay10");
		Assert.Contains ("LblBody \"ジュエルが足りません。", Screen ("WindowParent/DialogS_OKC(Clone)"));
		Tap ("WindowParent/DialogS_OKC(Clone)/ContentRoot/BtnSelect");
		// the store stand-in answers unpaid: the player is told, and nothing is saved or given
		Tap (SHOP + "BtnProduct2");
		Assert.Contains ("購入が完了しませんでした。", Screen ("WindowParent/DialogS_OK(Clone)"));
		// No receipt is saved and neither jewel count changes.
		Assert.Null (AppData.shopData.GetSavedReceiptInfo ());
		Coins ();
		Assert.Equal (0, AppData.itemData.matsu);
		Assert.Equal (10, AppData.itemData.matsuFree);
	}

	[Fact]
	public void APaidStorePurchaseIsSavedSentConsumedAndCreditedOnceTheServerAccepts () {
		EndTutorials ();
		// From here the store answers every purchase as paid.
		Android.Store.Paid = true;
		Load ("Gacha");
		Tap (MAIN + "TabPremium");
		Tap (PREMIUM + "Daily/BtnPlay1dayGacha");
		Tap ("WindowParent/DialogS_OKC(Clone)/ContentRoot/BtnSelect");
		// the server's receipt check refuses: the receipt stays saved for the next start
		Tap (SHOP + "BtnProduct2");
		// Cancelling the retry dialog leaves the receipt saved and the shop open.
		Tap ("WindowParent/DialogErrorRetry(Clone)/ContentRoot/BtnCancel");
		// The saved receipt records product 2.
		Assert.Equal (2, AppData.shopData.GetSavedReceiptInfo ().num);
		Assert.Contains ("有償0個", Screen (SHOP + "LblBody"));
		// The server now accepts receipts, so the second purchase of product 2 goes through.
		Game.AcceptReceipts = true;
		Tap (SHOP + "BtnProduct2");
		// Product 2 credits 60 paid jewels; the free 10 stay as they were.
		Assert.Contains ("有償60個 無償10個", Screen (SHOP + "LblBody"));
		Assert.Null (AppData.shopData.GetSavedReceiptInfo ());
		// An empty receipt from the store module shows the purchase was consumed after the server
		// accepted it.
		Assert.Equal ("", QUALARO_NativeLink.GetModule<QUALARO_StoreModule> ().GetReceipt ());
		Coins ();
		Assert.Equal (60, AppData.itemData.matsu);
	}

	[Fact]
	public void TheDailyDrawIsDisabledAfterUseOnTheSameDay () {
		EndTutorials ();
		Game.AcceptReceipts = true;
		// Buys product jewel_010 through the API, giving 10 paid jewels before the scene loads.
		Call (cb => API.PurchaseMatsu (cb, 1, "{\"productId\":\"jewel_010\",\"purchaseState\":\"0\",\"purchaseToken\":\"gacha-test\"}"));
		Load ("Gacha");
		Tap (MAIN + "TabPremium");
		Assert.Contains ("BtnPlay1dayGacha <Idling>", Screen (PREMIUM + "Daily"));
		string dialog = Exec (PREMIUM + "Daily/BtnPlay1dayGacha");
		Assert.Contains ("LblCost \"(有償)1\"", dialog);
		Assert.Contains ("LblTitle \"ガチャ結果\"", Screen (RESULT));
		// The daily draw took one paid jewel: 10 − 1 = 9, and the free 10 are untouched.
		Assert.Contains ("所持数：有償9個 無償10個", Screen (PREMIUM + "Grid/page_2"));
		Assert.Contains ("BtnPlay1dayGacha <Disabled>", Screen (PREMIUM + "Daily"));
		Tap (RESULT + "BtnSelect");
		// A tap on the disabled button opens no confirm dialog.
		Tap (PREMIUM + "Daily/BtnPlay1dayGacha");
		Assert.DoesNotContain ("GachaExecDialog", Screen ());

		// After a reload the button stays disabled, so the day's use comes from the server and not
		// from scene state.
		Load ("Gacha");
		Tap (MAIN + "TabPremium");
		Assert.Contains ("BtnPlay1dayGacha <Disabled>", Screen (PREMIUM + "Daily"));
	}

	[Fact]
	public void AfterTheStageTutorialsTheMapLeadsToAFreeTutorialDrawThatEndsTheTutorial () {
		// Sets the user's tutorial_num to 7, so the Map shows the tutorial step that leads to the
		// gacha.
		Call (cb => API.ChangeUserData (cb, 1, AppData.userData.GetMyInfo (), -1, -1, 7));
		DownloadSqlite (); // the Map's masters
		Load ("Map");
		Assert.Contains ("ガチャでなかまをふやそう", Screen ("TutorialWindow"));
		Tap ("HeaderFooterMainView/Footer/BtnGacha");
		// Tapping the footer's gacha button advances the tutorial to sequence 9.
		Assert.Equal (9, TutorialManager.currentSequenceNum);
		// The tutorial draw shows a cost of 0 and leaves the jewels at 0 paid and 10 free.
		Assert.Contains ("LblCost \"0\"", Exec (PREMIUM + "Grid/page_2/BtnPlay1"));
		Assert.Contains ("LblTitle \"ガチャ結果\"", Screen (RESULT));
		Assert.Contains (AppData.gachaData.results[0].Key, new[] { 31001, 41001 }); // the tutorial lottery's
		Assert.Contains ("有償0個 無償10個", Screen (PREMIUM + "Grid/page_2"));
		// The tutorial ends with that draw and its window is removed.
		Assert.True (TutorialManager.isEnded);
		Assert.Null (GameObject.Find ("TutorialWindow"));
		Tap (RESULT + "BtnSelect");
		Tap (PREMIUM + "Grid/page_2/BtnPlay10");
		// After the tutorial, draws cost again, so the ten-draw hits the shortage.
		Assert.Contains ("ジュエルが足りません。", Screen ("WindowParent/DialogS_OKC(Clone)"));

		// After a restart and a new login the tutorial stays ended, so its end was saved on the
		// server.
		Restart ();
		Load ("Map");
		Assert.True (TutorialManager.IsNotExecuting ());
	}

	[Fact]
	public void APremiumDrawBeforeTheStageTutorialsEndIsTheTutorialsOneDrawAndLaterOnesCost () {
		Load ("Gacha");
		Tap (MAIN + "TabPremium");
		Draws (PREMIUM + "Grid/page_2/BtnPlay1", 3);
		Assert.Contains ("有償0個 無償0個", Screen (PREMIUM + "Grid/page_2")); // the first free, then 5 jewels each
		Assert.Empty (EngineLoop.Exceptions);
		// Only after the draws is tutorial_num set to 7, yet the restarted Map treats the tutorial
		// as ended and Stage1 as enabled, because the first premium draw already counted as the
		// tutorial's draw.
		Call (cb => API.ChangeUserData (cb, 1, AppData.userData.GetMyInfo (), -1, -1, 7));
		Restart ();
		Load ("Map");
		Assert.True (TutorialManager.isEnded);
		Assert.Null (GameObject.Find ("TutorialWindow"));
		Assert.DoesNotContain ("<disabled>", Screen ("MapMainView/Stages/Stage1"));
	}

	[Fact]
	public void WithTheTutorialLotteryOwnedTheGachaTutorialDrawsADuplicateAndEnds () {
		Load ("Gacha");
		Tap (MAIN + "TabTicket");
		Draws (TICKET + "BtnPlay1", 4); // the cherry draw's four, the tutorial lottery's two among them
		Call (cb => API.ChangeUserData (cb, 1, AppData.userData.GetMyInfo (), -1, -1, 7));
		DownloadSqlite ();
		Load ("Map");
		Tap ("HeaderFooterMainView/Footer/BtnGacha");
		Exec (PREMIUM + "Grid/page_2/BtnPlay1");
		Assert.Contains (AppData.gachaData.results[0].Key, new[] { 31001, 41001 });
		// The drawn character is already owned, so the result is a duplicate, and the tutorial
		// still ends.
		Assert.False (AppData.gachaData.results[0].Value);
		Assert.Equal (7, AppData.itemData.cherry); // 10, less four draws, and one for the duplicate
		Assert.True (TutorialManager.isEnded);
		Assert.Null (GameObject.Find ("TutorialWindow"));
	}

	[Fact]
	public void DetailOpensTheDetailPageUrl () {
		EndTutorials ();
		Load ("Gacha");
		Tap (NORMAL + "BtnDetail");
		// "0001" is the argument formatted into the detail URL; the game prints "web view: " and
		// the URL to the output that Output reads.
		string url = string.Format (URL.GACHA_DETAIL_HTML, "0001");
		Assert.Contains ("web view: " + url, Output);
	}
}
