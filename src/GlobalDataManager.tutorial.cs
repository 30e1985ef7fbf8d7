/*
 * Answers, from one stored tutorial step number, which game features and tutorial prompts apply to
 * the player. CurrentStep filters the stored step by the current area, which it reads from the
 * GlobalDataManager singleton. The checks are built on IsTutorial, so outside the tutorial the
 * IsEnable* gates pass and the Is*Tutorial checks fail. Steps are compared as integers, so aliases
 * that share a value behave the same, and the numbers decide ranges, not the order in which the
 * enum declares them. Several checks also read save-data flags, such as whom the player has met or
 * which talks were seen, to split one step into a before half and an after half.
 */
using UnityEngine;
using SERVER;

[System.Serializable]
public class Tutorual
{
	/// <summary>
	/// While true, the two extra-menu prompt checks return false, and IsExtraMenuDone returns true
	/// during the tutorial.
	/// </summary>
	public bool EXTRA_MENU_DONE = false;
	/// <summary>
	/// Raw stored step, starting at NotTutorial (-1); as a public field of a [System.Serializable]
	/// class, this field, not the step property, is what serialization stores.
	/// </summary>
	public int _step = (int)Step.NotTutorial;
	public int step{
		get{
			return _step;
		}
		set{
			_step = value;
		}
	}

	/// <summary>
	/// Several names share one value: QuestSelect, OpenQuestPage, HelperSelect, Quest2nd and
	/// NeedSave all equal LocationSelect (30). They are indistinguishable at run time, and a switch
	/// can list only one of them. The values are not in declaration order: World (220) sits below
	/// Quest7th–Quest11th (221–225) and TownBuildEnd (226), so range checks treat those
	/// later-declared steps as past World.
	/// </summary>
	public enum Step
	{
		// 初回起動
		CreateUser					= 0,

		QuestDream					= 10,
		Quest1st					= 10,


		UpdateUserName				= 20,

		LocationSelect				= 30,
		
		QuestSelect					= LocationSelect,
		OpenQuestPage				= QuestSelect,
		HelperSelect				= LocationSelect,
		Quest2nd					= LocationSelect,	// ＆チームメイントーク

		NeedSave					= LocationSelect,	//ここで進行を保存

		//アイリスからの強化講座(魂の碑Tutorial)
		UnitEnhance					= 80,

		Quest3rd					= 100,	// 正拳突き３連発

		Quest4th					= 120,	//最初のクエスト(バロンの大穴)
		GachaWeapon					= 120,

		WeaponEquip					= 130,	//武器の魂の碑
		WeaponEnhance				= 140,	//武器の強化

		Quest5th					= 150,	//最初のクエスト(バロンの大穴)x2
		GachaChara					= 155,
		DeckEdit					= 160,	//デッキ編成

		//タウン
		Portal						= 165,
		DeckSelect					= Portal,	

		//再臨
		AirisFirstMeet				= 170,	//アイリスと4人目のSilvaTalk
		Quest6th					= AirisFirstMeet,	//海賊拠点バオ・クーロンを抑えに行け
		
		Town						= 190,
		TownBuildStart				= 200,
		TownBuildWait				= 210,	// <--- !!!スカしてね!!!
		TownBuildEnd				= 226,


		//ファン拳を追え
		Quest7th					= 221,	// クエスト開放

		Quest8th					= 222,	// 反撃
		Quest9th					= 223,	// 追撃

		Quest10th					= 224,	// 追撃
		Quest11th					= 225,	// 猛追

		World						= 220,			// ワールド


		//機能解放|ExtraMenu|Event

		EXTRA_MENU			= 227,
		EXTRA_MENU_OPENED	= 228,


		Complete = 999,

		NotTutorial = -1,
		


	}


