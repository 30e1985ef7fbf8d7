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
		System.Version v = typeof(NetworkNative).Assembly.GetName().Version;
		return v.Major + "." + v.Minor + "." + v.Build;
	}

	public static int getNativeVersionCode()
	{
		return typeof(NetworkNative).Assembly.GetName().Version.Revision;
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
