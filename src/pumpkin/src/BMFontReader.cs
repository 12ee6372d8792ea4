/*
 * Parses a BMFont XML descriptor, held as text in a BMFontDefinition, into a bitmap font inside a
 * shared runtime content context. readFontAsset sets up the context and font info, then walks the
 * XML. The font element sends pages to a map from page id to file name and sends chars to glyph
 * entries. Each glyph becomes a BitmapAssetInfo export under a newly generated cid, plus a
 * character record in the font info. registerFonts runs a new reader for each non-null definition.
 */
using pumpkin.display;
using pumpkin.geom;
using pumpkin.swf;
using pumpkin.text;
using System;
using System.Collections.Generic;
using System.Xml;
using UnityEngine;

namespace pumpkin.src
{
	public class BMFontReader
	{
		
		private SwfAssetContext ctx;
		private BitmapFontAssetInfo fontInfo;
		private Dictionary<int, string> pages = new Dictionary<int, string>();
		private BMFontDefinition fontAsset;

		//load a font definiton with BMFont
		//http://www.angelcode.com/products/bmfont/
		public BitmapFontAssetInfo readFontAsset(BMFontDefinition fontAsset)
		{
			this.fontAsset = fontAsset;
            

			// Every reader fetches the same named runtime context, so all fonts loaded here
			// register their glyph exports into one place.
			ctx = MovieClipPlayer.getRuntimeContent("BMUserFonts");
			ctx.resourceLoader = MovieClipPlayer.rootResourceLoader;

			fontInfo = BitmapTextField.createBitmapFont(fontAsset.fontName, ctx);
			fontInfo.name = fontAsset.fontName;
			fontInfo.size = fontAsset.size;
			fontInfo.color = Color.white;
            

			XmlDocument xml = new XmlDocument();
			// A null resolver keeps the parser from fetching external DTDs or entities.
			xml.XmlResolver = null;
			xml.LoadXml(fontAsset.fontAsset.text);
			// Enumerating the document visits only its top-level nodes, and only a "font" element
			// among them is handled.
			foreach(XmlNode node in xml){
				if (node.Name == "font") {
                    HandleFontTag(node);
                }
			}
			return fontInfo;
		}

		void HandleFontTag(XmlNode pParent)
		{
			foreach(XmlNode node in pParent){
				if (node.Name == "pages")
					HandlePagesTag(node);
				else if (node.Name == "chars")
					HandleCharsTag(node);
			}
		}

		void HandlePagesTag(XmlNode pParent)
		{
			foreach(XmlNode node in pParent) {
				if (node.Name == "page") {
					int pageId = Int32.Parse(node.Attributes["id"].InnerText);
					string file = node.Attributes["file"].InnerText;
					// Removes ".png" so the name serves as a texture URI, for example "font_0.png"
					// becomes "font_0". Every occurrence of ".png" is removed.
					file = file.Replace(".png","");
					pages[pageId] = file;
                }
			}
		}

		void HandleCharsTag(XmlNode pParent) {
			// The minimum starts at MaxValue so the first glyph's yoffset replaces it. The maximum
			// starts at 0.
			fontInfo.cursorMinY = Single.MaxValue;
			fontInfo.cursorMaxY= 0;

			foreach(XmlNode node in pParent) {
				if (node.Name == "char") {
					int pageId = Int32.Parse(node.Attributes["page"].InnerText);
					// The id is cast to a char, so a code point above 0xFFFF is truncated.
					char charCode = (char)Int32.Parse(node.Attributes["id"].InnerText);

					//assetInfo
					float x1 = Single.Parse(node.Attributes["x"].InnerText);
					float y1 = Single.Parse(node.Attributes["y"].InnerText);
					float w1 = Single.Parse(node.Attributes["width"].InnerText);
					float h1 = Single.Parse(node.Attributes["height"].InnerText);

					//charInfo
					float xoffset = Single.Parse(node.Attributes["xoffset"].InnerText);
					float yoffset = Single.Parse(node.Attributes["yoffset"].InnerText);
					float xadvance = Single.Parse(node.Attributes["xadvance"].InnerText);

					BitmapAssetInfo assetInfo = new BitmapAssetInfo();
					// This lookup throws if the page id has not been read yet, so the pages
					// element must come before chars.
					assetInfo.textureUri = pages[pageId];
					assetInfo.srcRect = new Rect(x1, y1, w1, h1);
					assetInfo.shapeRect = new Rect(x1, y1, w1, h1);

					//virtual cid
					int cid = ctx.genUniqueCid();

					//register asset info
					ctx.exports[cid] = assetInfo;

					//create bitmapdata
					assetInfo.bitmapData = 
						ctx.textureManager.getBitmapDataFromSceneTexture(assetInfo.textureUri, fontAsset.textures[0]);

					//Create char info
					BitmapFontCharInfo bmpChar = new BitmapFontCharInfo();
					bmpChar.c = charCode;
					bmpChar.charHeight = h1;
					// The width holds the pen advance rather than the glyph's pixel width, so
					// character spacing follows xadvance.
					bmpChar.charWidth = xadvance;
					bmpChar.charStartX = xoffset;
					bmpChar.charStartY = yoffset;
					bmpChar.topLine = yoffset;
					bmpChar.cid = cid;

					//register char into font info
					fontInfo.characters[charCode] = bmpChar;

					Qualaro.Unity.Utils.QUALARO_Debug.WriteLogToFile(
					"charCode => "+charCode+", bmpChar.charStartX => "+bmpChar.charStartX+", bmpChar.charStartY => "+bmpChar.charStartY+"," +
					"  pages[page] => "+pages[pageId], string.Empty);

					if (yoffset < fontInfo.cursorMinY || fontInfo.cursorMinY == Single.MaxValue) {
						fontInfo.cursorMinY = yoffset;
					}

					// The bottom of a glyph is yoffset plus height. For example, yoffset 4 with
					// height 20 gives a bottom of 24.
					if (yoffset+h1 > fontInfo.cursorMaxY) {
						fontInfo.cursorMaxY = yoffset+h1;
					}

				}
			
			}
		}

		public static void registerFonts(BMFontDefinition[] bmFonts){
			for(int i = 0;i<bmFonts.Length;++i){
				if(bmFonts[i] == null)
					continue;
				BMFontReader reader = new BMFontReader ();
				// The returned font info is not kept here.
				reader.readFontAsset(bmFonts [i]);
			}
		}
	}
}
