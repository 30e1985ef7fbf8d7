/*
 * Sends ubId and rotation lists to the set-rotation path and receives a single success integer.
 */
using System.Collections.Generic;

public class TownRotateModel : BaseModel
{
	public class Param
	{
		public int	success;
	}

	// リクエスト
	public class Request
	{
		public static string path = "ajax/city/setrotation";
		public List<int>	ubId		= new List<int>();
		public List<int>	rotation	= new List<int>();
	}

	public Param	result = new Param();
}
