using System;
using System.IO;
using Newtonsoft.Json.Linq;
using UnityEngine;
using UnityEngine.Internal;
using Xunit;

// The stage's objects in a quest started from the area: its stages are map 2, which
// places a switch and its door, a flag switch, a carryable object, a recover capsule, the two
// flowers, a treasure box spawn point, a warp box (to the other stage) and a hint box.
public static class StageObjectQuest
{
	// A copy of the server's data whose quest generates two stages of map 2, each with a box of its
	// own and a warp to the other; mission: the quest's mission script ("" for none).
	public static string ServerData(string folder, string mission)
	{
		TestServer.Copy(folder);
		string path = Path.Combine(folder, "ajax", "quest", "generate.json");
		JObject answer = JObject.Parse(File.ReadAllText(path));
		JObject result = (JObject)answer["result"];
		result["eventName"] = mission;
		result["eventArgs"] = string.Empty;
		result["stageDatas"] = new JArray(Stage(1, 0, 2), Stage(2, 1, 1));
		File.WriteAllText(path, answer.ToString());
		return folder;
	}

	static JObject Stage(int stageId, int rarity, int warpTo)
	{
		return JObject.FromObject(new {
			stageId, mapId = 2, enemies = new object[0], smons = new object[0],
			treasures = new[] { new { spawnId = 201, rarity } },
			warps = new[] { new { eventId = 400, warpStageId = warpTo, moveId = 0 } },
		});
	}

	// From the Host's start: logs in, starts the area's first quest and waits until the stage plays.
	public static void Start(GameHost host)
	{
		Play.LogIn(host);
		Play.StartQuest(host);
		for (int i = 0; i < 30 && !IsPlaying(); i++)
			host.Execute("wait 1");
		Assert.True(IsPlaying());
	}

	public static bool IsPlaying()
	{
		return Singleton<StageManager>.IsValid() && Singleton<StageManager>.I.StateContext.CurrentState is StageManagerStatePlaying;
	}

	public static T Find<T>(Predicate<T> match = null) where T : StageObject
	{
		return (T)Singleton<StageManager>.I.stageObjects.Find(so => so is T && so != null && (match == null || match((T)so)));
	}

	// The user's character steps onto the object (and the frames run).
	public static void Touch(GameHost host, Component target)
	{
		Player me = (Player)Singleton<CharacterManager>.I.myChara;
		me.transform.position = target.transform.position;
		host.Execute("wait 0.2");
	}

	public static void StepAway(GameHost host)
	{
		Singleton<CharacterManager>.I.myChara.transform.position = new Vector3(10, 0, 2);
		host.Execute("wait 0.2");
	}
}

public class StageObjectTests
{
	// From the Host's start: the switch opens its door, the box opened counts for the quest's
	// mission (all boxes opened), the warp leads to the other stage, whose box is the last: the quest clears.
	[Fact]
	public void SwitchOpensDoorAndOpenedBoxesClearTheQuest()
	{
		GameHost host = new GameHost();
		string folder = Path.Combine(Path.GetTempPath(), "stage-objects-" + Path.GetRandomFileName());
		host.Start(Path.Combine(folder, "app"), StageObjectQuest.ServerData(Path.Combine(folder, "server"), "Mission_AllTreasure"));
		try
		{
			StageObjectQuest.Start(host);
			Door door = StageObjectQuest.Find<Door>();
			Assert.False(door.IsOpen);
			Assert.True(door.collider.enabled);

			StageObjectQuest.Touch(host, StageObjectQuest.Find<PuzzleSwitchBase>());
			Assert.True(door.IsOpen);
			Assert.False(door.collider.enabled);

			StageObjectQuest.Touch(host, StageObjectQuest.Find<TreasureBox>());
			Assert.True(Singleton<InGameManager>.I.stages[1].treasureBoxs[0].isOpened);
			Assert.True(StageObjectQuest.IsPlaying());

			StageObjectQuest.Touch(host, StageObjectQuest.Find<TouchWarpBox>());
			for (int i = 0; i < 10 && !(StageObjectQuest.IsPlaying() && Singleton<InGameManager>.I.currentStageId == 2); i++)
				host.Execute("wait 1");
			Assert.Equal(2, Singleton<InGameManager>.I.currentStageId);

			StageObjectQuest.Touch(host, StageObjectQuest.Find<TreasureBox>());
			host.Execute("wait 1");
			IState state = Singleton<StageManager>.I.StateContext.CurrentState;
			Assert.True(state is StageManagerStateStageClear || state is StageManagerStateResult);
		}
		finally
		{
			host.Stop();
			Directory.Delete(folder, true);
		}
	}
}

// One quest of the two stages with no mission (it never clears), shared by the rules' tests.
public class StageObjectQuestFixture : IDisposable
{
	public readonly GameHost Host = new GameHost();
	readonly string folder = Path.Combine(Path.GetTempPath(), "stage-object-rules-" + Path.GetRandomFileName());

	public StageObjectQuestFixture()
	{
		string server = StageObjectQuest.ServerData(Path.Combine(folder, "server"), string.Empty);
		// The quest's second sub mission is the boxes' (the hint box tells of those left).
		string list = Path.Combine(server, "ajax", "quest", "list.json");
		JObject answer = JObject.Parse(File.ReadAllText(list));
		answer["result"]["quests"][0]["sm2Id"] = 2;
		File.WriteAllText(list, answer.ToString());
		Host.Start(Path.Combine(folder, "app"), server);
		StageObjectQuest.Start(Host);
	}

	public void Dispose()
	{
		Host.Stop();
		Directory.Delete(folder, true);
	}
}

