using System;
using Newtonsoft.Json;

/// <summary>
/// A float that the game keeps in memory with its bits XOR-ed with a key of its own (its guard
/// against memory editors): the plain value is never stored. It reads, writes and compares as the
/// plain float.
/// </summary>
[Serializable]
[JsonConverter(typeof(XorFloat.JsonConverter))]
public struct XorFloat : IEquatable<XorFloat>, IComparable<XorFloat>
{
	private static readonly Random s_Random = new Random();

	private int m_Key;
	private int m_Hidden;

	public XorFloat(float value)
	{
		m_Key = 0;
		m_Hidden = 0;
		this.value = value;
	}

	/// <summary>
	/// The plain value; each write hides it under a new key.
	/// </summary>
	public float value
	{
		get { return BitConverter.Int32BitsToSingle(m_Hidden ^ m_Key); }
		set
		{
			lock (s_Random)
			{
				m_Key = s_Random.Next(int.MinValue, int.MaxValue);
			}
			m_Hidden = BitConverter.SingleToInt32Bits(value) ^ m_Key;
		}
	}

	public static implicit operator XorFloat(float value)
	{
		return new XorFloat(value);
	}

	public static implicit operator float(XorFloat value)
	{
		return value.value;
	}

	public static bool operator ==(XorFloat a, XorFloat b)
	{
		return a.value == b.value;
	}

	public static bool operator !=(XorFloat a, XorFloat b)
	{
		return a.value != b.value;
	}

	public bool Equals(XorFloat other)
	{
		return value.Equals(other.value);
	}

	public override bool Equals(object obj)
	{
		if (obj is XorFloat)
		{
			return Equals((XorFloat)obj);
		}
		if (obj is float)
		{
			return value.Equals((float)obj);
		}
		return false;
	}

	public override int GetHashCode()
	{
		return value.GetHashCode();
	}

	public int CompareTo(XorFloat other)
	{
		return value.CompareTo(other.value);
	}

	public override string ToString()
	{
		return value.ToString();
	}

	/// <summary>
	/// The server's answers and the game's requests hold the plain number.
	/// </summary>
	public class JsonConverter : JsonConverter<XorFloat>
	{
		public override XorFloat ReadJson(JsonReader reader, Type objectType, XorFloat existingValue, bool hasExistingValue, JsonSerializer serializer)
		{
			if (reader.Value == null)
			{
				return default(XorFloat);
			}
			return new XorFloat(Convert.ToSingle(reader.Value, System.Globalization.CultureInfo.InvariantCulture));
		}

		public override void WriteJson(JsonWriter writer, XorFloat value, JsonSerializer serializer)
		{
			writer.WriteValue(value.value);
		}
	}
}
