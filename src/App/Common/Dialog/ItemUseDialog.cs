/*
 * Builds the item-use question from the view file, naming the item and the player's stock of it.
 * The caller reads selectFlag in its callback to learn whether OK was tapped.
 */
using Qualaro.Unity.Display.Window;
using Qualaro.Unity.Utils;
using App.Common.Data;

namespace App.Common.Dialog {
	/// <summary>Asks whether to use an item (the continue item 301 when the limit ran out), with its stock; OK sets selectFlag.</summary>
	public class ItemUseDialog : QUALARO_Dialog {
		public bool selectFlag { get { return isLastTapOk; } }

		public static ItemUseDialog ShowForContinuePuzzle(WindowDelegate callback) {
			return _Show(301, "コンティニュー", callback);
		}

		public static ItemUseDialog ShowForUsePuzzle(int itemId, WindowDelegate callback) {
			return _Show(itemId, "アイテム", callback);
		}

		private static ItemUseDialog _Show(int itemId, string title, WindowDelegate callback) {
			ItemUseDialog dialog = QUALARO_Resourcse.InstantiateObject("Prefabs/Dialog/ItemUseDialog", windowParent).GetComponent<ItemUseDialog>();
			// A player with no info row for the item is shown a stock of 0 instead of causing an
			// error.
			ItemInfo info = AppData.itemData.GetInfoById(itemId);
			dialog.SetTitleText(title);
			dialog.SetBodyText(AppData.itemData.GetMasterById(itemId).name + "を使いますか？\n所持数 " + (info == null ? 0 : info.num));
			dialog.windowDelegate = callback;
			dialog.ShowDefault();
			return dialog;
		}
	}
}