// The rules the stage's objects rest on, each on objects of its own on the playing stage.
public class StageObjectRuleTests : IClassFixture<StageObjectQuestFixture>
{
	readonly GameHost host;

	public StageObjectRuleTests(StageObjectQuestFixture fixture)
	{
		host = fixture.Host;
		StageObjectQuest.StepAway(host);
	}

	static Player Me
	{
		get { return (Player)Singleton<CharacterManager>.I.myChara; }
	}

	// A door's switches are its locks: a switch of another event, or one already on, unlocks nothing;
	// the door opens when the last of its own comes on.
	[Fact]
	public void DoorOpensOnceEverySwitchOfItsEventIsOn()
	{
		StageManager stage = Singleton<StageManager>.I;
		Door door = (Door)stage.PopPlacementObject(10001, new Vector3(18, 0, 19), Quaternion.identity, Vector3.one, 500);
		StageObject first = stage.PopPlacementObject(20001, new Vector3(2, 0, 18), Quaternion.identity, Vector3.one, 500);
		StageObject second = stage.PopPlacementObject(20001, new Vector3(2, 0, 14), Quaternion.identity, Vector3.one, 500);
		StageObject other = stage.PopPlacementObject(20001, new Vector3(18, 0, 6), Quaternion.identity, Vector3.one, 501);
		host.Execute("wait 0.1");
		Assert.Equal(2, door.inGameDoor.closeCount);

		StageObjectQuest.Touch(host, other);
		StageObjectQuest.Touch(host, first);
		StageObjectQuest.StepAway(host);
		StageObjectQuest.Touch(host, first);
		Assert.Equal(1, door.inGameDoor.closeCount);
		Assert.False(door.IsOpen);

		StageObjectQuest.Touch(host, second);
		Assert.True(door.IsOpen);
		Assert.Contains(door.inGameDoor, stage.CurrentStage.doors);
	}

	// Only the user's character opens a box, a party member the AI drives does not; the hint box tells
	// of the box left on the stage (its hint goes when he leaves it), and of nothing once it is opened.
	[Fact]
	public void BoxOpensToTheUsersCharacterOnlyAndTheHintTellsOfIt()
	{
		TreasureBox box = StageObjectQuest.Find<TreasureBox>();
		Player buddy = Singleton<InGameManager>.I.partyMembers[1];
		buddy.transform.position = box.transform.position;
		host.Execute("wait 0.2");
		Assert.False(box.IsOpened);

		TouchHintBox hintBox = StageObjectQuest.Find<TouchHintBox>();
		StageObjectQuest.Touch(host, hintBox);
		GameObject hint = GameObject.Find("logo_stagehint(Clone)");
		Assert.True(hint.activeSelf);
		Assert.True(hint.transform.FindChild("boxnotclear").gameObject.activeSelf);
		Assert.False(hint.transform.FindChild("enemynotclear").gameObject.activeSelf);

		StageObjectQuest.Touch(host, box);
		Assert.True(box.IsOpened);
		Assert.False(Singleton<InGameManager>.I.stages[2].treasureBoxs[0].isOpened);
		Assert.True(hint == null);
		StageObjectQuest.Touch(host, hintBox);
		Assert.True(GameObject.Find("logo_stagehint(Clone)") == null);
	}

	// The capsule heals the one who touched it, once; the bell heals the whole party; the flower
	// fills the SP.
	[Fact]
	public void RecoverObjectsGiveOnceWhatTheyHold()
	{
		Player buddy = Singleton<InGameManager>.I.partyMembers[1];
		Me.Hp = 1;
		buddy.Hp = 1;
		Me.Sp = 0;
		StageObjectQuest.Touch(host, StageObjectQuest.Find<RecoverCapsule>());
		Assert.Equal(Me.MaxHp, Me.Hp);
		Assert.Equal(1, buddy.Hp);

		Me.Hp = 1;
		StageObjectQuest.StepAway(host);
		StageObjectQuest.Touch(host, StageObjectQuest.Find<RecoverCapsule>());
		Assert.Equal(1, Me.Hp);

		StageObjectQuest.Touch(host, StageObjectQuest.Find<FlowerSpRecovery>());
		Assert.Equal((int)Me.MaxSp, (int)Me.Sp);
		StageObjectQuest.Touch(host, StageObjectQuest.Find<FlowerBell>());
		Assert.Equal(Me.MaxHp, Me.Hp);
		Assert.Equal(buddy.MaxHp, buddy.Hp);
	}

	// A carried object rides on its carrier and is put down where he lets it go; standing on it
	// does not pick it up again, a new touch does.
	[Fact]
	public void CarriedObjectIsPutDownWhereItIsLetGo()
	{
		CarryableObjectBase co = StageObjectQuest.Find<CarryableObjectBase>();
		StageObjectQuest.Touch(host, co);
		Assert.True(Me.isCarrying());
		Assert.False(Me.IsValidCarrying());

		Me.transform.position = new Vector3(6, 0, 6);
		host.Execute("wait 0.2");
		Assert.True(Vector3.Distance(new Vector3(6, 0, 6) + Vector3.up * Me.Height, co.transform.position) < 0.01f);

		Me.RemoveCarrying();
		host.Execute("wait 0.2");
		Assert.False(co.IsCarried);
		Assert.False(Me.isCarrying());
		Assert.True(Vector3.Distance(Me.transform.position, co.transform.position) < 0.01f);

		StageObjectQuest.StepAway(host);
		StageObjectQuest.Touch(host, co);
		Assert.True(co.IsCarried);
		Me.RemoveCarrying();
		host.Execute("wait 0.1");
	}
}
