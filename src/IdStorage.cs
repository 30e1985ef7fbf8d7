/// <summary>The numbers of a player's fixed actions within its weapon's actions.</summary>
public class IdStorage
{
	public enum Domain
	{
		Base = 32,
		Swing = 33,
	}
}
