using UnityEngine;

/// <summary>A range of values; GetRandom picks one inside it.</summary>
[System.Serializable]
public class MinMax
{
	public float min;
	public float max;

	public MinMax(float min, float max)
	{
		this.min = min;
		this.max = max;
	}

	public float GetRandom()
	{
		return Random.Range(min, max);
	}
}

/// <summary>Marks a MinMax field with the bounds the editor lets it take.</summary>
public class MinMaxAttribute : PropertyAttribute
{
	public float min;
	public float max;
	public bool isInt;

	public MinMaxAttribute(float min, float max, bool isInt = false)
	{
		this.min = min;
		this.max = max;
		this.isInt = isInt;
	}
}
