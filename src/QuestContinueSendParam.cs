/// <summary>
/// Request payload whose targetUserId and gameType default to -1 and whose strings default to
/// empty.
/// </summary>
public class QuestContinueSendParam
{
	public int nowCrystal;

	public string qt = string.Empty;

	public string ct = string.Empty;

	public int targetUserId = -1;

	public string targetCt = string.Empty;

	public int gameType = -1;
}
