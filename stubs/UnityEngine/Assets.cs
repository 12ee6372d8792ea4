// Stand-in for Unity's assets and simple components (textures, clips, bundles, renderers, colliders, cameras, audio).
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Text;

namespace UnityEngine {
	public class Texture : Object {
		public int width { get; set; }
		public int height { get; set; }
		public FilterMode filterMode { get; set; }
		public TextureWrapMode wrapMode { get; set; }
	}
	public enum FilterMode { Point, Bilinear, Trilinear }
	public enum TextureWrapMode { Repeat, Clamp }
	public enum TextureFormat { Alpha8 = 1, RGB24 = 3, RGBA32 = 4, ARGB32 = 5 }

	public class Texture2D : Texture {
		/// <summary>A 1x1 transparent PNG: the blank placeholder for missing art.</summary>
		public static readonly byte[] BlankPng = Convert.FromBase64String ("iVBORw0KGgoAAAANSUhEUgAAAAEAAAABCAYAAAAfFcSJAAAADUlEQVR42mNkYPhfDwAChwGA60e6kgAAAABJRU5ErkJggg==");
		public byte[] data { get; private set; }
		public Texture2D (int width, int height) { this.width = width; this.height = height; }
		public Texture2D (int width, int height, TextureFormat format, bool mipmap) : this (width, height) { }
		/// <summary>Keeps the bytes and reads the size from a PNG header.</summary>
		public bool LoadImage (byte[] bytes) {
			data = bytes;
			if (bytes == null || bytes.Length < 24 || bytes[1] != 'P') return false;
			width = bytes[16] << 24 | bytes[17] << 16 | bytes[18] << 8 | bytes[19];
			height = bytes[20] << 24 | bytes[21] << 16 | bytes[22] << 8 | bytes[23];
			return true;
		}
		public byte[] EncodeToPNG () { return data ?? BlankPng; }
		public void Apply () { }
	}

	public class TextAsset : Object {
		public byte[] bytes { get; }
		public string text { get { return Encoding.UTF8.GetString (bytes).TrimStart ('\uFEFF'); } }
		public TextAsset (byte[] bytes) { this.bytes = bytes; }
		public TextAsset (string text) : this (Encoding.UTF8.GetBytes (text)) { }
	}

	public class AudioClip : Object {
		public float length { get; set; }
		/// <summary>Reads the length of a WAV file from its header; other files have length 0.</summary>
		internal static AudioClip FromFile (string file) {
			var clip = new AudioClip { name = Path.GetFileNameWithoutExtension (file) };
			byte[] b = File.ReadAllBytes (file);
			if (b.Length > 44 && Encoding.ASCII.GetString (b, 0, 4) == "RIFF") clip.length = (b.Length - 44) / (float)BitConverter.ToInt32 (b, 28);
			return clip;
		}
	}

	/// <summary>An asset bundle here is a zip archive of files.</summary>
	public class AssetBundle : Object {
		readonly Dictionary<string, byte[]> files = new Dictionary<string, byte[]> (StringComparer.OrdinalIgnoreCase);
		public static AssetBundle LoadFromMemory (byte[] bytes) {
			var b = new AssetBundle ();
			try {
				using (var zip = new ZipArchive (new MemoryStream (bytes)))
					foreach (ZipArchiveEntry e in zip.Entries) {
						using (var s = e.Open ()) using (var m = new MemoryStream ()) { s.CopyTo (m); b.files[e.FullName] = m.ToArray (); }
					}
			}
			catch (InvalidDataException) { return null; }
			return b;
		}
		public static AssetBundle LoadFromFile (string path) { return File.Exists (path) ? LoadFromMemory (File.ReadAllBytes (path)) : null; }
		public string LoadText (string name) { return files.TryGetValue (name, out byte[] d) ? Encoding.UTF8.GetString (d) : null; }
		public bool Contains (string name) { return files.ContainsKey (name); }
		public string[] GetAllAssetNames () { return new List<string> (files.Keys).ToArray (); }
		public Object LoadAsset (string name) { return LoadAsset (name, typeof (Object)); }
		public Object LoadAsset (string name, Type type) {
			if (!files.TryGetValue (name, out byte[] d)) return null;
			if (type.IsAssignableFrom (typeof (Texture2D)) && name.EndsWith (".png")) { var t = new Texture2D (2, 2) { name = name }; t.LoadImage (d); return t; }
			return new TextAsset (d) { name = name };
		}
		public T LoadAsset<T> (string name) where T : Object { return LoadAsset (name, typeof (T)) as T; }
		public void Unload (bool unloadAllLoadedObjects) { files.Clear (); destroyed = true; }
	}

