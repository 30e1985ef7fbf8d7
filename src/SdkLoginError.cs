/// <summary>
/// The errorCode of the sign-in SDK's login answer (WcatSdkObject.loginCB): 0 is a login.
/// </summary>
public enum SdkLoginError
{
	success = 0,
}
