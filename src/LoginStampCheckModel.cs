/*
 * Response of the login stamp check-in call; result.success reports whether the check-in
 * succeeded.
 */
using System;

public class LoginStampCheckModel : BaseModel
{
	public static string URL="ajax/loginstamp/checkin";
	
	// 得到CheckIn的时候返回值
	public Param result = new Param();

	[Serializable]
    public class Param
    {
        public bool success;   
	}

}
