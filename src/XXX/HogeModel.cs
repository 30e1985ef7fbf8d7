/*
 * Declares, in namespace XXX, an empty HogeModel, a GachaModel whose gacha_info list stays null
 * until set, and GachaInfo with snake_case character fields.
 */
using UnityEngine;
using System.Collections.Generic;
using MiniJSON;

namespace XXX
{
	public class HogeModel : BaseModel
	{
	}
	
	public class GachaModel : BaseModel
	{
		public List< GachaInfo > gacha_info;
	}

	public class GachaInfo
	{
		public string chara_name;
		public string skill;
		public int evolution;
		public int rank;
		public int level;
		public int hp;
		public int attack;
		public int chara_type;
		public int chara_id;
	}
}
