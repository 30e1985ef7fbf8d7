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

	// On the area: waits until the map shows its locations and answers the first map entry's question
	// (the recommended graphics settings) No.
	public static void ShowMap(GameHost host)
	{
		for (int i = 0; i < 30 && GameHost.FindObject("UI_AreaLocation(Clone)0") == null; i++)
			host.Execute("wait 1");
		if (Singleton<UIManager>.I.CommonUI.CurrentDialog.IsEnable())
			host.Execute("tap UI_Dialog(Clone)/Anchor/Button No");
	}

	// From the logged-in area to the in-game scene, as a user would start a quest: the map, its first
	// location, its first quest, the first helper, then the deck's start button (the quest's
	// generation); waits until the in-game scene has loaded.
	public static void StartQuest(GameHost host)
	{
		ShowMap(host);
		host.Execute("call UI_AreaLocation(Clone)0 OnButton");
		host.Execute("tap UI_Area(Clone)/Anchor (Location)/Window List/Quest List/UI_QuestListItem(Clone)0/Button BG");
		host.Execute("call UI_Area(Clone)/Anchor (Friend)/Window List/Friend List/UI_FriendListItemQuest(Clone) OnButton Button");
		host.Execute("tap UI_Area(Clone)/Anchor (Deck)/Window List/WindowListBG/Panel Front/Button (btn_challenge) Deck");
		for (int i = 0; i < 30 && SceneManager.CurrentScene != SceneManager.Scene.InGame; i++)
			host.Execute("wait 1");
	}

	// On the area once it has opened: its map entered (its opening asks the server first).
	static bool OnArea()
	{
		if (Singleton<OutGameManager>.I.GetCurrentScene() != OutGameManager.Scene.Area || Singleton<OutGameManager>.I.GetNextScene() != OutGameManager.Scene.None)
			return false;
		UnityEngine.GameObject area = GameHost.FindObject("UI_Area(Clone)");
		return area != null && area.GetComponent<UI_Area>().CurrentPlace == UI_Area.Place.Map;
	}
}
