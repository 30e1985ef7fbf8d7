/// <summary>
/// ユーザースタミナ回復のサーバー送信情報。
/// </summary>
public class UserStaminaRecoverySendParam
{
	/// <summary>
	/// プレミアムに変更した時の、現在のクリスタル数。
	/// </summary>
	public int nowCrystal;
}
