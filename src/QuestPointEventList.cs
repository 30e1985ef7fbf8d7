/// <summary>
/// Quest event list model reused for the guild event list endpoint, adding only its URL.
/// </summary>
public class QuestPointEventList : QuestEventListModel
{
	public static string URL = "ajax/quest/guildeventlist";
}
