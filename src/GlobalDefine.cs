/// <summary>Kinds shared across the game's screens.</summary>
public class GlobalDefine
{
	/// <summary>The event kinds of a quest (QuestModel.eventCode).</summary>
	public static class GuildEventType
	{
		public const int ESCORT = 1;
	}
}
