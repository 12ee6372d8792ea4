// The character views (animation, thumbnail, detail card, evolution), the detail history and the pulldown, on user 1's data.
using System.Collections.Generic;
using App.Common.Display;
using App.Common.Display.Character;
using App.Common.Utils;
using pumpkin.display;
using Qualaro.Unity.Base;
using Qualaro.Unity.Utils;
using UnityEngine;
using Xunit;

public class CharacterTests : GameTest {
	public CharacterTests () {
		StartGame ();
		LogIn (null);
	}

	// the puzzle drives the animation's OnUpdate each frame
	static void Run (CharacterAnimation anim, int frames) {
		// The engine frame runs first, so Time.deltaTime is that frame's step when it is passed on
		// to OnUpdate.
		for (int i = 0; i < frames; i++) { EngineLoop.Frame (); anim.OnUpdate (Time.deltaTime); }
	}

	[Fact]
	public void AnimationPlaysItsLabelsAndIgnoresJumpsDuringTheSkill () {
		Download ();
		// Character 11001 at evolution 2: the body starts on Stop2, and the jump clip's
		// OshimatsuMC child on After.
		CharacterAnimation anim = CharacterAnimation.Create (11001, 2);
		EngineLoop.Frame (); // the character's clip joins the view in a coroutine
		MovieClip chara = Form (anim), jump = chara.getChildByName<MovieClip> ("JumpMC");
		Assert.Equal ("Stop2", chara.currentLabel);
		Assert.Equal ("After", jump.getChildByName<MovieClip> ("OshimatsuMC").currentLabel);
		// After 60 frames the body is in a NormalAction or Skill label and the jump clip in N1 to
		// N4. BreakPiece switches the jump clip to F1 at once, and five frames later it is back in
		// an N label.
		anim.NormalAction ();
		Run (anim, 60);
		Assert.Matches ("^(NormalAction|Skill)", chara.currentLabel);
		Assert.Matches ("^N[1-4]", jump.currentLabel);
		anim.BreakPiece ();
		Assert.Equal ("F1", jump.currentLabel);
		Run (anim, 5);
		Assert.Matches ("^N[1-4]", jump.currentLabel);

		bool cutin = false;
		// From here the skill is running. The NormalAction and BreakPiece below leave the jump
		// clip alone, and only Clear moves it, straight to F2.
		anim.SkillBefore (() => cutin = true);
		anim.NormalAction ();
		anim.BreakPiece ();
		anim.Clear ();
		Assert.Equal ("F2", jump.currentLabel);
		Run (anim, 5);
		Assert.True (cutin);
		// Five frames in, the cut-in callback has run. The body is on Skill_Left_in and the jump
		// clip sits hidden on S1 with alpha 0.
		Assert.Equal ("Skill_Left_in", chara.currentLabel);
		Assert.Equal ("S1", jump.currentLabel);
		Assert.Equal (0f, jump.alpha);
		Run (anim, 9); // the cut-in restarts after 0.25 s, in the engine's frames
		// Past the restart delay the body plays again and the jump clip is visible.
		Assert.True (chara.isPlaying);
		Assert.Equal (1f, jump.alpha);
		// SkillCutinAfter ends the skill. The jump clip shows F3 at once, then returns to the N
		// labels.
		anim.SkillCutinAfter ();
		Assert.Equal ("F3", jump.currentLabel);
		Run (anim, 5);
		Assert.Matches ("^N[1-4]", jump.currentLabel);
	}

	[Fact]
	public void ThumbnailShowsTheOpenedImageOrTheClosedOneAndOneStar () {
		CharacterThumbnail opened = CharacterThumbnail.Create (21001, 2, true, new GameObject ("Opened").transform);
		CharacterThumbnail.Create (21002, 1, false, new GameObject ("Closed").transform);
		opened.isRare (true);
		// Replace strips carriage returns so the expected dumps can use \n alone. The opened
		// thumbnail prints its id and evolution in brackets; the closed one prints [0].
		Assert.Equal ("CharacterThumbnail(Clone) [21001-2]\n  Rares\n    rare01\n", Screen ("Opened/CharacterThumbnail(Clone)").Replace ("\r", ""));
		// Evolution 2 picks the CharacterThumbnail2 atlas.
		Assert.Equal ("CharacterThumbnail2", opened.GetComponent<UISprite> ().atlas.name);
		Assert.Equal ("CharacterThumbnail(Clone) [0]\n  Rares\n", Screen ("Closed/CharacterThumbnail(Clone)").Replace ("\r", ""));
		opened.SetSize (60, 60);
		Assert.Equal (60, opened.GetComponent<UISprite> ().width);
		// isRare3 with another id replaces the star: rare04 appears and rare01 is gone.
		opened.isRare3 (21002);
		Assert.Contains ("rare04", Screen ("Opened"));
		Assert.DoesNotContain ("rare01", Screen ("Opened"));
	}

