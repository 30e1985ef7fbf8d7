using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The quest being played: the generated quest, its stages with their enemies, treasure boxes and
/// doors, the party, the result, the timers, and the in-game UI. On its start it loads what the quest
/// needs (its tables, maps, actions, the party's and monsters' assets) and makes the in-game screen;
/// the stage's states (StageManager) wait for that, then put the stage's enemies and boxes and the
/// party on the field.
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
	const string InGameUIPath = "UI/Prefabs/UI_InGame";
	const string ActionFolder = "Action";

	[System.NonSerialized] public QuestGenerateModel.Param generate;
	[System.NonSerialized] public Dictionary<int, Stage> stages = new Dictionary<int, Stage>();
	[System.NonSerialized] public int currentStageId;
	[System.NonSerialized] public Player[] players = new Player[PartyNum];
	[System.NonSerialized] public List<Player> partyMembers = new List<Player>();
	[System.NonSerialized] public List<Player> buddyMembers = new List<Player>();
	[System.NonSerialized] public int CurrentCharacterSlotNo;
	[System.NonSerialized] public Player LastPlayingPlayer;
	[System.NonSerialized] public Result result = new Result();
	[System.NonSerialized] public float playingTimer;
	[System.NonSerialized] public float TimeAttackRestTime;
	[System.NonSerialized] public bool IsTimeAttack;
	[System.NonSerialized] public bool IsScenario;
	[System.NonSerialized] public bool IsPointQuest;
	[System.NonSerialized] public bool IsEnableContinue = true;
	[System.NonSerialized] public bool IsDuringPause;
	[System.NonSerialized] public bool existCannonWarp;
	[System.NonSerialized] public bool existCarrying;
	[System.NonSerialized] public bool existHotSprings;
	[System.NonSerialized] public bool tutorial_ingame_chara_change;
	[System.NonSerialized] public bool tutorial_ingame_minimap;
	[System.NonSerialized] public int UserTeamId;
	[System.NonSerialized] public int dialogWindowType;
	[System.NonSerialized] public int chainCount;
	[System.NonSerialized] public GameObject objectRoot;
	[System.NonSerialized] public UI_InGame InGameUI;
	[System.NonSerialized] public VirtualStick virtualStick;
	[System.NonSerialized] public InGameLeaderSkill InGameLeaderSkill;

	/// <summary>The quest's assets are loaded and its screen made: the stages may be set.</summary>
	public bool IsReady { get; private set; }

	LogoType? playingLogo;
	float logoTimer;
	const float LogoTime = 2.0f;
	List<string> emotionLog = new List<string>();
	/// <summary>The token of the last continue, which the next one sends back.</summary>
	string continueToken = string.Empty;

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
		GameObject stick = new GameObject("VirtualStick");
		stick.transform.parent = transform;
		virtualStick = stick.AddComponent<VirtualStick>();
		generate = Singleton<GlobalDataManager>.I.m_CurrentGeneratedQuest;
		InGameLeaderSkill = new InGameLeaderSkill();
		SetupStages();
	}

	// The in-game UI hangs under the common UI camera: it goes with the in-game scene.
	protected override void OnDestroy()
	{
		if (InGameUI != null)
		{
			Destroy(InGameUI.gameObject);
		}
		base.OnDestroy();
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

	/// <summary>
	/// Loads what the quest needs: the attack table, the quest's maps and data (with the skill and
	/// monster tables), the actions of its attacks, the monsters and map chips of its stages, the
	/// party's and the monsters' assets; then makes
	/// the screen and starts the quest's mission script.
	/// </summary>
	IEnumerator Start()
	{
		Singleton<CharacterManager>.I.Init();
		Singleton<CharacterManager>.I.myChara = null;
		Singleton<CharacterManager>.I.helper = null;

		AttackTable.Setup(generate);
		yield return StartCoroutine(Singleton<ResourceManager>.I.LoadInGameGenerateQuestAsync(generate));

		List<string> actions = new List<string>();
		foreach (AttackTable.Data attack in AttackTable.Datas.Values)
		{
			string path = ActionFolder + "/" + attack.actionId + ".asset";
			if (!string.IsNullOrEmpty(attack.actionId) && !actions.Contains(path))
			{
				actions.Add(path);
			}
		}
		// The rolls of the party's weapons, which the user's flick plays.
		foreach (UnitModel.Param unit in Singleton<GlobalDataManager>.I.m_Player.CurrentDeck.HandUnits)
		{
			string path = ActionFolder + "/" + Motion.GetActionNameByType(Motion.RollingActionId, 0, (int)unit.Weapon.WeaponType, CardModel.Param.JobStyleScene.InGame) + ".asset";
			if (!actions.Contains(path))
			{
				actions.Add(path);
			}
		}
		yield return StartCoroutine(Singleton<ResourceManager>.I.LoadAsync(actions, this));

		List<string> monsters = new List<string>();
		foreach (Stage stage in stages.Values)
		{
			foreach (Enemy enemy in stage.enemies)
			{
				string path = AssetModel.Monster.GetAssetPath((int)enemy.param.monsterId);
				if (!monsters.Contains(path))
				{
					monsters.Add(path);
				}
			}
		}
		yield return StartCoroutine(Singleton<ResourceManager>.I.LoadAsync(monsters, this));

		List<string> mapChips = new List<string>();
		foreach (Stage stage in stages.Values)
		{
			StageData map = stage.data != null ? Singleton<ResourceManager>.I.Load(AssetModel.StageData.GetAssetPath(stage.data.mapId)) as StageData : null;
			if (map == null)
			{
				continue;
			}
			// A stage with something to carry: the party's carrying motions are loaded with them.
			foreach (PlacementObject.SaveData placed in map.Objects)
			{
				GlobalDataManager.PlacementObjectData data = Singleton<GlobalDataManager>.I.GetPlacementObjectData(placed.PrefabId);
				existCarrying |= data != null && typeof(CarryableObjectBase).IsAssignableFrom(System.Type.GetType(data.script) ?? typeof(object));
			}
			foreach (int chip in StageManager.LoadStageMap(map.MapChipID))
			{
				string path = AssetModel.MapChip.GetPrefabAssetPath(chip);
				if (!mapChips.Contains(path))
				{
					mapChips.Add(path);
				}
			}
			// The objects placed on the map, and the stage's treasure boxes (their prefab by rarity).
			foreach (string path in StageManager.GetStageDataAssetsList(new List<StageData> { map }))
			{
				if (!mapChips.Contains(path))
				{
					mapChips.Add(path);
				}
			}
			foreach (TreasureBox box in stage.treasureBoxs)
			{
				string path = AssetModel.PlacementObject.GetPrefabAssetPath(box.data.rarity + 1);
				if (!mapChips.Contains(path))
				{
					mapChips.Add(path);
				}
			}
		}
		yield return StartCoroutine(Singleton<ResourceManager>.I.LoadAsync(mapChips, this));

		yield return StartCoroutine(Singleton<CharacterManager>.I.LoadAsyncHandUnitsForInGame());
		foreach (int monsterId in MonsterTable.Datas.Keys)
		{
			if (Singleton<GlobalDataManager>.I.monsterMotions.ContainsKey(monsterId))
			{
				yield return StartCoroutine(Singleton<CharacterManager>.I.LoadAsyncMonsterAnimations(monsterId));
			}
		}
		if (!Singleton<EffectManager>.I.IsLoadedData())
		{
			yield return StartCoroutine(Singleton<EffectManager>.I.LoadDataAsync());
		}

		GameObject ui = (GameObject)Instantiate(Resources.Load(InGameUIPath));
		ui.transform.parent = Singleton<UIManager>.I.UIParent.transform;
		ui.transform.localScale = Vector3.one;
		InGameUI = ui.GetComponent<UI_InGame>();

		if (!string.IsNullOrEmpty(generate.eventName))
		{
			Singleton<StageManager>.I.ChangeEventListener(generate.eventName, generate.eventArgs);
		}
		IsReady = true;
	}

	/// <summary>
	/// The party comes on the field at the point: the deck's hand units in order, the first driven by
	/// the user, the others by their AI following it.
	/// </summary>
	public void SetupParty(Vector3 position, Quaternion rotation)
	{
		List<UnitModel.Param> units = Singleton<GlobalDataManager>.I.m_Player.CurrentDeck.HandUnits;
		partyMembers.Clear();
		for (int i = 0; i < units.Count && i < PartyNum; i++)
		{
			Vector3 offset = rotation * new Vector3(i % 2 == 0 ? -i : i, 0.0f, -i);
			Player player;
			if (i == 0)
			{
				player = Singleton<CharacterManager>.I.PopUserPlayer<UserController>(units[i], position, rotation) as Player;
				((UserController)player.controller).virtualStick = virtualStick;
			}
			else
			{
				player = Singleton<CharacterManager>.I.PopAIPlayer(units[i], position + offset, rotation) as Player;
				FriendAIController ai = player.gameObject.AddComponent<FriendAIController>();
				ai.SetupAIController(player.EquipWeapon != null ? player.EquipWeapon.type : Refer.WeaponType.None, 0);
			}
			player.PlayerSlotNo = i;
			players[i] = player;
			partyMembers.Add(player);
		}
		if (partyMembers.Count == 0)
		{
			return;
		}
		Singleton<CharacterManager>.I.myChara = players[0];
		LastPlayingPlayer = players[0];
		CurrentCharacterSlotNo = 0;
		foreach (Player member in partyMembers)
		{
			FriendAIController ai = member.controller as FriendAIController;
			if (ai != null)
			{
				ai.SetLeaderCharacter(players[0]);
			}
		}
	}

	/// <summary>The living party goes to the point (a new stage's start), standing by it.</summary>
	public void MoveParty(Vector3 position, Quaternion rotation)
	{
		int i = 0;
		foreach (Player member in partyMembers)
		{
			if (member == null || member.IsDead())
			{
				continue;
			}
			member.myTransform.position = position + rotation * new Vector3(i % 2 == 0 ? -i : i, 0.0f, -i);
			member.myTransform.rotation = member.TargetRotate = rotation;
			member.IsGravity = true;
			i++;
		}
	}

	/// <summary>
	/// The stage's living enemies appear at their spawn points, and its boxes not yet opened at
	/// theirs; an enemy whose point the map lacks stands at the field's origin.
	/// </summary>
	public void PopStageObjects(Stage stage)
	{
		foreach (Enemy enemy in stage.enemies)
		{
			if (!enemy.IsAlive)
			{
				continue;
			}
			EnemySpawnPoint point = Singleton<StageManager>.I.GetEnemySpawnPoint(enemy.spawnPointId);
			Vector3 position = point != null ? point.transform.position : Vector3.zero;
			Quaternion rotation = point != null ? point.transform.rotation : Quaternion.identity;
			Character chara = Singleton<CharacterManager>.I.PopEnemyMonsterCharacter(enemy, position, rotation);
			if (chara == null)
			{
				continue;
			}
			chara.stageEnemyData = enemy;
			chara.baseData = enemy;
			Singleton<StageManager>.I.AddStageObject(chara);
		}
		foreach (TreasureBox box in stage.treasureBoxs)
		{
			if (box.isOpened)
			{
				continue;
			}
			foreach (StageObject so in Singleton<StageManager>.I.stageObjects)
			{
				TreasureBoxSpawnPoint point = so as TreasureBoxSpawnPoint;
				if (point != null && point.EventID == box.data.spawnId)
				{
					point.PopTreasureBox(box);
					break;
				}
			}
		}
	}

	void Update()
	{
		if (IsDuringPause)
		{
			return;
		}
		if (playingLogo.HasValue)
		{
			logoTimer += Time.deltaTime;
		}
		// The whole party has fallen (the user has no character left): a continue is offered when the
		// quest allows it, else the quest fails.
		if (IsReady && partyMembers.Count > 0 && Singleton<CharacterManager>.I.myChara == null
			&& Singleton<StageManager>.I.StateContext.CurrentState is StageManagerStatePlaying
			&& !(Singleton<CoopManager>.IsValid() && Singleton<CoopManager>.I.IsCoop))
		{
			if (IsEnableContinue)
			{
				Singleton<StageManager>.I.Continue();
			}
			else
			{
				Singleton<StageManager>.I.FailMission();
			}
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

	/// <summary>
	/// The player of the slot comes (back) on the field at full strength when it had fallen, as the
	/// user's character, untouchable for the info's time.
	/// </summary>
	public void AppearPlayer(int slotNo, AppearPlayerInfo appearInfo)
	{
		if (slotNo < 0 || slotNo >= players.Length || players[slotNo] == null)
		{
			return;
		}
		Player player = players[slotNo];
		if (player.IsDead())
		{
			foreach (Player member in partyMembers)
			{
				if (member != null && member.IsDead())
				{
					member.gameObject.SetActive(true);
					member.Hp = member.MaxHp;
					member.Idle(false);
					// Its death stopped its controller: it is driven again.
					if (member.controller != null)
					{
						member.controller.enabled = true;
					}
				}
			}
			player.Hp = player.MaxHp;
			player.Sp = player.MaxSp;
		}
		player.gameObject.SetActive(true);
		CurrentCharacterSlotNo = slotNo;
		LastPlayingPlayer = player;
		Singleton<CharacterManager>.I.myChara = player;
		if (!(player.controller is UserController))
		{
			if (player.controller != null)
			{
				Destroy(player.controller);
			}
			UserController user = player.gameObject.AddComponent<UserController>();
			user.virtualStick = virtualStick;
		}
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

	readonly Queue<string> messageDialogs = new Queue<string>();

	/// <summary>A message in a dialog; while one is shown, the next waits until it is closed.</summary>
	public void ShowMessageDialog(string msg)
	{
		messageDialogs.Enqueue(msg);
		if (messageDialogs.Count == 1)
		{
			OpenMessageDialog();
		}
	}

	void OpenMessageDialog()
	{
		Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.OK, messageDialogs.Peek(), (Dialog.Result result) => {
			if (messageDialogs.Count > 0)
			{
				messageDialogs.Dequeue();
			}
			if (messageDialogs.Count > 0)
			{
				OpenMessageDialog();
			}
		}, false);
	}

	public void ClearMessageDialog()
	{
		messageDialogs.Clear();
		Singleton<UIManager>.I.CommonUI.CloseDialog(Dialog.Result.None);
	}

	/// <summary>The mission's description; a continue offer when it may be continued.</summary>
	public void CallDescriptionDialog(bool isContinueEnable, string desc)
	{
		IsEnableContinue = isContinueEnable;
		ShowMessageDialog(desc);
	}

	/// <summary>
	/// Asks whether to continue, then asks again to confirm paying for it; when both are yes the
	/// continue is bought from the server (continueone: the quest's token, the crystals held).
	/// True once it is bought; a refusal or a failed purchase (not enough crystals) is false.
	/// </summary>
	public void ShowContinueWithConfirmationDialog(int playerId, string msg, int cost, string name, string confirmation2, System.Action<bool> onComplete)
	{
		Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.YesNo, msg, (Dialog.Result first) => {
			if (first != Dialog.Result.Yes)
			{
				onComplete(false);
				return;
			}
			Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.YesNo, confirmation2, (Dialog.Result second) => {
				if (second != Dialog.Result.Yes)
				{
					onComplete(false);
					return;
				}
				QuestContinueSendParam param = new QuestContinueSendParam();
				param.qt = generate.qt;
				param.ct = continueToken;
				param.nowCrystal = Singleton<GlobalDataManager>.I.m_Player.status.crystal;
				Singleton<NetworkManager>.I.Request<QuestContinueSendParam, QuestContinueModel>(QuestContinueModel.URL_ONE, param, (QuestContinueModel ret) => {
					if (ret.Error != App.Network.Error.None)
					{
						Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.OK, ret.Error, (Dialog.Result ok) => onComplete(false));
						return;
					}
					Singleton<GlobalDataManager>.I.m_Player.status.crystal = ret.result.crystal;
					continueToken = ret.result.ct;
					onComplete(true);
				});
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
