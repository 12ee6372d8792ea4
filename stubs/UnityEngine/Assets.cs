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
	}

	public class Texture2D : Texture {
		/// <summary>A 1x1 transparent PNG: the blank placeholder for missing art.</summary>
		public static readonly byte[] BlankPng = Convert.FromBase64String ("iVBORw0KGgoAAAANSUhEUgAAAAEAAAABCAYAAAAfFcSJAAAADUlEQVR42mNkYPhfDwAChwGA60e6kgAAAABJRU5ErkJggg==");
		public Texture2D (int width, int height) { this.width = width; this.height = height; }
		/// <summary>Reads the size from a PNG header.</summary>
		public bool LoadImage (byte[] bytes) {
			// Only a PNG header is read, for its size, and other data gives false; Unity's
			// LoadImage decodes PNG or JPG pixels into the texture.
			if (bytes == null || bytes.Length < 24 || bytes[1] != 'P') return false;
			width = bytes[16] << 24 | bytes[17] << 16 | bytes[18] << 8 | bytes[19];
			height = bytes[20] << 24 | bytes[21] << 16 | bytes[22] << 8 | bytes[23];
			return true;
		}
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
		public string LoadText (string name) { return files.TryGetValue (name, out byte[] d) ? Encoding.UTF8.GetString (d) : null; }
		public void Unload (bool unloadAllLoadedObjects) { files.Clear (); destroyed = true; }
	}

	public class Shader : Object { }
	public class Material : Object {
		public Shader shader { get; set; }
		public Color color { get; set; } = Color.white;
	}
	public class Renderer : Component {
		Material[] _materials = { new Material () };
		/// <summary>
		/// The getter returns the shared first material itself, while Unity's Renderer.material
		/// clones it into an instance for this renderer.
		/// </summary>
		public Material material { get { return _materials.Length > 0 ? _materials[0] : null; } set { _materials = new[] { value }; } }
		public Material[] materials { get { return _materials; } set { _materials = value; } }
	}
	public class MeshRenderer : Renderer { }
	public class MeshFilter : Component { }

	public class Collider2D : Behaviour { }
	public class BoxCollider2D : Collider2D {
		public Vector2 size { get; set; } = Vector2.one;
	}
	public class Collider : Component { public bool enabled { get; set; } = true; }

	public class Camera : Behaviour {
		/// <summary>
		/// Any Camera found is returned; Unity's Camera.main is the first enabled camera tagged
		/// MainCamera.
		/// </summary>
		public static Camera main { get { return FindObjectOfType<Camera> (); } }
	}

	/// <summary>Plays nothing; isPlaying stays true for the clip's length of simulated time.</summary>
	public class AudioSource : Behaviour {
		float _until = -1f;
		public AudioClip clip { get; set; }
		public float volume { get; set; } = 1f;
		public bool loop { get; set; }
		public bool isPlaying { get { return _until >= 0 && (loop || Time.time < _until); } }
		public void Play () { _until = Time.time + (clip != null ? clip.length : 0f); }
		public void Stop () { _until = -1f; }
	}

	public class GUITexture : Behaviour { }
}
