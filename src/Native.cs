using UnityEngine;

/// <summary>What an install referrer told about where the player came from.</summary>
public class UserFromAttributeData
{
	public string fromCode = string.Empty;
	public string fromParam = string.Empty;
	public string fromAffiliate = string.Empty;
}

/// <summary>
/// The device side of the game: the app store, the browser, local notifications, install
/// referrers, sign-in and ad services. This build runs on a desktop host: URLs go to the host's
/// browser (Application.OpenURL), quitting quits; it has no install referrer, no notification,
/// sign-in or ad service, so those calls find nothing and do nothing.
/// </summary>
public static class Native
{
	/// <summary>The store the app was installed from: 0 Google Play, 1 the App Store.</summary>
	public static int GetPurchaseType()
	{
		return 0;
	}

	public static string getAndroidPackageName()
	{
		return Application.bundleIdentifier;
	}

	/// <summary>Opens the app's own page in the store (to update it).</summary>
	public static void launchMyselfMarket()
	{
		Application.OpenURL("market://details?id=" + getAndroidPackageName());
	}

	public static void OpenURL(string url)
	{
		Application.OpenURL(url);
	}

	public static void applicationQuit()
	{
		Application.Quit();
	}

	public static UserFromAttributeData GetInstallReferrer()
	{
		return null;
	}

	/// <summary>Sends an install referrer that asks to open a page on to the app's browser.</summary>
	public static void CheckReferrerSendToAppBrowser()
	{
	}

	public static void RegisterLocalNotification(int id, string title, string body, int delaySeconds)
	{
	}

	public static void CancelAllLocalNotification()
	{
	}

	public static void goGooglePlayGamesSignIn()
	{
	}

	public static void PublishInstallToFacebook()
	{
	}
}
