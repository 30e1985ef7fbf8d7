// Stands in for the sign-in part of the native sign-in and payment SDK of the Android build (its Java class
// jp.brarovik.wcat.TS, driven by WcatSdkObject). No account service is here: "TsLogin" signs in, at once,
// the account that the setting GAME_ACCOUNT names (environment variable; "local" when unset) and answers
// through the login callback that "init" named; "TsAccountCenter" (switch account) signs it out through the
// logout callback.
using System;
using UnityEngine;

namespace WcatSdk
{
	public static class WcatSignIn
	{
		public const string AccountSetting = "GAME_ACCOUNT";
		/// <summary>The platform id the SDK reports with a login.</summary>
		public const int PlatformId = 1;

		static string s_Receiver;
		static string s_LoginCallback;
		static string s_LogoutCallback;

		public static string Account
		{
			get
			{
				string account = Environment.GetEnvironmentVariable(AccountSetting);
				return string.IsNullOrEmpty(account) ? "local" : account;
			}
		}

		/// <summary>Answers a call of the SDK's sign-in methods; the payment stand-in hands them on.</summary>
		public static object Answer(string methodName, object[] args)
		{
			switch (methodName)
			{
			case "init":
				s_Receiver = (string)args[0];
				s_LoginCallback = (string)args[1];
				s_LogoutCallback = (string)args[2];
				break;
			case "TsLogin":
				Send(s_LoginCallback, "{\"errorCode\":0,\"37UserID\":\"" + Account + "\",\"Platformid\":\"" + PlatformId + "\"}");
				break;
			case "TsAccountCenter":
				Send(s_LogoutCallback, null);
				break;
			}
			return null;
		}

		static void Send(string callback, string message)
		{
			GameObject receiver = s_Receiver != null ? GameObject.Find(s_Receiver) : null;
			if (receiver != null && callback != null)
			{
				receiver.SendMessage(callback, message);
			}
		}
	}
}
