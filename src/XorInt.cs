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
		m_Key = 0;
		m_Hidden = 0;
		this.value = value;
	}

	/// <summary>
	/// The plain value; each write hides it under a new key.
	/// </summary>
	public int value
	{
		get { return m_Hidden ^ m_Key; }
		set
		{
			lock (s_Random)
			{
				m_Key = s_Random.Next(int.MinValue, int.MaxValue);
			}
			m_Hidden = value ^ m_Key;
		}
	}

	public static implicit operator XorInt(int value)
	{
		return new XorInt(value);
	}

	public static implicit operator int(XorInt value)
	{
		return value.value;
	}

	public static XorInt operator ++(XorInt value)
	{
		return new XorInt(value.value + 1);
	}

	public static XorInt operator --(XorInt value)
	{
		return new XorInt(value.value - 1);
	}

	public static bool operator ==(XorInt a, XorInt b)
	{
		return a.value == b.value;
	}

	public static bool operator !=(XorInt a, XorInt b)
	{
		return a.value != b.value;
	}

	public bool Equals(XorInt other)
	{
		return value == other.value;
	}

	public override bool Equals(object obj)
	{
		if (obj is XorInt)
		{
			return Equals((XorInt)obj);
		}
		if (obj is int)
		{
			return value == (int)obj;
		}
		return false;
	}

	public override int GetHashCode()
	{
		return value.GetHashCode();
	}

	public int CompareTo(XorInt other)
	{
		return value.CompareTo(other.value);
	}

	public override string ToString()
	{
		return value.ToString();
	}

	public string ToString(string format)
	{
		return value.ToString(format);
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
			writer.WriteValue(value.value);
		}
	}
}
