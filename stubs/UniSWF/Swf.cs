// Stand-in for UniSWF's pumpkin.swf loaders and contexts: symbol tables (<swf>.json) read from asset bundles, then Resources.
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;
using UnityEngine;
using pumpkin.display;

namespace pumpkin.swf {
	public class SwfURI {
		public string swf;
	}

	public class BuiltinResourceLoader {
		readonly List<AssetBundle> bundles = new List<AssetBundle>();

		public void addAssetBundle(AssetBundle ab) { if (!bundles.Contains(ab)) bundles.Add(ab); }
		public void removeAssetBundle(AssetBundle ab) { bundles.Remove(ab); }

		internal string LoadText(string swf) {
			string file = swf + ".json";
			foreach (var ab in bundles) {
				string text = ab.LoadText(file) ?? ab.LoadText(Path.GetFileName(file));
				if (text != null) return text;
			}
			return Resources.LoadText(file);
		}
	}

	public static class MovieClipPlayer {
		public static BuiltinResourceLoader rootResourceLoader = new BuiltinResourceLoader();
		static readonly Dictionary<string, SwfAssetContext> contexts = new Dictionary<string, SwfAssetContext>();
		static readonly Dictionary<string, Dictionary<string, Symbol>> tables = new Dictionary<string, Dictionary<string, Symbol>>();

		public static SwfAssetContext getRuntimeContent(string name) {
			if (!contexts.TryGetValue(name, out var ctx)) contexts[name] = ctx = new SwfAssetContext();
			return ctx;
		}

		public static void unloadSwf(string swf) { if (swf != null) tables.Remove(swf); }

		// A missing table or symbol gives one frame, no labels, no children.
		internal static Symbol GetSymbol(string swf, string symbol, string text) {
			if (string.IsNullOrEmpty(swf)) return Symbol.Empty;
			if (!tables.TryGetValue(swf, out var table)) {
				text ??= rootResourceLoader.LoadText(swf);
				if (text == null) return Symbol.Empty;
				tables[swf] = table = Parse(text);
			}
			return symbol != null && table.TryGetValue(symbol, out var s) ? s : Symbol.Empty;
		}

		static Dictionary<string, Symbol> Parse(string text) {
			var table = new Dictionary<string, Symbol>();
			using var doc = JsonDocument.Parse(text);
			foreach (var p in doc.RootElement.EnumerateObject()) {
				var s = new Symbol();
				if (p.Value.TryGetProperty("frames", out var f)) s.frames = f.GetInt32();
				if (p.Value.TryGetProperty("labels", out var l)) s.labels = l.EnumerateObject().Select(q => new KeyValuePair<string, int>(q.Name, q.Value.GetInt32())).OrderBy(q => q.Value).ToList();
				if (p.Value.TryGetProperty("stops", out var st)) s.stops = st.EnumerateArray().Select(q => q.GetInt32()).ToList();
				if (p.Value.TryGetProperty("children", out var c)) foreach (var q in c.EnumerateObject()) s.children[q.Name] = q.Value.GetString();
				table[p.Name] = s;
			}
			return table;
		}
	}

	public class SwfAssetContext {
		public BuiltinResourceLoader resourceLoader;
		public readonly Dictionary<int, object> exports = new Dictionary<int, object>();
		public readonly TextureManager textureManager = new TextureManager();
		int lastCid;
		public int genUniqueCid() { return ++lastCid; }
	}

	public class TextureManager {
		public BitmapData getBitmapDataFromSceneTexture(string uri, Texture texture) { return new BitmapData(); }
	}
}
