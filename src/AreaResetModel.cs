/// <summary>
/// Answer to starting the game anew from the first area (the menu's reset).
/// </summary>
public class AreaResetModel : BaseModel
{
	public static string URL = "ajax/user/newgame";
}