	public Step CurrentStep
	{
		get
		{
			// Area 1 or lower uses the stored step as it is. Area 2 keeps it only at 227 or 228
			// (EXTRA_MENU, EXTRA_MENU_OPENED), and anywhere else the result is NotTutorial. E.g. a
			// stored 165 in area 2 yields -1, so IsTutorial is false there and every gate of the
			// form !IsTutorial() || … opens.
			var chapter_step = Singleton<GlobalDataManager>.I.m_CurrentArea.areaId <= 1 ? step :
								Singleton<GlobalDataManager>.I.m_CurrentArea.areaId == 2 && (227 <= step && step <= 228) ? step :
								(int)Step.NotTutorial;
			return (Step)chapter_step;
		}
	}

	public bool IsEnableQuest()
	{
		return true;
	}

	public bool IsEnableTown()
	{
		// At Town (190) itself the town opens only once the save data reports IsLeaveKyle; any
		// later step opens it outright.
		return !IsTutorial() || CurrentStep > Step.Town || ( CurrentStep == Step.Town && Singleton<GlobalDataManager>.I.m_CommonSaveData.read.IsLeaveKyle());
	}

	public bool IsEnableInn()
	{
		// At UnitEnhance (80) the inn opens only after meeting Rune, the same split IsInnTutorial
		// uses for that step.
		return ! IsTutorial() || CurrentStep > Step.UnitEnhance || (CurrentStep == Step.UnitEnhance && Singleton<GlobalDataManager>.I.m_CommonSaveData.read.IsMetRune());
	}

	public bool IsEnablePortal()
	{
	
		return !IsTutorial() || ! (CurrentStep < Step.Portal);
	}

	public bool IsEnableGacha()
	{
		// GachaWeapon shares 120 with Quest4th, so at that step the gacha opens only after meeting
		// Baron, matching IsGachaWeaponTutorial.
		return !IsTutorial() || CurrentStep > Step.GachaWeapon || (CurrentStep == Step.GachaWeapon && Singleton<GlobalDataManager>.I.m_CommonSaveData.read.IsMetBaron());
	}
	public bool IsEnableShop()
	{
		return true;
	}
	public bool IsEnableWorld()
	{
		// Because World is 220, steps 221–228 also count as having reached it.
		return ! IsTutorial() || ! (CurrentStep < Step.World);
	}

	/// <summary>
	/// Because &amp;&amp; binds tighter than ||, this is always true outside the tutorial; inside
	/// it, quest generation is blocked while any of the five listed tutorial phases is active.
	/// </summary>
	public bool IsEnableQuestGenerate()
	{
		//デッキ編成Tutorial(かつアイリス出会い前)|ギルド邂逅前|ビルド開始前|ビルド待ち！ガチャTutorial基礎編|ソウルボードTutorial
		return ! IsTutorial() || !IsDeckEditTutorial() && !IsTownBuildStartTutorial() && !IsTownBuildWaitTutorial() && !IsGachaTutorial() && !IsSoulBoardTutorial();
	}

	public bool IsEnableInnDeckEdit()
	{
		//デッキ編成Tutorial(かつアイリス出会い前)
		return ! IsTutorial() || ! (CurrentStep < Tutorual.Step.DeckEdit);
	}

	public bool IsEnableInnLeaderChange()
	{
		return ! IsTutorial() || CurrentStep > Tutorual.Step.WeaponEnhance;
	}

	public bool IsEnableInnUnitEnhance()
	{
		
		return ! IsTutorial() || CurrentStep > Tutorual.Step.UnitEnhance || ( CurrentStep == Tutorual.Step.UnitEnhance && Singleton<GlobalDataManager>.I.m_CommonSaveData.read.IsMetRune() );
	}

	public bool IsEnableInnCardTrade()
	{
		// Both parts must hold: even outside the tutorial, card trade also needs the player's
		// IsEnableCardTrade flag.
		return ( ! IsTutorial() || CurrentStep >= Tutorual.Step.Portal )  && Singleton<GlobalDataManager>.I.m_Player.IsEnableCardTrade;
	}

