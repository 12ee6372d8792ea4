using System;
using UnityEngine;
using Qualaro.Unity.Base;
using App.Common.Data;
using App.Common.Global;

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
				_Select(0);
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

		public void StartGacha(int gachaId, int gachaType, GachaMaster.Type type) {
			API.ExecGacha((result, target) => {
				if (result != API.Result.SUCCESS) {
					return;
				}
				foreach (GachaCategory category in _categories) {
					category.UpdateDisplays();
				}
				GachaResultDialog.Show(AppData.gachaData.results);
			}, gachaId, gachaType);
		}
	}
}
