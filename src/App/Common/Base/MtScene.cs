using Qualaro.Unity.Base;
using App.HeaderFooter.Main;

namespace App.Common.Base {
	/// <summary>Base of the game's scenes.</summary>
	public class MtScene : QUALARO_Scene {
		public const string SN_MAP = "Map";

		/// <summary>False while a result screen holds the scene.</summary>
		public bool IsEnter { get; set; } = true;

		/// <summary>Collects the scene views and sets up the scene's header and footer, if it has them.</summary>
		public override bool Init() {
			base.Init();
			HeaderFooterMainView headerFooter = GetHeaderFooter;
			if (headerFooter != null) {
				headerFooter.SetUp(this);
			}
			return true;
		}

		/// <summary>The scene's header and footer, null when it has none.</summary>
		public HeaderFooterMainView GetHeaderFooter {
			get { return FindObjectOfType<HeaderFooterMainView>(); }
		}
	}
}
