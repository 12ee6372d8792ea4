using Qualaro.Unity.Display.Window;
using Qualaro.Unity.Utils;
using App.Common.Data;

namespace App.Common.Dialog {
	/// <summary>The jewel shop (shop kind 4, bought with money in the store), and the question that leads to it.</summary>
	public class MatsuPurchaseDialog : QUALARO_Dialog {
		public static QUALARO_Dialog ShowConfirm(WindowDelegate callback, bool useAnimation) {
			return ShowWithDefault("DialogS_OKC", "ジュエル不足", "ジュエルが足りません。\nジュエルを購入しますか？", callback);
		}

		/// <summary>The question before a draw; paidOnly: the daily draw, which takes paid jewels only.</summary>
		public static QUALARO_Dialog ShowConfirmGacha(WindowDelegate callback, bool paidOnly) {
			return ShowWithDefault("DialogS_OKC", "ジュエル不足", (paidOnly ? "有償" : "") + "ジュエルが足りません。\nジュエルを購入しますか？", callback);
		}

		public static QUALARO_Dialog Show(WindowDelegate callback, float delay = 0f) {
			MatsuPurchaseDialog dialog = QUALARO_Resourcse.InstantiateObject("Prefabs/Dialog/MatsuPurchaseDialog", windowParent).GetComponent<MatsuPurchaseDialog>();
			string body = string.Empty;
			foreach (ShopMaster shop in AppData.shopData.GetShopMasterByItemId(4, 1001)) {
				body += "ジュエル" + shop.itemCount + "個 " + shop.price + "円\n";
			}
			dialog.SetTitleText("ジュエル購入");
			dialog.SetBodyText(body);
			dialog.windowDelegate = callback;
			dialog.gameObject.SetActive(false);
			QUALARO_Action.CallWaitForSeconds(delay, dialog.ShowDefault);
			return dialog;
		}
	}
}
