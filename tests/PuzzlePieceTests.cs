// The pieces beyond the plain colours through PuzzleManager as PuzzleScene joins it: combined swaps of two special
// pieces, the piece kinds a layout places (stage 1-1-4, src/Resources/Puzzle/Stage/1_1_4.txt: a skill, a target item
// and an extend piece above a line that dragging (7,2) right makes), the skills by their effect masters and the
// characters beside the board.
using System;
using System.Collections.Generic;
using System.Linq;
using App.Common.Data;
using App.Puzzle.Main;
using pumpkin.display;
using UnityEngine;
using Xunit;

public class PuzzlePieceTests : PuzzleTest {
	const int NO_GOAL = 1000000;

	/// <summary>
	/// A piece counts as broken while it is active and breaking or running its action; the new
	/// modifier hides the base class's Breaking.
	/// </summary>
	static new bool Breaking (PuzzlePiece p) { return p.gameObject.activeSelf && (p.isBreak || p.isAction || p.isActionEnd); }
	static List<PuzzlePiece> Broken () { return Manager.fieldPresenter.pieces.Where (Breaking).ToList (); }
	static MovieClip Clip (string path) { return GameObject.Find (path).GetComponent<MovieClipBehaviour> ().movieClip; }

	/// <summary>Two specials at (3,3) and (3,4), the first dragged right: their pair's clip plays and its area around (3,4) breaks; a roulette turns the partner's colour into the partner's special (or emissions).</summary>
	[Theory]
	[InlineData (PuzzlePieceSpecialType.EMISSION, PuzzlePieceSpecialType.EMISSION, "EmissionEmission")]
	[InlineData (PuzzlePieceSpecialType.EMISSION, PuzzlePieceSpecialType.SUN, "EmissionSun")]
	[InlineData (PuzzlePieceSpecialType.SUN, PuzzlePieceSpecialType.SUN, "SunSun")]
	[InlineData (PuzzlePieceSpecialType.RAINBOW, PuzzlePieceSpecialType.ROULETTE, "RouletteBeam")]
	[InlineData (PuzzlePieceSpecialType.RAINBOW, PuzzlePieceSpecialType.SUN, "RouletteBeam")]
	[InlineData (PuzzlePieceSpecialType.ROULETTE, PuzzlePieceSpecialType.NONE, "RouletteBeam")]
	public void TwoSpecialsSwappedRunTheEffectOfThePair (PuzzlePieceSpecialType dragged, PuzzlePieceSpecialType partner, string clip) {
		// A limit of 20 moves, so one swap leaves 19.
		StartStage (1, 20, NO_GOAL);
		PuzzlePiece a = At (3, 3), b = At (3, 4);
		a.handler.SetSpecialType (dragged, 1);
		b.handler.SetSpecialType (partner, 1);
		// The partner's colour is read before the swap, since breaking changes the board.
		int colour = b.type;
		// The plain pieces of that colour are the ones a roulette turns into specials.
		var same = Manager.fieldPresenter.pieces.Where (p => p.type == colour && p.handler.isSpecialNone).ToList ();
		Func<PuzzlePiece, int> dr = p => Math.Abs (p.row - 3), dc = p => Math.Abs (p.column - 4);
		// The expected area around (3,4): two emissions break row 3 and column 4; emission with
		// sun three rows and three columns; two suns a 5 by 5 square; a roulette the whole board
		// when the colour is 0, else the pair and the plain pieces of the partner's colour.
		Func<PuzzlePiece, bool> area = clip == "EmissionEmission" ? p => dr (p) * dc (p) == 0 : clip == "EmissionSun" ? p => dr (p) <= 1 || dc (p) <= 1
			: clip == "SunSun" ? p => dr (p) <= 2 && dc (p) <= 2 : colour == 0 ? p => true : p => p == a || p == b || same.Contains (p);
		List<PuzzlePiece> broken = null;
		Drag (3, 3, 60, 0);
		// The broken pieces are taken in the same frame the pair's clip appears, before they leave
		// the board.
		Assert.True (Until (() => {
			MovieClip effects = Clip ("PuzzleManager/Field/Effects");
			broken = Broken ();
			return effects.numChildren > 0 && effects.getChildAt<MovieClip> (0).getSymbolName () == clip;
		}));
		Assert.Equal (Manager.fieldPresenter.pieces.Count (area), broken.Count);
		Assert.All (broken, p => Assert.True (area (p)));
		// With a colour, a sun partner turns those pieces into suns, and any other partner turns
		// them into flash pieces.
		if (clip == "RouletteBeam" && colour > 0)
			Assert.All (same, p => Assert.True (partner == PuzzlePieceSpecialType.SUN ? p.handler.isSpecialSun : p.handler.isSpecialFlash));
		Settle ();
		Assert.Equal ("19", Label ("UI/LblLimit"));
		Assert.Empty (EngineLoop.Exceptions);
	}

