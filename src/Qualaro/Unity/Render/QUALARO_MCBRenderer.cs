namespace Qualaro.Unity.Render {
	/// <summary>The renderer order of a QUALARO_MovieClipBehaviour.</summary>
	public class QUALARO_MCBRenderer : QUALARO_UnityRenderer {
	}
}
