// Stand-in for UniSWF's pumpkin.text (text fields hold their text and format; no rendering).
using System.Collections.Generic;
using UnityEngine;
using pumpkin.display;
using pumpkin.swf;

namespace pumpkin.text {
	public enum TextFieldType { DYNAMIC, INPUT }

	public class TextFormat {
		public string font, fontClassName;
		public int size;
		public Color color = Color.black;
	}

	public class TextField : DisplayObject {
		public string text = "";
		public TextFormat textFormat = new TextFormat();
		public TextFieldType type;
	}

	public class BitmapTextField : TextField {
		public readonly List<(int from, int to, Color color)> charColors = new List<(int, int, Color)>();

		public void addCharColor(int from, int to, Color color) { charColors.Add((from, to, color)); }
		public void appendText(string s) { text += s; }

		// The font is registered in the context's exports under a fresh cid; BMFontReader fills in its glyphs.
		public static BitmapFontAssetInfo createBitmapFont(string fontName, SwfAssetContext ctx) {
			var font = new BitmapFontAssetInfo { name = fontName };
			ctx.exports[ctx.genUniqueCid()] = font;
			return font;
		}
	}
}
