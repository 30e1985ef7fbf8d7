/*
 * Response for the endpoint that reports which point rankings are available, given as a list of
 * integers in result.
 */
using System;
using System.Collections.Generic;

public class AvailablePointList : BaseModel
{
	public const string URL = "ajax/ranking/availablelist";

	[Serializable]
	public class Param
	{
		public List<int> available = new List<int>();
	}
	
	public Param result;
}
