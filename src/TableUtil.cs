/// <summary>The game's master tables.</summary>
public static class TableUtil
{
	public static class Master
	{
	}
}