	public class Shader : Object {
		public static Shader Find (string name) { return new Shader { name = name }; }
	}
	public class Material : Object {
		public Shader shader { get; set; }
		public Color color { get; set; } = Color.white;
		public Texture mainTexture { get; set; }
		public int renderQueue { get; set; }
		public Material () { }
		public Material (Shader shader) { this.shader = shader; }
		public Material (Material source) { shader = source.shader; color = source.color; mainTexture = source.mainTexture; }
		public void SetColor (string name, Color value) { color = value; }
		public void SetFloat (string name, float value) { }
		public void SetTexture (string name, Texture value) { mainTexture = value; }
	}
	public class Mesh : Object { }
	public class Renderer : Component {
		Material[] _materials = { new Material () };
		public bool enabled { get; set; } = true;
		public Material material { get { return _materials.Length > 0 ? _materials[0] : null; } set { _materials = new[] { value }; } }
		public Material sharedMaterial { get { return material; } set { material = value; } }
		public Material[] materials { get { return _materials; } set { _materials = value; } }
		public Material[] sharedMaterials { get { return _materials; } set { _materials = value; } }
		public int sortingOrder { get; set; }
		public string sortingLayerName { get; set; }
	}
	public class MeshRenderer : Renderer { }
	public class SpriteRenderer : Renderer { public Color color { get; set; } = Color.white; }
	public class MeshFilter : Component { public Mesh mesh { get; set; } public Mesh sharedMesh { get; set; } }

	public class Collider2D : Behaviour { }
	public class BoxCollider2D : Collider2D {
		public Vector2 size { get; set; } = Vector2.one;
		public Vector2 offset { get; set; }
	}
	public class Collider : Component { public bool enabled { get; set; } = true; }
	public class BoxCollider : Collider {
		public Vector3 size { get; set; } = Vector3.one;
		public Vector3 center { get; set; }
	}

	public class Camera : Behaviour {
		public static Camera main { get { return FindObjectOfType<Camera> (); } }
		public float orthographicSize { get; set; } = 1f;
		public bool orthographic { get; set; } = true;
		public int cullingMask { get; set; } = -1;
		public float depth { get; set; }
		public Color backgroundColor { get; set; }
		public Vector3 WorldToScreenPoint (Vector3 p) { return p; }
		public Vector3 ScreenToWorldPoint (Vector3 p) { return p; }
	}

	public class AudioListener : Behaviour { public static float volume { get; set; } = 1f; }
	/// <summary>Plays nothing; isPlaying stays true for the clip's length of simulated time.</summary>
	public class AudioSource : Behaviour {
		float _until = -1f;
		public AudioClip clip { get; set; }
		public float volume { get; set; } = 1f;
		public float pitch { get; set; } = 1f;
		public bool loop { get; set; }
		public bool mute { get; set; }
		public bool playOnAwake { get; set; }
		public float time { get; set; }
		public bool isPlaying { get { return _until >= 0 && (loop || Time.time < _until); } }
		public void Play () { _until = Time.time + (clip != null ? clip.length : 0f); }
		public void PlayOneShot (AudioClip c, float volumeScale = 1f) { _until = Math.Max (_until, Time.time + (c != null ? c.length : 0f)); }
		public void Stop () { _until = -1f; }
		public void Pause () { _until = -1f; }
	}

	public class GUIElement : Behaviour { }
	public class GUITexture : GUIElement { public Texture texture { get; set; } }
}
