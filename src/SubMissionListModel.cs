/// <summary>
/// The sub-missions of a quest, as their clear state stands on the server.
/// </summary>
public class SubMissionListModel
{
	/// <summary>
	/// A sub-mission's state: Complete (3) once cleared, as QuestModel's sm1Status..sm3Status hold it.
	/// </summary>
	public enum ClearStatus
	{
		Complete = 3,
	}
}
