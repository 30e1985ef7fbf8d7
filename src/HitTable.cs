/// <summary>Hit effects that change the action rather than the target.</summary>
public class HitTable
{
	public enum HitType
	{
		ChangeNormalAttack = 300,
		ReplaceAction = 301,
	}
}
