/*
 * Holds one special-effect record with an id, type, name, float values and description; the
 * instance's private Param starts null.
 */
using System.Collections.Generic;

public class WeaponSpecalEffect :BaseModel
{
	private Param	param = null;

	public class Param
	{
		public int id;
		public int effect_type;
		public string name = string.Empty;
		public	List<float>	values = new List<float>();
		public string description = string.Empty;
	}
}
