using System.Collections.Generic;
using UnityEngine;
using Qualaro.Unity.Display.Window;
using Qualaro.Unity.Utils;
using App.Common.Data;
using App.Common.Display.Character;
using App.Common.Global;
using App.Common.Utils;

namespace App.Gacha.Main {
	/// <summary>
	/// The characters of a draw: each one's animation as the gacha shows it, its name and a NEW mark for one not held
	/// before. BtnShare shares the draw (its number of characters and the rarest one).
	/// </summary>
	public class GachaResultDialog : QUALARO_Dialog {
		[SerializeField] private Transform _grid;
		private int _num;
		private CharacterEvolutionMaster _best;

		public static GachaResultDialog Show(List<KeyValuePair<int, bool>> results) {
			GachaResultDialog dialog = QUALARO_Resourcse.InstantiateObject("Prefabs/Dialog/GachaResultDialog", windowParent).GetComponent<GachaResultDialog>();
			dialog._num = results.Count;
			foreach (KeyValuePair<int, bool> drawn in results) {
				CharacterInfo info = AppData.characterData.GetInfoById(drawn.Key);
				Transform item = QUALARO_Resourcse.InstantiateObject("Prefabs/Gacha/GachaResultItem", dialog._grid).transform;
				item.GetComponentInChildren<CharacterAnimation>().SetDataInGacha(drawn.Key, info.evolution);
				item.Find("LblName").GetComponent<UILabel>().text = info.master.name;
				item.Find("New").gameObject.SetActive(drawn.Value);
				if (dialog._best == null || AppUtil.GetCharacterGradeFromId(drawn.Key) > AppUtil.GetCharacterGradeFromId(dialog._best.characterId)) {
					dialog._best = info.evoMaster;
				}
			}
			dialog.ShowDefault();
			return dialog;
		}

		public override void OnTap(GameObject target) {
			if (target.name == "BtnShare") {
				AppSocial.ShareTwitterGacha(_num, _best);
				return;
			}
			base.OnTap(target);
		}
	}
}
