using System.Collections.Generic;

/// <summary>
/// The player's achievements: those the server has already handed to the platform's achievement
/// service (uploaded) and those still to hand over (notUploaded), by achievement id.
/// </summary>
public class AchievementListModel : BaseModel
{
	public static string URL = "ajax/achievement/list";

	public Param result = new Param();

	public class Param
	{
		public List<string> uploaded = new List<string>();
		public List<string> notUploaded = new List<string>();
	}
}
