/// <summary>
/// 実績: the achievements a reply reports as reached, handed on to the device's achievement service.
/// </summary>
public class AchievementModel
{
	public class Param
	{
	}
}
