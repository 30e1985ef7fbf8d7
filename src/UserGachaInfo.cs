/// <summary>
/// The player's state in the gacha a gacha info reply describes.
/// </summary>
public class UserGachaInfo
{
	/// <summary>1 while the player is in the gacha's event.</summary>
	public int isInEvent;
}
