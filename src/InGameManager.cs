using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The quest being played: the generated quest, its stages with their enemies, treasure boxes and
/// doors, the party, the result, the timers, and the in-game UI.
/// </summary>
public class InGameManager : Singleton<InGameManager>
{
	/// <summary>What a stage object keeps of the quest: its HP and team.</summary>
	public class Data
	{
		public StageObject.QuestData questData = new StageObject.QuestData();
	}

	/// <summary>An enemy of a stage: its parameters and its placement.</summary>
	public class Enemy : Data
	{
		public QuestGenerateModel.Stage.EnemyParam param;
		public QuestGenerateModel.Stage.Enemy data;
		public int instanceId = -1;
		public bool isItemDroped;
		public bool isOnceDead;
		public float deadTime;

		public Enemy(QuestGenerateModel.Stage.EnemyParam param, QuestGenerateModel.Stage.Enemy data)
		{
			this.param = param;
			this.data = data;
			questData.hp = (int)param.hp;
			questData.maxHp = (int)param.hp;
			questData.teamID = 1;
		}

		public int spawnPointId
		{
			get { return data.spawnId; }
		}

		public bool IsAlive
		{
			get { return questData.hp > 0; }
		}
	}

	public class TreasureBox : Data
	{
		public QuestGenerateModel.Stage.TreasureBox data;
		public bool isOpened;
	}

	public class Door : Data
	{
		public bool isOpen;
		public int closeCount;
	}

	public class Stage
	{
		public QuestGenerateModel.Stage data;
		public StageData map;
		public List<Enemy> enemies = new List<Enemy>();
		public List<TreasureBox> treasureBoxs = new List<TreasureBox>();
		public List<Door> doors = new List<Door>();
	}

	/// <summary>What the quest came to, sent with its completion or retirement.</summary>
	public class Result
	{
		public List<XorInt> destroyEnemyIds = new List<XorInt>();
		public int TotalBadStatusNum;
		public int TotalDamageAmount;
		public int TotalDamageNum;
		public int TotalDamageNumFromPlacementObject;
		public int TotalDeadNum;
		public int TotalHelperDeadNum;
		public int TotalPlayDamageNum;
		public int TotalPlayOverDamageNum;
		public int MaxHitDamageNum;
		public XorInt PlayingTime;
	}

	/// <summary>How a player appears: untouchable for a while.</summary>
	public class AppearPlayerInfo
	{
		public float noDamageTimer;
	}

	/// <summary>What of the quest the game keeps between its scenes.</summary>
	public class SaveData
	{
		public int questId;
		public int currentStageId;
	}

	public enum LogoType
	{
		Victory,
		MissionComplete,
	}

	public const int PartyNum = 4;

	public QuestGenerateModel.Param generate;
	public Dictionary<int, Stage> stages = new Dictionary<int, Stage>();
	public int currentStageId;
	public Player[] players = new Player[PartyNum];
	public List<Player> partyMembers = new List<Player>();
	public List<Player> buddyMembers = new List<Player>();
	public int CurrentCharacterSlotNo;
	public Player LastPlayingPlayer;
	public Result result = new Result();
	public float playingTimer;
	public float TimeAttackRestTime;
	public bool IsTimeAttack;
	public bool IsScenario;
	public bool IsPointQuest;
	public bool IsEnableContinue = true;
	public bool IsDuringPause;
	public bool existCannonWarp;
	public bool existCarrying;
	public bool existHotSprings;
	public bool tutorial_ingame_chara_change;
	public bool tutorial_ingame_minimap;
	public int UserTeamId;
	public int dialogWindowType;
	public int chainCount;
	public GameObject objectRoot;
	public UI_InGame InGameUI;
	public VirtualStick virtualStick;
	public InGameLeaderSkill InGameLeaderSkill;

	LogoType? playingLogo;
	float logoTimer;
	const float LogoTime = 2.0f;
	List<string> emotionLog = new List<string>();

	/// <summary>The team of the user's characters.</summary>
	public static int GetUserTeamId()
	{
		return IsValid() ? I.UserTeamId : 0;
	}

	protected override void Awake()
	{
		base.Awake();
		objectRoot = new GameObject("ObjectRoot");
		objectRoot.transform.parent = transform;
		virtualStick = gameObject.AddComponent<VirtualStick>();
		generate = Singleton<GlobalDataManager>.I.m_CurrentGeneratedQuest;
		SetupStages();
	}

