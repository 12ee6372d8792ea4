// Stand-in for UniSWF's MovieClip / WWWMovieClip: the timeline comes from the swf's symbol table, one frame per engine frame;
// a new clip rests on its first frame until the code plays it (a WWWMovieClip made with autoPlay plays once loaded).
using System;
using System.Collections.Generic;
using UnityEngine;
using pumpkin.events;
using pumpkin.swf;
using pumpkin.text;

namespace pumpkin.display {
	public class MovieClip : DisplayObjectContainer {
		static readonly List<MovieClip> playing = new List<MovieClip>();
		static List<Action> later = new List<Action>();

		// A clip that has played longer than its timeline without a stop has jumped back: it loops (an idling jump), which keeps nothing busy.
		static MovieClip() { EngineLoop.AddFrameHook(TickAll); EngineLoop.AddBusyCheck(() => { lock (playing) return playing.Exists(mc => mc.played <= mc.def.frames); }); }

		internal static void Later(Action a) { later.Add(a); }

		internal static void TickAll() {
			var now = later;
			later = new List<Action>();
			foreach (var a in now) a();
			MovieClip[] clips;
			lock (playing) clips = playing.ToArray();
			foreach (var mc in clips) {
				mc.played++;
				if (mc.frame < mc.def.frames) mc.frame++;
				if (mc.frame >= mc.def.frames || mc.def.stops.Contains(mc.frame)) mc.stop();
			}
		}

		public static BuiltinResourceLoader rootResourceLoader { get { return MovieClipPlayer.rootResourceLoader; } }

		public readonly SwfURI swfUri = new SwfURI();
		public readonly Graphics graphics = new Graphics();
		Symbol def;
		string symbol;
		int frame = 1, played;

		public MovieClip(string uri) : this(uri.Substring(0, Math.Max(0, uri.LastIndexOf(':'))), uri.Substring(uri.LastIndexOf(':') + 1)) { }

		public MovieClip(string swf, string symbolName) {
			Load(swf, symbolName, null);
		}

		internal void Load(string swf, string symbolName, string text) {
			swfUri.swf = swf;
			symbol = symbolName;
			def = MovieClipPlayer.GetSymbol(swf, symbolName, text);
			setFrame(frame);
		}

		internal override void Fill() {
			foreach (var c in def.children) addChild(c.Value == "TextField" ? new TextField() : new MovieClip(swfUri.swf, c.Value)).name = c.Key;
		}

		public string getSymbolName() { return symbol; }
		public int totalFrames { get { return def.frames; } }
		public bool isPlaying { get { lock (playing) return playing.Contains(this); } }

		public string currentLabel {
			get {
				string label = null;
				foreach (var l in def.labels) if (l.Value <= frame) label = l.Key;
				return label;
			}
		}

		// the game may play a clip from a pool thread (a character's skill cut-in)
		public void play() { lock (playing) if (!playing.Contains(this)) { played = 0; playing.Add(this); } }
		public void stop() { lock (playing) playing.Remove(this); }
		public void setFrame(int f) { frame = Math.Clamp(f, 1, def.frames); }
		public void gotoAndPlay(object to) { Goto(to); play(); }
		public void gotoAndStop(object to) { Goto(to); stop(); }

		// A frame number or a label; an unknown label leaves the playhead where it is.
		void Goto(object to) {
			int f = to is int i ? i : def.labels.Find(l => l.Key.Equals(to)).Value;
			if (f > 0) setFrame(f);
		}
	}

	// Parsed entry of a symbol table: { "frames": n, "labels": { name: frame }, "stops": [ frames whose timeline stops ], "children": { name: symbol } }.
	internal class Symbol {
		internal static readonly Symbol Empty = new Symbol();
		public int frames = 1;
		public List<KeyValuePair<string, int>> labels = new List<KeyValuePair<string, int>>();
		public List<int> stops = new List<int>();
		public Dictionary<string, string> children = new Dictionary<string, string>();
	}

	public class Graphics {
		public void drawRectUV(Texture texture, Rect uv, Rect rect) { }
	}

	public class WWWMovieClip : MovieClip {
		// The table <url>.json is fetched at once; COMPLETE or ERROR reaches the listeners at the next frame hook.
		public WWWMovieClip(string url, string symbolName, bool autoPlay) : base(null, symbolName) {
			if (autoPlay) play();
			var www = new WWW(url + ".json");
			string error = www.error, text = error == null ? www.text : null;
			Later(() => {
				if (error != null) {
					dispatchEvent(new ErrorEvent(ErrorEvent.ERROR));
					return;
				}
				Load(url, symbolName, text);
				dispatchEvent(new CEvent(CEvent.COMPLETE));
			});
		}

		public void unload() { MovieClipPlayer.unloadSwf(swfUri.swf); }
	}
}