	public bool IsEnableSellRune()
	{
		return ! IsTutorial() || CurrentStep > Tutorual.Step.UnitEnhance;
	}

	public bool IsEnableSellWeapon()
	{
		return ! IsTutorial() || CurrentStep > Tutorual.Step.WeaponEnhance;
	}
	
	public bool IsEnableInnWeaponChange()
	{
		
		return ! IsTutorial() || ! (CurrentStep < Tutorual.Step.WeaponEquip);
	}
	
	public bool IsEnableInnWeaponShop()
	{
		
		return ! IsTutorial() || ! (CurrentStep < Tutorual.Step.WeaponEnhance);
	}
	
	public bool IsEnableInnWeaponEnhance()
	{
		return ! IsTutorial() || ! (CurrentStep < Tutorual.Step.WeaponEnhance);
	}
	
	public bool IsEnableInnWeaponEvolve()
	{
		return ! IsTutorial() || CurrentStep > Tutorual.Step.WeaponEnhance;
	}
	
	public bool IsEnableInnWeaponSell()
	{
		return  true;
	}
	
	public bool IsEnableInnWeaponTrade()
	{
		// As with card trade, the player's IsEnableWeaponTrade flag is required even after the
		// tutorial.
		return ( ! IsTutorial() || CurrentStep > Tutorual.Step.WeaponEnhance )  && Singleton<GlobalDataManager>.I.m_Player.IsEnableWeaponTrade;
	}
	public bool IsEnableGachaChara()
	{
		
		return ! IsTutorial() || ! (CurrentStep < Tutorual.Step.GachaChara);
	}
	
	public bool IsEnableGachaWeapon()
	{
		
		return ! IsTutorial() || ! (CurrentStep < Tutorual.Step.GachaWeapon);
	}

	public bool IsEnableTownBuild()
	{
		return ! IsTutorial() || ! (CurrentStep < Tutorual.Step.Town);
	}

	public bool IsEnableTownWalk()
	{
		// Strictly after TownBuildWait (210), so it opens from World (220) on, including
		// TownBuildEnd (226).
		return ! IsTutorial() || CurrentStep > Tutorual.Step.TownBuildWait;
	}
	public bool IsTutorial()
	{
		// Both bounds are exclusive: -1 (NotTutorial, also what CurrentStep gives outside areas
		// 1–2) and 999 lie outside, while CreateUser (0) counts as inside.
		return CurrentStep > Step.NotTutorial && CurrentStep < Step.Complete;
	}

	public bool IsTownTutorial()
	{
		return IsTutorial()&& (IsTownAppear() || IsTownBuildStartTutorial() || IsTownBuildWaitTutorial());
	}

	public bool IsSoulBoardTutorial()
	{
		// True at UnitEnhance (80) after meeting Rune and before the soul_board_intro tutorial
		// flag is recorded.
		return IsTutorial() && ( IsUnitEnahnaceTutorial() && !IsUnitEnahnaceTutorialIntroEnd() );
	}

	public bool IsGachaTutorial()
	{
		return IsTutorial() && ( IsGachaCharaExecTutorial() || IsGachaWeaponTutorial() );
	}
	
