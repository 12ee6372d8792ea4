// Stand-in for UniSWF's DisplayObject / DisplayObjectContainer (display values held, child list; no drawing).
using System.Collections.Generic;
using UnityEngine;
using pumpkin.events;

namespace pumpkin.display {
	public class DisplayObject : EventDispatcher {
		static int lastId;
		public readonly int uniqueDispId = ++lastId;
		public string name;
		public float x, y, width, height;
		public float scaleX = 1, scaleY = 1, alpha = 1;
		public Color colorTransform = Color.white;
		public DisplayObjectContainer parent { get; internal set; }
	}

	public class DisplayObjectContainer : DisplayObject {
		readonly List<DisplayObject> list = new List<DisplayObject>();
		bool filled;

		// Children named by the symbol table are made on first use of the child list.
		List<DisplayObject> children { get { if (!filled) { filled = true; Fill(); } return list; } }
		internal virtual void Fill() { }

		public int numChildren { get { return children.Count; } }

		public DisplayObject addChild(DisplayObject child) {
			child.parent?.removeChild(child);
			children.Add(child);
			child.parent = this;
			return child;
		}

		public DisplayObject removeChild(DisplayObject child) {
			if (children.Remove(child)) child.parent = null;
			return child;
		}

		public void removeAllChildren() {
			foreach (var c in children) c.parent = null;
			list.Clear();
		}

		public T getChildAt<T>(int i) where T : DisplayObject { return children[i] as T; }
		public T getChildByName<T>(string name) where T : DisplayObject { return children.Find(c => c.name == name) as T; }
		public DisplayObjectContainer getChildByName(string name) { return getChildByName<DisplayObjectContainer>(name); }
	}
}
