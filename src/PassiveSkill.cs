using System.Collections.Generic;
using UnityEngine;

public class PassiveSkill
{
	public class ChargeUpInfo
	{
	}

	public class HpSpRatioUpParam
	{
	}

	public class ActionSkillCategoryBuff
	{
	}

	public enum PenetrateType
	{
	}

}