	[Fact]
	public void DetailCardShowsNameSkillAndGaugeAndATapOpensTheDetail () {
		CharacterList list = new GameObject ("CharacterList").AddComponent<CharacterList> ();
		CharacterDetail.Create (21001, list, null, list.transform);
		// Each line below is one child as the dump prints it: sprite names in brackets, label text
		// in quotes.
		string card = Screen ("CharacterList");
		foreach (string line in new[] { "Thumbnail [21001-1]", "Frame [40_flame_main]", "SprName [40_chara_name2]", "LblDear \"0\"",
				"LblSkillGage \"20\"", "LblSkillName \"タテ一列\"", "LblSkill \"タテ一列を消す\"", "Exp0" })
			Assert.Contains (line, card);
		Assert.DoesNotContain ("ExpXX", card);
		// The tap opens the detail under WindowParent with the character's name as title. It also
		// records 21001 in the shown-in-detail history.
		Do ("tap CharacterList/CharacterDetail(Clone)");
		Assert.Contains ("LblTitle \"ブルー\"", Screen ("WindowParent"));
		Assert.Contains ("タテ一列を消す", Screen ("WindowParent"));
		Assert.DoesNotContain ("LoadingSpinner", Screen ());
		Assert.True (CharacterShownInDetailHistory.IsAlreadyShownInDetail (21001));

		// the stage dialog's cards: the player's main and sub character, a tap opens the detail
		Load ("Map");
		Do ("tap MapMainView/Stages/Stage1");
		// The stage dialog's cards use the sub frame and have no name sprite, unlike the list's
		// card.
		string stage = Screen ("WindowParent/MapSelectedStageDialog(Clone)/ContentRoot").Replace ("\r", "");
		Assert.Contains ("CharaMain\n    Thumbnail [11001-1]", stage);
		Assert.Contains ("CharaSub\n    Thumbnail [21001-1]", stage);
		Assert.Contains ("Frame [40_flame_sub]", stage);
		Assert.DoesNotContain ("SprName", stage);
		Do ("tap WindowParent/MapSelectedStageDialog(Clone)/ContentRoot/CharaMain");
		Assert.Contains ("LblTitle \"レッド\"", Screen ("WindowParent"));
		Assert.DoesNotContain ("LoadingSpinner", Screen ());
		// The engine loop must have recorded no exceptions during the whole test.
		Assert.Empty (EngineLoop.Exceptions);
	}

	[Fact]
	public void EvolutionShowsTheOldFormTelopNewFormAndPanelAndIsDoneAfterOk () {
		Download ();
		EvolutionProductcion ep = EvolutionProductcion.Create ();
		// Evolving 11001 to form 2: the old animation starts on Stop1, and the parameter panel is
		// not shown yet.
		ep.Play (11001, 2);
		EngineLoop.Frame ();
		Transform old = ep.transform.Find ("Camera/CharacterAnimation");
		Assert.Equal ("Stop1", Form (old).currentLabel);
		Assert.DoesNotContain ("PanelParam", Screen ());

		// One second on, the telop is at Change and the old clip has no children. A new animation
		// under CharacterContainer shows Stop2.
		EngineLoop.Run (1f);
		string screen = Screen ("EvolutionProduction(Clone)");
		Assert.Contains ("Telop <Change>", screen);
		Assert.Equal (0, old.GetComponent<CharacterAnimation> ().movieClip.numChildren);
		Transform form = ep.transform.Find ("Camera/CharacterContainer/CharacterAnimation(Clone)");
		Assert.Equal ("Stop2", Form (form).currentLabel);
		foreach (string line in new[] { "Star2", "BonusLabel \"獲得スコア+10%\"", "LblSkillName \"ヨコ一列\"", "LblSkill \"ヨコ一列を消す\"", "LblSkillGage \"20\"", "Thumbnail [11001-2]" })
			Assert.Contains (line, screen);
		// The new form shows two stars, with Star2 present and Star3 missing.
		Assert.DoesNotContain ("Star3", screen);
		MovieClip telop = ep.transform.Find ("Camera/Telop").GetComponent<QUALARO_MovieClipBehaviour> ().movieClip;
		// Until waits for Level_Telop. 0.4 s later the label still holds, while LevelUpTelop has
		// stopped.
		Assert.True (Until (() => telop.currentLabel == "Level_Telop"));
		EngineLoop.Run (0.4f);
		Assert.Equal ("Level_Telop", telop.currentLabel);
		Assert.False (ep.transform.Find ("Camera/LevelUpTelop").GetComponent<QUALARO_MovieClipBehaviour> ().movieClip.isPlaying); // Display1 played through

		Do ("tap EvolutionProduction(Clone)/Camera/PanelParam/BtnOK"); // before the panel has slid in
		// This first OK does not finish the evolution. The telop moves on to Dialog_In, the new
		// form is faded in, and the panel rests at y -390 (-390 + 390 = 0). Only the second OK
		// finishes it.
		Assert.False (ep.isFinished);
		Assert.Contains ("Telop <Dialog_In>", Screen ());
		Assert.InRange (Form (form).alpha, 0.9f, 1f); // faded in
		Assert.Equal (Vector3.zero, ep.transform.Find ("Camera/PanelParam").localPosition + new Vector3 (0, 390, 0));
		Do ("tap EvolutionProduction(Clone)/Camera/PanelParam/BtnOK");
		Assert.True (ep.isFinished);
		Assert.Empty (EngineLoop.Exceptions);
	}

