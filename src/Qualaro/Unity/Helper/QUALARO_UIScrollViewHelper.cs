using System.Collections.Generic;
using UnityEngine;

namespace Qualaro.Unity.Helper {
	/// <summary>
	/// Pages of an NGUI scroll view laid out on a UIGrid, one cell per page; ScrollTo/Next/Prev move
	/// to a page and report MOVE_STOPPED, or SCROLL_ENDED when there is no page further.
	/// </summary>
	public class QUALARO_UIScrollViewHelper : MonoBehaviour {
		public enum SVHEventType {
			MOVE_STOPPED,
			SCROLL_ENDED,
		}

		public delegate void SVHCallback(SVHEventType type, QUALARO_UIScrollViewHelper target);

		public UIGrid grid;
		public bool resetAlpha;
		public SVHCallback onCallback;
		public int cellIndex { get; private set; }

		private List<GameObject> _elements = new List<GameObject>();

		public void AddElement(GameObject element) {
			_elements.Add(element);
		}

		public void SetPager() {
			grid.Reposition();
		}

		public void ScrollTo(int index) {
			cellIndex = Mathf.Clamp(index, 0, Mathf.Max(0, _elements.Count - 1));
			Vector3 p = transform.localPosition;
			transform.localPosition = new Vector3(-cellIndex * grid.cellWidth, p.y, p.z);
			_Dispatch(SVHEventType.MOVE_STOPPED);
		}

		public void Next() {
			if (cellIndex + 1 < _elements.Count) {
				ScrollTo(cellIndex + 1);
			} else {
				_Dispatch(SVHEventType.SCROLL_ENDED);
			}
		}

		public void Prev() {
			if (cellIndex > 0) {
				ScrollTo(cellIndex - 1);
			} else {
				_Dispatch(SVHEventType.SCROLL_ENDED);
			}
		}

		private void _Dispatch(SVHEventType type) {
			if (onCallback != null) {
				onCallback(type, this);
			}
		}
	}
}
