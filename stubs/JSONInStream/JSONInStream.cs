// Stand-in for the small JSON reading library the game uses (JSONInStream and its field values):
// the members the game calls, on top of Newtonsoft.Json. A JSON object is read into a node whose
// fields are typed values: objects, lists and numbers.
using System.Collections.Generic;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

public interface IJSONFieldValue
{
}

public class JSONObjectFieldValue : IJSONFieldValue
{
	public JSONNode value;
}

public class JSONListFieldValue : IJSONFieldValue
{
	public List<IJSONFieldValue> value = new List<IJSONFieldValue>();
}

public class JSONNumberFieldValue : IJSONFieldValue
{
	public double value;
}

/// <summary>One JSON object.</summary>
public class JSONNode
{
	internal readonly JObject obj;

	public JSONNode(JObject obj)
	{
		this.obj = obj;
	}

	/// <summary>The field's value, or null when the field is missing or of another kind.</summary>
	public IJSONFieldValue GetField(string name)
	{
		JToken token;
		return obj.TryGetValue(name, out token) ? ToValue(token) : null;
	}

	public string Serialize()
	{
		return obj.ToString(Formatting.None);
	}

	private static IJSONFieldValue ToValue(JToken token)
	{
		switch (token.Type)
		{
			case JTokenType.Object:
				return new JSONObjectFieldValue { value = new JSONNode((JObject)token) };
			case JTokenType.Array:
				var list = new JSONListFieldValue();
				foreach (JToken item in token) list.value.Add(ToValue(item));
				return list;
			case JTokenType.Integer:
			case JTokenType.Float:
				return new JSONNumberFieldValue { value = token.Value<double>() };
			default:
				return null;
		}
	}
}

/// <summary>Reads the fields of one JSON object.</summary>
public class JSONInStream
{
	public JSONNode node;

	public JSONInStream(string json)
	{
		node = new JSONNode(JObject.Parse(json));
	}

	public JSONInStream(JSONNode node)
	{
		this.node = node;
	}

	public bool Has(string name)
	{
		return node.obj[name] != null;
	}

	/// <summary>The field as an int; 0 when it is missing.</summary>
	public JSONInStream Content(string name, out int value)
	{
		JToken token = node.obj[name];
		value = token == null ? 0 : token.Value<int>();
		return this;
	}

	/// <summary>The field as text; null when it is missing.</summary>
	public JSONInStream Content(string name, out string value)
	{
		JToken token = node.obj[name];
		value = token == null ? null : token.Value<string>();
		return this;
	}
}
