using Qualaro.Unity.Net;

/// <summary>The request queue, ticked each frame with the updaters.</summary>
public partial class QualaroUnity {
	private static readonly QUALARO_ConnectManager _connectManager = new QUALARO_ConnectManager();
	public static QUALARO_ConnectManager connectManager {
		get {
			QualaroUnity ticker = instance;
			return _connectManager;
		}
	}

	partial void _UpdateNet(float delta) {
		_connectManager.OnUpdate(delta);
	}
}
