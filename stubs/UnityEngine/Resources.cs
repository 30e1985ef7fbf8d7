// Stand-in for UnityEngine.Resources and UnityEngine.TextAsset. A data file under the game's resource
// folder (Assets/Resources/<path>.*) loads as a TextAsset, a .asset file written as JSON as the
// ScriptableObject it names (Internal/AssetFiles.cs); a GameObject (or an untyped load with no file)
// is the prefab of its view (Internal/Views.cs), else a placeholder prefab (Internal/Placeholder.cs), but
// an untyped load under Sound/ or a Motions/ folder is a clip; a
// component type is that component on the prefab; missing art (textures, clips, materials...) is a blank
// object of its type.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using UnityEngine.Internal;

namespace UnityEngine
{
	public class TextAsset : Object
	{
		internal byte[] m_Bytes = new byte[0];

		public TextAsset()
		{
		}

		public string text
		{
			get
			{
				string s = Encoding.UTF8.GetString(m_Bytes);
				return s.Length > 0 && s[0] == '\uFEFF' ? s.Substring(1) : s;
			}
		}

		public byte[] bytes
		{
			get { return m_Bytes; }
		}

		public override string ToString()
		{
			return text;
		}
	}

	public sealed class Resources
	{
		static readonly Dictionary<string, Object> s_Loaded = new Dictionary<string, Object>();

		internal static void Reset()
		{
			s_Loaded.Clear();
		}

		static string FindFile(string path)
		{
			string full = Path.Combine(Engine.ResourcesFolder, path.Replace('\\', '/'));
			string dir = Path.GetDirectoryName(full);
			string name = Path.GetFileName(full);
			if (!Directory.Exists(dir) || name.Length == 0) return null;
			string[] files = Directory.GetFiles(dir, name + ".*");
			Array.Sort(files, StringComparer.Ordinal);
			foreach (string f in files)
				if (Path.GetFileNameWithoutExtension(f) == name && !f.EndsWith(".meta")) return f;
			return null;
		}

		static TextAsset ReadText(string file)
		{
			TextAsset t = new TextAsset();
			t.m_Name = Path.GetFileNameWithoutExtension(file);
			t.m_Bytes = File.ReadAllBytes(file);
			return t;
		}

		public static Object Load(string path)
		{
			return Load(path, typeof(Object));
		}

		public static T Load<T>(string path) where T : Object
		{
			return Load(path, typeof(T)) as T;
		}

		public static Object Load(string path, Type systemTypeInstance)
		{
			if (path == null) return null;
			bool untyped = systemTypeInstance == typeof(Object);
			// The game keeps its clips under Sound/ and its animation clips under Motions/, and casts an
			// untyped load of one to AudioClip or AnimationClip.
			Type clip = path.StartsWith("Sound/") ? typeof(AudioClip) : path.Contains("/Motions/") ? typeof(AnimationClip) : null;
			if (untyped && clip != null && FindFile(path) == null)
			{
				systemTypeInstance = clip;
				untyped = false;
			}
			string key = path + "|" + (untyped ? "GameObject" : systemTypeInstance.FullName);
			string askedKey = key;
			Object found;
			if (s_Loaded.TryGetValue(key, out found) && found) return found;
			bool scriptable = typeof(ScriptableObject).IsAssignableFrom(systemTypeInstance);
			string file = (untyped || scriptable || systemTypeInstance == typeof(TextAsset)) ? FindFile(path) : null;
			string name = path.Substring(path.LastIndexOf('/') + 1);
			Object asset = file != null && !(systemTypeInstance == typeof(TextAsset)) && file.EndsWith(".asset") ? AssetFiles.Load(file, systemTypeInstance) : null;
			if (asset != null)
			{
				found = asset;
			}
			else if (scriptable && file != null)
			{
				return null;
			}
			else if (file != null)
			{
				found = ReadText(file);
				key = path + "|" + typeof(TextAsset).FullName;
			}
			else if (untyped || systemTypeInstance == typeof(GameObject))
			{
				key = path + "|GameObject";
				if (!s_Loaded.TryGetValue(key, out found) || !found) found = Views.Load(path) ?? Placeholder.MakePrefab(path);
			}
			else if (systemTypeInstance == typeof(TextAsset))
			{
				return null;
			}
			else if (typeof(Component).IsAssignableFrom(systemTypeInstance))
			{
				GameObject prefab = (GameObject)Load(path, typeof(GameObject));
				return prefab.GetComponent(systemTypeInstance);
			}
			else
			{
				found = Assets.Blank(systemTypeInstance, name);
				if (found == null) return null;
			}
			s_Loaded[key] = found;
			s_Loaded[askedKey] = found;
			return found;
		}

		public static void UnloadAsset(Object assetToUnload)
		{
		}

		// Every object of that type: the loaded assets, and the components of the world's objects, inactive ones too.
		// As the engine's, the array is one of that type (callers cast it: "as UIAtlas[]").
		public static Object[] FindObjectsOfTypeAll(Type type)
		{
			List<Object> result = new List<Object>();
			foreach (Object o in s_Loaded.Values)
			{
				if (!o) continue;
				GameObject prefab = o as GameObject;
				if (prefab != null) result.AddRange(prefab.GetComponentsInChildren(type, true));
				else if (type.IsInstanceOfType(o)) result.Add(o);
			}
			foreach (GameObject go in Engine.Objects())
			{
				if (type.IsInstanceOfType(go)) result.Add(go);
				foreach (Component c in go.m_Components)
					if (!c.m_Destroyed && type.IsInstanceOfType(c)) result.Add(c);
			}
			return Object.TypedArray(result, type);
		}
	}
}
