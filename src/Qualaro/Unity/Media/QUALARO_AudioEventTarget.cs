namespace Qualaro.Unity.Media {
	/// <summary>The source of a QUALARO_AudioDelegate event.</summary>
	public class QUALARO_AudioEventTarget {
	}
}
