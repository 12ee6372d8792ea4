// Stand-in for UniSWF's asset records (bitmaps, bitmap fonts) that BMFontReader fills.
using System.Collections.Generic;
using UnityEngine;

namespace pumpkin.display {
	public class BitmapData { }

	public class BitmapAssetInfo {
		public string textureUri;
		public Rect srcRect, shapeRect;
		public BitmapData bitmapData;
	}

	public class BitmapFontAssetInfo {
		public string name;
		public int size;
		public Color color;
		public float cursorMinY, cursorMaxY;
		public readonly Dictionary<char, BitmapFontCharInfo> characters = new Dictionary<char, BitmapFontCharInfo>();
	}

	public class BitmapFontCharInfo {
		public char c;
		public float charHeight, charWidth, charStartX, charStartY, topLine;
		public int cid;
	}
}
