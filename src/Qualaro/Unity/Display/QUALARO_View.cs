using Qualaro.Unity.Base;

namespace Qualaro.Unity.Display {
	/// <summary>A UI view component.</summary>
	public class QUALARO_View : QUALARO_MonoBehaviour {
	}
}
