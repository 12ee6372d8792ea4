using UnityEngine;
using Qualaro.Unity.Display;

namespace App.HeaderFooter.Main {
	/// <summary>The header and footer shown over the scenes (view file Prefabs/HeaderFooter/HeaderFooterMainView).</summary>
	public partial class HeaderFooterMainView : QUALARO_View {
		[SerializeField] private GameObject _latestIconFriend;

		/// <summary>Shows or hides the "new" badge on the footer's friend button.</summary>
		public void SetLatestIconFriend(bool flag) {
			_latestIconFriend.SetActive(flag);
		}

		/// <summary>A footer button (BtnFriend, BtnGacha, BtnMap) opens its scene.</summary>
		public override void OnTap(GameObject target) {
			QualaroUnity.sceneManager.Replace(target.name.Substring(3), false);
		}
	}
}
