/*
 * Normal-gacha tab: it sets the new-item badge, records the viewed gacha as seen, and swaps the
 * tab background on show and hide. ExecGacha checks that characters remain and that the player
 * holds enough coins. It then asks for confirmation before it hands off to the main view.
 */
using UnityEngine;
using System.Collections.Generic;
using Qualaro.Unity.Base;
using Qualaro.Unity.Display.Window;
using Qualaro.Unity.Display.Base;
using Qualaro.Unity.Helper;
using App.Common.Global;
using App.Common.Utils;
using App.Common.Data;
using App.Common.Dialog;

namespace App.Gacha.Main
{
	public class GachaCategoryNormal : GachaCategory
	{
		public GachaCategoryNormal()
		{

		}

		//================================================================================
		// 最初の設定
		//================================================================================
		public override void Setup(GachaMainView gachaMainView, List<GachaMaster> masters)
		{
			base.Setup(gachaMainView, masters);
			// Runs after base.Setup because _badge is only found there.
			_badge.SetActive(LatestInformation.NeedsDisplayGachaTabNormal());
		}

		#region implements UIEventTrigger.TWEent
		public override void OnTap(GameObject gameObject)
		{
			// Only blocks touch input for half a second; page buttons are handled by
			// GachaCategoryPage.
			AppTouch.instance.DisabledTouch(0.5f);
		}

		protected override void _UpdateLatestIcon()
		{
			base._UpdateLatestIcon();
			var page = nowPage;
			if (page != null)
			{
				// Marks the gacha on the page now centred as seen for the normal tab.
				LatestInformation.UpdateGachaTabNormal(page.gachaMaster.gachaId);
			}
		}
		#endregion

		#region intaractive
		public override void Show()
		{
			base.Show();
			_SetTexture("30_tab_normal");	
		}

		public override void Hide()
		{
			base.Hide();
			_SetTexture("30_tab_normal_off");
			// Overrides the depth 50 that base.Hide sets, so the hidden normal tab background sits
			// at 49.
			_bg.depth = 49;
		}
		#endregion
		/// <summary>
		/// ノーマルガチャを実行する
		/// </summary>
		public override void ExecGacha(int gachaId, int gachaType)
		{
			var master = AppData.gachaData.GetGachaMasterById(gachaId);
			var cost = master.GetConsumeVal(gachaType);

			// canExec of 0 means no characters are left to obtain, so only an error dialog is
			// shown.
			if (master.canExec == 0)
			{ // 全てのキャラを入手した

				var dialog = QUALARO_Dialog.ShowWithDefault("DialogS_OK", "エラー", "全てのキャラクターを入手済みです。", (type, window) => { });
			}
			else
			{
				// Example: a cost of 300 with 250 coins skips the confirmation and shows the
				// not-enough-coins dialog. With 300 or more coins, the confirmation opens with the
				// coin icon id 1005.
				if (AppData.itemData.coin >= cost) {
					GachaExecDialog.Show ("ノーマルガチャ", cost.ToString (), "を使って\nガチャを" + gachaType + "回ひきますか？", 1005.ToString(), gachaType, (type, window) => {
						// Starts the gacha only after the dialog has closed and its last tap was
						// OK.
						if (type.Equals ("closed")) {
							var _dialog = window as QUALARO_Dialog;
							if (_dialog.isLastTapOk) {
								_mainView.StartGacha (gachaId, gachaType, GachaMaster.Type.NORMAL);
							}
						}
					});	
				}
				else {
					var dialog = QUALARO_Dialog.ShowWithDefault ("DialogS_OK", "コインが足りないよ！", "パズルをクリアして\nコインを貯めよう！", (type, window) => { });
				}
			}
		}

		public void OnDestroy()
		{
			// Destroys the background UITexture component when this tab is destroyed.
			Destroy(_bg);
			_bg = null;
		}
	}
}
