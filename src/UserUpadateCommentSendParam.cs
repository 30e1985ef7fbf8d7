using System;

///<summary>
///ユーザーコメント送信
///</summary>
public class UserUpadateCommentSendParam
{
	/// <summary>
	/// Request body holding the new profile comment; empty by default, never null.
	/// </summary>
	public String comment = string.Empty;

}
