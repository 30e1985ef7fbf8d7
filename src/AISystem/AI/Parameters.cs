using UnityEngine;

namespace AISystem
{
	/// <summary>A value of an AI known by its name, read and written by its actions and conditions.</summary>
	public class NamedParameter : ScriptableObject
	{
		public string Name;

		public virtual NamedParameter Copy()
		{
			NamedParameter copy = (NamedParameter)MemberwiseClone();
			copy.name = name;
			return copy;
		}
	}

	public class IntParameter : NamedParameter
	{
		public int Value;
	}

	public class FloatParameter : NamedParameter
	{
		public float Value;
	}

	public class BoolParameter : NamedParameter
	{
		public bool Value;
	}

	public class StringParameter : NamedParameter
	{
		public string Value;
	}

	public class GameObjectParameter : NamedParameter
	{
		public GameObject Value;
	}
}
