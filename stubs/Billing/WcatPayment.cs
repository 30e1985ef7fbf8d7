// Stands in for the payment part of the native sign-in and payment SDK of the Android build (its Java class
// jp.brarovik.wcat.TS, driven by WcatSdkObject): "init" names the GameObject and the callback methods that
// get the SDK's answers, and "TsPay" answers at once through the pay callback. Nothing is paid here: the
// answer is unpaid (payresult 0) unless a test sets PayResult itself.
using System.Runtime.CompilerServices;
using UnityEngine;

namespace WcatSdk
{
	public static class WcatPayment
	{
		public const string JavaClass = "jp.brarovik.wcat.TS";

		/// <summary>The payresult the SDK answers a payment with: 0, unpaid. Only a test sets it otherwise.</summary>
		public static int PayResult = 0;

		static string s_Receiver;
		static string s_PayCallback;

		[ModuleInitializer]
		internal static void Register()
		{
			AndroidJavaObject.StandIns[JavaClass] = Answer;
		}

		static object Answer(string methodName, object[] args)
		{
			// The sign-in part of the same Java class (stubs/WcatSdk) gets the calls too.
			WcatSignIn.Answer(methodName, args);
			switch (methodName)
			{
			case "init":
				s_Receiver = (string)args[0];
				s_PayCallback = (string)args[3];
				break;
			case "TsPay":
				GameObject receiver = s_Receiver != null ? GameObject.Find(s_Receiver) : null;
				if (receiver != null)
				{
					receiver.SendMessage(s_PayCallback, "{\"payresult\":" + PayResult + "}");
				}
				break;
			}
			return null;
		}
	}
}
