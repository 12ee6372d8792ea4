using UnityEngine;
using Qualaro.Unity.Display.Window;
using Qualaro.Unity.Utils;
using App.Common.Data;
using App.Common.Global;

namespace App.Common.Dialog {
	/// <summary>
	/// Offers an item of the shop for jewels; OK buys it on the server (PurchaseItem) and sets isPurchase. With too few
	/// jewels OK asks instead whether to buy jewels and may open the jewel shop; the offer closes after them, unbought.
	/// </summary>
	public class ItemPurchaseDialog : QUALARO_Dialog {
		public enum Type { PUZZLE }

		private ShopMaster _shop;

		public bool isPurchase { get; private set; }

		public static ItemPurchaseDialog Show(int shopKind, int itemId, Type type, WindowDelegate callback, bool useAnimation) {
			ItemPurchaseDialog dialog = QUALARO_Resourcse.InstantiateObject("Prefabs/Dialog/ItemPurchaseDialog", windowParent).GetComponent<ItemPurchaseDialog>();
			dialog._shop = AppData.shopData.GetShopMasterByItemId(shopKind, itemId).Find(s => true);
			dialog.SetTitleText(AppData.itemData.GetMasterById(itemId).name);
			dialog.SetBodyText(dialog._shop == null ? "販売していません" : "ジュエル" + dialog._shop.price + "個で" + dialog._shop.itemCount + "個買いますか？");
			dialog.windowDelegate = callback;
			dialog.ShowDefault();
			return dialog;
		}

		public override void OnTap(GameObject target) {
			if (target != _btnSelect || _shop == null) {
				base.OnTap(target);
				return;
			}
			if (AppData.itemData.matsuTotal < _shop.price) {
				MatsuPurchaseDialog.ShowConfirm((type, window) => {
					if (!type.Equals("closed")) {
						return;
					}
					if (((QUALARO_Dialog)window).isLastTapOk) {
						MatsuPurchaseDialog.Show((type2, window2) => {
							if (type2.Equals("closed")) {
								base.OnTap(target);
							}
						});
					}
					else {
						base.OnTap(target);
					}
				}, false);
				return;
			}
			// the puzzle items' counts on the device go first, and the device keeps the counts bought
			API.PurchaseItem((result, connection) => {
				isPurchase = result == API.Result.SUCCESS;
				if (isPurchase) {
					AppData.itemData.continueItemInfoData = AppData.itemData.CurrentContinueInfo();
				}
				base.OnTap(target);
			}, _shop.shopKind, _shop.num, 1, AppData.itemData.CurrentContinueInfo());
		}
	}
}
