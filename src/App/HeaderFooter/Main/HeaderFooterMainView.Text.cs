using UnityEngine;
using App.Common.Data;
using App.Common.Global;

namespace App.HeaderFooter.Main {
	public partial class HeaderFooterMainView {
		public UILabel coinLabel;
		public UILabel lifeLabel;
		public UILabel lifeTimeLabel;

		/// <summary>Shows the coins the player has now and the lives.</summary>
		public void UpdateText() {
			ItemInfo coin = AppData.itemData.GetInfoById(1005);
			coinLabel.text = (coin != null ? coin.num : 0).ToString();
			UpdateLife();
		}

		/// <summary>The lives by AppLife's clock ("∞" in an infinity time) and the time to the next one, once AppLife is set up.</summary>
		public void UpdateLife() {
			AppLife life = QUALARO_SingletonMonoBehaviour<AppLife>.instance;
			if (life.lifeManager == null)
				return;
			lifeLabel.text = life.isInfinity ? "∞" : life.currentLife.ToString();
			lifeTimeLabel.text = life.secondToNextString;
		}

		// each frame, so the countdown runs
		private void Update() {
			UpdateLife();
		}
	}
}
