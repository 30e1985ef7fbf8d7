using System;

/// <summary>
/// A date as the server writes it: "yyyy-MM-dd HH:mm:ss" in date (read with
/// TownManager.GetDateTimeFromString).
/// </summary>
[Serializable]
public class DateInfo
{
	public string date = string.Empty;
}
