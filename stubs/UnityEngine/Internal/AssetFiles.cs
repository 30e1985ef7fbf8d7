// Part of the engine stand-in: a ScriptableObject asset (a .asset file under the game's resources) is
// written as JSON: {"m_Script": "ClassName", "field": value, ...}, as Unity names an asset's class by its
// script. An object inside it that is of an abstract class or a ScriptableObject (an element of a list
// of them) names its own class the same way. Vectors, quaternions and colours are written by their
// fields ({"x": 1, "y": 0, "z": 2}).
using System;
using System.IO;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace UnityEngine.Internal
{
	internal static class AssetFiles
	{
		const string ScriptKey = "m_Script";

		static readonly JsonSerializer s_Serializer = JsonSerializer.Create(new JsonSerializerSettings
		{
			Converters = { new ScriptConverter() },
			ObjectCreationHandling = ObjectCreationHandling.Replace,
		});

		// The asset the file describes, or null when it is not a ScriptableObject written as JSON.
		internal static Object Load(string file, Type wanted)
		{
			JObject json;
			try { json = JObject.Parse(File.ReadAllText(file)); }
			catch (JsonException) { return null; }
			Type type = ScriptType(json, wanted);
			if (type == null || !typeof(ScriptableObject).IsAssignableFrom(type)) return null;
			Object asset = (Object)Make(type, json);
			asset.m_Name = Path.GetFileNameWithoutExtension(file);
			return asset;
		}

		static Type ScriptType(JObject json, Type declared)
		{
			string name = (string)json[ScriptKey];
			if (string.IsNullOrEmpty(name)) return declared.IsAbstract || declared == typeof(Object) ? null : declared;
			return TypeIndex.Find(name, declared == typeof(Object) ? typeof(ScriptableObject) : declared);
		}

		static object Make(Type type, JObject json)
		{
			object o = typeof(ScriptableObject).IsAssignableFrom(type) ? ScriptableObject.CreateInstance(type) : Activator.CreateInstance(type, true);
			using (JsonReader reader = json.CreateReader())
				s_Serializer.Populate(reader, o);
			return o;
		}

		// Makes an object of the class it names (abstract classes and ScriptableObjects), then fills it.
		sealed class ScriptConverter : JsonConverter
		{
			public override bool CanConvert(Type objectType)
			{
				return objectType.IsClass && (objectType.IsAbstract || typeof(ScriptableObject).IsAssignableFrom(objectType));
			}

			public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
			{
				if (reader.TokenType == JsonToken.Null) return null;
				JObject json = JObject.Load(reader);
				Type type = ScriptType(json, objectType);
				if (type == null) throw new JsonSerializationException("asset: no class " + (string)json[ScriptKey] + " for " + objectType.Name);
				return Make(type, json);
			}

			public override bool CanWrite
			{
				get { return false; }
			}

			public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
			{
				throw new NotSupportedException();
			}
		}
	}
}
