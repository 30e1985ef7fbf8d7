/// <summary>
/// The kinds of common dialog and the answers they give (UI_Dialog, UI_DialogEvent).
/// </summary>
public class Dialog
{
	public enum Type
	{
		OK,
		YesNo,
		Static,
	}

	public enum Result
	{
		None,
		Yes,
		No,
	}
}
