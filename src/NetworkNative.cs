using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The device side of the network layer: ids and versions of the device and the app, the device's
/// accounts and the platform's achievement service. This build runs on a desktop host: it has no
/// advertising id, no device accounts and no achievement service, so those calls find nothing.
/// </summary>
public static class NetworkNative
{
	public class GoogleAccount
	{
		public string name;
		public string key;
	}

	public class GoogleAccountInfo
	{
		public List<GoogleAccount> googleAccounts = new List<GoogleAccount>();
	}

	public static string getUniqueDeviceId()
	{
		return SystemInfo.deviceUniqueIdentifier;
	}

	public static string getNativeIDFA()
	{
		return string.Empty;
	}

	public static string getNativeVersionName()
	{
		return Application.version;
	}

	/// <summary>The build number: the parts of the version name as one number (1.2.3 gives 10203).</summary>
	public static int getNativeVersionCode()
	{
		int code = 0;
		foreach (string part in Application.version.Split('.'))
		{
			int n;
			code = code * 100 + (int.TryParse(part, out n) ? n : 0);
		}
		return code;
	}

	public static string getDefaultUserAgent()
	{
		return SystemInfo.operatingSystem + "; " + SystemInfo.deviceModel;
	}

	public static GoogleAccountInfo getGoogleAccounts()
	{
		return new GoogleAccountInfo();
	}

	public static void createRegistrationId()
	{
	}

	public static bool isAchievementServicesConnected()
	{
		return false;
	}

	public static void unlockAchievements(IEnumerable achievements)
	{
	}

	public static void syncUnlockedAchievements(IEnumerable achievements)
	{
	}

	public static void showAchievementsList()
	{
	}
}