	/// <summary>
	/// Chooses per step whether the quest-side tutorial runs. At UnitEnhance and Quest4th it is the
	/// half before meeting Rune or Baron; IsInnTutorial and IsGachaWeaponTutorial cover the other
	/// half. Steps not listed, such as DeckEdit or World, give false.
	/// </summary>
	public bool IsQuestTutorial()
	{
		if( !IsTutorial() )
		{
			return false;
		}
		bool isQuestTutorial = false;

		switch( CurrentStep )
		{
		case Step.Town:
			// At Town (190) this stays a quest tutorial until the talk_area_01_clear talk is
			// recorded.
			if(!Singleton<GlobalDataManager>.I.m_CommonSaveData.read.IsLocationTalk("talk_area_01_clear"))
			{
				isQuestTutorial = true;
			}
			break;
		// Aliases match too: Portal also covers DeckSelect, AirisFirstMeet covers Quest6th, and
		// LocationSelect covers QuestSelect, HelperSelect, Quest2nd and NeedSave.
		case Step.Quest3rd: 
		case Step.Quest5th: 
		case Step.Portal: 
		case Step.Quest7th: 
		case Step.Quest8th: 
		case Step.Quest9th: 
		case Step.Quest10th: 
		case Step.Quest11th: 
		case Step.AirisFirstMeet: 
		case Step.UpdateUserName: 
		case Step.LocationSelect: 
			isQuestTutorial = true;
			break;
		case Step.TownBuildEnd:		//鳥居ClearTalk後ビルド完成までの「去る」戻るを抑止
			isQuestTutorial = true;
			break;
		case Step.UnitEnhance:
			if(!Singleton<GlobalDataManager>.I.m_CommonSaveData.read.IsMetRune())
			{
				isQuestTutorial = true;
			}
			break;
		case Step.Quest4th:
			if(!Singleton<GlobalDataManager>.I.m_CommonSaveData.read.IsMetBaron())
			{
				isQuestTutorial = true;
			}
			break;
		}
		return isQuestTutorial;
	}
	
	/// <summary>
	/// At UnitEnhance the test is the inverse of IsQuestTutorial's, so exactly one of the two holds
	/// at that step during the tutorial.
	/// </summary>
	public bool IsInnTutorial()
	{
		if( !IsTutorial() )
		{
			return false;
		}
		bool isInnTutorial = false;

		switch( CurrentStep )
		{
		case Step.DeckEdit:			isInnTutorial = true; break;
		case Step.UnitEnhance:
			if(Singleton<GlobalDataManager>.I.m_CommonSaveData.read.IsMetRune())
			{
				isInnTutorial = true;
			}
			break;
		case Step.WeaponEquip:		isInnTutorial = true; break;
		case Step.WeaponEnhance:	isInnTutorial = true; break;
		}
		return isInnTutorial;
	}
	
	public bool IsPortalTutorial()
	{
		return ! IsTutorial() && false;
	}

	public bool IsLocationSelectTutorial()
	{
		return IsTutorial() && CurrentStep == Step.LocationSelect && Singleton<GlobalDataManager>.I.m_CommonSaveData.read.IsMetKyle();
	}

	public bool IsGachaCharaExecTutorial()
	{
		return IsTutorial() && CurrentStep == Step.GachaChara;
	}

	/// <summary>
	/// Covers values 156 to 160: after GachaChara (155), up to and including DeckEdit.
	/// </summary>
	public bool IsDeckEditTutorial()
	{
		return IsTutorial() && CurrentStep > Step.GachaChara && CurrentStep <= Step.DeckEdit;
	}

	public bool IsGoToPortalTutorial()
	{
		return IsTutorial() && CurrentStep == Step.Portal;
	}

		

	public bool IsQuestSelectTutorial()
	{
		return IsTutorial() && ( CurrentStep == Step.LocationSelect || CurrentStep == Step.LocationSelect);
	}

	public bool IsFriendSelectTutorial()
	{
		return IsTutorial() && ( CurrentStep == Step.LocationSelect );
	}

	public bool IsHelperSelectTutorial()
	{
		return IsTutorial() && ( CurrentStep == Step.LocationSelect );
	}

	public bool IsHelperSelectTutorialStageReduced()
	{
		return IsTutorial() && ( CurrentStep == Step.Quest3rd );
	}

	public bool IsDeckSelectTutorial()
	{
		// Spans 160 up to 169, so it includes DeckEdit and Portal (165) but not AirisFirstMeet
		// (170).
		return IsTutorial() && CurrentStep >= Step.DeckEdit && ( CurrentStep < Step.AirisFirstMeet );
	}


