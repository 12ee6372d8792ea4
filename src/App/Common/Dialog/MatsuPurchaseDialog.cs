using UnityEngine;
using Qualaro.Unity.Display.Window;
using Qualaro.Unity.Native;
using Qualaro.Unity.Native.Module;
using Qualaro.Unity.Native.Object;
using Qualaro.Unity.Utils;
using App.Common.Data;
using App.Common.Global;

namespace App.Common.Dialog {
	/// <summary>The jewel shop (shop kind 4, bought with money in the store), and the question that leads to it.</summary>
	public class MatsuPurchaseDialog : QUALARO_Dialog {
		private const string BTN_PRODUCT = "BtnProduct";

		[SerializeField] private GameObject _btnProduct;

		public static QUALARO_Dialog ShowConfirm(WindowDelegate callback, bool useAnimation) {
			return ShowWithDefault("DialogS_OKC", "ジュエル不足", "ジュエルが足りません。\nジュエルを購入しますか？", callback);
		}

		/// <summary>The question before a draw; paidOnly: the daily draw, which takes paid jewels only.</summary>
		public static QUALARO_Dialog ShowConfirmGacha(WindowDelegate callback, bool paidOnly) {
			return ShowWithDefault("DialogS_OKC", "ジュエル不足", (paidOnly ? "有償" : "") + "ジュエルが足りません。\nジュエルを購入しますか？", callback);
		}

		/// <summary>One button per jewel product; the body shows the jewels held.</summary>
		public static QUALARO_Dialog Show(WindowDelegate callback, float delay = 0f) {
			MatsuPurchaseDialog dialog = QUALARO_Resourcse.InstantiateObject("Prefabs/Dialog/MatsuPurchaseDialog", windowParent).GetComponent<MatsuPurchaseDialog>();
			foreach (ShopMaster shop in AppData.shopData.GetShopMasterByItemId(4, 1001)) {
				GameObject button = Instantiate(dialog._btnProduct, dialog._btnProduct.transform.parent);
				button.name = BTN_PRODUCT + shop.num;
				button.SetActive(true);
				button.GetComponentInChildren<UILabel>().text = "ジュエル" + shop.itemCount + "個 " + shop.price + "円";
			}
			dialog.SetTitleText("ジュエル購入");
			dialog._UpdateBody();
			dialog.windowDelegate = callback;
			dialog.gameObject.SetActive(false);
			QUALARO_Action.CallWaitForSeconds(delay, dialog.ShowDefault);
			return dialog;
		}

		private void _UpdateBody() {
			SetBodyText("所持数：有償" + AppData.itemData.matsuDisp + "個 無償" + AppData.itemData.matsuFreeDisp + "個");
		}

		/// <summary>A product: the store's purchase, its receipt saved, sent to the server, then consumed.</summary>
		public override void OnTap(GameObject target) {
			if (!target.name.StartsWith(BTN_PRODUCT)) {
				base.OnTap(target);
				return;
			}
			ShopMaster shop = AppData.shopData.GetShopMasterByItemId(4, 1001).Find(s => BTN_PRODUCT + s.num == target.name);
			QUALARO_StoreModule store = QUALARO_NativeLink.GetModule<QUALARO_StoreModule>(string.Empty);
			store.Purchase(shop.productId, QUALARO_StoreModule.ItemType.INAPP, (QUALARO_LinkObject param) => {
				if (!param.isSuccess) {
					ShowWithDefault(PREFAB_S_OK, "購入エラー", "購入が完了しませんでした。", null);
					return;
				}
				AppData.shopData.SetSavedReceiptInfo(new ReceiptInfo { num = shop.num, receipt = (string)param["receipt"] });
				PurchaseSupport.ExecuteBySaveReceipt(result => {
					if (result == PurchaseSupport.Result.SUCCESS) {
						store.Consume(shop.productId);
						_UpdateBody();
					}
				});
			});
		}
	}
}
