/// <summary>
/// Password-change request and result. RequestChangePassword holds the current, new and
/// confirmation passwords. RequestWcatChangePassword and RequestGoogleChangePassword each return
/// their own endpoint from GetUrl. The reply is a single success int.
/// </summary>
public class RegisterChangePasswordModel : BaseModel {
	
	public RegisterChangePasswordModel.Param result = new RegisterChangePasswordModel.Param();
	
	public class Param {
		public int success;

	}

	public abstract class RequestChangePassword
	{
		public string currentPassword;
		public string newPassword;
		public string newPasswordConfirm;

	    public abstract string GetUrl();
	}

	public class RequestWcatChangePassword : RequestChangePassword
	{
	    public override string GetUrl()
	    {
	        return "ajax/regist/changepasswordwcat";
	    }
	}
	public class RequestGoogleChangePassword : RequestChangePassword
	{
		public override string GetUrl()
		{
			return "ajax/regist/changepasswordgoogle";
		}
	}
}
