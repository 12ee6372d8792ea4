/*
 * A gacha tab paid with cherries: Setup shows its badge from LatestInformation, and Show and Hide
 * swap the tab texture. ExecGacha first refuses a gacha whose canExec is 0, then compares the
 * cherry balance with the cost for the chosen gachaType. If the balance is enough, it asks for
 * confirmation before the main view starts the draw.
 */
namespace App.Gacha.Main
{
	using Qualaro.Unity;
	using Qualaro.Unity.Display;
	using Qualaro.Unity.Display.Window;
	using App.Common.Data;
	using App.Common.Dialog;
	using App.Common.Global;
	using App.Common.Utils;
	using LibUniSWF.Data.Display;
	using System.Collections.Generic;
	using UnityEngine;

	public class GachaCategoryTicket : GachaCategory
	{
		public void OnDestroy()
		{
			UnityEngine.Object.Destroy(_bg);
			_bg = null;
		}
		public override void Setup(GachaMainView gachaMainView, List<GachaMaster> masters)
		{
			base.Setup(gachaMainView, masters);
			_badge.SetActive(LatestInformation.NeedsDisplayGachaTabCherry());
		}
		public override void OnTap(GameObject gameObject)
		{
			// Base OnTap is not called, so a tap here only suspends touch input for half a second.
			QUALARO_SingletonMonoBehaviour<AppTouch>.instance.DisabledTouch(0.5f);
		}
		protected override void _UpdateLatestIcon()
		{
			base._UpdateLatestIcon();
			// Skipped when no page is shown, since the gacha id comes from the current page.
			if (nowPage != null)
			{
				LatestInformation.UpdateGachaTabCherry(nowPage.gachaMaster.gachaId);
			}
		}
		public override void Show()
		{
			base.Show();
			_SetTexture("30_tab_cherry");
		}
		public override void Hide()
		{
			base.Hide();
			_SetTexture("30_tab_cherry_off");
			_bg.depth = 48;
		}
		public override void ExecGacha(int gachaId, int gachaType)
		{
			GachaMaster master = AppData.gachaData.GetGachaMasterById(gachaId);
			int consumeVal = master.GetConsumeVal(gachaType);
			if (master.canExec == 0)
			{
				QUALARO_Dialog.ShowWithDefault("DialogS_OK", "ごめんね！", "チェリーガチャでGETできる"+ '\n' +"キャラはすべて持ってるから" + '\n' + "今はひけないよ！", delegate (string type, QUALARO_Window window)
				{
				}, null);
				return;
			}
			// An equal balance is enough: 10 cherries against a cost of 10 opens the confirmation.
			if (AppData.itemData.cherry >= consumeVal)
			{
				GachaExecDialog.Show("チェリーガチャ", consumeVal.ToString(), "を使って"+'\n'+"ガチャを"+gachaType+"回ひきますか？", 1004.ToString(), gachaType, delegate (string type, QUALARO_Window window)
				{
					// Only the closed event with OK last tapped starts the draw, so cancelling
					// spends nothing.
					if (type.Equals("closed"))
					{
						QUALARO_Dialog dialog = window as QUALARO_Dialog;
						if (dialog.isLastTapOk)
						{
							_mainView.StartGacha(gachaId, gachaType, GachaMaster.Type.TICKET);
						}
					}
				}, null);
				return;
			}
			QUALARO_Dialog.ShowWithDefault("DialogMS_OK", "チェリーが足りないよ！", "チェリーはガチャで"+'\n'+"キャラがカブったときに"+'\n'+"もらえるよ！", delegate (string type, QUALARO_Window window)
			{
			}, null);
		}
	}
}
