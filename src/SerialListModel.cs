/*
 * Holds the serial list response: each serial has an id, a name and an end date made of a date
 * string plus timezone type and name fields.
 */
using System.Collections.Generic;
using UnityEngine;
using Network;

/// <summary>
/// シリアル一覧モデル.
/// </summary>
public class SerialListModel : BaseModel
{
	public static string URL = "ajax/serial/list";

	public Param result = new Param();

	public class Param
	{
		public List<Serial> serials = new List<Serial>();
	}

	public class Serial
	{
		public int id;
		public string name;
		public EndDate endDate;
	}

	public class EndDate
	{
		public string date;
		public int timezone_type;
		public string timezone;
	}
}