	public bool IsUnitEnahnaceTutorial()
	{
		//ソウルボード(UnitEnhance) Step.UnitEnhance(vaild-Step.Quest3rd) && !step.UnitEnhanceTutorialIntroEndに宿泊のイントロ
		return IsTutorial() && CurrentStep == Step.UnitEnhance 
							&& Singleton<GlobalDataManager>.I.m_CommonSaveData.read.IsMetRune();
	}
	public bool IsUnitEnahnaceTutorialIntroEnd()
	{
		//ソウルボード(UnitEnhance) Step.UnitEnhance(vaild-Step.Quest3rd) && step.UnitEnhanceTutorialIntroEnd後のクエスト３問
		return IsTutorial() && CurrentStep == Step.UnitEnhance 
							&& Singleton<GlobalDataManager>.I.m_CommonSaveData.read.IsTutorial("soul_board_intro");
	}

	public bool IsUnitEnahnaceTutorialEnd()
	{
		return IsTutorial() && ( CurrentStep == Step.Quest3rd );	//正拳突き３連発3rdの下段が表示せれると
	}

	public bool IsGachaWeaponTutorial()
	{
		return IsTutorial() && CurrentStep == Step.Quest4th && Singleton<GlobalDataManager>.I.m_CommonSaveData.read.IsMetBaron();
	}

	public bool IsWeaponEquipTutorial()
	{
		return IsTutorial() && CurrentStep == Step.WeaponEquip;
	}

	public bool IsWeaponEnhanceTutorial()
	{
		// 武器エンハンスTutorial
		return IsTutorial() && CurrentStep == Step.WeaponEnhance;
	}

	public bool IsWeaponEnhanceTutorialEnd()
	{
		return IsTutorial() && CurrentStep > Step.WeaponEnhance;
	}


	public bool IsAirisFirstMeet()
	{
		return IsTutorial() && CurrentStep == Step.AirisFirstMeet && Singleton<GlobalDataManager>.I.m_CommonSaveData.read.IsMetAiris();
	}

	public bool IsTownAppear()
	{
		//戦闘前クエストTalk後(もしくはビルド開始Talk後)のタウン帰還 && 佐藤司令と挨拶前
		return IsTutorial() && ( CurrentStep == Step.Town  ||  CurrentStep == Step.TownBuildStart) && !Singleton<GlobalDataManager>.I.m_CommonSaveData.read.IsLocationTalk("talk_area_01_clear");
	}
	
	public bool IsTownBuildStartTutorial()
	{
		return IsTutorial() && CurrentStep == Step.TownBuildStart;
	}
	
	public bool IsTownBuildWaitTutorial()
	{
		return IsTutorial() && CurrentStep == Step.TownBuildWait;
	}

	
	public bool IsGoToWorldTutorial()
	{
		return IsTutorial() && CurrentStep == Step.World;
	}
	
	
	public bool IsForceTownTutorial()
	{
		if( ! IsTutorial() )
		{
			return false;
		}
			
		// Only the Town step, and only after the talk_quest_0109_after talk has been recorded.
		return 
			( CurrentStep == Step.Town )
			&& Singleton<GlobalDataManager>.I.m_CommonSaveData.read.IsLocationTalk("talk_quest_0109_after") == true;
	}
	
	public bool IsTownBuildingPeriod()
	{
		return 
			IsTutorial()
			&&
			(
				CurrentStep == Step.TownBuildWait
				|| CurrentStep == Step.TownBuildStart
				||
				(
					CurrentStep == Step.Town
					&& Singleton<GlobalDataManager>.I.m_CommonSaveData.read.IsLocationTalk("talk_area_01_clear") == true
				)
			)
			;
	}

	public bool IsTownBuildEnd()
	{
		return IsTutorial() && CurrentStep == Step.TownBuildEnd;
	}
	