	/// <summary>The stages of the generated quest, each with its enemies, boxes and doors.</summary>
	void SetupStages()
	{
		stages.Clear();
		if (generate == null || generate.stageDatas == null)
		{
			return;
		}
		foreach (QuestGenerateModel.Stage stageData in generate.stageDatas)
		{
			Stage stage = new Stage();
			stage.data = stageData;
			foreach (QuestGenerateModel.Stage.Enemy enemy in stageData.enemies)
			{
				QuestGenerateModel.Stage.EnemyParam param = stageData.smons.Find(s => (int)s.smonId == enemy.smonId);
				if (param != null)
				{
					stage.enemies.Add(new Enemy(param, enemy));
				}
			}
			foreach (QuestGenerateModel.Stage.TreasureBox box in stageData.treasures)
			{
				TreasureBox treasure = new TreasureBox();
				treasure.data = box;
				stage.treasureBoxs.Add(treasure);
			}
			stages[stageData.stageId] = stage;
			if (stages.Count == 1)
			{
				currentStageId = stageData.stageId;
			}
		}
	}

	void Update()
	{
		if (IsDuringPause)
		{
			return;
		}
		if (Singleton<StageManager>.IsValid() && Singleton<StageManager>.I.GetStageStateId() == StageManager.StateID.Playing)
		{
			playingTimer += Time.deltaTime;
			if (IsTimeAttack)
			{
				TimeAttackRestTime = Mathf.Max(0.0f, TimeAttackRestTime - Time.deltaTime);
			}
		}
		if (playingLogo.HasValue)
		{
			logoTimer += Time.deltaTime;
		}
	}

	public bool IsHardMode()
	{
		return generate != null && generate.IsHardMode;
	}

	/// <summary>The layout of the controls may be changed while no quest action runs.</summary>
	public bool IsValidLayoutChange()
	{
		return !Singleton<StageManager>.IsValid() || Singleton<StageManager>.I.GetStageStateId() == StageManager.StateID.Playing;
	}

	/// <summary>A quest that was not a scenario may be retried from the result.</summary>
	public bool IsValidQuestRetry()
	{
		return !IsScenario;
	}

	/// <summary>The player of the slot comes (back) on the field, untouchable for the info's time.</summary>
	public void AppearPlayer(int slotNo, AppearPlayerInfo appearInfo)
	{
		if (slotNo < 0 || slotNo >= players.Length || players[slotNo] == null)
		{
			return;
		}
		Player player = players[slotNo];
		player.gameObject.SetActive(true);
		CurrentCharacterSlotNo = slotNo;
		LastPlayingPlayer = player;
		if (appearInfo != null && appearInfo.noDamageTimer > 0.0f)
		{
			player.SetNoDamage(appearInfo.noDamageTimer);
		}
		PlayAppearAnimation(player);
	}

	public void PlayAppearAnimation(Player chara)
	{
		chara.PlayMotionIdle();
	}

	public void AddEmotionLog(string charaName, Refer.EmotionType emotionType)
	{
		emotionLog.Add(charaName + ":" + emotionType);
	}

	public void CountUpChain()
	{
		chainCount++;
	}

	public void SetupLogo(LogoType logo)
	{
		playingLogo = logo;
		logoTimer = 0.0f;
	}

	public bool IsPlayingLogo()
	{
		return playingLogo.HasValue && logoTimer < LogoTime;
	}

	public void CleanupLogo()
	{
		playingLogo = null;
	}

	/// <summary>Shows the time left; within the appeal time the figure is stressed.</summary>
	public void DrawRemainingTime(float timer, float appealTime)
	{
		if (InGameUI != null)
		{
			InGameUI.DrawRemainingTime(timer, appealTime);
		}
	}

	/// <summary>The rest time of a time attack is fixed at the clear.</summary>
	public void DecisionTimeAttackRestTime()
	{
		IsTimeAttack = false;
	}

	public void ShowMessageDialog(string msg)
	{
		Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.OK, msg, null, false);
	}

	public void ClearMessageDialog()
	{
		Singleton<UIManager>.I.CommonUI.CloseDialog(Dialog.Result.None);
	}

	/// <summary>The mission's description; a continue offer when it may be continued.</summary>
	public void CallDescriptionDialog(bool isContinueEnable, string desc)
	{
		IsEnableContinue = isContinueEnable;
		ShowMessageDialog(desc);
	}

	/// <summary>Asks whether to continue for the cost, then asks again to confirm; true when both are yes.</summary>
	public void ShowContinueWithConfirmationDialog(int playerId, string msg, int cost, string name, string confirmation2, System.Action<bool> onComplete)
	{
		Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.YesNo, msg, (Dialog.Result first) => {
			if (first != Dialog.Result.Yes)
			{
				onComplete(false);
				return;
			}
			Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.YesNo, confirmation2, (Dialog.Result second) => {
				onComplete(second == Dialog.Result.Yes);
			}, false);
		}, false);
	}

	/// <summary>The quest is over and failed: the player goes back to the area.</summary>
	public void FailedQuest()
	{
		SceneManager.ChangeOutGame(OutGameManager.Scene.Area);
	}

	/// <summary>An episode's situation: the stage of that number is the current one.</summary>
	public void SetupEpsodeSituation(int situationId)
	{
		if (stages.ContainsKey(situationId))
		{
			currentStageId = situationId;
		}
	}
}
