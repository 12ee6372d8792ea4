using App.Common.Base;

namespace App.Friend {
	/// <summary>The Friend scene: starts its view FriendMainView.</summary>
	public class FriendScene : MtScene {
		public override bool Init() {
			base.Init();
			_sceneViews["FriendMainView"].Init(this);
			return true;
		}
	}
}
