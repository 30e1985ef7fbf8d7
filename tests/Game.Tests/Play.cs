using UnityEngine.Internal;

// Shared steps of a play through the Host, as a user would take them.
public static class Play
{
	// From the Host's start (the title screen, the SDK signed in, the zone list loaded): opens the zone
	// list, chooses its first zone, presses start (login, the player's data), and waits until the
	// registered player has landed on the area.
	public static void LogIn(GameHost host)
	{
		host.Execute("call UI_PartitionSelect(Clone) ShowOrHideServerPartitions");
		host.Execute("tap UI_PartitionSelect(Clone)/partitionContainer/UI_PartitionSelectItem(Clone)");
		host.Execute("call UI_Title(Clone) OnClick UI_Title(Clone)/m_SpriteButtonStart");
		for (int i = 0; i < 30 && !OnArea(); i++)
			host.Execute("wait 1");
	}

	static bool OnArea()
	{
		return Singleton<OutGameManager>.I.GetCurrentScene() == OutGameManager.Scene.Area && Singleton<OutGameManager>.I.GetNextScene() == OutGameManager.Scene.None;
	}
}