	[Fact]
	public void AStagePlacesEachKindAndALineUsesTheSkillExtendAndTargetItemBesideIt () {
		StartStage (4, 20, NO_GOAL);
		// Keys are "row,column" with one digit each, read by character arithmetic.
		var kinds = new Dictionary<string, string> { ["6,0"] = "SKILL01", ["6,1"] = "ITEM01", ["6,2"] = "ADD_TURN01", ["0,3"] = "ITEM02", ["0,7"] = "ITEM03",
			["3,5"] = "EMISSION_H", ["3,6"] = "EMISSION_V", ["5,3"] = "SUN", ["1,2"] = "RAINBOW", ["1,7"] = "ROULETTE" };
		foreach (var kind in kinds)
			Assert.Equal (kind.Value, At (kind.Key[0] - '0', kind.Key[2] - '0').pieceMc.currentLabel);
		PuzzlePiece item = At (6, 1);
		// Dragging (7,2) right makes a line that breaks the skill, extend and item pieces above
		// it.
		Drag (7, 2, 60, 0);
		Assert.True (Until (() => Manager.skillManager.GetValue (1) > 0));
		// Both skill gauges, 0 and 1, reach 5.
		Assert.Equal (5, Manager.skillManager.GetValue (0));
		Assert.Equal (5, Manager.skillManager.GetValue (1));
		// The target item first falls into (7,1) and then leaves the board.
		Assert.True (Until (() => At (7, 1) == item));
		Assert.True (Until (() => At (7, 1) != item));
		Settle ();
		// 20 − 1 + 3 = 22: the extend piece adds three moves to the limit.
		Assert.Equal ("22", Label ("UI/LblLimit"));
		// Type-1 items are gone, and the two others on the layout remain.
		Assert.DoesNotContain (Manager.fieldPresenter.pieces, p => p.gameObject.activeSelf && p.isPieceItem && p.type == 1);
		Assert.Equal (2, Manager.fieldPresenter.pieces.Count (p => p.gameObject.activeSelf && p.isPieceItem));
		Assert.Empty (EngineLoop.Exceptions);
	}

	/// <summary>The main character's skill with another effect (skill_effect_mst) breaks that area: with a choice it asks for a piece, (3,3) is tapped; else it draws one.</summary>
	[Theory]
	[InlineData (2, "タテ一列を消す")]
	[InlineData (3, "まわりのピースを消す")]
	[InlineData (4, "ななめに消す")]
	[InlineData (5, "")]
	[InlineData (6, "同じ色を消す")]
	public void EachSkillBreaksTheAreaOfItsEffect (int effect, string choice) {
		// Changes the in-memory skill master before the stage starts, so the main character's
		// skill uses the effect under test.
		AppData.skillData.GetSkillMasterAtId (1).effect1 = effect;
		StartStage (1, 20, NO_GOAL);
		// Fills gauge 0 so one tap on the gauge fires the skill.
		Manager.AddSkillValue (99, 0);
		Settle ();
		PuzzlePiece chosen = At (3, 3);
		// The colour of (3,3) is read before the skill changes the board; effect 6 compares
		// against it.
		int colour = chosen.type;
		Tap (GameObject.Find ("UI/MainSkillGage"));
		if (choice.Length > 0) {
			Assert.True (Until (() => Manager.isModeSkillSelect));
			Assert.Equal (choice + "\nあと1個選んでください", Label ("UI/MenuCover/LblDescription"));
			Tap (chosen.gameObject);
		}
		List<PuzzlePiece> broken = null;
		Assert.True (Until (() => (broken = Broken ()).Count > 0));
		Func<PuzzlePiece, int> dr = p => Math.Abs (p.row - 3), dc = p => Math.Abs (p.column - 3);
		// Areas around (3,3): 2 is column 3, 3 the 3 by 3 square, 4 both diagonals, 6 its colour;
		// effect 5 breaks exactly 10 pieces wherever it draws them.
		Func<PuzzlePiece, bool> area = effect == 2 ? p => dc (p) == 0 : effect == 3 ? p => dr (p) <= 1 && dc (p) <= 1
			: effect == 4 ? p => dr (p) == dc (p) : effect == 6 ? p => p.type == colour : p => true;
		Assert.Equal (effect == 5 ? 10 : Manager.fieldPresenter.pieces.Count (p => p.gameObject.activeSelf && area (p)), broken.Count);
		Assert.All (broken, p => Assert.True (area (p)));
		Settle ();
		Assert.Equal (PuzzleManager.Mode.PLAYING, Manager.mode);
		Assert.Empty (EngineLoop.Exceptions);
	}

	[Fact]
	public void TheCharactersMoveWithThePlayAndATapOnOneShowsItsDetail () {
		// A limit of one move, so the single drag below ends the stage.
		StartStage (1, 1, 100);
		MovieClip form = Form (GameObject.Find ("UI/SubCharacter").transform), jump = form.getChildByName<MovieClip> ("JumpMC");
		Assert.Equal ("Stop1", form.currentLabel);
		Assert.Equal ("S1", jump.currentLabel);
		Tap (GameObject.Find ("UI/SubCharacter"));
		Assert.True (Until (() => GameObject.Find ("WindowParent/DialogS_OK(Clone)") != null));
		Assert.Contains ("ブルー", Screen ("WindowParent"));
		Assert.Contains ("タテ一列を消す", Screen ("WindowParent"));
		// The detail dialog pauses the puzzle until it is closed.
		Assert.True (Manager.pause);
		Tap (GameObject.Find ("WindowParent/DialogS_OK(Clone)/ContentRoot/BtnSelect"));
		Assert.True (Until (() => !Manager.pause));

		Drag (7, 3, -60, 0);
		// The drag switches the character's form to NormalAction and its jump to F1, and the jump
		// later reaches F4.
		Assert.True (Until (() => form.currentLabel == "NormalAction" && jump.currentLabel == "F1"));
		Assert.True (Until (() => jump.currentLabel == "F4", 30f));
		// The ending is awaited in the output for up to 30 seconds.
		Assert.True (Until (() => Output.Contains ("puzzle ended_success"), 30f));
		Assert.Empty (EngineLoop.Exceptions);
	}
}
