/*
 * Holds the aether added by a harvest; RequestGetGold sends an id to the aether path.
 */
using UnityEngine;
using Network;
using Quest;

/// <summary>
/// エーテル収穫.
/// </summary>
public class TownGetAetherModel : BaseModel
{
	public Param result = new Param();

	public class Param
	{
		public int addAether;	///< 加算したエーテル.
	}

	public class RequestGetGold
	{
		public static string path = "ajax/city/aether";			//< リクエストパス.
		public int id;
	}
}
