using System;

/// <summary>
/// Login response; result stays null until the response fills it.
/// </summary>
public class AccountLogin :BaseModel
{
	public static string URL = "ajax/regist/login";
	public Param result = null;

	[Serializable]
	public class Param
	{
		/// <summary> "result":1 </summary>
		public int success;
		public string uh;
	}
}


/// <summary>
/// Request body for the login URL.
/// </summary>
public class AccountLoginSend
{
	/// <summary> 接続端末RUBYでのユーザ識別ID </summary>
	public string platformUserId;
	/// <summary> MODEL＿APIの platformIdの指定(接続端末IDの指定)</summary>
    public int platformId;
    public int gamezoneSeq;
}
