// Stand-in for UnityEngine.PlayerPrefs: ints, floats and strings kept in a file under the program's data
// folder (PlayerPrefs.json), read on first use and written by Save (and on quit).
using System;
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using UnityEngine.Internal;

namespace UnityEngine
{
	public sealed class PlayerPrefs
	{
		static Dictionary<string, object> s_Values;

		static string FilePath
		{
			get { return Path.Combine(Engine.DataFolder, "PlayerPrefs.json"); }
		}

		internal static void Reset()
		{
			s_Values = null;
		}

		static Dictionary<string, object> Values
		{
			get
			{
				if (s_Values != null) return s_Values;
				s_Values = new Dictionary<string, object>();
				if (File.Exists(FilePath))
				{
					JObject o = JObject.Parse(File.ReadAllText(FilePath));
					foreach (KeyValuePair<string, JToken> p in o)
					{
						if (p.Value.Type == JTokenType.Integer) s_Values[p.Key] = p.Value.Value<int>();
						else if (p.Value.Type == JTokenType.Float) s_Values[p.Key] = p.Value.Value<float>();
						else s_Values[p.Key] = p.Value.Value<string>();
					}
				}
				return s_Values;
			}
		}

		public static void SetInt(string key, int value) { Values[key] = value; }
		public static void SetString(string key, string value) { Values[key] = value ?? ""; }

		public static int GetInt(string key) { return GetInt(key, 0); }
		public static int GetInt(string key, int defaultValue)
		{
			object v;
			return Values.TryGetValue(key, out v) && v is int ? (int)v : defaultValue;
		}

		public static string GetString(string key) { return GetString(key, ""); }
		public static string GetString(string key, string defaultValue)
		{
			object v;
			return Values.TryGetValue(key, out v) && v is string ? (string)v : defaultValue;
		}

		public static bool HasKey(string key) { return Values.ContainsKey(key); }
		public static void DeleteKey(string key) { Values.Remove(key); }

		public static void Save()
		{
			if (s_Values == null) return;
			Directory.CreateDirectory(Engine.DataFolder);
			JObject o = new JObject();
			foreach (KeyValuePair<string, object> p in s_Values)
			{
				if (p.Value is float) o[p.Key] = new JValue((double)(float)p.Value);
				else o[p.Key] = JToken.FromObject(p.Value);
			}
			File.WriteAllText(FilePath, o.ToString(Formatting.Indented));
		}
	}
}
