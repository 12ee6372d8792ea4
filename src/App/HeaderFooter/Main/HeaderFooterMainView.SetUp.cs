using UnityEngine;
using App.Common.Base;

namespace App.HeaderFooter.Main {
	public partial class HeaderFooterMainView {
		[SerializeField] private GameObject _headerButtons;
		[SerializeField] private GameObject _footer;

		/// <summary>Readies the header and footer over the scene: the coins and lives the player has now.</summary>
		public void SetUp(MtScene scene) {
			UpdateText();
		}

		public void HiddenHeaderButton(bool flag) {
			_headerButtons.SetActive(!flag);
		}

		public void HiddenFooterObject(bool flag) {
			_footer.SetActive(!flag);
		}
	}
}
