using System;
using System.IO;
using UnityEngine;
using Xunit;

// The quests from the Host's start: the world map and its areas, an area's locations, quests and
// helpers, the start of a quest, sweeps, point events and the results after a quest.
public class QuestTests : IDisposable
{
	readonly GameHost host = new GameHost();
	readonly string data = Path.Combine(Path.GetTempPath(), "quest-tests-" + Path.GetRandomFileName());

	public void Dispose()
	{
		host.Stop();
		OutGameManager.m_DefaultScene = OutGameManager.Scene.Title;
		Directory.Delete(data, true);
	}

	// Job 2: the chosen location's quest list, its first quest's helpers, the deck's start: the quest is
	// generated for that quest, deck and helper, and the in-game scene loads.
	[Fact]
	public void StartingAQuestLoadsTheInGameScene()
	{
		host.Start(data);
		Play.LogIn(host);

		Play.StartQuest(host);

		Assert.Equal(SceneManager.Scene.InGame, SceneManager.CurrentScene);
		Assert.Equal(1001, Singleton<GlobalDataManager>.I.m_CurrentQuest.questId);
		Assert.Equal("Mira", Singleton<GlobalDataManager>.I.m_HelperInfo.userInfo.name);
		Assert.Equal("quest-token", Singleton<GlobalDataManager>.I.m_CurrentGeneratedQuest.qt);
	}
}
