using App.Common.Base;

namespace App.Gacha {
	/// <summary>The Gacha scene: starts its view GachaMainView.</summary>
	public class GachaScene : MtScene {
		public override bool Init() {
			base.Init();
			_sceneViews["GachaMainView"].Init(this);
			return true;
		}
	}
}
