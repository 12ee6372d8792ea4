using System.Collections.Generic;
using UnityEngine;
using Qualaro.Unity.Base;
using Qualaro.Unity.Display;
using Qualaro.Unity.Event;
using App.Common.Display.Character;
using App.Puzzle.Main.UIParts;
using App.Puzzle.Views;

namespace App.Puzzle.Main {
	/// <summary>A part of the puzzle screen that a presenter drives.</summary>
	public class PuzzleContainer : QUALARO_View {
	}

	/// <summary>The board's objects: the pieces' parent, the clip layers of the traps and the effects.</summary>
	public class PuzzleContainerField : PuzzleContainer {
		public Transform pieceParent;
		public MovieClipBehaviour trapParent;
		public MovieClipBehaviour effectParent;
	}

	/// <summary>The puzzle's UI: score, limit, gauges, item buttons, the cover, the telops, the characters. Menu, shuffle and character taps post their events; the cover's close ends an item selection.</summary>
	public class PuzzleContainerUI : PuzzleContainer {
		public UILabel lblScore;
		public UILabel lblLimit;
		public PuzzleScoreGage scoreGage;
		public PuzzleMenuCover menuCover;
		public GameObject btnShuffle;
		public PuzzleComboTelop comboTelop;
		public QUALARO_MovieClipBehaviour clearTelop;
		public List<PuzzleItemButton> itemButtons = new List<PuzzleItemButton>();
		public List<PuzzleSkillGage> skillGages = new List<PuzzleSkillGage>();
		public List<GameObject> skillTaps = new List<GameObject>();
		/// <summary>The main and the sub character beside the board.</summary>
		public List<CharacterAnimation> characters = new List<CharacterAnimation>();
		public CharacterList characterList;

		public override void OnTap(GameObject target) {
			if (target.name.Equals("BtnMenu")) {
				QUALARO_EventManager.GetDefault().Post(new QUALARO_Event { key = "show_menu" });
			}
			else if (target.name.Equals("BtnShuffle")) {
				QUALARO_EventManager.GetDefault().Post(new QUALARO_Event { key = "reward_shuffle" });
			}
			else if (target.name.Equals("BtnClose") && PuzzleManager.instance.isModeItemSelect) {
				PuzzleManager.instance.FinishUseItem();
			}
			else if (characters.Exists(c => c.gameObject == target)) {
				QUALARO_EventManager.GetDefault().Post(PuzzleEvent.Create("tap_character", null, 0, target.name, this));
			}
		}
	}
}
