/// <summary>Fixed values the stage and attack data name by number.</summary>
public class ConstValue
{
	/// <summary>How an enemy stands on the stage.</summary>
	public enum STAGE_PARAM
	{
		NORMAL = 0,
		STAGE_PARAM_TRANSLUCENT = 1,
		DEAD_BODY = 2,
	}

	/// <summary>Hit effects that work on the attacker's own gauges; they share the numbers of Refer.Status.</summary>
	public enum ATTACK_TABLE_EFFECT_TYPE
	{
		EFFECT_DRAIN = Refer.Status.DrainMyself,
		EFFECT_DRAIN_F = Refer.Status.DrainFriend,
		EFFECT_SP_DRAIN = Refer.Status.DrainSpMyself,
		EFFECT_SP_DRAIN_F = Refer.Status.DrainSpFriend,
		EFFECT_INVINCIBLE = Refer.Status.Invincible,
		EFFECT_SKILL_POISON = Refer.Status.SpPoison,
		EFFECT_HEAL = Refer.Status.SimpleRegen,
		EFFECT_SKILL_GAUGE = 250,
		EFFECT_SKILL_DAMAGE = 251,
		EFFECT_ANTI_OBSTRUCTION = 252,
	}
}
