using System;

///<summary>
///ユーザー名変更
///</summary>
public class UserUpdateNameSendParam
{
	/// <summary>
	/// Request body holding the requested user name; empty by default.
	/// </summary>
	public String name = string.Empty;

}
