/*
 * Computes a widget's left, right, bottom and top edges in local space from its transform's local
 * position, its pivot and its width or height times an optional scale. The position marks the edge
 * on the pivot's side, the opposite edge lies one full scaled size away, and centered pivots use
 * half of that size on each side.
 */
using UnityEngine;

/// <summary>
/// UIWidgetExtensions
/// </summary>
public static class UIWidgetExtensions {
	// Get the local rect
	public static float GetLocalLeft(this UIWidget self, float scale = 1f) {
		// Only width is scaled; the position is used as it is.
		switch (self.pivot) {
			case UIWidget.Pivot.TopLeft:
			case UIWidget.Pivot.Left:
			case UIWidget.Pivot.BottomLeft: return self.transform.localPosition.x;
			case UIWidget.Pivot.TopRight:
			case UIWidget.Pivot.Right:
			case UIWidget.Pivot.BottomRight: return self.transform.localPosition.x - self.width * scale;
		}
		// Center, Top and Bottom pivots sit at mid-width: x=100, width=40, scale=1 gives
		// 100-20=80.
		return self.transform.localPosition.x - self.width * scale * 0.5f;
	}

	public static float GetLocalRight(this UIWidget self, float scale = 1f) {
		switch (self.pivot) {
			case UIWidget.Pivot.TopLeft:
			case UIWidget.Pivot.Left:
			case UIWidget.Pivot.BottomLeft: return self.transform.localPosition.x + self.width * scale;
			case UIWidget.Pivot.TopRight:
			case UIWidget.Pivot.Right:
			case UIWidget.Pivot.BottomRight: return self.transform.localPosition.x;
		}
		return self.transform.localPosition.x + self.width * scale * 0.5f;
	}

	public static float GetLocalBottom(this UIWidget self, float scale = 1f) {
		switch (self.pivot) {
			case UIWidget.Pivot.BottomLeft:
			case UIWidget.Pivot.Bottom:
			case UIWidget.Pivot.BottomRight: return self.transform.localPosition.y;
			case UIWidget.Pivot.TopLeft:
			case UIWidget.Pivot.Top:
			case UIWidget.Pivot.TopRight: return self.transform.localPosition.y - self.height * scale;
		}
		// Left, Center and Right pivots sit at mid-height: y=0, height=20, scale=2 gives -20.
		return self.transform.localPosition.y - self.height * scale * 0.5f;
	}

	public static float GetLocalTop(this UIWidget self, float scale = 1f) {
		switch (self.pivot) {
			case UIWidget.Pivot.BottomLeft:
			case UIWidget.Pivot.Bottom:
			case UIWidget.Pivot.BottomRight: return self.transform.localPosition.y + self.height * scale;
			case UIWidget.Pivot.TopLeft:
			case UIWidget.Pivot.Top:
			case UIWidget.Pivot.TopRight: return self.transform.localPosition.y;
		}
		return self.transform.localPosition.y + self.height * scale * 0.5f;
	}
}
