using System;
using UnityEngine;
using Qualaro.Unity.Base;
using App.Common.Data;
using App.Common.Global;
using App.Common.Tutorial;

namespace App.Gacha.Main {
	/// <summary>
	/// The gacha screen: three tabs (normal, cherry, premium), each a GachaCategory with one page per lottery of
	/// its kind. A confirmed draw runs on the server; then the balances are redrawn and the characters drawn shown.
	/// </summary>
	public class GachaMainView : QUALARO_SceneView {
		private static readonly string[] TABS = { "TabNormal", "TabTicket", "TabPremium" };
		private static readonly GachaMaster.Type[] TYPES = { GachaMaster.Type.NORMAL, GachaMaster.Type.TICKET, GachaMaster.Type.PREMIUM };

		[SerializeField] private GachaCategory[] _categories;

		public override void Init(QUALARO_Scene scene) {
			base.Init(scene);
			API.GetGachaData((result, target) => {
				if (result != API.Result.SUCCESS) {
					return;
				}
				for (int i = 0; i < _categories.Length; i++) {
					_categories[i].Setup(this, AppData.gachaData.GetGachaMasterByType(TYPES[i]));
				}
				if (!TutorialManager.NeedsBeginGacha()) {
					_Select(0);
					return;
				}
				// The gacha's tutorial step 9: the premium page's one draw (GachaCategoryPage), the window's tap held.
				_Select(2);
				TutorialManager.stepLock = true;
				TutorialManager.Begin(TutorialManager.Sequence.GACHA, null, 9);
				TutorialManager.ShowHint(TutorialHintType.CIRCLE_L, _categories[2].nowPage.transform.Find("BtnPlay1").position, 0, 1f);
			});
		}

		public override void OnTap(GameObject target) {
			int index = Array.IndexOf(TABS, target.name);
			if (index >= 0) {
				_Select(index);
			}
		}

		private void _Select(int index) {
			for (int i = 0; i < _categories.Length; i++) {
				if (i != index) {
					_categories[i].Hide();
				}
			}
			_categories[index].Show();
		}

		/// <summary>
		/// A TUTORIAL draw is from the tutorial lottery while it can be drawn (once), else the page's own draw at the cost its
		/// confirm dialog showed; the gacha tutorial's draw ends its sequence.
		/// </summary>
		public void StartGacha(int gachaId, int gachaType, GachaMaster.Type type) {
			GachaMaster tutorial = AppData.gachaData.GetGachaMasterByType(GachaMaster.Type.TUTORIAL)[0];
			if (type == GachaMaster.Type.TUTORIAL && tutorial.canExec == 1) {
				gachaId = tutorial.gachaId;
			}
			API.ExecGacha((result, target) => {
				if (result != API.Result.SUCCESS) {
					return;
				}
				foreach (GachaCategory category in _categories) {
					category.UpdateDisplays();
				}
				GachaResultDialog.Show(AppData.gachaData.results);
				if (TutorialManager.IsExecuting(TutorialManager.Sequence.GACHA)) {
					TutorialManager.Save(TutorialManager.Sequence.GACHA, TutorialManager.Finish, true);
				}
			}, gachaId, gachaType);
		}
	}
}
