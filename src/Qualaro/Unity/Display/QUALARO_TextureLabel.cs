using UnityEngine;

namespace Qualaro.Unity.Display {
	/// <summary>A label drawn with bitmap digits; holds its text (no drawing here).</summary>
	public class QUALARO_TextureLabel : MonoBehaviour {
		public string text { get; set; }
	}
}
