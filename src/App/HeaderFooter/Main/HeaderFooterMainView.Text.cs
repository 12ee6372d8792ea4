using UnityEngine;
using App.Common.Data;

namespace App.HeaderFooter.Main {
	public partial class HeaderFooterMainView {
		public UILabel coinLabel;

		/// <summary>Shows the coins the player has now.</summary>
		public void UpdateText() {
			ItemInfo coin = AppData.itemData.GetInfoById(1005);
			coinLabel.text = (coin != null ? coin.num : 0).ToString();
		}
	}
}
