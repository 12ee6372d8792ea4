/*
 * Nine directions: NONE, then eight compass points going clockwise from TOP.
 */
namespace Qualaro.Utils {
	public enum QUALARO_Direction {
		NONE,
		TOP,
		TOP_RIGHT,
		RIGHT,
		BOTTOM_RIGHT,
		BOTTOM,
		BOTTOM_LEFT,
		LEFT,
		TOP_LEFT,
	}
}
