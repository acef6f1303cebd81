// Stands in for the Unity engine: textures, the font, text assets and Resources.Load, which reads
// plain files from one resources folder (see Resources below). Images are blank placeholders.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace UnityEngine
{
	public enum FilterMode { Point = 0, Bilinear = 1 }
	public enum TextureFormat { ARGB32 = 5 }

	public class Texture : Object
	{
		public int width { get; internal set; }
		public int height { get; internal set; }
		public FilterMode filterMode = FilterMode.Bilinear;
	}

	// Keeps a blank pixel array of its size; nothing ever paints into it.
	public class Texture2D : Texture
	{
		internal Color[] pixels;

		public Texture2D(int width, int height, TextureFormat format, bool mipmap) { resize(width, height); }

		internal void resize(int w, int h)
		{
			width = w;
			height = h;
			pixels = new Color[w * h];
		}

		// The size from a PNG header ("IHDR" width and height, big-endian); other data is refused.
		internal static bool png_size(byte[] data, out int w, out int h)
		{
			w = h = 0;
			if (data == null || data.Length < 24 || data[0] != 0x89 || data[1] != (byte)'P' || data[2] != (byte)'N' || data[3] != (byte)'G')
				return false;
			w = data[16] << 24 | data[17] << 16 | data[18] << 8 | data[19];
			h = data[20] << 24 | data[21] << 16 | data[22] << 8 | data[23];
			return w > 0 && h > 0;
		}

		public bool LoadImage(byte[] data)
		{
			int w, h;
			if (!png_size(data, out w, out h)) return false;
			resize(w, h);
			return true;
		}

		public void Apply() { }

		// Nothing is drawn, so there is nothing to read back.
		public void ReadPixels(Rect source, int destX, int destY) { }
	}

	public struct CharacterInfo
	{
		public int index;
		public float width;
		public Rect uv;
		public Rect vert;
		public bool flipped;
	}

	// Every requested character gets a square glyph of glyph_size pixels, in its own cell of the
	// font texture, cells handed out in request order.
	public class Font : Object
	{
		internal const int glyph_size = 19;
		const int tex_size = 256;
		const int cells_per_row = tex_size / glyph_size;
		readonly List<char> cells = new List<char>();

		public Material material;

		internal Font(string name)
		{
			this.name = name;
			material = new Material("");
			material.mainTexture = new Texture2D(tex_size, tex_size, TextureFormat.ARGB32, false);
		}

		public void RequestCharactersInTexture(string characters)
		{
			foreach (char c in characters) {
				if (!cells.Contains(c)) cells.Add(c);
			}
		}

		// False for a character not yet requested, as with Unity's dynamic fonts.
		public bool GetCharacterInfo(char ch, out CharacterInfo info)
		{
			info = new CharacterInfo();
			int cell = cells.IndexOf(ch);
			if (cell < 0) return false;
			float size = glyph_size / (float)tex_size;
			info.index = ch;
			info.width = glyph_size;
			info.vert = new Rect(0f, 0f, glyph_size, -glyph_size);
			info.uv = new Rect(cell % cells_per_row * size, cell / cells_per_row * size, size, size);
			return true;
		}

		// Host-side, not Unity API: the character whose cell holds a texture point, else '\0', so
		// the host can read the glyphs of a drawn mesh.
		public char CharacterAt(Vector2 uv)
		{
			float size = glyph_size / (float)tex_size;
			int col = (int)Math.Floor(uv.x / size), row = (int)Math.Floor(uv.y / size);
			int cell = row * cells_per_row + col;
			return col >= 0 && col < cells_per_row && cell >= 0 && cell < cells.Count ? cells[cell] : '\0';
		}
	}

	// A data file loaded through Resources (any extension not taken by images, fonts or models).
	public class TextAsset : Object
	{
		public byte[] bytes { get; private set; }
		public string text { get { return Encoding.UTF8.GetString(bytes); } }

		internal TextAsset(string name, byte[] bytes)
		{
			this.name = name;
			this.bytes = bytes;
		}
	}

	// Load(path) looks in one folder: the one named by the environment variable UNITY_RESOURCES,
	// else "Resources" under AppContext.BaseDirectory. path is relative to it, '/'-separated and
	// without extension; names match without regard to case. The file found decides the asset:
	// .png/.jpg a blank Texture2D (PNG size from its header, else 4x4), .ttf/.otf/.fontsettings a
	// Font, .prefab/.fbx a GameObject named after the file with the components its lines name
	// (outside the scene, to be copied by Instantiate), .wav/.ogg/.mp3 a silent AudioClip (its rate from a WAV header,
	// else 44100), anything else a TextAsset. No file: null. The same path gives the
	// same object again.
	public static class Resources
	{
		internal static readonly Dictionary<string, Object> loaded = new Dictionary<string, Object>();

		internal static string folder
		{
			get {
				string dir = Environment.GetEnvironmentVariable("UNITY_RESOURCES");
				return string.IsNullOrEmpty(dir) ? Path.Combine(AppContext.BaseDirectory, "Resources") : dir;
			}
		}

		public static Object Load(string path)
		{
			string key = path.ToLowerInvariant();
			Object obj;
			if (loaded.TryGetValue(key, out obj) && obj != null) return obj;
			string file = find(path);
			if (file == null) return null;
			obj = load(file);
			loaded[key] = obj;
			return obj;
		}

		static string find(string path)
		{
			string dir = folder;
			string[] parts = path.Split('/');
			for (int i = 0; i < parts.Length; i++) {
				if (!Directory.Exists(dir)) return null;
				string found = null;
				bool last = i == parts.Length - 1;
				string[] entries = last ? Directory.GetFiles(dir) : Directory.GetDirectories(dir);
				Array.Sort(entries, StringComparer.Ordinal);
				foreach (string e in entries) {
					string n = last ? Path.GetFileNameWithoutExtension(e) : Path.GetFileName(e);
					if (string.Equals(n, parts[i], StringComparison.OrdinalIgnoreCase)) { found = e; break; }
				}
				if (found == null) return null;
				dir = found;
			}
			return dir;
		}

		static Object load(string file)
		{
			string name = Path.GetFileNameWithoutExtension(file);
			switch (Path.GetExtension(file).ToLowerInvariant()) {
			case ".png":
			case ".jpg":
				int w, h;
				if (!Texture2D.png_size(File.ReadAllBytes(file), out w, out h)) w = h = 4;
				Texture2D tex = new Texture2D(w, h, TextureFormat.ARGB32, false);
				tex.name = name;
				return tex;
			case ".ttf":
			case ".otf":
			case ".fontsettings":
				return new Font(name);
			case ".prefab":
			case ".fbx":
				// A placeholder model: each line of the file names a component it carries, an
				// engine type or a behaviour of the game; "Animation NAME" also gives the model
				// its default clip NAME.
				GameObject obj = new GameObject(name, true);
				foreach (string line in File.ReadAllLines(file)) {
					string[] words = line.Split(new[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
					if (words.Length == 0) continue;
					Component c = obj.AddComponent(component_type(words[0]));
					if (words.Length > 1 && c is Animation) {
						AnimationClip clip = new AnimationClip();
						clip.name = words[1];
						((Animation)c).clip = clip;
					}
				}
				return obj;
			case ".wav":
			case ".ogg":
			case ".mp3":
				return AudioClip.Create(name, 0, 1, wav_rate(File.ReadAllBytes(file)), false);
			default:
				return new TextAsset(name, File.ReadAllBytes(file));
			}
		}

		static Type component_type(string name)
		{
			Type t = Type.GetType("UnityEngine." + name);
			foreach (System.Reflection.Assembly a in AppDomain.CurrentDomain.GetAssemblies()) {
				if (t == null) t = a.GetType(name);
			}
			if (t == null) throw new TypeLoadException("no component type " + name);
			return t;
		}

		// The sample rate of a WAV header ("RIFF", little-endian at byte 24), else 44100.
		static int wav_rate(byte[] data)
		{
			if (data.Length < 28 || data[0] != (byte)'R' || data[1] != (byte)'I' || data[2] != (byte)'F' || data[3] != (byte)'F')
				return 44100;
			return data[24] | data[25] << 8 | data[26] << 16 | data[27] << 24;
		}

		// Loaded assets stay with their objects; there is nothing else to free.
		public static void UnloadAsset(Object assetToUnload) { }

		public static void UnloadUnusedAssets() { }
	}
}
