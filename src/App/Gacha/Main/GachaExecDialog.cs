using UnityEngine;
using Qualaro.Unity.Display.Window;
using Qualaro.Unity.Utils;
using App.Common.Display;

namespace App.Gacha.Main {
	/// <summary>Asks whether to draw: the lottery's name, the cost with the icon of the item paid, and the question.</summary>
	public class GachaExecDialog : QUALARO_Dialog {
		[SerializeField] private ItemThumbnail _icon;
		[SerializeField] private UILabel _lblCost;

		public static GachaExecDialog Show(string title, string cost, string message, string itemId, int gachaType, WindowDelegate callback, object extra = null) {
			GachaExecDialog dialog = QUALARO_Resourcse.InstantiateObject("Prefabs/Dialog/GachaExecDialog", windowParent).GetComponent<GachaExecDialog>();
			dialog.SetTitleText(title);
			dialog.SetBodyText(message);
			dialog._lblCost.text = cost;
			dialog._icon.Init(int.Parse(itemId));
			dialog.windowDelegate = callback;
			dialog.ShowDefault();
			return dialog;
		}
	}
}
