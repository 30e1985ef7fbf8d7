using System;

namespace AISystem
{
	/// <summary>The group an action or condition is listed under in the AI editor.</summary>
	[AttributeUsage(AttributeTargets.Class)]
	public class CategoryAttribute : Attribute
	{
		public string category;

		public CategoryAttribute(string category)
		{
			this.category = category;
		}
	}

	/// <summary>
	/// Marks a string field that names a parameter of the AI; types lists the parameter kinds it may
	/// name, defaultName the name it takes when left empty.
	/// </summary>
	[AttributeUsage(AttributeTargets.Field)]
	public class StoreParameterAttribute : Attribute
	{
		public bool required;
		public string defaultName;
		public Type[] types;

		public StoreParameterAttribute(bool required, params Type[] types) : this(required, null, types)
		{
		}

		public StoreParameterAttribute(bool required, string defaultName, params Type[] types)
		{
			this.required = required;
			this.defaultName = defaultName;
			this.types = types;
		}
	}

	public enum FloatComparer
	{
		Greater,
		Less,
		GreaterEqual,
		LessEqual,
	}
}