	public bool IsIslandQuestTutorial()
	{
		// Steps 221–226 only; World (220) itself is not included.
		return IsTutorial() && (
			  CurrentStep == Step.TownBuildEnd
			||CurrentStep == Step.Quest7th
			||CurrentStep == Step.Quest8th
			||CurrentStep == Step.Quest9th

			||CurrentStep == Step.Quest10th
			||CurrentStep == Step.Quest11th
			);
	}

	public bool IsEnablePvpFunction()
	{
		// True once the talk_quest_0031_before talk is recorded, or whenever isFirstPvp is false.
		bool newUserSecondTutorialPoint = Singleton<GlobalDataManager>.I.m_CommonSaveData.read.IsLocationTalk("talk_quest_0031_before");//此处为新玩家教程的机制的第二个进入点
		bool justFirst = !Singleton<GlobalDataManager>.I.isFirstPvp;//此处为第二个点("PVP")没有开始
		return newUserSecondTutorialPoint || justFirst;
	}

	public bool IsPvpTutorial()
	{
		bool ddd = true;
		// Since isFirstPvp must be true here, justFirst is false, so this reduces to the
		// talk_quest_0031_before talk being recorded while isFirstPvp is true.
		return IsEnablePvpFunction() && Singleton<GlobalDataManager>.I.isFirstPvp == ddd;//此外为新玩家教程进行中
	}

	public bool IsExtraMenuTutorial()
	{
		return IsTutorial() && CurrentStep == Step.EXTRA_MENU && !EXTRA_MENU_DONE;
	}

	public bool IsExtraMenuOpenedTutorial()
	{
		return IsTutorial() && CurrentStep == Step.EXTRA_MENU_OPENED && !EXTRA_MENU_DONE;
	}

	/// <summary>
	/// Unlike IsExtraMenuEnabled, this is false outside the tutorial even when EXTRA_MENU_DONE is
	/// set.
	/// </summary>
	public bool IsExtraMenuDone()
	{
		return IsTutorial() && EXTRA_MENU_DONE;
	}
	/// <summary>
	/// Outside the tutorial (Complete (999), or NotTutorial (-1), which CurrentStep returns outside
	/// areas 1 and 2) the extra menu is enabled; inside it, from the EXTRA_MENU step on.
	/// </summary>
	public bool IsExtraMenuEnabled()
	{
		return !IsTutorial() || CurrentStep >= Step.EXTRA_MENU;
	}


	public bool IsQuestDream()
	{
		// && binds tighter than ||, so an empty or null account token yields true at any step,
		// even outside the tutorial. Otherwise it is true for tutorial steps 0 to 10 (CreateUser
		// through Quest1st).
		return IsTutorial() && (	int)CurrentStep <= (int)Step.Quest1st || string.IsNullOrEmpty(Singleton<GlobalDataManager>.I.m_Account.token);
	}
	
	public bool IsCreateUser()
	{
		return IsTutorial() && CurrentStep == Step.CreateUser;
	}

	public bool IsInGameFirstQuestTutorial()
	{
		return IsTutorial() && CurrentStep == Step.QuestDream;
	}

	public bool IsInGameCharaChangeTutorial()
	{
		return IsTutorial() && CurrentStep == Step.Portal;
	}
	
	public bool IsQuest1stCleared()
	{
		// True once past step 10, or whenever the tutorial is not running.
		return !IsTutorial() || CurrentStep > Step.Quest1st;
	}

	public bool IsResetUserGoToWorldTutorial()
	{
		return Singleton<GlobalDataManager>.I.m_IsResetUser && IsGoToWorldTutorial();
	}

	public bool IsResetUserTownAppear()
	{
		// A reset user at World (220) who has not yet seen the talk_area_01_clear talk.
		return IsResetUserGoToWorldTutorial() && !Singleton<GlobalDataManager>.I.m_CommonSaveData.read.IsLocationTalk("talk_area_01_clear");
	}
}
