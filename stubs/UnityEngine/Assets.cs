// Stand-in for the Unity engine (namespace UnityEngine): Resources (JSON prefabs and text assets from
// Assets/Resources beside the build), textures and PlayerPrefs kept in a file that the host names.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Text;
using System.Text.Json;

namespace UnityEngine
{
	public class TextAsset : Object
	{
		readonly string content;

		internal TextAsset(string content)
		{
			this.content = content;
		}

		public override string ToString()
		{
			return content;
		}
	}

	public class Texture : Object
	{
		internal int w, h;

		public int width { get { return w; } }
		public int height { get { return h; } }
	}

	public enum TextureFormat { RGBA32 }

	public class Texture2D : Texture
	{
		Color[] pixels;

		public Texture2D(int width, int height)
		{
			w = width;
			h = height;
			pixels = new Color[width * height];
		}

		/// <summary>
		/// The format and mipmap arguments are ignored in this stub, and every texture holds a
		/// single level of Color values, whereas Unity allocates the texture in the given format,
		/// with a mip chain when mipmap is true.
		/// </summary>
		public Texture2D(int width, int height, TextureFormat format, bool mipmap) : this(width, height) { }

		/// <summary>
		/// The miplevel argument is ignored here, so the block always comes from the one pixel
		/// array, whereas Unity reads it from the requested mip level.
		/// </summary>
		public Color[] GetPixels(int x, int y, int blockWidth, int blockHeight, int miplevel)
		{
			Color[] block = new Color[blockWidth * blockHeight];
			for (int row = 0; row < blockHeight; row++)
			{
				Array.Copy(pixels, (y + row) * w + x, block, row * blockWidth, blockWidth);
			}
			return block;
		}

		public void SetPixels(Color[] colors)
		{
			SetPixels(0, 0, w, h, colors, 0);
		}

		public void SetPixels(int x, int y, int blockWidth, int blockHeight, Color[] colors, int miplevel)
		{
			for (int row = 0; row < blockHeight; row++)
			{
				Array.Copy(colors, row * blockWidth, pixels, (y + row) * w + x, blockWidth);
			}
		}

		/// <summary>
		/// Does nothing in this stub, since the pixels live only in the managed array; in Unity,
		/// Apply uploads the changed pixels to the GPU.
		/// </summary>
		public void Apply() { }
	}

	public static class Resources
	{
		internal static readonly Dictionary<string, Object> cache = new Dictionary<string, Object>();

		// A .json file is a prefab, a .csv or .txt file a TextAsset; a path with no file gives null.
		public static Object Load(string path)
		{
			Object asset;
			if (cache.TryGetValue(path, out asset)) return asset;
			string file = Path.Combine(AppContext.BaseDirectory, "Assets", "Resources", path);
			if (File.Exists(file + ".json"))
			{
				asset = Prefab.Build(File.ReadAllText(file + ".json"));
			}
			else if (File.Exists(file + ".csv"))
			{
				asset = new TextAsset(File.ReadAllText(file + ".csv"));
			}
			else if (File.Exists(file + ".txt"))
			{
				asset = new TextAsset(File.ReadAllText(file + ".txt"));
			}
			if (asset != null && !(asset is GameObject)) asset.name = Path.GetFileName(path);
			cache[path] = asset;
			return asset;
		}

		public static T Load<T>(string path) where T : Object
		{
			return Load(path) as T;
		}

		// Assets live in managed memory, so there is nothing to free.
		public static void UnloadAsset(Object assetToUnload) { }
	}

	// Builds a prefab template (outside the scene) from the JSON format of DESIGN.md.
	static class Prefab
	{
		internal static GameObject Build(string json)
		{
			using (JsonDocument doc = JsonDocument.Parse(json))
			{
				List<KeyValuePair<Component, JsonElement>> pending = new List<KeyValuePair<Component, JsonElement>>();
				GameObject root = Node(doc.RootElement, null, pending);
				foreach (KeyValuePair<Component, JsonElement> p in pending)
				{
					foreach (JsonProperty field in p.Value.EnumerateObject())
					{
						if (field.Name != "type") Set(p.Key, field.Name, field.Value, root);
					}
				}
				return root;
			}
		}

		static GameObject Node(JsonElement e, Transform parent, List<KeyValuePair<Component, JsonElement>> pending)
		{
			JsonElement v;
			GameObject go = new GameObject(e.TryGetProperty("name", out v) ? v.GetString() : "GameObject", true);
			if (parent != null)
			{
				go.transform.parentTransform = parent;
				parent.children.Add(go.transform);
			}
			if (e.TryGetProperty("active", out v)) go.SetActive(v.GetBoolean());
			if (e.TryGetProperty("position", out v)) go.transform.localPosition = (Vector3)Value(v, typeof(Vector3), go);
			if (e.TryGetProperty("scale", out v)) go.transform.localScale = (Vector3)Value(v, typeof(Vector3), go);
			if (e.TryGetProperty("rotation", out v)) go.transform.localEulerAngles = (Vector3)Value(v, typeof(Vector3), go);
			if (e.TryGetProperty("components", out v))
			{
				foreach (JsonElement c in v.EnumerateArray())
				{
					Type type = Engine.FindType(c.GetProperty("type").GetString());
					Component component = go.AddComponent(type);
					pending.Add(new KeyValuePair<Component, JsonElement>(component, c));
				}
			}
			if (e.TryGetProperty("children", out v))
			{
				foreach (JsonElement child in v.EnumerateArray()) Node(child, go.transform, pending);
			}
			return go;
		}

