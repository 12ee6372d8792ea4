/*
 * Premium-gacha tab: it keeps its own copy of the view and master list, registers for updates,
 * sets the new-item badge, and records the viewed gacha as seen. It handles the daily button tap
 * by pulling the master in the current scroll cell. ExecGacha gives daily pulls, type 99, a
 * paid-only balance check, while other pulls check the combined balance. Either shortfall leads to
 * a purchase prompt.
 */
using UnityEngine;
using System.Collections.Generic;
using Qualaro.Unity.Base;
using Qualaro.Unity.Display.Base;
using Qualaro.Unity.Display.Window;
using Qualaro.Unity.Utils;
using Qualaro.Unity.Helper;
using Qualaro.Unity.Net;
using Qualaro.Utils;
using App.Common.Api;
using App.Common.Global;
using App.Common.Data;
using App.Common.Data.PostData;
using App.Common.Utils;
using App.Common.Dialog;
using App.Common.Tutorial;
using pumpkin.display;

namespace App.Gacha.Main
{
	public class GachaCategoryPremium : GachaCategory
	{
        GachaMainView _gachaMainView;
		/// <summary>
		/// Set before base.Setup and used by OnTap, which indexes it by the scroll helper's cell
		/// index, matching page order.
		/// </summary>
		List<GachaMaster> _masters;

		public GachaCategoryPremium()
		{

		}

		//================================================================================
		// 最初の設定
		//================================================================================
		public override void Setup(GachaMainView gachaMainView, List<GachaMaster> masters)
		{
			_gachaMainView = gachaMainView;
			_masters = masters;
			base.Setup(gachaMainView, masters);
			// Registers after base.Setup, once the scroll helper and pages exist.
			QualaroUnity.updateManager.AddUpdater(this, true, 100);
			// Badge visibility comes from the premium tab's latest-information state.
			_badge.SetActive(LatestInformation.NeedsDisplayGachaTabPremium());
		}

		#region implements UIEventTrigger.TWEent
		public override void OnUpdate (float delta)
		{
			base.OnUpdate (delta);
		}

		public override void OnTap(GameObject gameObject)
		{
			AppTouch.instance.DisabledTouch(0.5f);
			base.OnTap(gameObject);
			switch (gameObject.name)
			{
				case "BtnPlay1dayGacha":
					// Daily pulls are ignored until the tutorial has ended.
					if(!TutorialManager.isEnded)
					{
						return;
					}

					var index = _scrollViewHelper.cellIndex;
                    // 99 is the type that ExecGacha treats as the daily paid-only pull.
                    ExecGacha(_masters[index].gachaId, 99);
					break;
				default:
					break;
			}
		
		}

		protected override void _UpdateLatestIcon()
		{
			base._UpdateLatestIcon();
			var page = nowPage;
			if (page != null)
			{
				// Marks the gacha on the page now centred as seen for the premium tab.
				LatestInformation.UpdateGachaTabPremium(page.gachaMaster.gachaId);
			}
		}
		#endregion

		#region intaractive
		public override void Show()
		{
			base.Show();
			_SetTexture("30_tab_premiere");
		}

		public override void Hide()
		{
			base.Hide();
			_SetTexture("30_tab_premiere_off");
			// Keeps the hidden premium background at depth 50, which sits above the normal tab's
			// hidden 49.
			_bg.depth = 50;
		}
		#endregion

		/// <summary>
		/// プレミアムガチャを実行する
		/// </summary>
		public override void ExecGacha(int gachaId, int gachaType)
		{
			var m = AppData.gachaData.GetGachaMasterById(gachaId);
			var cost = m.GetConsumeVal(gachaType);
			// canExec of 0 stops the flow with an error dialog before any balance check.
			if (m.canExec == 0)
			{ // 全てのキャラを入手した
				var dialog = QUALARO_Dialog.ShowWithDefault("DialogS_OK", "エラー", "全てのキャラクターを入手済みです。", (type, window) => { });					
			}
			else
			{
				// Example with cost 50, 30 paid and 80 in total: a type-99 pull fails the
				// paid-only check and opens the purchase prompt, while a single pull passes the
				// total check and asks for confirmation.
				if (gachaType == 99)
				{
					if(AppData.itemData.matsu >= cost)
					{
						GachaExecDialog.Show("プレミアムガチャ", "(有償)" + cost, "を使って\nガチャを1回ひきますか？", 1001.ToString(), gachaType, (type, window) =>
						{
							if (type.Equals("closed"))
							{
								var _dialog = window as QUALARO_Dialog;
								if (_dialog.isLastTapOk)
								{
									_mainView.StartGacha(gachaId, gachaType, GachaMaster.Type.PREMIUM);
								}
							}
						});
					}
					else
					{
						MatsuPurchaseDialog.ShowConfirmGacha((type, window) =>
						{
							// The purchase dialog opens only after the prompt closes with an OK
							// tap.
							if (!type.Equals("closed"))
							{
								return;
							}

							var _dialog = window as QUALARO_Dialog;
							if (_dialog.isLastTapOk)
							{
								MatsuPurchaseDialog.Show(null);
							}
						}, true);
					}
				}
				else
				{
					if(AppData.itemData.matsuTotal >= cost)
					{
						GachaExecDialog.Show("プレミアムガチャ", cost.ToString(), "を使って\nガチャを" + gachaType + "回ひきますか？", 1002.ToString(), gachaType, (type, window) =>
						{
							if (type.Equals("closed"))
							{
								var _dialog = window as QUALARO_Dialog;
								if (_dialog.isLastTapOk)
								{
									// While the tutorial is running, the pull is started as the
									// TUTORIAL type instead of PREMIUM.
									if(!TutorialManager.isEnded)
									{
										_mainView.StartGacha(gachaId, gachaType, GachaMaster.Type.TUTORIAL);
									}
									else
									{
										_mainView.StartGacha(gachaId, gachaType, GachaMaster.Type.PREMIUM);
									}
								}
							}
						});
					}
					else
					{
						MatsuPurchaseDialog.ShowConfirm((type, window) =>
						{
							if (!type.Equals("closed"))
							{
								return;
							}

							var _dialog = window as QUALARO_Dialog;
							if (_dialog.isLastTapOk)
							{
								MatsuPurchaseDialog.Show(null);
							}
						}, false);
					}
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