	[Fact]
	public void HistoryRemembersShownCharactersAcrossARestartAndClearForgetsThem () {
		CharacterShownInDetailHistory.RegistInitCharacter (); // the held characters count as shown
		CharacterShownInDetailHistory.AddIsAlreadyShownInDetail (31001);
		// Quitting and resetting the engine act as a restart. LoadCharacterIdList then reads back
		// the comma-separated ids in the order they were added.
		Do ("quit");
		EngineLoop.Reset ();
		CharacterShownInDetailHistory.LoadCharacterIdList ();
		Assert.Equal ("11001,21001,31001", PlayerPrefs.GetString ("__Character_IsAlready_Shown_in_Detail__"));
		Assert.True (CharacterShownInDetailHistory.IsAlreadyShownInDetail (31001));
		Assert.False (CharacterShownInDetailHistory.IsAlreadyShownInDetail (41001));
		// After Clear, RegistInitCharacter adds nothing, so even the held 11001 reads as not
		// shown.
		CharacterShownInDetailHistory.Clear ();
		CharacterShownInDetailHistory.RegistInitCharacter (); // only the first time
		Assert.False (CharacterShownInDetailHistory.IsAlreadyShownInDetail (11001));
		Assert.False (CharacterShownInDetailHistory.IsAlreadyShownInDetail (31001));
	}

	[Fact]
	public void PulldownOpensSelectsAnItemAndCloses () {
		// the README's example
		ContactPulldown pulldown = QUALARO_Resourcse.InstantiateObject ("Prefabs/Common/ContactPulldown", null).GetComponent<ContactPulldown> ();
		var events = new List<string> ();
		pulldown.onOpenPulldown = p => events.Add ("open");
		pulldown.onSelectPulldown = p => events.Add ("select " + p.selectedItemText);
		pulldown.onClosePulldown = p => events.Add ("close");
		pulldown.Init (new[] { "不具合の報告", "ご意見・ご要望", "その他" });
		EngineLoop.RunUntilIdle ();
		Transform list = pulldown.transform.Find ("List/Content");
		// Closed, the list content sits at y 240. Opened, it sits at -127, with rows 130 apart.
		Assert.Equal (240f, list.localPosition.y);
		Assert.Contains ("LblSelected \"選択してください(必須)\"", Screen ());

		Do ("tap ContactPulldown(Clone)/BtnArrow");
		Assert.Equal (-127f, list.localPosition.y);
		Assert.Contains ("BtnArrow [80_pulldown_btn_on]", Screen ());
		Assert.Contains ("PulldownListItem2 (0,-130)", Screen ()); // rows one under another
		Do ("tap ContactPulldown(Clone)/List/Content/Grid/PulldownListItem1");
		Assert.Equal (240f, list.localPosition.y);
		string screen = Screen ();
		Assert.Contains ("LblSelected \"ご意見・ご要望\"", screen);
		Assert.Contains ("BtnArrow [80_pulldown_btn_off]", screen);
		Assert.Contains ("Bg", Screen ("ContactPulldown(Clone)/List/Content/Grid/PulldownListItem1"));
		Assert.DoesNotContain ("Bg", Screen ("ContactPulldown(Clone)/List/Content/Grid/PulldownListItem0"));
		// onOpenPulldown has been reported twice by the time the selection closes the list,
		// followed by one select and one close.
		Assert.Equal (new[] { "open", "open", "select ご意見・ご要望", "close" }, events);
	}
}
