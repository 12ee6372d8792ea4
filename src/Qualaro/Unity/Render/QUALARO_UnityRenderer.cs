using UnityEngine;

namespace Qualaro.Unity.Render {
	/// <summary>Draw order of a UniSWF mesh among NGUI widgets (held; nothing is drawn here).</summary>
	public class QUALARO_UnityRenderer : MonoBehaviour {
		public int depth;
		public int renderQueue;
	}
}
