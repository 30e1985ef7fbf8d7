using System;
using Newtonsoft.Json;

/// <summary>
/// An int that the game keeps in memory XOR-ed with a key of its own (its guard against memory
/// editors): the plain value is never stored. It reads, writes and compares as the plain int.
/// </summary>
[Serializable]
[JsonConverter(typeof(XorInt.JsonConverter))]
public struct XorInt : IEquatable<XorInt>, IComparable<XorInt>
{
	private static readonly Random s_Random = new Random();

	private int m_Key;
	private int m_Hidden;

	public XorInt(int value)
	{
		lock (s_Random)
		{
			m_Key = s_Random.Next(int.MinValue, int.MaxValue);
		}
		m_Hidden = value ^ m_Key;
	}

	public int Value
	{
		get { return m_Hidden ^ m_Key; }
	}

	public static implicit operator XorInt(int value)
	{
		return new XorInt(value);
	}

	public static implicit operator int(XorInt value)
	{
		return value.Value;
	}

	public static XorInt operator ++(XorInt value)
	{
		return new XorInt(value.Value + 1);
	}

	public static XorInt operator --(XorInt value)
	{
		return new XorInt(value.Value - 1);
	}

	public static bool operator ==(XorInt a, XorInt b)
	{
		return a.Value == b.Value;
	}

	public static bool operator !=(XorInt a, XorInt b)
	{
		return a.Value != b.Value;
	}

	public bool Equals(XorInt other)
	{
		return Value == other.Value;
	}

	public override bool Equals(object obj)
	{
		if (obj is XorInt)
		{
			return Equals((XorInt)obj);
		}
		if (obj is int)
		{
			return Value == (int)obj;
		}
		return false;
	}

	public override int GetHashCode()
	{
		return Value.GetHashCode();
	}

	public int CompareTo(XorInt other)
	{
		return Value.CompareTo(other.Value);
	}

	public override string ToString()
	{
		return Value.ToString();
	}

	public string ToString(string format)
	{
		return Value.ToString(format);
	}

	/// <summary>
	/// The server's answers and the game's requests hold the plain number.
	/// </summary>
	public class JsonConverter : JsonConverter<XorInt>
	{
		public override XorInt ReadJson(JsonReader reader, Type objectType, XorInt existingValue, bool hasExistingValue, JsonSerializer serializer)
		{
			if (reader.Value == null)
			{
				return default(XorInt);
			}
			return new XorInt(Convert.ToInt32(reader.Value, System.Globalization.CultureInfo.InvariantCulture));
		}

		public override void WriteJson(JsonWriter writer, XorInt value, JsonSerializer serializer)
		{
			writer.WriteValue(value.Value);
		}
	}
}
