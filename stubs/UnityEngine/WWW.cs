// Stand-in for Unity's WWW / WWWForm / AudioType: real HTTP through HttpClient, file:// reads local files; the request completes inside the constructor.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Text;

namespace UnityEngine {
	public enum AudioType { MPEG = 13, WAV = 20 }

	public class WWW : CustomYieldInstruction, IDisposable {
		static readonly HttpClient http = new HttpClient { Timeout = TimeSpan.FromSeconds (30) };
		byte[] data;
		AssetBundle bundle;

		public WWW (string url) : this (url, (byte[])null, null) { }
		public WWW (string url, WWWForm form) : this (url, form.data, form.headers) { }
		public WWW (string url, byte[] postData, Dictionary<string, string> headers) {
			this.url = url;
			try {
				if (url.StartsWith ("file://", StringComparison.OrdinalIgnoreCase)) {
					string path = url.Substring (7);
					if (File.Exists (path)) data = File.ReadAllBytes (path); else error = "Couldn't open file " + path;
				} else Send (postData, headers);
			} catch (Exception e) {
				error = e.Message;
			}
			isDone = true;
		}

		void Send (byte[] postData, Dictionary<string, string> headers) {
			using var req = new HttpRequestMessage (postData != null ? HttpMethod.Post : HttpMethod.Get, url);
			if (postData != null) req.Content = new ByteArrayContent (postData);
			string contentType = "application/x-www-form-urlencoded";
			if (headers != null) foreach (var h in headers) {
				if (h.Key.Equals ("Content-Type", StringComparison.OrdinalIgnoreCase)) contentType = h.Value;
				else if (!req.Headers.TryAddWithoutValidation (h.Key, h.Value)) req.Content?.Headers.TryAddWithoutValidation (h.Key, h.Value);
			}
			req.Content?.Headers.TryAddWithoutValidation ("Content-Type", contentType);
			using (var res = http.Send (req)) {
				data = res.Content.ReadAsByteArrayAsync ().GetAwaiter ().GetResult ();
				responseHeaders["STATUS"] = $"HTTP/{res.Version} {(int)res.StatusCode} {res.ReasonPhrase}".TrimEnd ();
				foreach (var h in res.Headers) responseHeaders[h.Key] = string.Join (", ", h.Value);
				foreach (var h in res.Content.Headers) responseHeaders[h.Key] = string.Join (", ", h.Value);
				if ((int)res.StatusCode >= 400) error = ((int)res.StatusCode + " " + res.ReasonPhrase).TrimEnd ();
			}
		}

		/// <summary>
		/// Unity's WWW stays pending while it downloads and its progress rises step by step. This
		/// one has already finished when a yield sees it, so it never waits, and progress is always
		/// 1.
		/// </summary>
		public override bool keepWaiting => false;
		public string url { get; private set; }
		public bool isDone { get; private set; }
		public float progress => isDone ? 1f : 0f;
		public string error { get; private set; }
		public Dictionary<string, string> responseHeaders { get; } = new Dictionary<string, string> (StringComparer.OrdinalIgnoreCase);
		public byte[] bytes => data ?? new byte[0];
		public long size => bytes.Length;
		public string text => data == null ? "" : Encoding.UTF8.GetString (data).TrimStart ('\uFEFF');
		public Texture2D texture { get { var t = new Texture2D (2, 2); t.LoadImage (bytes); return t; } }
		/// <summary>
		/// This stub ignores every argument and the downloaded bytes, and returns an empty clip
		/// named after the url. Unity builds the clip from the audio data.
		/// </summary>
		public AudioClip GetAudioClip (bool threeD, bool stream, AudioType audioType) => new AudioClip { name = url };
		public AssetBundle assetBundle => bundle ?? (bundle = AssetBundle.LoadFromMemory (bytes));
		public void Dispose () { data = null; }
	}

	public class WWWForm {
		readonly List<(string name, string text, byte[] bin, string file, string mime)> parts = new List<(string, string, byte[], string, string)> ();
		readonly string boundary = Guid.NewGuid ().ToString ("N");
		bool multipart;

		public void AddField (string fieldName, string value) => parts.Add ((fieldName, value ?? "", null, null, null));
		public void AddBinaryData (string fieldName, byte[] contents, string fileName = null, string mimeType = null) {
			multipart = true;
			parts.Add ((fieldName, null, contents ?? new byte[0], fileName ?? "file.dat", mimeType ?? "application/octet-stream"));
		}

		public Dictionary<string, string> headers => new Dictionary<string, string> {
			["Content-Type"] = multipart ? "multipart/form-data; boundary=" + boundary : "application/x-www-form-urlencoded"
		};

		public byte[] data {
			get {
				if (!multipart) {
					var sb = new StringBuilder ();
					foreach (var p in parts) sb.Append (sb.Length > 0 ? "&" : "").Append (Uri.EscapeDataString (p.name)).Append ('=').Append (Uri.EscapeDataString (p.text));
					return Encoding.UTF8.GetBytes (sb.ToString ());
				}
				var ms = new MemoryStream ();
				void W (string s) { byte[] b = Encoding.UTF8.GetBytes (s); ms.Write (b, 0, b.Length); }
				foreach (var p in parts) {
					W ("--" + boundary + "\r\nContent-Disposition: form-data; name=\"" + p.name + "\"");
					if (p.bin == null) W ("\r\nContent-Type: text/plain; charset=utf-8\r\n\r\n" + p.text + "\r\n");
					else { W ("; filename=\"" + p.file + "\"\r\nContent-Type: " + p.mime + "\r\n\r\n"); ms.Write (p.bin, 0, p.bin.Length); W ("\r\n"); }
				}
				W ("--" + boundary + "--\r\n");
				return ms.ToArray ();
			}
		}
	}
}
