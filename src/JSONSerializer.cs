using System;
using System.Collections.Generic;
using System.Reflection;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;

/// <summary>
/// The game's JSON reader and writer: a model's public fields to and from JSON text.
/// </summary>
public static class JSONSerializer
{
	public static readonly JsonSerializerSettings Settings = new JsonSerializerSettings
	{
		ContractResolver = new App.JsonSerializer.FieldContractResolver(),
		// The text's objects and lists take the place of the ones the model starts with.
		ObjectCreationHandling = ObjectCreationHandling.Replace,
	};

	public static string Serialize<T>(T obj)
	{
		return JsonConvert.SerializeObject(obj, typeof(T), Settings);
	}

	public static string Serialize(object obj, Type type)
	{
		return JsonConvert.SerializeObject(obj, type, Settings);
	}

	public static T Deserialize<T>(string json)
	{
		return JsonConvert.DeserializeObject<T>(json, Settings);
	}

	/// <summary>
	/// Fills the public fields of an existing object from the JSON text, keeping the values of the
	/// fields the text leaves out.
	/// </summary>
	public static void Populate(string json, object target)
	{
		JsonConvert.PopulateObject(json, target, Settings);
	}
}

namespace App.JsonSerializer
{
	/// <summary>
	/// Models are plain classes of public fields: every public field is read and written (also the
	/// [NonSerialized] ones, which only hide a field from the engine's own serializer), properties
	/// (Error, computed getters) are left alone.
	/// </summary>
	public class FieldContractResolver : DefaultContractResolver
	{
		protected override List<MemberInfo> GetSerializableMembers(Type objectType)
		{
			var members = new List<MemberInfo>();
			members.AddRange(objectType.GetFields(BindingFlags.Public | BindingFlags.Instance));
			return members;
		}

		protected override JsonProperty CreateProperty(MemberInfo member, MemberSerialization memberSerialization)
		{
			JsonProperty property = base.CreateProperty(member, memberSerialization);
			property.Ignored = false;
			return property;
		}
	}
}
