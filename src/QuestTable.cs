/// <summary>
/// The table of the quests that ship with the game: one row a quest.
/// </summary>
public class QuestTable
{
	public class Data
	{
		public int questId;
		public int locationId;
		public string name = string.Empty;
		public int requiredStamina;
	}
}
