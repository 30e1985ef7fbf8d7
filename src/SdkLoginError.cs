/// <summary>The error code of the sign-in SDK's login answer (WcatSdkObject.loginCB).</summary>
public enum SdkLoginError
{
	success = 0,
}
