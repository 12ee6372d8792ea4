/*
 * Signed difference: GetDiff(3, 5) gives -2, not the distance 2.
 */
namespace Qualaro.Utils {
	public static class QUALARO_Math {
		public static float GetDiff(float a, float b) {
			return a - b;
		}
	}
}
