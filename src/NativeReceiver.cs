using System;
using System.Collections.Generic;

/// <summary>
/// Receives the device's answers for the screens that wait on them: m_OnAchievementSyncUnlock
/// gets the achievement ids newly unlocked by a sync with the achievement service.
/// </summary>
public class NativeReceiver : Singleton<NativeReceiver>
{
	public Action<List<string>> m_OnAchievementSyncUnlock;
}
