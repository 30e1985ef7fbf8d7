/*
 * Runs a single automated PvP match between two AI-controlled teams. Start builds the scene: it
 * creates the helper managers, loads tables, units, map chips and effects, spawns both teams, and
 * then starts WaitToStartPvp. When that intro ends, PvpStart is set and the match clock begins.
 * Each frame, Update advances regen, chain and camera state and checks whether a side is wiped out
 * or the 60-second clock has run out; the first outcome starts ShowResult, which plays the ending
 * and then reports both teams' Result counters to the server through RequestPvpComplete. Team 0 is
 * the player's side and team 1 is the opponent.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using App.Network;
using UnityEngine;

public class PvpManager : Singleton<PvpManager>
{
	/// <summary>
	/// Match length in whole seconds. UpdateTime counts down from it, and ShowResult's rest-time
	/// formula uses the same value written as a literal.
	/// </summary>
	private const long TIME_OVER = 60L;

	/// <summary>
	/// Minimum gap in seconds between two skill cameras; PlayCameraSkill compares against the same
	/// value written as a literal.
	/// </summary>
	public const float SKILL_TIME_COST = 2f;

	/// <summary>
	/// How long a chain stays alive after its last hit; CountUpSelfChain and CountUpEnemyChain
	/// write this value as the literal 5f.
	/// </summary>
	private const float ChainTime = 5f;

	public enum LogoType
	{
		Start,
		Failed,
		Victory
	}

	/// <summary>
	/// One timed party regeneration effect for a team. UpdateRegenStatus counts it down and applies
	/// either the HP or the SP heal, depending on Type.
	/// </summary>
	public class PvpHealData
	{
		public enum HealType
		{
			Hp,
			Sp
		}

		public Character owner;

		public HealData RegenHeal { get; set; }

		public SpHealData SpRegenHeal { get; set; }

		public HealType Type { get; set; }

		/// <summary>
		/// Seconds of regeneration left. The entry is skipped once this reaches zero or below, but
		/// it stays in the list.
		/// </summary>
		public float RegenRestTime { get; set; }

		/// <summary>
		/// Interval in seconds between two heal ticks.
		/// </summary>
		public float RegenSpaceTimer { get; set; }

		/// <summary>
		/// Time gathered toward the next tick; each applied tick subtracts one interval and keeps
		/// the remainder.
		/// </summary>
		public float RegenTimer { get; set; }
	}

	/// <summary>
	/// Per-team match statistics. ShowResult fills in the time fields, and RequestPvpComplete sends
	/// the whole object to the server.
	/// </summary>
	public class Result
	{
		public Dictionary<ulong, XorInt> DeadTime = new Dictionary<ulong, XorInt>();

		public XorInt TotalDamageCount { get; set; }

		public XorInt TotalDamageAmount { get; set; }

		public XorInt TotalDeadCount { get; set; }

		public XorInt TotalBadStatusCount { get; set; }

		public XorInt TotalUseActionSkillNum { get; set; }

		public XorInt TotalUseHealActionSkillNum { get; set; }

		public XorInt MaxChainNum { get; set; }

		public XorInt PlayingTime { get; set; }

		public XorInt RestTime { get; set; }
	}

	/// <summary>
	/// Set by WaitToStartPvp after the intro. Update only decides an outcome while this is true.
	/// </summary>
	public bool PvpStart;

	/// <summary>
	/// Time.time of the last skill camera, used by PlayCameraSkill to space cameras at least two
	/// seconds apart.
	/// </summary>
	public float m_fSkillCameraTime;

	public InGameLeaderSkill m_cSelfLeaderSkill;

	public InGameLeaderSkill m_cTargetLeaderSkill;

	/// <summary>
	/// Indexed by (int)LogoType, so the order here must match the enum: Start, Failed, Victory.
	/// </summary>
	private static readonly string[] logoNames = new string[3] { "logo_PVP_start", "logo_ChallengeFailed", "logo_ChallengeSuccess" };

	private List<PvpHealData> healDataList = new List<PvpHealData>();

	/// <summary>
	/// Holds team 0's statistics; enemyResult holds the statistics for null objects and team 1, as
	/// chosen by getPvpResult.
	/// </summary>
	public Result selfResult = new Result();

	public Result enemyResult = new Result();

	public UI_PvpInGame uiPvpInGame;

	[SerializeField]
	public GameObject fieldRoot;

	[SerializeField]
	private FieldCamera fieldCamera;

	/// <summary>
	/// Sent as the revenge flag with the completion request.
	/// </summary>
	public static int IsRevenge = 0;

	/// <summary>
	/// DateTime ticks when the match began, or 0 before WaitToStartPvp sets it. While it is 0,
	/// UpdateTime reports that time is left.
	/// </summary>
	private long m_fStartTime;

	private float selfChainTimer;

	private float enemyChainTimer;

	private Logo logo;

	/// <summary>
	/// Outcome state: 0 is undecided, 1 means team 0 is wiped out or time ran out, 2 means team 1
	/// is wiped out, 3 means both are wiped out, and -1 means ShowResult has already started.
	/// Update does nothing while it is negative.
	/// </summary>
	private XorInt win;

	public static int PVP_STAGE_ID = 10000002;

	private StageData data;

	/// <summary>
	/// Per team-0 character flag set by SetupCameraSkill and consumed by PlayCameraSkill.
	/// </summary>
	private Dictionary<Character, bool> mapCameraSkill = new Dictionary<Character, bool>();

	/// <summary>
	/// Indexed like the hand of the player's PvP deck, with the leader at index 0. Stays null until
	/// the field model callback in Start spawns the team.
	/// </summary>
	public Player[] m_vecSelfplayer;

	public Player[] m_vecTargetplayer;

	private GameObject uiManagerObj;

	private GameObject pathFindingManagerObj;

	private GameObject cameraManagerObj;

	private GameObject characterManagerObj;

	private GameObject charaIconManagerObj;

	private GameObject stageManagerObj;

	private GameObject transitionManagerObj;

	public PvpManager()
	{
		win = new XorInt(0);
	}

	/// <summary>
	/// Routes statistics by team: a null object or a team-1 object gets enemyResult, and everything
	/// else gets selfResult.
	/// </summary>
	public Result getPvpResult(StageObject obj)
	{
		if (IsPvpEnemy(obj))
		{
			return enemyResult;
		}
		return selfResult;
	}

	public int SelfChainCount { get; set; }

	public int EnemyChainCount { get; set; }

	/// <summary>
	/// A null object counts toward the enemy chain, because IsPvpEnemy treats null as an enemy.
	/// </summary>
	public void CountUpChain(StageObject obj)
	{
		if (IsPvpEnemy(obj))
		{
			CountUpEnemyChain();
		}
		else
		{
			CountUpSelfChain();
		}
	}

	/// <summary>
	/// Each hit extends the chain window back to five seconds and raises MaxChainNum when the
	/// running count beats it. For example, with a stored maximum of 3, the fourth hit in a window
	/// stores 4.
	/// </summary>
	public void CountUpSelfChain()
	{
		SelfChainCount++;
		selfChainTimer = 5f;
		if (SelfChainCount > selfResult.MaxChainNum)
		{
			selfResult.MaxChainNum = SelfChainCount;
		}
	}

	public void CountUpEnemyChain()
	{
		EnemyChainCount++;
		enemyChainTimer = 5f;
		if (EnemyChainCount > enemyResult.MaxChainNum)
		{
			enemyResult.MaxChainNum = EnemyChainCount;
		}
	}

	/// <summary>
	/// A timer runs down only while its count is positive. When the timer reaches zero, the count
	/// becomes -1, so the next CountUp brings it back to 0 rather than 1. When neither count is
	/// positive, nothing is checked.
	/// </summary>
	private void UpdateChain()
	{
		if (SelfChainCount > 0 || EnemyChainCount > 0)
		{
			if (SelfChainCount > 0)
			{
				selfChainTimer -= Singleton<TimeManager>.I.DeltaTime3D;
			}
			if (selfChainTimer <= 0f)
			{
				SelfChainCount = -1;
			}
			if (EnemyChainCount > 0)
			{
				enemyChainTimer -= Singleton<TimeManager>.I.DeltaTime3D;
			}
			if (enemyChainTimer <= 0f)
			{
				EnemyChainCount = -1;
			}
		}
	}

	/// <summary>
	/// Replaces any HP regeneration already registered for the owner's team, so each team has at
	/// most one HP entry from this method. A new entry starts with an empty tick timer.
	/// </summary>
	public void SetupPartyRegenHeal(Character owner, HealData heal, float restTime, float spaceTime)
	{
		healDataList.RemoveAll((PvpHealData o) => o.owner.TeamID == owner.TeamID && o.Type == PvpHealData.HealType.Hp);
		PvpHealData pvpHealData = new PvpHealData();
		pvpHealData.owner = owner;
		pvpHealData.Type = PvpHealData.HealType.Hp;
		pvpHealData.RegenHeal = heal;
		pvpHealData.RegenRestTime = restTime;
		pvpHealData.RegenSpaceTimer = spaceTime;
		pvpHealData.RegenTimer = 0f;
		healDataList.Add(pvpHealData);
	}

	/// <summary>
	/// The same as SetupPartyRegenHeal, but for SP: each team keeps only its latest SP entry, and
	/// an HP entry is left alone.
	/// </summary>
	public void SetupPartySpRegenHeal(Character owner, SpHealData heal, float restTime, float spaceTime)
	{
		healDataList.RemoveAll((PvpHealData o) => o.owner.TeamID == owner.TeamID && o.Type == PvpHealData.HealType.Sp);
		PvpHealData pvpHealData = new PvpHealData();
		pvpHealData.owner = owner;
		pvpHealData.Type = PvpHealData.HealType.Sp;
		pvpHealData.SpRegenHeal = heal;
		pvpHealData.RegenRestTime = restTime;
		pvpHealData.RegenSpaceTimer = spaceTime;
		pvpHealData.RegenTimer = 0f;
		healDataList.Add(pvpHealData);
	}

	/// <summary>
	/// Pools hit and number effects as soon as the component wakes, before Start runs.
	/// </summary>
	protected override void Awake()
	{
		base.Awake();
		PreCacheObjects();
	}

	/// <summary>
	/// Order each frame: camera retarget, status regen, timed regen, chains, then the outcome
	/// check.
	/// </summary>
	private void Update()
	{
		if (win.value >= 0)
		{
			UpdateCameraTarget();
			UpdateCharacterStatus();
			UpdateRegenStatus();
			UpdateChain();
			bool selfAllDead = true;
			bool targetAllDead = true;
			// A null entry counts as dead. A null array counts as not all dead, so no outcome can
			// be decided before the teams are spawned.
			if (m_vecSelfplayer != null)
			{
				for (int i = 0; i < m_vecSelfplayer.Length; i++)
				{
					if (m_vecSelfplayer[i] != null && !m_vecSelfplayer[i].IsDead())
					{
						selfAllDead = false;
					}
				}
			}
			else
			{
				selfAllDead = false;
			}
			if (m_vecTargetplayer != null)
			{
				for (int j = 0; j < m_vecTargetplayer.Length; j++)
				{
					if (m_vecTargetplayer[j] != null && !m_vecTargetplayer[j].IsDead())
					{
						targetAllDead = false;
					}
				}
			}
			else
			{
				targetAllDead = false;
			}
			// A time-out overrides the head count and is scored as team 0 wiped out with team 1
			// alive, which gives outcome 1.
			if (!UpdateTime())
			{
				selfAllDead = true;
				targetAllDead = false;
			}
			if (PvpStart)
			{
				if (selfAllDead && !targetAllDead)
				{
					win.value = 1;
				}
				else if (!selfAllDead && targetAllDead)
				{
					win.value = 2;
				}
				else if (selfAllDead && targetAllDead)
				{
					win.value = 3;
				}
			}
			// Setting -1 right after starting the coroutine stops Update from running the end
			// checks again, so ShowResult starts only once.
			if (win.value > 0 && PvpStart)
			{
				StartCoroutine(ShowResult(win.value));
				win.value = -1;
			}
		}
	}

	/// <summary>
	/// Lets every character's party-regen statuses, HP and SP, tick once per frame. Null slots in
	/// the character list are skipped.
	/// </summary>
	public void UpdateCharacterStatus()
	{
		foreach (Character character in Singleton<CharacterManager>.I.characters)
		{
			if (character == null)
			{
				continue;
			}
			CharacterStatusPartyRegen characterStatusPartyRegen = character.GetStatus(Refer.Status.PartyRegen) as CharacterStatusPartyRegen;
			if (characterStatusPartyRegen != null)
			{
				characterStatusPartyRegen.UpdatePartyRegen();
			}
			CharacterStatusSpPartyRegen characterStatusSpPartyRegen = character.GetStatus(Refer.Status.PartySPRegen) as CharacterStatusSpPartyRegen;
			if (characterStatusSpPartyRegen != null)
			{
				characterStatusSpPartyRegen.UpdatePartyRegen();
			}
		}
	}

	/// <summary>
	/// Applies as many ticks as the gathered time covers. With a 1-second interval and 2.5 seconds
	/// gathered, two heals are applied and 0.5 seconds carries over. The continue statements inside
	/// the switch go back to the while loop; the break after it is reached only for a type other
	/// than Hp or Sp.
	/// </summary>
	private void UpdateRegenStatus()
	{
		foreach (PvpHealData healData in healDataList)
		{
			if (healData.RegenRestTime <= 0f)
			{
				continue;
			}
			healData.RegenRestTime -= Singleton<TimeManager>.I.DeltaTime3D;
			healData.RegenTimer += Singleton<TimeManager>.I.DeltaTime3D;
			while (healData.RegenTimer >= healData.RegenSpaceTimer)
			{
				switch (healData.Type)
				{
				case PvpHealData.HealType.Hp:
					healData.owner.RegenHealInPvp(healData.RegenHeal, healData.owner);
					healData.RegenTimer -= healData.RegenSpaceTimer;
					continue;
				case PvpHealData.HealType.Sp:
					healData.owner.RegenSpHealInPvp(healData.SpRegenHeal, healData.owner);
					healData.RegenTimer -= healData.RegenSpaceTimer;
					continue;
				}
				break;
			}
		}
	}

	/// <summary>
	/// Treats null as an enemy, and only team 1 otherwise. Team IDs are assigned in PopAIPlayer.
	/// </summary>
	public bool IsPvpEnemy(StageObject target)
	{
		if (target == null)
		{
			return true;
		}
		if (target.TeamID == 1)
		{
			return true;
		}
		return false;
	}

	/// <summary>
	/// Whole seconds since m_fStartTime, truncated. A DateTime tick is 100 ns, so 10,000,000 ticks
	/// make a second; 47.9 s elapsed gives 47.
	/// </summary>
	public int GetPlayingTime()
	{
		return (int)((DateTime.Now.Ticks - m_fStartTime) / 10000000);
	}

	/// <summary>
	/// Called with the value of win. The switch maps it to the code the server receives: 2 (team 1
	/// wiped out) becomes 1, a victory; 1 and 3 become 2, a loss. A draw where both teams die
	/// therefore plays and reports as a loss.
	/// </summary>
	private IEnumerator ShowResult(int reswin)
	{
		uiPvpInGame.gameObject.SetActive(false);
		// Both teams get the same playing time. Rest time is 60 minus the elapsed seconds, so 47
		// seconds played gives 13.
		selfResult.PlayingTime = GetPlayingTime();
		selfResult.RestTime = (XorInt)(60 - (int)selfResult.PlayingTime);
		enemyResult.PlayingTime = GetPlayingTime();
		enemyResult.RestTime = (XorInt)(60 - (int)enemyResult.PlayingTime);
		for (int i = 0; i < m_vecSelfplayer.Length; i++)
		{
			m_vecSelfplayer[i].HideHpBar();
		}
		for (int i = 0; i < m_vecTargetplayer.Length; i++)
		{
			m_vecTargetplayer[i].HideHpBar();
		}
		// Survivors lose their AI controller and CharacterStatus component and are set to idle, so
		// they stop fighting during the ending.
		for (int i = 0; i < m_vecSelfplayer.Length; i++)
		{
			if (m_vecSelfplayer[i] != null && !m_vecSelfplayer[i].IsDead())
			{
				UnityEngine.Object.Destroy(m_vecSelfplayer[i].controller);
				m_vecSelfplayer[i].controller = null;
				CharacterStatus status = m_vecSelfplayer[i].GetComponent<CharacterStatus>();
				if (status != null)
				{
					UnityEngine.Object.Destroy(status);
				}
				m_vecSelfplayer[i].Idle();
			}
		}
		for (int i = 0; i < m_vecTargetplayer.Length; i++)
		{
			if (m_vecTargetplayer[i] != null && !m_vecTargetplayer[i].IsDead())
			{
				UnityEngine.Object.Destroy(m_vecTargetplayer[i].controller);
				m_vecTargetplayer[i].controller = null;
				CharacterStatus status = m_vecTargetplayer[i].GetComponent<CharacterStatus>();
				if (status != null)
				{
					UnityEngine.Object.Destroy(status);
				}
				m_vecTargetplayer[i].Idle();
			}
		}
		yield return new WaitForSeconds(0.5f);
		switch (reswin)
		{
		case 1:
			reswin = 2;
			Singleton<SoundManager>.I.Play(SoundManager.JINGLE.Missionfaild, false);
			SetupLogo(LogoType.Failed);
			break;
		case 2:
			reswin = 1;
			Singleton<SoundManager>.I.Play(SoundManager.JINGLE.Victory, false);
			SetupLogo(LogoType.Victory);
			break;
		case 3:
			reswin = 2;
			Singleton<SoundManager>.I.Play(SoundManager.JINGLE.Missionfaild, false);
			SetupLogo(LogoType.Failed);
			break;
		}
		// Waits at least one fixed step so the new logo's animation can start before IsPlayingLogo
		// is checked.
		yield return new WaitForFixedUpdate();
		while (IsPlayingLogo())
		{
			yield return new WaitForFixedUpdate();
		}
		// Only a victory gets the win pose: the first living team-0 unit plays its win motion and
		// a camera animation chosen by weapon type.
		if (reswin == 1)
		{
			bool finishshow = false;
			logo.m_cOnComplete = delegate
			{
				finishshow = true;
			};
			// Caps the victory scene at four seconds of Time.time, even if the logo never reports
			// completion.
			float show_time = Time.time;
			Player camera_cha = null;
			for (int k = 0; k < m_vecSelfplayer.Length; k++)
			{
				if (m_vecSelfplayer[k] != null && !m_vecSelfplayer[k].IsDead())
				{
					camera_cha = m_vecSelfplayer[k];
					break;
				}
			}
			if (camera_cha != null)
			{
				camera_cha.PlayMotionWin();
				string prefix = "CameraAnime/anm_";
				int weaponType = (int)camera_cha.EquipWeapon.type;
				// The weapon type is padded to four digits. For example, type 3 gives
				// "CameraAnime/anm_00030001_cam". If nothing loads from that path, no camera
				// animation is added, but the wait below still runs.
				string cameraAnimePath = prefix + weaponType.ToString("0000") + "0001_cam";
				UnityEngine.Object anmObj = Resources.Load(cameraAnimePath);
				if (anmObj != null)
				{
					CameraAnimePlayer cameraAnimePlayer = Singleton<CameraManager>.I.root3D.gameObject.AddComponent<CameraAnimePlayer>();
					GameObject anmInstance = UnityEngine.Object.Instantiate(anmObj) as GameObject;
					anmInstance.transform.parent = camera_cha.myTransform;
					cameraAnimePlayer.IsAutoDestroy = false;
					cameraAnimePlayer.Play(anmInstance);
				}
				while (!finishshow && Time.time - show_time <= 4f)
				{
					yield return new WaitForFixedUpdate();
				}
			}
		}
		CleanupLogo();
		// The in-game UI is destroyed and the result is sent only after the fade-out finishes.
		Singleton<TransitionManager>.I.FadeOut(0f, 1f, null, delegate
		{
			UnityEngine.Object.Destroy(uiPvpInGame.gameObject);
			uiPvpInGame = null;
			RequestPvpComplete(reswin);
		});
	}

	/// <summary>
	/// Reports the server-side outcome code (1 for a victory, 2 for a loss) with both teams'
	/// statistics. On success it applies the returned rewards and opens the result screen. On an
	/// error, the player can retry the same request or leave for the fatal scene.
	/// </summary>
	private void RequestPvpComplete(int win)
	{
		for (int i = 0; i < m_vecSelfplayer.Length; i++)
		{
			m_vecSelfplayer[i].HideHpBar();
		}
		for (int j = 0; j < m_vecTargetplayer.Length; j++)
		{
			m_vecTargetplayer[j].HideHpBar();
		}
		PvpCompleteSender pvpCompleteSender = new PvpCompleteSender();
		pvpCompleteSender.fight_user_id = Singleton<GlobalDataManager>.I.m_Player.opp_user_info.id;
		pvpCompleteSender.fight_user_rank = Singleton<GlobalDataManager>.I.m_Player.opp_user_info.pvp_rank;
		pvpCompleteSender.win = win;
		pvpCompleteSender.revenge = IsRevenge;
		pvpCompleteSender.selfParam = new PvpCompleteSender.Param(Singleton<PvpManager>.I.selfResult);
		pvpCompleteSender.enemyParam = new PvpCompleteSender.Param(Singleton<PvpManager>.I.enemyResult);
		pvpCompleteSender.globalBattleId = Singleton<GlobalDataManager>.I.m_CurrentPvpStart.globalBattleId;
		Singleton<NetworkManager>.I.Request(PvpCompleteModel.URL, pvpCompleteSender, delegate(PvpCompleteModel res)
		{
			if (res.Error == Error.None)
			{
				TransitionManager.TransitionInfo info = new TransitionManager.TransitionInfo
				{
					time = 1f
				};
				Singleton<TransitionManager>.I.ColorIn(info);
				Singleton<GlobalDataManager>.I.m_Player.status.money = res.result.current_money;
				Singleton<GlobalDataManager>.I.m_Player.status.soul = res.result.current_soul;
				Singleton<GlobalDataManager>.I.m_Player.status.arenaPoint = res.result.current_arena_point;
				Singleton<GlobalDataManager>.I.m_Player.stockCards = res.result.card_list;
				// Copies the affection values from the server into the matching stock card,
				// matched by ucId.
				foreach (QuestCompleteModel.UserCard item in res.result.user_card)
				{
					CardModel.Param param = Singleton<GlobalDataManager>.I.m_Player.stockCards.Find((CardModel.Param i) => i.ucId == item.after.ucId);
					param.love.value = item.after.love;
					param.lovePrev.value = item.after.lovePrev;
					param.loveNext.value = item.after.loveNext;
					param.loveLevel.value = item.after.loveLevel;
				}
				Singleton<GlobalDataManager>.I.m_Player.RefreshDecks();
				UI_PvpResult resultUi = (UnityEngine.Object.Instantiate(Resources.Load("Resources_CN/UI/Prefabs/UI_PvpResult")) as GameObject).GetComponent<UI_PvpResult>();
				// The result screen gets the rank from before the match; the new rank from the
				// server is stored only after this call.
				resultUi.Open(win == 1, Singleton<GlobalDataManager>.I.m_Player.info.pvp_rank, res.result);
				Singleton<GlobalDataManager>.I.m_Player.info.pvp_rank = res.result.pvp_user_status.pvp_rank;
				Singleton<GlobalDataManager>.I.m_CommonSaveData.m_NoticeParams.hasLeftPvpTimes = res.result.pvp_user_status.pvp_challenge_time > 0;
				// When fights have been bought, the challenge interval is cleared to 0; otherwise
				// the server's interval is used.
				if (res.result.pvp_user_status.pvp_buy_fight > 0)
				{
					Singleton<GlobalDataManager>.I.m_CommonSaveData.m_NoticeParams.pvpChallengeInterval = 0;
				}
				else
				{
					Singleton<GlobalDataManager>.I.m_CommonSaveData.m_NoticeParams.pvpChallengeInterval = res.result.pvp_user_status.pvp_interval;
				}
			}
			else
			{
				Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.YesNo, res.Error, delegate(Dialog.Result sel)
				{
					// Yes sends the same request again with the same outcome, which can repeat for
					// as long as errors continue.
					if (sel == Dialog.Result.Yes)
					{
						RequestPvpComplete(win);
					}
					else
					{
						SceneManager.ChangeOutGame(OutGameManager.Scene.Fatal);
					}
				});
			}
		});
	}

	/// <summary>
	/// Draws the remaining seconds as two digit sprites and returns false once time has run out.
	/// Before the UI exists or the match has started, it returns true without drawing. For example,
	/// 13 s left shows "battle_font_1" and "battle_font_3" in white; 9 s left shows "battle_font_0"
	/// and "battle_font_9" in red.
	/// </summary>
	private bool UpdateTime()
	{
		if (uiPvpInGame == null || m_fStartTime <= 0)
		{
			return true;
		}
		bool result = true;
		long restTime = TIME_OVER - (DateTime.Now.Ticks - m_fStartTime) / 10000000;
		if (restTime <= 0)
		{
			restTime = 0L;
			result = false;
		}
		int restSeconds = (int)restTime;
		int tens = restSeconds / 10;
		int ones = restSeconds % 10;
		uiPvpInGame.labelTime1.spriteName = "battle_font_" + tens;
		uiPvpInGame.labelTime2.spriteName = "battle_font_" + ones;
		uiPvpInGame.labelTime1.color = Color.white;
		uiPvpInGame.labelTime2.color = Color.white;
		if (restSeconds < 10)
		{
			uiPvpInGame.labelTime1.color = Color.red;
			uiPvpInGame.labelTime2.color = Color.red;
		}
		return result;
	}

	/// <summary>
	/// Moves the field camera to the given player only after the match has started, only if that
	/// player is alive, and only if it is one of team 0's units.
	/// </summary>
	public void UpdateCameraTarget(Player player)
	{
		if (PvpStart && !(player == null) && !player.IsDead())
		{
			if (fieldCamera == null)
			{
				return;
			}
			bool isSelf = false;
			for (int i = 0; i < m_vecSelfplayer.Length; i++)
			{
				if (m_vecSelfplayer[i] == player)
				{
					isSelf = true;
				}
			}
			if (isSelf)
			{
				fieldCamera.TargetCharacter = player;
			}
		}
	}

	/// <summary>
	/// When the camera's target has died, the camera moves to a living team-0 unit. The loop does
	/// not stop at the first match, so the last living unit in the array is chosen.
	/// </summary>
	private void UpdateCameraTarget()
	{
		if (m_vecSelfplayer == null)
		{
			return;
		}
		if (fieldCamera != null && fieldCamera.TargetCharacter != null)
		{
			Character character = fieldCamera.TargetCharacter as Character;
			if (character.IsDead())
			{
				for (int i = 0; i < m_vecSelfplayer.Length; i++)
				{
					if (m_vecSelfplayer[i] != null && !m_vecSelfplayer[i].IsDead())
					{
						fieldCamera.TargetCharacter = m_vecSelfplayer[i];
					}
				}
			}
		}
	}

	/// <summary>
	/// Replaces any current logo. The logo is parented to the UI camera and given the inverse of
	/// the UI root's scale so it shows at unit size; for example, a root scale of 0.0025 gives a
	/// logo scale of 400.
	/// </summary>
	private Logo SetupLogo(LogoType logoType)
	{
		CleanupLogo();
		GameObject logoObj = UnityEngine.Object.Instantiate(Resources.Load("Resources_CN/Logo/Prefabs/" + logoNames[(int)logoType])) as GameObject;
		logo = logoObj.GetComponent<Logo>();
		logo.transform.parent = Singleton<UIManager>.I.UICamera.transform;
		logo.transform.localPosition = Vector3.zero;
		logo.transform.localRotation = Quaternion.identity;
		logo.transform.localScale = Vector3.one * (1f / Singleton<UIManager>.I.UIRoot.transform.localScale.x);
		return logo;
	}

	/// <summary>
	/// Reports false when there is no logo or no animation, so ShowResult's wait loop ends
	/// immediately in those cases.
	/// </summary>
	private bool IsPlayingLogo()
	{
		if (logo != null && logo.targetAnimation != null)
		{
			return logo.targetAnimation.isPlaying;
		}
		return false;
	}

	private void CleanupLogo()
	{
		if (logo != null)
		{
			UnityEngine.Object.Destroy(logo.gameObject);
			logo = null;
		}
	}

	/// <summary>
	/// The second argument of each PreCacheObject call is the number of instances to pool for that
	/// prefab.
	/// </summary>
	private void PreCacheObjects()
	{
		GameObject imageNumber = Resources.Load("Common/Prefabs/ImageNumber") as GameObject;
		GameObject damageFont = Resources.Load("Common/Prefabs/DamageFont") as GameObject;
		GameObject characterHit = Resources.Load("Character/Prefabs/CharacterHit") as GameObject;
		GameObject guardFont = Resources.Load("Common/Prefabs/GuardFont") as GameObject;
		GameObject criticalFont = Resources.Load("Common/Prefabs/CriticalFont") as GameObject;
		Singleton<CachedObjectManager>.I.PreCacheObject(imageNumber, 30);
		Singleton<CachedObjectManager>.I.PreCacheObject(damageFont, 10);
		Singleton<CachedObjectManager>.I.PreCacheObject(characterHit, 10);
		Singleton<CachedObjectManager>.I.PreCacheObject(guardFont, 5);
		Singleton<CachedObjectManager>.I.PreCacheObject(criticalFont, 5);
	}

	private void PreCacheStageObject()
	{
		Singleton<CachedObjectManager>.I.PreCacheObject(Resources.Load("Item/Prefabs/coins") as GameObject, 30);
		Singleton<CachedObjectManager>.I.PreCacheObject(Resources.Load("Item/Prefabs/soul") as GameObject, 30);
		Singleton<CachedObjectManager>.I.PreCacheObject(Resources.Load("Item/Prefabs/cards") as GameObject, 30);
		Singleton<CachedObjectManager>.I.PreCacheObject(Resources.Load("Item/Prefabs/SphereSP") as GameObject, 30);
		Singleton<CachedObjectManager>.I.PreCacheObject(Resources.Load("Item/Prefabs/SphereHP") as GameObject, 30);
	}

	private void PreCacheCommonEffect()
	{
		Singleton<EffectManager>.I.PreCacheEffect(2, 10);
		Singleton<EffectManager>.I.PreCacheEffect(3, 10);
		Singleton<EffectManager>.I.PreCacheEffect(111, 5);
		Singleton<EffectManager>.I.PreCacheEffect(112, 10);
		Singleton<EffectManager>.I.PreCacheEffect(142, 10);
		Singleton<EffectManager>.I.PreCacheEffect(296, 10);
		Singleton<EffectManager>.I.PreCacheEffect(236, 1);
	}

	/// <summary>
	/// Precaches the action effects for the current match's start data; does nothing when that data
	/// is null.
	/// </summary>
	private IEnumerator PreCacheActionEffect()
	{
		PvpStartModel.Param res = Singleton<GlobalDataManager>.I.m_CurrentPvpStart;
		if (res != null)
		{
			yield return StartCoroutine(Singleton<EffectManager>.I.PrecacheActionEffects(res));
		}
	}

	/// <summary>
	/// The loading steps must run in this order. Stage data must be loaded before the map and
	/// placement objects, which read it. The three CSV tables and SetupLeaderSkill must be ready
	/// before units are spawned. Each deck's units are loaded before the field model callback pops
	/// them.
	/// </summary>
	private IEnumerator Start()
	{
		CreateManagers();
		// Cancels in-game quest generation and waits until the ResourceManager is no longer busy,
		// so the match's own loads do not overlap it.
		if (Singleton<ResourceManager>.I.IsInGameExec)
		{
			Singleton<ResourceManager>.I.CancelInGameGenerateQuest();
			while (Singleton<ResourceManager>.I.IsInGameExec)
			{
				yield return new WaitForEndOfFrame();
			}
		}
		Singleton<ResourceManager>.I.CancelInGameAssetPreload();
		bool isSuccess = false;
		bool isExec = true;
		// Waits for the asset bundle version check. The version update runs only if that check
		// succeeds; a failed check continues with the current versions.
		Singleton<NetworkManager>.I.Request(AssetBundleVersionModel.URL, delegate(AssetBundleVersionModel ret)
		{
			isSuccess = ret.Error == Error.None;
			isExec = false;
		}, string.Empty);
		while (isExec)
		{
			yield return new WaitForEndOfFrame();
		}
		if (isSuccess)
		{
			isExec = true;
			Singleton<GlobalDataManager>.I.UpdateAssetBundleVersionRequest(delegate
			{
				isExec = false;
			});
			while (isExec)
			{
				yield return new WaitForEndOfFrame();
			}
		}
		string stage_path = AssetModel.StageData.GetAssetPath(PVP_STAGE_ID);
		yield return StartCoroutine(Singleton<ResourceManager>.I.LoadAsync(stage_path, this));
		data = Singleton<ResourceManager>.I.Load(stage_path) as StageData;
		yield return StartCoroutine(SetupGlobalData());
		yield return StartCoroutine(Singleton<NetworkManager>.I.RequestAssetCoroutine("Data/PvpOpposite.csv", delegate(AssetModel ret)
		{
			TextAsset textAsset = ret.asset as TextAsset;
			PvpOppositeManager.Clear();
			PvpOppositeManager.Load(textAsset.text);
		}, false));
		yield return StartCoroutine(Singleton<NetworkManager>.I.RequestAssetCoroutine("Data/PvpCardProperty.csv", delegate(AssetModel ret)
		{
			TextAsset textAsset = ret.asset as TextAsset;
			PvpCardPropertyManager.Clear();
			PvpCardPropertyManager.Load(textAsset.text);
		}, false));
		yield return StartCoroutine(Singleton<NetworkManager>.I.RequestAssetCoroutine("Data/PvpStatusGainRate.csv", delegate(AssetModel ret)
		{
			TextAsset textAsset = ret.asset as TextAsset;
			PvpStatusGainRateManager.Clear();
			PvpStatusGainRateManager.Load(textAsset.text);
		}, false));
		SetupLeaderSkill();
		string mapPath = AssetModel.FieldTable.GetAssetPath(data.MapChipID);
		if (!Singleton<ResourceManager>.I.IsLoaded(mapPath))
		{
			yield return StartCoroutine(Singleton<ResourceManager>.I.LoadAsync(mapPath, this, delegate
			{
			}));
		}
		Singleton<CharacterManager>.I.Init();
		Singleton<StageManager>.I.Cleanup(true);
		if (!Singleton<EffectManager>.I.IsLoadedData())
		{
			yield return StartCoroutine(Singleton<EffectManager>.I.LoadDataAsync());
		}
		if (GAME_GLOBAL.OpenEffectPackage())
		{
			yield return StartCoroutine(PreLoadEffectForSD());
		}
		yield return StartCoroutine(Singleton<CharacterManager>.I.LoadUnitsForInGame(Singleton<GlobalDataManager>.I.m_Player.pvp_deck.HandUnits));
		yield return StartCoroutine(Singleton<CharacterManager>.I.LoadUnitsForInGame(Singleton<GlobalDataManager>.I.m_Player.opp_pvp_deck.HandUnits));
		if (Singleton<GlobalDataManager>.I.UseSplitBundle)
		{
			yield return StartCoroutine(Singleton<EffectManager>.I.LoadPvpEffectBundles(Singleton<GlobalDataManager>.I.m_CurrentPvpStart));
		}
		PreCacheStageObject();
		PreCacheCommonEffect();
		yield return null;
		yield return StartCoroutine(PreCacheActionEffect());
		yield return StartCoroutine(LoadAsyncActions());
		yield return null;
		Singleton<SoundManager>.I.PreCacheCommonSE();
		List<int> chips = StageManager.LoadStageMap(data.MapChipID);
		List<int> loadObjs = new List<int>();
		foreach (PlacementObject.SaveData placementObject in data.Objects)
		{
			// Takes the eight characters starting at index 4 of the object name as its numeric ID.
			// For example, characters "00001234" give 1234. Duplicate IDs are added once.
			int id = int.Parse(placementObject.name.Substring(4, 8));
			if (loadObjs.IndexOf(id) == -1)
			{
				loadObjs.Add(id);
			}
		}
		foreach (Door.SaveData door in data.Doors)
		{
			int id = int.Parse(door.name.Substring(4, 8));
			if (loadObjs.IndexOf(id) == -1)
			{
				loadObjs.Add(id);
			}
		}
		int count = 0;
		// Adds the index of every non-null entry in the first placement table. These indexes can
		// repeat IDs found above; LoadAsyncStagePlacementObject removes the repeats by path.
		foreach (GlobalDataManager.PlacementObjectData placementObjectData in Singleton<GlobalDataManager>.I.placementObjectDatas[0])
		{
			if (placementObjectData != null)
			{
				loadObjs.Add(count);
			}
			count++;
		}
		yield return StartCoroutine(LoadAsyncStagePlacementObject(loadObjs));
		List<int> loadChips = new List<int>();
		foreach (int chip in chips)
		{
			if (loadChips.IndexOf(chip) == -1)
			{
				loadChips.Add(chip);
			}
		}
		yield return StartCoroutine(LoadAsyncMapChipCommon(loadChips));
		yield return StartCoroutine(LoadAsyncMapChip(loadChips));
		Singleton<StageManager>.I.KeepChips(chips);
		// Everything that needs the field model runs in this callback. If the model is null,
		// nothing is spawned and the match never starts.
		Singleton<StageManager>.I.CreateFieldModelRequest(data.MapChipID, delegate
		{
			if (!(Singleton<StageManager>.I.FieldModel == null))
			{
				Singleton<StageManager>.I.FieldModel.SetupMaterials();
				Singleton<StageManager>.I.ApplyEnvironment(data);
				Singleton<GlobalDataManager>.I.GetStageEnvironment(data.StageCategory1, data.TimeZone1, data.Weather1);
				Singleton<StageManager>.I.PopObjects(data);
				Singleton<PathFindingManager>.I.SetupGridGraph(1, Singleton<StageManager>.I.FieldModel.mapChipXSize * 2 - 1, Singleton<StageManager>.I.FieldModel.mapChipZSize * 2 - 1, true, Singleton<StageManager>.I.FieldModel.AttributeTexture);
				Singleton<PathFindingManager>.I.Scan();
				Singleton<UIManager>.I.CommonUI.ShowHintWindow(true);
				TransitionManager.TransitionInfo info = new TransitionManager.TransitionInfo
				{
					time = 1f
				};
				Singleton<TransitionManager>.I.ColorIn(info);
				GameObject inGameUiObj = UnityEngine.Object.Instantiate(Resources.Load("Resources_CN/UI/Prefabs/UI_PvpInGame")) as GameObject;
				inGameUiObj.transform.parent = Singleton<UIManager>.I.UICamera.transform;
				inGameUiObj.transform.localPosition = Vector3.zero;
				inGameUiObj.transform.localScale = Vector3.one;
				uiPvpInGame = inGameUiObj.GetComponent<UI_PvpInGame>();
				uiPvpInGame.selfAnchor.uiCamera = Singleton<UIManager>.I.UICamera.camera;
				uiPvpInGame.targetAnchor.uiCamera = Singleton<UIManager>.I.UICamera.camera;
				uiPvpInGame.top.uiCamera = Singleton<UIManager>.I.UICamera.camera;
				uiPvpInGame.center.uiCamera = Singleton<UIManager>.I.UICamera.camera;
				PvpSelfLeaderPos pvpSelfLeaderPos = UnityEngine.Object.FindObjectOfType(typeof(PvpSelfLeaderPos)) as PvpSelfLeaderPos;
				PvpSelfPos1 pvpSelfPos = UnityEngine.Object.FindObjectOfType(typeof(PvpSelfPos1)) as PvpSelfPos1;
				PvpSelfPos2 pvpSelfPos2 = UnityEngine.Object.FindObjectOfType(typeof(PvpSelfPos2)) as PvpSelfPos2;
				PvpSelfPos3 pvpSelfPos3 = UnityEngine.Object.FindObjectOfType(typeof(PvpSelfPos3)) as PvpSelfPos3;
				PvpTargetLeaderPos pvpTargetLeaderPos = UnityEngine.Object.FindObjectOfType(typeof(PvpTargetLeaderPos)) as PvpTargetLeaderPos;
				PvpTargetPos1 pvpTargetPos = UnityEngine.Object.FindObjectOfType(typeof(PvpTargetPos1)) as PvpTargetPos1;
				PvpTargetPos2 pvpTargetPos2 = UnityEngine.Object.FindObjectOfType(typeof(PvpTargetPos2)) as PvpTargetPos2;
				PvpTargetPos3 pvpTargetPos3 = UnityEngine.Object.FindObjectOfType(typeof(PvpTargetPos3)) as PvpTargetPos3;
				// Spawn points found by marker type, with the leader first and three more slots.
				// Each deck's hand is indexed into these four-slot arrays, so a hand is expected
				// to hold no more than four units.
				Vector3[] selfPositions = new Vector3[4]
				{
					pvpSelfLeaderPos.transform.localPosition,
					pvpSelfPos.transform.localPosition,
					pvpSelfPos2.transform.localPosition,
					pvpSelfPos3.transform.localPosition
				};
				Vector3[] targetPositions = new Vector3[4]
				{
					pvpTargetLeaderPos.transform.localPosition,
					pvpTargetPos.transform.localPosition,
					pvpTargetPos2.transform.localPosition,
					pvpTargetPos3.transform.localPosition
				};
				m_vecSelfplayer = new Player[Singleton<GlobalDataManager>.I.m_Player.pvp_deck.HandUnits.Count];
				m_vecTargetplayer = new Player[Singleton<GlobalDataManager>.I.m_Player.opp_pvp_deck.HandUnits.Count];
				for (int i = 0; i < Singleton<GlobalDataManager>.I.m_Player.pvp_deck.HandUnits.Count; i++)
				{
					UnitModel.Param param = Singleton<GlobalDataManager>.I.m_Player.pvp_deck.HandUnits[i];
					// Team 0 faces -30° on the Player layer; the opponent below faces 90° on the
					// Monster layer as team 1.
					m_vecSelfplayer[i] = PopAIPlayer(param, selfPositions[i], Quaternion.Euler(0f, -30f, 0f), 0, "Player") as Player;
					PvpAIController pvpAIController = m_vecSelfplayer[i].gameObject.AddComponent<PvpAIController>();
					pvpAIController.SetupAIController(m_vecSelfplayer[i].EquipWeapon.type);
					GameObject selfIconObj = UnityEngine.Object.Instantiate(Resources.Load("Resources_CN/UI/Prefabs/UI_PvpInGamePlayer")) as GameObject;
					selfIconObj.transform.parent = uiPvpInGame.selfIconParent.transform;
					selfIconObj.transform.localPosition = Vector3.zero;
					selfIconObj.transform.localScale = Vector3.one;
					UI_PvpInGamePlayer selfIconUi = selfIconObj.GetComponent<UI_PvpInGamePlayer>();
					selfIconUi.AttachPlayer(m_vecSelfplayer[i]);
					SetupIcon(selfIconUi, param);
				}
				uiPvpInGame.selfIconParent.Reposition();
				for (int j = 0; j < Singleton<GlobalDataManager>.I.m_Player.opp_pvp_deck.HandUnits.Count; j++)
				{
					UnitModel.Param param2 = Singleton<GlobalDataManager>.I.m_Player.opp_pvp_deck.HandUnits[j];
					m_vecTargetplayer[j] = PopAIPlayer(param2, targetPositions[j], Quaternion.Euler(0f, 90f, 0f), 1, "Monster") as Player;
					PvpAIController pvpAIController2 = m_vecTargetplayer[j].gameObject.AddComponent<PvpAIController>();
					pvpAIController2.SetupAIController(m_vecTargetplayer[j].EquipWeapon.type);
					GameObject targetIconObj = UnityEngine.Object.Instantiate(Resources.Load("Resources_CN/UI/Prefabs/UI_PvpInGamePlayer")) as GameObject;
					targetIconObj.transform.parent = uiPvpInGame.targetIconParent.transform;
					targetIconObj.transform.localPosition = Vector3.zero;
					targetIconObj.transform.localScale = Vector3.one;
					UI_PvpInGamePlayer targetIconUi = targetIconObj.GetComponent<UI_PvpInGamePlayer>();
					targetIconUi.AttachPlayer(m_vecTargetplayer[j]);
					SetupIcon(targetIconUi, param2);
				}
				uiPvpInGame.targetIconParent.Reposition();
				// The camera starts on the leader, at the midpoint of the stage's distance range.
				// For example, a minimum of 8 and a maximum of 12 gives 10.
				Singleton<StageManager>.I.mainCamera.Init(m_vecSelfplayer[0], data.CameraDegH, data.CameraDegV, (data.CameraDistanceMin + data.CameraDistanceMax) * 0.5f, data.CameraDistanceMin, data.CameraDistanceMax, data.CameraOffset);
				Singleton<CameraManager>.I.outlineMinDistance = Singleton<StageManager>.I.mainCamera.minDistance;
				Singleton<CameraManager>.I.outlineMaxDistance = Singleton<StageManager>.I.mainCamera.maxDistance;
				Singleton<CameraManager>.I.outlineMinDistanceSize = data.OutLineSizeMin;
				Singleton<CameraManager>.I.outlineMaxDistanceSize = data.OutLineSizeMax;
				Singleton<StageManager>.I.baseObliqueness = data.Obliqueness;
				Singleton<StageManager>.I.mainCamera.obliqueness = Singleton<StageManager>.I.baseObliqueness;
				fieldCamera.endPolar = new Polar(new Vector3(-12f, 12f, 7.3f));
				fieldCamera.ForcedPolar(fieldCamera.GetHighPolar(), 3f);
				fieldCamera.lookMode = FieldCamera.LookMode.PolarCenter;
				fieldCamera.ForcedLookTarget = null;
				StartCoroutine(WaitToStartPvp());
			}
		});
	}

	/// <summary>
	/// A three-second establishing shot from the forced polar set in Start, then the start logo for
	/// two seconds. Only after that are the HP bars shown, the clock started and PvpStart set, so
	/// neither a time-out nor a wipe-out can be decided during the intro.
	/// </summary>
	private IEnumerator WaitToStartPvp()
	{
		Singleton<SoundManager>.I.Play(SoundManager.BGM.Stg_Castle_D, true);
		yield return new WaitForSeconds(3f);
		fieldCamera.endPolar = fieldCamera.GetHighPolar();
		fieldCamera.lookMode = FieldCamera.LookMode.PolarCenter;
		fieldCamera.TargetCharacter = m_vecSelfplayer[0];
		fieldCamera.ForcedLookTarget = null;
		GameObject startObj = UnityEngine.Object.Instantiate(Resources.Load("Resources_CN/Logo/Prefabs/logo_Pvp_start")) as GameObject;
		startObj.transform.parent = base.transform;
		startObj.transform.localPosition = new Vector3(0f, 0.14f, 0f);
		startObj.transform.localScale = Vector3.one;
		yield return new WaitForSeconds(2f);
		UnityEngine.Object.Destroy(startObj);
		for (int i = 0; i < m_vecSelfplayer.Length; i++)
		{
			m_vecSelfplayer[i].ShowHPBar();
		}
		for (int j = 0; j < m_vecTargetplayer.Length; j++)
		{
			m_vecTargetplayer[j].ShowHPBar();
		}
		m_fStartTime = DateTime.Now.Ticks;
		PvpStart = true;
		Singleton<StageManager>.I.StateContext.SetState(new StageManagerStatePlaying(Singleton<StageManager>.I));
		fieldCamera.ReturnPolarFromForced();
	}

	/// <summary>
	/// Fills a unit's HUD icon from its card: image, mask, background by card weapon type,
	/// evolution and rarity. The icon bases use the equipped weapon's type instead.
	/// </summary>
	private void SetupIcon(UI_PvpInGamePlayer ui, UnitModel.Param unit)
	{
		Texture2D icon = Singleton<ResourceManager>.I.Load(unit.Card.GetImagePath(CardModel.Param.ImageKind.Icon)) as Texture2D;
		Texture2D mask = Singleton<ResourceManager>.I.Load(unit.Card.GetIconMaskPath()) as Texture2D;
		int evol = (int)unit.Card.evolveStep;
		int rare = unit.Card.rarity;
		Refer.WeaponType type = unit.Card.WeaponType;
		ui.icon.Setup(icon, mask, unit.Card.cId);
		ui.icon.SetBG(type);
		ui.icon.SetEvol(evol);
		ui.icon.SetRare(rare);
		Refer.WeaponType type2 = unit.Weapon.WeaponType;
		ui.SetIconBases(type2);
	}

	/// <summary>
	/// Turns placement indexes into prefab paths, removes repeated paths, and loads them all in one
	/// batch.
	/// </summary>
	private IEnumerator LoadAsyncStagePlacementObject(List<int> placementIndexs)
	{
		List<string> paths = new List<string>();
		foreach (int id in placementIndexs)
		{
			string path = AssetModel.PlacementObject.GetPrefabAssetPath(id);
			if (!paths.Contains(path))
			{
				paths.Add(path);
			}
		}
		yield return StartCoroutine(Singleton<ResourceManager>.I.LoadAsync(paths, this));
	}

	// The actions of the match's attacks, as the quest loads its own.
	private IEnumerator LoadAsyncActions()
	{
		List<string> paths = new List<string>();
		foreach (AttackTable.Data attack in AttackTable.Datas.Values)
		{
			// Attacks with no action ID are skipped, and each action path is loaded only once.
			string path = "Action/" + attack.actionId + ".asset";
			if (!string.IsNullOrEmpty(attack.actionId) && !paths.Contains(path))
			{
				paths.Add(path);
			}
		}
		yield return StartCoroutine(Singleton<ResourceManager>.I.LoadAsync(paths, this));
	}

	/// <summary>
	/// Runs only when asset bundles are in use. Chips are grouped by index / 10000, and one common
	/// bundle per group is loaded and fully expanded before shaders are warmed up. For example,
	/// chips 10003, 10027 and 20001 load the common bundles for groups 1 and 2.
	/// </summary>
	private IEnumerator LoadAsyncMapChipCommon(List<int> mapChipIndexes)
	{
		if (!NetworkManager.UseAssetBundle)
		{
			yield break;
		}
		Dictionary<int, int> indexes = new Dictionary<int, int>();
		int commonValue = 10000;
		foreach (int mapChipIndex in mapChipIndexes)
		{
			int index = mapChipIndex / commonValue;
			indexes[index] = index;
		}
		List<string> paths = new List<string>();
		foreach (KeyValuePair<int, int> entry in indexes)
		{
			string p = AssetModel.MapChip.GetCommonAssetName(entry.Value);
			if (!paths.Contains(p))
			{
				paths.Add(p);
			}
		}
		yield return StartCoroutine(Singleton<ResourceManager>.I.LoadAsync(paths, this, null, false));
		foreach (string path in paths)
		{
			AssetModel asset = Singleton<ResourceManager>.I.GetAssetModel(path);
			if (asset.assetBundle != null)
			{
				asset.assetBundle.LoadAll();
			}
		}
		Shader.WarmupAllShaders();
	}

	/// <summary>
	/// Loads four assets per chip: the prefab, the attribute texture, the minimap texture and the
	/// minimap line texture. Repeated paths are removed.
	/// </summary>
	private IEnumerator LoadAsyncMapChip(List<int> mapchipIndexs)
	{
		List<string> paths = new List<string>();
		foreach (int mapchipIndex in mapchipIndexs)
		{
			string path = AssetModel.MapChip.GetPrefabAssetPath(mapchipIndex);
			if (!paths.Contains(path))
			{
				paths.Add(path);
			}
			path = AssetModel.MapChip.GetAttributeTextureAssetPath(mapchipIndex);
			if (!paths.Contains(path))
			{
				paths.Add(path);
			}
			path = AssetModel.MapChip.GetMiniMapTextureAssetPath(mapchipIndex);
			if (!paths.Contains(path))
			{
				paths.Add(path);
			}
			path = AssetModel.MapChip.GetMiniMapLineTextureAssetPath(mapchipIndex);
			if (!paths.Contains(path))
			{
				paths.Add(path);
			}
		}
		yield return StartCoroutine(Singleton<ResourceManager>.I.LoadAsync(paths, this));
	}

	/// <summary>
	/// Creates a unit from a deck entry and gives it a team and a layer. Every unit gets the object
	/// name "Player" whatever its team. A 100-unit, 360° sensor gives it detection all around. Its
	/// action-skill effects are preloaded before it goes idle.
	/// </summary>
	public Character PopAIPlayer(UnitModel.Param unit, Vector3 popPosition, Quaternion popRotation, int teamid, string layername)
	{
		Player player = Singleton<CharacterManager>.I.CreatePlayer(unit.Card.modelId, popPosition, popRotation, CardModel.Param.JobStyleScene.InGame);
		player.TeamID = teamid;
		player.myTransform.parent = fieldRoot.transform;
		player.gameObject.name = "Player";
		player.gameObject.layer = LayerMask.NameToLayer(layername);
		player.SetupParameterFromUnitModel(unit);
		player.SetupHpBar();
		player.SensorArea.radius = 100f;
		player.SensorArea.degree = 360f;
		if (unit != null && unit.Card != null)
		{
			player.motionType = (int)unit.Card.motionType;
		}
		Singleton<CharacterManager>.I.AttachPlayerAnimationInGame(player, player.ComboNum);
		PriorLoadActionSkill(player);
		player.PlayMotionIdle();
		return player;
	}

	/// <summary>
	/// Checks the four skill slots and preloads only skills that exist in the table and pass
	/// HasSkillSp.
	/// </summary>
	private void PriorLoadActionSkill(Player p)
	{
		if (p == null)
		{
			return;
		}
		for (int i = 0; i < 4; i++)
		{
			int slotActionSkillId = p.GetSlotActionSkillId(i);
			if (slotActionSkillId >= 0 && ActionSkillTable.Datas.ContainsKey(slotActionSkillId) && p.HasSkillSp(slotActionSkillId))
			{
				PriorLoadActionSkill(slotActionSkillId);
			}
		}
	}

	/// <summary>
	/// Follows skill → attacks → action objects → events, and preloads each event effect with a
	/// non-negative ID. Missing attacks and actions that fail to load are skipped.
	/// </summary>
	private void PriorLoadActionSkill(int id)
	{
		if (!ActionSkillTable.Datas.ContainsKey(id))
		{
			return;
		}
		ActionSkillTable.Data skillData = ActionSkillTable.Datas[id];
		foreach (int key in skillData.attackIds)
		{
			if (!AttackTable.Datas.ContainsKey(key))
			{
				continue;
			}
			UnityEngine.Object obj = Singleton<CharacterManager>.I.LoadAction(AttackTable.Datas[key].actionId);
			if (obj == null)
			{
				continue;
			}
			ActionObjectTable actionObjectTable = (ActionObjectTable)obj;
			foreach (ActionObject actionObject in actionObjectTable.actionObjects)
			{
				foreach (ActionObject.Event actionEvent in actionObject.events)
				{
					if (actionEvent.effect != null && actionEvent.effect.id >= 0)
					{
						Singleton<EffectManager>.I.PriorLoad(actionEvent.effect.id);
					}
				}
			}
		}
	}

	/// <summary>
	/// Returns false if the generated quest has no action skills or no attacks. When only the
	/// attacks are missing, ActionSkillTable has already been set up by the time it returns.
	/// </summary>
	private bool SetupTables()
	{
		if (Singleton<GlobalDataManager>.I.m_CurrentGeneratedQuest.actionSkills == null)
		{
			return false;
		}
		ActionSkillTable.Setup(Singleton<GlobalDataManager>.I.m_CurrentGeneratedQuest);
		if (Singleton<GlobalDataManager>.I.m_CurrentGeneratedQuest.attacks == null)
		{
			return false;
		}
		AttackTable.Setup(Singleton<GlobalDataManager>.I.m_CurrentGeneratedQuest);
		return true;
	}

	/// <summary>
	/// Clears the stored placement, projectile and environment data before reloading it, so data
	/// from an earlier scene is not kept.
	/// </summary>
	private IEnumerator SetupGlobalData()
	{
		Singleton<GlobalDataManager>.I.placementObjectDatas = null;
		Singleton<GlobalDataManager>.I.projectileWeapons.Clear();
		Singleton<GlobalDataManager>.I.stageEnvironments.Clear();
		yield return StartCoroutine(Singleton<GlobalDataManager>.I.LoadPlacementObjectData(null));
		yield return StartCoroutine(Singleton<GlobalDataManager>.I.LoadProjectileWeaponData(null));
		yield return StartCoroutine(Singleton<GlobalDataManager>.I.LoadStageEnvironmentData(null));
		yield return StartCoroutine(Singleton<GlobalDataManager>.I.LoadRaceKillerMaster());
	}

	/// <summary>
	/// Both leader-skill objects are always created. A skill is set up only when its ID is not -1.
	/// The opponent's skill comes from the card of the first unit in its hand.
	/// </summary>
	private void SetupLeaderSkill()
	{
		m_cSelfLeaderSkill = new InGameLeaderSkill();
		m_cTargetLeaderSkill = new InGameLeaderSkill();
		if (Singleton<GlobalDataManager>.I.m_Player.pvp_extra_info.leadercard.lsId != -1)
		{
			m_cSelfLeaderSkill.SetupMyLeaderSkill(new LeaderSkill(Singleton<GlobalDataManager>.I.m_Player.pvp_extra_info.leadercard.lsId, Singleton<GlobalDataManager>.I.m_Player.pvp_extra_info.leadercard.lsName, Singleton<GlobalDataManager>.I.m_Player.pvp_extra_info.leadercard.lsDesc, Singleton<GlobalDataManager>.I.m_Player.pvp_extra_info.leadercard.lsNum1, Singleton<GlobalDataManager>.I.m_Player.pvp_extra_info.leadercard.lsNum2, Singleton<GlobalDataManager>.I.m_Player.pvp_extra_info.leadercard.lsNum3, Singleton<GlobalDataManager>.I.m_Player.pvp_extra_info.leadercard.lsNum4));
		}
		CardModel.Param param = Singleton<GlobalDataManager>.I.m_Player.opp_pvp_deck.HandUnits[0].Card;
		if ((int)param.lsId != -1)
		{
			m_cTargetLeaderSkill.SetupMyLeaderSkill(new LeaderSkill((int)param.lsId, param.name, param.desc, (int)param.lsNum1, (int)param.lsNum2, (int)param.lsNum3, (int)param.lsNum4));
		}
	}

	/// <summary>
	/// UI is created before the camera manager because CreateCameraManager reads the UIManager's
	/// camera. The transition is created early so the screen stays covered while loading.
	/// </summary>
	private void CreateManagers()
	{
		CreateCharaIconManager();
		CreateUIManager();
		CreateCameraManager();
		CreateTransitionManager();
		CreatePathFindingManager();
		CreateCharacterManager();
		CreateStageManager();
	}

	private void CreateUIManager()
	{
		uiManagerObj = UnityEngine.Object.Instantiate(Resources.Load("Common/Prefabs/UIManager")) as GameObject;
		uiManagerObj.transform.parent = base.gameObject.transform;
		uiManagerObj.name = "UIManager";
	}

	private void CreatePathFindingManager()
	{
		pathFindingManagerObj = UnityEngine.Object.Instantiate(Resources.Load("Common/Prefabs/PathFindingManager")) as GameObject;
		pathFindingManagerObj.transform.parent = base.gameObject.transform;
		pathFindingManagerObj.name = "PathFindingManager";
	}

	private void CreateCameraManager()
	{
		cameraManagerObj = UnityEngine.Object.Instantiate(Resources.Load("Common/Prefabs/CameraManager")) as GameObject;
		cameraManagerObj.transform.parent = base.gameObject.transform;
		cameraManagerObj.GetComponent<CameraManager>().root3D = fieldCamera.camera;
		cameraManagerObj.GetComponent<CameraManager>().root2D = uiManagerObj.GetComponent<UIManager>().UICamera.camera;
		cameraManagerObj.name = "CameraManager";
	}

	private void CreateCharacterManager()
	{
		characterManagerObj = UnityEngine.Object.Instantiate(Resources.Load("Common/Prefabs/CharacterManager")) as GameObject;
		characterManagerObj.transform.parent = base.gameObject.transform;
		characterManagerObj.name = "CharacterManager";
	}

	private void CreateCharaIconManager()
	{
		charaIconManagerObj = UnityEngine.Object.Instantiate(Resources.Load("Common/Prefabs/CharaIconManager")) as GameObject;
		charaIconManagerObj.transform.parent = base.gameObject.transform;
		charaIconManagerObj.name = "CharaIconManager";
	}

	private void CreateStageManager()
	{
		stageManagerObj = UnityEngine.Object.Instantiate(Resources.Load("Common/Prefabs/StageManager")) as GameObject;
		stageManagerObj.transform.parent = base.gameObject.transform;
		stageManagerObj.GetComponent<StageManager>().fieldRoot = fieldRoot;
		stageManagerObj.GetComponent<StageManager>().mainCamera = fieldCamera;
		stageManagerObj.name = "StageManager";
	}

	private void CreateTransitionManager()
	{
		transitionManagerObj = UnityEngine.Object.Instantiate(Resources.Load("Common/Prefabs/TransitionManager")) as GameObject;
		transitionManagerObj.transform.parent = base.gameObject.transform;
		transitionManagerObj.name = "TransitionManager";
		TransitionManager.TransitionInfo info = new TransitionManager.TransitionInfo
		{
			time = 0f,
			isShowHint = true
		};
		// Covers the screen at once, with zero time and the hint shown; the field model callback
		// in Start colours it back in.
		transitionManagerObj.GetComponent<TransitionManager>().ColorOut(info);
	}

	private void ClearAllTable()
	{
		ActionSkillTable.Datas.Clear();
		AttackTable.Datas.Clear();
		MonsterTable.Datas.Clear();
	}

	private void AllTableLoad()
	{
		ActionSkillTable.Load("Table/ActionSkill");
		AttackTable.Load("Table/Attack");
		AttackTable.LoadPvpAdjustData("Data/PvpAttackAdjust");
		MonsterTable.Load("Table/Monster");
	}

	/// <summary>
	/// Only team-0 characters get the flag; calls for other teams do nothing.
	/// </summary>
	public void SetupCameraSkill(Character chara)
	{
		if (chara.TeamID == 0)
		{
			if (mapCameraSkill.ContainsKey(chara))
			{
				mapCameraSkill[chara] = true;
			}
			else
			{
				mapCameraSkill.Add(chara, true);
			}
		}
	}

	public void ClearCameraSkill(Character chara)
	{
		if (chara.TeamID == 0)
		{
			if (mapCameraSkill.ContainsKey(chara))
			{
				mapCameraSkill[chara] = false;
			}
			else
			{
				mapCameraSkill.Add(chara, false);
			}
		}
	}

	/// <summary>
	/// Plays only when the character's flag is set and more than two seconds have passed since the
	/// last skill camera, and then clears the flag. For example, with the last camera at 10.0 s, a
	/// call at 11.5 s is skipped and the flag stays set; a call at 12.1 s plays.
	/// </summary>
	public void PlayCameraSkill(Character chara)
	{
		if (chara.TeamID == 0 && mapCameraSkill.ContainsKey(chara) && mapCameraSkill[chara] && Time.time - m_fSkillCameraTime > 2f)
		{
			mapCameraSkill[chara] = false;
			m_fSkillCameraTime = Time.time;
			skillCamera(chara);
		}
	}

	private void skillCamera(Character chara)
	{
		FieldCamera fc = Singleton<CameraManager>.I.root3D.GetComponent<FieldCamera>();
		fc.TargetCharacter = chara;
		Quaternion rotation = chara.transform.rotation;
		float y = rotation.eulerAngles.y;
		if (chara.TargetObject != null)
		{
			Vector3 direction = chara.TargetObject.transform.position - chara.transform.position;
			// 57.29578 converts radians to degrees. The yaw then turns a further 90° toward the
			// side of the screen where the target is; LerpAngle with t = 1 returns the end angle y
			// ± 90 exactly.
			y = Mathf.Atan2(direction.y, 0f - direction.x) * 57.29578f;
			Camera root3D = Singleton<CameraManager>.I.root3D;
			Vector3 targetScreenPos = root3D.WorldToScreenPoint(chara.TargetObject.transform.position);
			Vector3 selfScreenPos = root3D.WorldToScreenPoint(chara.transform.position);
			if (targetScreenPos.x > selfScreenPos.x)
			{
				y = Mathf.LerpAngle(y, y + 90f, 1f);
			}
			else
			{
				y = Mathf.LerpAngle(y, y - 90f, 1f);
			}
		}
		// A close, steep shot with shake and sliding off and time slowed to 0.2; EndSkillCamera
		// undoes all of this after its wait.
		fc.ForcedPolar(new Polar(3f, 70f, y), 0.2f);
		fc.lookMode = FieldCamera.LookMode.PolarCenter;
		fc.isIgnoreShake = true;
		fc.IsSlideValid = false;
		Singleton<TimeManager>.I.SetTimeScale(0.2f);
		Singleton<CameraManager>.I.StartCoroutine(EndSkillCamera(0));
	}

	private IEnumerator EndSkillCamera(int actionSkillId)
	{
		yield return new WaitForSeconds(0.3f);
		Singleton<TimeManager>.I.SetTimeScale(1f);
		FieldCamera fc = Singleton<CameraManager>.I.root3D.GetComponent<FieldCamera>();
		fc.ReturnPolarFromForced(0.5f);
		fc.IsSlideValid = true;
		fc.isIgnoreShake = false;
	}

	/// <summary>
	/// Only players get the close-up, and only when the camera is not already forced. The angle
	/// comes from the offset between the camera target and the player on the x-z plane. The camera
	/// looks at the player with time slowed, and EndClearCamera restores it.
	/// </summary>
	public void ClearCamera(Character chara)
	{
		if (chara == null)
		{
			return;
		}
		Player player = chara as Player;
		if (player == null)
		{
			return;
		}
		FieldCamera fc = Singleton<CameraManager>.I.root3D.GetComponent<FieldCamera>();
		if (!fc.IsForced)
		{
			fc.isIgnoreShake = true;
			Singleton<TimeManager>.I.SetTimeScale(0.2f);
			Vector3 direction = fieldCamera.TargetCharacter.transform.position - player.myTransform.position;
			float angle = 57.29578f * (0f - Mathf.Atan2(direction.z, 0f - direction.x));
			FieldCamera forcedCamera = Singleton<CameraManager>.I.root3D.GetComponent<FieldCamera>();
			forcedCamera.ForcedPolar(new Polar(3f, 70f, angle + 90f), 0.5f);
			forcedCamera.lookMode = FieldCamera.LookMode.LookTarget;
			forcedCamera.ForcedLookTarget = player;
			Singleton<CameraManager>.I.StartCoroutine(EndClearCamera());
		}
	}

	private IEnumerator EndClearCamera()
	{
		yield return new WaitForSeconds(0.5f);
		Singleton<TimeManager>.I.SetTimeScale(1f);
		FieldCamera fc = Singleton<CameraManager>.I.root3D.GetComponent<FieldCamera>();
		fc.ReturnPolarFromForced(0.5f);
		fc.lookMode = FieldCamera.LookMode.PolarCenter;
		fc.ForcedLookTarget = null;
		fc.isIgnoreShake = false;
	}

	/// <summary>
	/// Runs only when asset bundles are in use. Gathers effect IDs from every attack's action
	/// events, the burst effects of the projectile weapons, the stage's space effect and the common
	/// in-game list, with repeats included. It waits for the preload callback, then three more
	/// frames, and then forces a garbage collection.
	/// </summary>
	private IEnumerator PreLoadEffectForSD()
	{
		if (!NetworkManager.UseAssetBundle)
		{
			yield break;
		}
		List<int> effectIds = new List<int>();
		foreach (KeyValuePair<int, AttackTable.Data> pair in AttackTable.Datas)
		{
			ActionObjectTable aot = (ActionObjectTable)Singleton<CharacterManager>.I.LoadAction(pair.Value.actionId);
			if (aot != null)
			{
				foreach (ActionObject actionObject in aot.ActionObjects)
				{
					foreach (ActionObject.Event actionEvent in actionObject.events)
					{
						effectIds.Add(actionEvent.effect.id);
					}
				}
			}
		}
		foreach (GlobalDataManager.ProjectileWeapon weapon in Singleton<GlobalDataManager>.I.projectileWeapons)
		{
			effectIds.Add(weapon.burstEffectId);
		}
		GlobalDataManager.StageEnvironment environment = StageManager.GetEnvironment(data);
		effectIds.Add(environment.spaceEffectId);
		EffectManager.PriorEffectTable priorEffectTable = new EffectManager.PriorEffectTable();
		for (int i = 0; i < priorEffectTable.ef_InGame.Length; i++)
		{
			effectIds.Add(priorEffectTable.ef_InGame[i]);
		}
		bool isExec = true;
		Singleton<EffectManager>.I.PreLoadEffectForNeed(effectIds, delegate
		{
			isExec = false;
		});
		while (isExec)
		{
			yield return new WaitForEndOfFrame();
		}
		yield return new WaitForEndOfFrame();
		yield return new WaitForEndOfFrame();
		yield return new WaitForEndOfFrame();
		Util.GCCollect();
	}

	/// <summary>
	/// The mark follows the given transform and is placed under the in-game UI's panel, so it needs
	/// uiPvpInGame to exist.
	/// </summary>
	public void RequestJustTouchMark(Transform t)
	{
		GameObject markObj = UnityEngine.Object.Instantiate(Resources.Load("MiniMap/JustTouchIcon")) as GameObject;
		markObj.GetComponent<JustTouchIcon>().parent = t;
		markObj.transform.parent = uiPvpInGame.planelParent.transform;
	}
}
