using System;

/// <summary>The reset of the islands (the areas): whether it is offered, and its limit.</summary>
public class AreaResetInfoModel
{
	[Serializable]
	public class Param
	{
		[Serializable]
		public class Info
		{
			public int limit;
		}

		/// <summary>Null while no reset is offered.</summary>
		public Info info;

		public bool IsOpen
		{
			get { return info != null; }
		}

		/// <summary>A reset can be made: it is offered and its limit is not used up.</summary>
		public bool Enable
		{
			get { return IsOpen && 0 < info.limit; }
		}
	}
}
