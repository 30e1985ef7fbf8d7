/// <summary>
/// ユーザー登録のサーバー送信情報。
/// </summary>
public class UserRegisterSendParam
{
	/// <summary>
	/// プラットフォームＩＤ。
	/// </summary>
	public int platformId;
	
	/// <summary>
	///  ユーザーＩＤ。
	/// </summary>
	public string platformUserId = string.Empty;

	/// <summary>
	/// ゲームゾーンシーケンス。
	/// </summary>
	public int gamezoneSeq;
	
	/// <summary>
	/// ゲームのパッケージ名。
	/// </summary>
	public string packageName;

	/// <summary>
	/// デバイス名
	/// </summary>
	public string devicename = string.Empty;

	/// <summary>
	/// 端末システム
	/// </summary>
	public string devicesystem = string.Empty;

            /// <summary>
    /// iOS向けデバイスユニークID
    /// </summary>
    public string idfa = string.Empty;

    /// <summary>
	/// 解像度
	/// </summary>
	public string d = string.Empty;

	/// <summary>
	/// Source tracking fields; they are sent as empty strings when unset, never as null.
	/// </summary>
	public string fromCode = string.Empty;

	public string fromParam = string.Empty;

	public string fromAffiliate = string.Empty;
}
