/// <summary>
/// 素材結果情報取得
/// </summary>
public class DebrisModelSendParam
{
	/// <summary>
	/// Comma-separated fragment ids, or empty when none are sent.
	/// </summary>
	public string card_fragment = string.Empty;
	public string weapon_fragment = string.Empty;
}