		static void Set(Component c, string name, JsonElement value, GameObject root)
		{
			FieldInfo f = c.GetType().GetField(name, BindingFlags.Instance | BindingFlags.Public);
			if (f != null)
			{
				f.SetValue(c, Value(value, f.FieldType, root));
				return;
			}
			PropertyInfo p = c.GetType().GetProperty(name, BindingFlags.Instance | BindingFlags.Public);
			if (p == null) throw new ArgumentException("prefab " + root.name + ": " + c.GetType().Name + " has no field " + name);
			p.SetValue(c, Value(value, p.PropertyType, root));
		}

		static object Value(JsonElement v, Type t, GameObject root)
		{
			switch (v.ValueKind)
			{
				case JsonValueKind.String:
					string s = v.GetString();
					if (s.StartsWith("#"))
					{
						Transform found = s.Length == 1 ? root.transform : root.transform.Find(s.Substring(1));
						if (found == null) throw new ArgumentException("prefab " + root.name + " has no object " + s);
						return Reference(found.gameObject, t);
					}
					if (s.StartsWith("@"))
					{
						Object asset = Resources.Load(s.Substring(1));
						return asset is GameObject ? Reference((GameObject)asset, t) : asset;
					}
					return t.IsEnum ? Enum.Parse(t, s) : s;
				case JsonValueKind.Number:
					return t.IsEnum ? Enum.ToObject(t, v.GetInt32()) : Convert.ChangeType(v.GetDouble(), t, CultureInfo.InvariantCulture);
				case JsonValueKind.True:
				case JsonValueKind.False:
					return v.GetBoolean();
				case JsonValueKind.Object:
					return new Texture2D(v.GetProperty("width").GetInt32(), v.GetProperty("height").GetInt32());
				case JsonValueKind.Array:
					if (t.IsArray)
					{
						Array array = Array.CreateInstance(t.GetElementType(), v.GetArrayLength());
						int i = 0;
						foreach (JsonElement item in v.EnumerateArray()) array.SetValue(Value(item, t.GetElementType(), root), i++);
						return array;
					}
					List<float> n = new List<float>();
					foreach (JsonElement item in v.EnumerateArray()) n.Add(item.GetSingle());
					while (n.Count < 4) n.Add(t == typeof(Color) ? 1f : 0f);
					if (t == typeof(Vector2)) return new Vector2(n[0], n[1]);
					if (t == typeof(Color)) return new Color(n[0], n[1], n[2], n[3]);
					if (t == typeof(Rect)) return new Rect(n[0], n[1], n[2], n[3]);
					return new Vector3(n[0], n[1], n[2]);
			}
			return null;
		}

		// An object of a prefab, given as GameObject, Transform or the wanted component type.
		static object Reference(GameObject go, Type t)
		{
			if (t.IsAssignableFrom(typeof(GameObject))) return go;
			return go.GetComponent(t);
		}
	}

	// Typed values kept in a file that the host names; written on Save and on quit.
	public static class PlayerPrefs
	{
		static readonly Dictionary<string, object> values = new Dictionary<string, object>();
		static string file;

		// A key read with another type than it was written with gives the default, as in Unity.
		static T Get<T>(string key, T defaultValue)
		{
			object v;
			return values.TryGetValue(key, out v) && v is T ? (T)v : defaultValue;
		}

		public static int GetInt(string key, int defaultValue = 0) { return Get(key, defaultValue); }
		public static float GetFloat(string key, float defaultValue = 0f) { return Get(key, defaultValue); }
		public static string GetString(string key, string defaultValue = "") { return Get(key, defaultValue); }
		public static void SetInt(string key, int value) { values[key] = value; }
		public static void SetFloat(string key, float value) { values[key] = value; }
		public static void SetString(string key, string value) { values[key] = value; }
		public static bool HasKey(string key) { return values.ContainsKey(key); }

		public static void Save()
		{
			// Until Host.Reset names a file, Save keeps the values in memory only, unlike Unity,
			// which always writes them to the platform's preference storage.
			if (file == null) return;
			StringBuilder text = new StringBuilder();
			foreach (KeyValuePair<string, object> pair in values)
			{
				string kind = pair.Value is int ? "int" : pair.Value is float ? "float" : "string";
				string value = Convert.ToString(pair.Value, CultureInfo.InvariantCulture).Replace("\\", "\\\\").Replace("\n", "\\n").Replace("\t", "\\t");
				text.Append(kind).Append('\t').Append(pair.Key).Append('\t').Append(value).Append('\n');
			}
			File.WriteAllText(file, text.ToString());
		}

		internal static void Load(string path)
		{
			values.Clear();
			file = path;
			if (path == null || !File.Exists(path)) return;
			foreach (string line in File.ReadAllLines(path))
			{
				string[] parts = line.Split('\t');
				if (parts.Length != 3) continue;
				string value = parts[2].Replace("\\t", "\t").Replace("\\n", "\n").Replace("\\\\", "\\");
				if (parts[0] == "int") values[parts[1]] = int.Parse(value, CultureInfo.InvariantCulture);
				else if (parts[0] == "float") values[parts[1]] = float.Parse(value, CultureInfo.InvariantCulture);
				else values[parts[1]] = value;
			}
		}
	}
}
