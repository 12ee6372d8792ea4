/*
 * Shows a short window with an item's sprite and its name followed by a fixed suffix, then closes
 * it on its own one second after the open animation ends.
 */
using Qualaro.Unity.Display.Window;
using Qualaro.Unity.Utils;
using App.Common.Data;

namespace App.Puzzle.Views {
	/// <summary>"ITEM used" shown for a moment when an item takes effect.</summary>
	public class PuzzleUseItemView : QUALARO_Window {
		public UISprite sprItem;
		public UILabel lblName;

		public static PuzzleUseItemView Show(int itemId, WindowDelegate callback) {
			PuzzleUseItemView view = QUALARO_Resourcse.InstantiateObject("Prefabs/Puzzle/PuzzleUseItemView", windowParent).GetComponent<PuzzleUseItemView>();
			// The sprite is picked by id; for example, item 7 uses the atlas sprite "item_7".
			view.sprItem.spriteName = "item_" + itemId;
			view.lblName.text = AppData.itemData.GetMasterById(itemId).name + "を使った！";
			view.windowDelegate = callback;
			view.Show();
			return view;
		}

		protected override void _OnOpened() {
			base._OnOpened();
			// Closing is timed from the end of the open tween, so the callback gets "opened" and
			// then "closed" one second later.
			QUALARO_Action.CallWaitForSeconds(1f, Close);
		}
	}
}
