using System.Collections.Generic;
using UnityEngine;

public class ConstValue
{
	public enum STAGE_PARAM
	{
	}

	public enum ATTACK_TABLE_EFFECT_TYPE
	{
	}

}
