/*
 * Drives the area screen. Opening loads the world, area list, quest list and daily bonus, places
 * the deck leader on the map, and then switches to the map place. Quests, helpers and the current
 * world, area, location and quest are shared through the GlobalDataManager singleton, which the
 * list builders and tap handlers read and write. Failed network requests offer a Yes/No dialog:
 * Yes repeats the request and No leaves for the fatal scene. The PvP views are built the first
 * time the top menu's PvP button is pressed. OnDestroy tears down everything the screen created
 * and drops its purchase callbacks.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using App.Network;
using Object = UnityEngine.Object;
using UnityEngine;

public partial class UI_Area : UIController
{
	private const int roomDigitNum = 5;

	const int m_ChapterTitleAreaMin = 2;
	int m_CurrentLocationNo = 0;
	string m_CurrentQuestCode;
	protected List<UI_AreaLocation> m_AreaLocations = new List<UI_AreaLocation>();
	AssetsModel m_Resources = new AssetsModel();
	/// <summary>
	/// Set to true once the event quest list arrives; while true, quest list requests send
	/// difficulty 0 instead of the saved difficulty.
	/// </summary>
	bool m_IsEventMode = false;
	List<string> m_AreaTalkEvents = new List<string>();
	#region inspector object
	/// <summary>
	/// Set up in Open_Impl only after the quest list is known, told to cancel before an event list
	/// request, and cleaned up on destroy.
	/// </summary>
	[SerializeField] private UI_AreaDifficultButton difficultButton;
	#endregion

	public UI_AreaDifficultButton getDifficultButton() {
		return difficultButton;
	}
	UI_SimpleTalk m_SimpleTalk;
	public static UI_SimpleTalk m_PvpSimpleTalk;
	GameObject m_FingerObjMap;
	GameObject m_FingerObjLocation;
	GameObject m_FingerObjFriend;
	GameObject m_FingerObjDeck;
	GameObject m_FingerWorld;
	public static GameObject m_FingerUIPvp;
	GameObject m_Sunlight;
	UI_InputUserName m_InputUserName;
	UI_UnitEditList m_UnitEditList;
	protected GameObject m_AreaBGCamera;
	public bool IsEventMode { get { return m_IsEventMode; } }
	/// <summary>
	/// Filled by the RequestDailyBonus callback in Open_Impl, before CreateDailyBonusUI runs.
	/// </summary>
	DailyBonusModel.Param m_DailyBonus;
	UI_DailyBonus m_DailyBonusUI;
	LoginStampModel m_LoginStamp;
	/// <summary>
	/// Panels that ForceRefresh redraws; the list is cleared on destroy.
	/// </summary>
	[SerializeField] List<UIPanel> m_UIPanels;
	/// <summary>
	/// Created in Awake under the location anchor; UpdateQuestList adds sweep buttons to quests
	/// only while this is non-null.
	/// </summary>
	public UI_Sweep m_Sweep;
	/// <summary>
	/// Exists only if Awake found both the front panel and its back button; it starts hidden and
	/// follows that button.
	/// </summary>
	UI_BattleTimes m_BattleTimes;
	bool m_isClearActing = false;
	/// <summary>
	/// Taken from each quest list result, whether that result came from the cache or from the
	/// server.
	/// </summary>
	int m_NewsId;

    #region advanced recommend
	UI_AdvancedRecommend m_AdcancedRecommend = null;
	string m_RecommendUpdateVersionName = string.Empty;
	#endregion

	#region PVP模式

	/// <summary>
	/// Becomes true once the PvP views are built, so later presses reuse them instead of building
	/// them again.
	/// </summary>
	bool pvpIsShow;
	public UI_PvP ui_pvp;
	public GameObject ui_pvpbg;
	public BlurEffect ui_pvpbgbulr;
	public GameObject ui_pvpbgcaremra;
	public PVP_MainBG pvpMainBg;
	/// <summary>
	/// Points to the most recent instance to finish Awake.
	/// </summary>
	public static UI_Area current_ui_area;
	int vipLevelBeforeRefresh = -1;
	static int areaCounter;
	/// <summary>
	/// Tracks the callbacks this instance put into the shared purchase notification center, so that
	/// teardown removes only its own. Being a set, a callback added twice is tracked once.
	/// </summary>
	private HashSet<Action> allPurchaseWatchingCalls = new HashSet<Action>();
	#endregion

	#region property
	/// <summary>
	/// Registers the callback both locally and in the shared center; removePurchaseWatch undoes
	/// both.
	/// </summary>
	void addPurchaseWatch(Action call)
	{
		allPurchaseWatchingCalls.Add(call);
		UI_Purchase.m_PurchaseNotificationCenter.Add(call);
	}
	
	void removePurchaseWatch(Action call)
	{
		allPurchaseWatchingCalls.Remove(call);
		UI_Purchase.m_PurchaseNotificationCenter.Remove(call);
	}
	
	/// <summary>
	/// Removes every tracked callback from the shared center, then forgets them all. OnDestroy
	/// calls this so no callback outlives the screen.
	/// </summary>
	void removeAllPurchaseWatch()
	{
		foreach (var call in allPurchaseWatchingCalls)
		{
			UI_Purchase.m_PurchaseNotificationCenter.Remove(call);
		}
		allPurchaseWatchingCalls.Clear();
	}
	#endregion

	#region method
	/// <summary>
	/// True only while the PvP background exists and is itself active; its parents are not checked.
	/// </summary>
	public bool isInPVP()
	{
		if (ui_pvpbg != null && ui_pvpbg.gameObject != null && ui_pvpbg.gameObject.activeSelf)
		{
			return true;
		}
		return false;
	}

	public bool CheckCurrentInMap()
	{
		return (m_CurrentPlace == Place.Map);
	}

	/// <summary>
	/// Only stored here and read back through GetEnterMapProcess.
	/// </summary>
	bool m_EnterMapProcess = false;
	public void SetEnterMapProcess(bool isEnter)
	{
		m_EnterMapProcess = isEnter;
	}
	public bool GetEnterMapProcess()
	{
		return m_EnterMapProcess;
	}

	UI_AreaTopMenu m_AreaTopMenu;

	/// <summary>
	/// Explore count from the quest list; ShowExploreBadge hides the badge at 0 or below.
	/// </summary>
	int m_ExploreBadgeNum = 0;

	UI_AreaLocation eventAreaLocation;
	protected Place m_CurrentPlace;
	string m_LocationPrefabPath;
	List<UnitModel.Param> m_UnitsEditing;
	List<UnitModel.Param> m_AllUnits;
	UI_DeckListItem m_CurrentDeckListItem;
	#endregion

	public void HideAreaTopFinger()
	{
		if (m_AreaTopMenu != null)
		{
			m_AreaTopMenu.SetFingerVisible(false);
		}
	}

	public void DispAreaTopFinger()
	{
		if (m_AreaTopMenu != null)
		{
			m_AreaTopMenu.SetFingerVisible(true);
		}
	}

	/// <summary>
	/// Links the place views into a chain: the location view leads to the helper view, which leads
	/// to the deck view. It also hooks the deck centering event, which OnDestroy unhooks.
	/// </summary>
	public virtual void Awake()
	{
		m_MapInfo.CreateBlurRtTexture();

		m_EventSelectInfo.SetupDefaultPos();

		m_LocationInfo.CreateRenderTexture();
		m_LocationInfo.SetupDefaultPos();
		m_LocationInfo.nextHelperViewInfo = m_FriendInfo;

		m_FriendInfo.SetupDefaultPos();
		m_FriendInfo.nextDeckInfo = m_DeckInfo;

		m_DeckInfo.m_UICenterOfChild.onStart += OnCenterOfChild;
		m_DeckInfo.SetupDefaultPos();

		m_CoopInfo.SetupDefaultPos();

		iTween.ClearInvalidTweeens();
		Util.GCCollect();

		// The sweep UI must exist before any quest list is laid out, because UpdateQuestList hands
		// it to each sweepable quest.
		m_Sweep = CNFeatureManager.I.AppendUI<UI_Sweep>("UI_Sweep", this.transform.FindChild("Anchor (Location)"), null );

		CreateTopMenu();

		Transform parent = this.transform.FindChild("Anchor (Location)/Window List/Window List BG/Panel Front");
		if (parent != null)
		{
			Transform btn_title = this.transform.FindChild("Anchor (Location)/Window List/Window List BG/Panel Front/Button (btn_back) Location");
			if (btn_title != null)
			{
				m_BattleTimes = CNFeatureManager.I.AppendUI<UI_BattleTimes>( "UI_BattleTimes" ,parent, null);

				if (m_BattleTimes != null)
				{
					m_BattleTimes.gameObject.SetActive(false);
					// Lines the counter up horizontally at 0 while keeping the back button's
					// height and depth.
					Vector3 pos = new Vector3(0, btn_title.localPosition.y, btn_title.localPosition.z);
					m_BattleTimes.transform.localPosition = pos;
					m_BattleTimes.Follow = btn_title.gameObject;
				}
			}
		}

		current_ui_area = this;
		Util.GCCollect();
	}

	void CreateTopMenu()
	{
	    // No top menu exists before tutorial step EXTRA_MENU; it is built later when this method is
	    // called again, and the null check keeps it from being built twice.
	    if (Singleton<GlobalDataManager>.I.m_Tutorial != null && Singleton<GlobalDataManager>.I.m_Tutorial.IsTutorial() &&
	        Singleton<GlobalDataManager>.I.m_Tutorial.CurrentStep < Tutorual.Step.EXTRA_MENU)
	    {
	        return;
	    }
        // Besides the tutorial gate, the menu also needs a valid OutGameManager with a Menu. It is
        // put under the menu's extra anchor and wired to PVPShow.
        if (m_AreaTopMenu == null && Singleton<OutGameManager>.IsValid() && Singleton<OutGameManager>.I.Menu != null)
        {
            var area_menu_anchor = Singleton<OutGameManager>.I.Menu.GetExtraMenuParentObject();

            GameObject areaTopMenu = (GameObject)Instantiate(Resources.Load("Resources_CN/UI/Prefabs/UI_AreaTopMenu"));//set cn
			areaTopMenu.transform.parent = area_menu_anchor.transform;
			areaTopMenu.transform.localScale = Vector3.one;
            m_AreaTopMenu = areaTopMenu.GetComponent<UI_AreaTopMenu>();

            m_AreaTopMenu.onClickPvpCallBack = PVPShow;

            // The menu is opened and then left inactive right away.
            m_AreaTopMenu.Open();
            m_AreaTopMenu.gameObject.SetActive(false);
        }
	}

	#region private method

	//サーバーから受け取った発見数を表示
	void ShowExploreBadge()
	{
		// Does nothing unless both the label and the badge object are assigned. For example, a
		// count of 3 shows "3", and 0 hides the badge.
		if (m_MapInfo.m_LabelExploreBadge != null && m_MapInfo.m_ExploreBadgeObj != null)
		{
			if (m_ExploreBadgeNum > 0)
			{
				m_MapInfo.m_ExploreBadgeObj.SetActive(true);
				m_MapInfo.m_LabelExploreBadge.text = m_ExploreBadgeNum.ToString();
			}
			else
			{
				m_MapInfo.m_ExploreBadgeObj.SetActive(false);
			}
		}
	}

	/// <summary>
	/// Releases what the screen made: textures, tweens, coroutines, quest items, fingers, dialogs,
	/// cameras, the top menu, handlers and purchase callbacks.
	/// </summary>
	protected virtual void OnDestroy()
	{
		m_MapInfo.ResetTexture();
		m_MapInfo.DestroyBlurRtTexture();

		iTween.Stop();

        if (Singleton<UIManager>.IsValid() && Singleton<UIManager>.I != null)
        {
			Singleton<UIManager>.I.CommonUI.downloadingInfoStopFlagSetTrue();			
		}

		if(Singleton<OutGameManager>.IsValid() && Singleton<OutGameManager>.I.Menu.AreaTalkReadReward != null)
		{
			Singleton<OutGameManager>.I.Menu.AreaTalkReadReward.ResetDelegateFunc();
			Singleton<OutGameManager>.I.Menu.AreaTalkReadReward.Close(false);
		}

		// Stops the request and opening coroutines before their targets are destroyed below.
		StopAllCoroutines();

		// Quest list items are owned here, so they are destroyed and the list is emptied.
		foreach (UI_QuestListItem questListItem in m_LocationInfo.m_QuestListItems)
		{
			Destroy(questListItem.gameObject);
		}
		m_LocationInfo.m_QuestListItems.Clear();

		m_LocationInfo.DestroyRenderTexture();

        if (difficultButton != null)
        {
            difficultButton.CleanUp();
        }

		if (m_UIPanels != null) m_UIPanels.Clear();

		if (m_Sunlight != null)
		{
			Destroy(m_Sunlight);
			m_Sunlight = null;
		}

		if (Singleton<CameraManager>.IsValid())
		{
			Singleton<CameraManager>.I.root3D = null;
		}

		// Unhooks the pinch handler and the deck centering handler, the latter hooked in Awake.
		Gesture.onPinchE -= OnPinch;
		m_DeckInfo.m_UICenterOfChild.onStart -= OnCenterOfChild;

		CleanUpLocationPrefab();

		DestroySimpleTalk();

		if (m_FingerObjMap != null)
		{
			Destroy(m_FingerObjMap);
			m_FingerObjMap = null;
		}
		if (m_FingerObjLocation != null)
		{
			Destroy(m_FingerObjLocation);
			m_FingerObjLocation = null;
		}
		if (m_FingerObjFriend != null)
		{
			Destroy(m_FingerObjFriend);
			m_FingerObjFriend = null;
		}
		if (m_FingerObjDeck != null)
		{
			Destroy(m_FingerObjDeck);
			m_FingerObjDeck = null;
		}
		if (m_FingerWorld != null)
		{
			Destroy(m_FingerWorld);
			m_FingerWorld = null;
		}

		if (null != m_DailyBonusUI)
		{
			Destroy(m_DailyBonusUI.gameObject);
			m_DailyBonusUI = null;
		}

		if (m_InputUserName != null)
		{
			Destroy(m_InputUserName.gameObject);
			m_InputUserName = null;
		}

		if (Singleton<ResourceManager>.IsValid())
		{
			Singleton<ResourceManager>.I.Unload(this);
			Singleton<ResourceManager>.I.CheckRemoveAllAsset(false);
		}

        if (null != m_AdcancedRecommend)
        {
            Destroy(m_AdcancedRecommend.gameObject);
            m_AdcancedRecommend = null;
        }

		if (m_UnitEditList != null)
		{
			Destroy(m_UnitEditList.gameObject);
		}

		if (m_AreaBGCamera != null)
		{
			Destroy(m_AreaBGCamera);
		}
		// The coop view is closed only if the screen is being destroyed while on the coop place.
		if (m_CurrentPlace == Place.Coop)
		{
			m_CoopInfo.Close();
		}
		if (m_AreaTopMenu != null)
		{
			Destroy(m_AreaTopMenu.gameObject);
			m_AreaTopMenu = null;
		}
		// Takes this screen's callbacks out of the shared purchase center, so they are not called
		// after destruction.
		removeAllPurchaseWatch();
		ReleaseResource();
		if(Singleton<UIManager>.IsValid()) {
			UI_WaitStatusDialog.CloseWaitStatusDialog();
		}
	}

	/// <summary>
	/// Redraws only the panels active in the hierarchy, calling Update, SetDirty and Refresh in
	/// that order. A null list does nothing.
	/// </summary>
	public void ForceRefresh()
	{
		if (m_UIPanels == null)
		{
			return;
		}

		m_UIPanels.ForEach(p =>
		       {
			       if (p.gameObject.activeInHierarchy)
			       {
				       p.Update();
				       p.SetDirty();
				       p.Refresh();
			       }
		       }
		);
	}
	#region PVP模式

	/// <summary>
	/// The top menu's PvP callback; it always asks for the PvP view to be active.
	/// </summary>
	void PVPShow()
	{
		PVPShow(true);
	}
	void PVPShow(bool active)
	{
		// The PvP views are created only when the map's 3D root is active; while they are not yet
		// created, the call does nothing (an asked-for automatic opening waits for a later call).
		if (!pvpIsShow)
		{
			if (m_MapInfo.m_3DRoot.gameObject.activeSelf == true)
			{
				if (ui_pvp == null)
				{
					ui_pvp = CNFeatureManager.I.AppendUI<UI_PvP>("UI_PVP", this.transform, new Hashtable() { { "UI_Area_Tr", this.transform } });
				}
				if (ui_pvpbg == null)
				{
					ui_pvpbg = (GameObject)Instantiate(Resources.Load("Resources_CN/UI/Prefabs/PVP_MainBG"));//set cn
					ui_pvpbg.transform.parent = transform;
					// The background is parked 20000 units to the side of the area, with its blur
					// camera's effect off and itself inactive.
					ui_pvpbg.transform.localPosition = new Vector3(20000, 0, 0);
					pvpMainBg = ui_pvpbg.GetComponent<PVP_MainBG>();
					ui_pvpbgcaremra = pvpMainBg.blurCamera;
					ui_pvpbgbulr = ui_pvpbgcaremra.GetComponent<BlurEffect>();
					ui_pvpbgbulr.enabled = false;
					ui_pvpbg.SetActive(false);
				}
				pvpIsShow = true;
			}
		}
		// Returns when the views could not be built because the map's 3D root was inactive.
		if (ui_pvp == null) return;
		ui_pvp.gameObject.SetActive(active);
		// The auto-open flag is used up once: the overall screen is hidden, the PvP UI is shown,
		// and the flag is cleared.
		if (Singleton<GlobalDataManager>.I.m_Environment.autoOpenPvp)
		{
			SetOverAll(false);
			ui_pvp.ShowPvpUI();
			Singleton<GlobalDataManager>.I.m_Environment.autoOpenPvp = false;
		}
	}
	#endregion

	/// <summary>
	/// StartCoroutine runs Open_Impl only up to its first yield, so the debris master data is set
	/// up before the opening has finished.
	/// </summary>
	public override void Open(System.Action<bool> onComplete)
	{
		Singleton<GlobalDataManager>.I.SaveApplicationData();
		Singleton<GraphicsManager>.I.lightDirection = new Vector4(-0.15f, -1.0f, -0.25f, 0.0f);
		Singleton<CameraManager>.I.outlineMinDistanceSize = 0.003f;
		StartCoroutine(Open_Impl(onComplete));
		GAME_GLOBAL.I.CachedDebrisData.InitDebrisMasterData();
	}

	/// <summary>
	/// Opening: the world and its areas are asked first when none is known yet (the first entry
	/// after the title), then the daily bonus; the locations of the current area are laid on the
	/// map and the screen starts on the map, where the daily bonus shows.
	/// </summary>
	public virtual IEnumerator Open_Impl(System.Action<bool> onComplete)
	{
		// The screen starts at the horizon, before any place is entered.
		m_CurrentPlace = Place.Holizon;
		// The world list must come first because the area request sends the chosen world's id. The
		// coroutine checks every frame until the chained callbacks clear the flag.
		if (Singleton<GlobalDataManager>.I.m_CurrentWorld.areas == null || Singleton<GlobalDataManager>.I.m_CurrentWorld.areas.Count <= 0)
		{
			bool isLoading = true;
			RequestWorldList(() => RequestAreaList(() => isLoading = false));
			while (isLoading)
				yield return null;
		}
		// An area change event names the area to open next.
		if (Singleton<GlobalDataManager>.I.m_ChangeAreaId > 0)
		{
			// The change id is used once: it is reset to -1 even when no area matches, and in that
			// case the current area stays as it was.
			AreaModel.Param changed = Singleton<GlobalDataManager>.I.m_CurrentWorld.areas.Find(a => a.areaId == Singleton<GlobalDataManager>.I.m_ChangeAreaId);
			Singleton<GlobalDataManager>.I.m_ChangeAreaId = -1;
			if (changed != null)
				Singleton<GlobalDataManager>.I.m_CurrentArea = changed;
		}
		Singleton<GlobalDataManager>.I.m_CommonSaveData.lastAreaId = Singleton<GlobalDataManager>.I.m_CurrentArea.areaId;
		// A difficulty the area does not allow (yet) falls back to one it does.
		Singleton<GlobalDataManager>.I.m_CommonSaveData.LastQuestDifficulty = Singleton<GlobalDataManager>.I.m_CurrentArea.questList.ClampDifficulty(Singleton<GlobalDataManager>.I.m_CommonSaveData.LastQuestDifficulty);
		// The request replaces the current area's quest list, so the difficulty button setup and
		// the quest list read below depend on it finishing first.
		yield return StartCoroutine(RequestQuestList());
		difficultButton.Setup();
		yield return StartCoroutine(RequestDailyBonus(bonus => m_DailyBonus = bonus));
		CreateDailyBonusUI();

		m_LocationInfo.m_Quests = Singleton<GlobalDataManager>.I.m_CurrentArea.questList.quests;
		// The deck's leader stands on the map, on its adjuster, and walks between the locations.
		yield return StartCoroutine(Singleton<CharacterManager>.I.LoadLeaderUnitArea());
		// Any leader from an earlier opening is destroyed first, so that only one character stands
		// on the map.
		if (m_MapInfo.m_Character != null)
			Destroy(m_MapInfo.m_Character.gameObject);
		// The character takes the adjuster's layer and is parented under the adjuster.
		m_MapInfo.m_Character = Singleton<CharacterManager>.I.PopAreaCharacter(Singleton<GlobalDataManager>.I.m_Player.CurrentDeck.HandLeaderUnit, Vector3.zero, Quaternion.identity, m_MapInfo.m_CharacterAdjust.layer);
		m_MapInfo.m_Character.transform.parent = m_MapInfo.m_CharacterAdjust.transform;
		AreaLocationEventUpdate();
		// The area shows the main menus, as every screen does on its opening.
		Singleton<OutGameManager>.I.Menu.OpenTopMenu();
		Singleton<OutGameManager>.I.Menu.OpenBottomMenu();
		ChangePlace(Place.Map);
		// The opening has no failure path here, so the callback always gets true.
		if (onComplete != null)
			onComplete(true);
	}

	/// <summary>
	/// The quest list of the current area at the last difficulty: its locations, quests and helpers,
	/// kept by world, area and difficulty until a clear drops it. On an error Yes asks again, No
	/// goes to the fatal screen.
	/// </summary>
	IEnumerator RequestQuestList()
	{
		// The send parameters also serve as the cache key. For example, event mode always asks
		// with difficulty 0, so one cached entry serves it for each world and area.
		QuestListSendParam sendParam = new QuestListSendParam();
		sendParam.wid = Singleton<GlobalDataManager>.I.m_CurrentWorld.worldId;
		sendParam.aid = Singleton<GlobalDataManager>.I.m_CurrentArea.areaId;
		sendParam.hard = m_IsEventMode ? 0 : Singleton<GlobalDataManager>.I.m_CommonSaveData.lastQuestDifficultyValue;
		QuestListModel ret;
		// A cache hit skips the network entirely.
		if (!Singleton<GlobalDataManager>.I.questListModelCache.TryGetValue(sendParam, out ret))
		{
			yield return StartCoroutine(Singleton<NetworkManager>.I.RequestCoroutine<QuestListSendParam, QuestListModel>(QuestListModel.URL, sendParam, r => ret = r));
			// On Yes, the wait ends, the request starts over recursively, and this run stops, so
			// the failed result is never cached or applied.
			if (ret.Error != App.Network.Error.None)
			{
				bool retried = false;
				Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.YesNo, ret.Error, sel =>
				{
					if (sel == Dialog.Result.Yes)
						retried = true;
					else
						SceneManager.ChangeOutGame(OutGameManager.Scene.Fatal);
				});
				while (!retried)
					yield return null;
				yield return StartCoroutine(RequestQuestList());
				yield break;
			}
			// Only successful results are cached.
			Singleton<GlobalDataManager>.I.questListModelCache[sendParam] = ret;
		}
		// Applied the same way whether the result is fresh or cached.
		Singleton<GlobalDataManager>.I.m_CurrentArea.questList = ret.result;
		Singleton<GlobalDataManager>.I.isShowTownMissionShortCut = ret.result.showTownMission == 1;
		m_FriendInfo.m_HelperInfos = ret.result.friends;
		m_NewsId = ret.result.newsId;
		m_RecommendUpdateVersionName = ret.result.recommendUpdateVersionName;
		m_ExploreBadgeNum = ret.result.ExploreCompleteNum;
		ShowExploreBadge();
	}

	/// <summary>
	/// Lays out the quest list of the current location, one item under the other: each quest that is
	/// not locked, its talk before it (a quest whose talk is not read yet is shown locked and only
	/// says so when tapped) and, once it is cleared, its talk after it. Tapping a quest makes it the
	/// current quest and goes on to the helpers; tapping a talk plays it, then sends it as read and
	/// shows its reward.
	/// </summary>
	protected virtual void UpdateQuestList()
	{
		// The list is rebuilt from scratch each time, so old items are destroyed first.
		foreach (UI_QuestListItem item in m_LocationInfo.m_QuestListItems)
			Destroy(item.gameObject);
		m_LocationInfo.m_QuestListItems.Clear();

		LocationModel.Param location = Singleton<GlobalDataManager>.I.m_CurrentLocation;
		// Keeps quests that are not locked and belong to the current location; with no current
		// location, every location's quests are kept.
		var quests = m_LocationInfo.m_Quests.Where(q => q.QuestStatus != QuestModel.Param.Status.Lock && (location == null || q.locationId == location.locationId));
		// Running offset: each new item sits at this depth and then adds its own height. For
		// example, with a 40-high talk and a 100-high quest, the talk is at 0, the quest at -40,
		// and the next item at -140.
		float y = 0f;
		System.Func<string, int, UI_QuestListItem> addItem = (prefab, no) =>
		{
			// Loads the prefab by name and suffixes its object name with the quest index.
			var itemObj = Instantiate(Resources.Load("UI/Prefabs/" + prefab)) as GameObject;
			itemObj.name = itemObj.name + no;
			itemObj.transform.parent = m_LocationInfo.m_QuestList.transform;
			itemObj.transform.localScale = Vector3.one;
			itemObj.transform.localPosition = Vector3.down * y;
			var item = itemObj.GetComponent<UI_QuestListItem>();
			m_LocationInfo.m_QuestListItems.Add(item);
			return item;
		};
		foreach (var data in quests.Select((q, i) => new { q, i }))
		{
			// The code is the 1-based position among the filtered quests, so the third shown quest
			// gets "3".
			string questCode = (data.i + 1).ToString();
			if (!string.IsNullOrEmpty(data.q.beforeTalkEventName))
			{
				// The talk prefab must carry a UI_QuestListTalkItem, or this cast fails.
				var talk = (UI_QuestListTalkItem)addItem("UI_QuestListTalkItem", data.i);
				talk.Open(data.q, questCode, UI_QuestListItem.ItemType.BeforeTalk, OnQuestListTalkItem);
				y += talk.GetHeight();
			}

			var item = addItem("UI_QuestListItem", data.i);
			// A quest that is not ready still shows, but locked; tapping it opens the not-open
			// message instead of selecting it.
			if (data.q.IsReady)
			{
				item.Open(data.q, questCode, OnQuestListItem);
			}
			else
			{
				MessageDialogContext context = new MessageDialogContext();
				context.message = Singleton<MessageManager>.I.GetMessage(Message.Common_msg.ERR_QUEST_NOT_OPEN);
				item.Open(data.q, questCode, context.OpenMessageDialog);
				item.SetLockedQuest(true);
			}
			if (data.q.QuestStatus == QuestModel.Param.Status.New)
				item.NewAnimation();
			// A quest that can be swept gets the sweep button, which shows itself as its quest allows.
			if (data.q.QuestCanBeSweep && m_Sweep != null)
			{
				CNFeatureManager.I.AppendUI<UI_SweepQuest>(UI_SweepQuest.UI_PATH, item.transform,
					CNFeatureManager.I.Hash(new object[] { "QuestItem", item, "AreaUI", this, "SweepUI", m_Sweep }));
			}
			y += item.GetHeight();

			// The after-talk appears only once its quest is cleared.
			if (!string.IsNullOrEmpty(data.q.afterTalkEventName) && data.q.IsCleared)
			{
				var talk = (UI_QuestListTalkItem)addItem("UI_QuestListTalkItem", data.i);
				talk.Open(data.q, questCode, UI_QuestListItem.ItemType.AfterTalk, OnQuestListTalkItem);
				y += talk.GetHeight();
			}
		}
	}

	/// <summary>
	/// Makes the tapped quest current, keeps its code, and moves on to the helper place.
	/// </summary>
	private void OnQuestListItem(UI_QuestListItem item)
	{
		Singleton<GlobalDataManager>.I.m_CurrentQuest = item.m_Quest;
		m_CurrentQuestCode = item.m_QuestCode;
		ChangePlace(Place.Friend);
	}

	/// <summary>
	/// Plays the talk; once it has ended (or been skipped) it is sent as read, its reward shown, and
	/// the list laid out again with the talk read.
	/// </summary>
	private void OnQuestListTalkItem(UI_QuestListTalkItem item, string talkName)
	{
		Singleton<UIManager>.I.CommonUI.OpenTalk(talkName, gameObject, (bool hasSkiped) =>
		{
			SendTalkReadModel(item, talkName, hasSkiped, () =>
			{
				// The read flag is set locally only after the server call completes, so the
				// rebuilt list then shows the quest as unlocked or the after-talk as read. The
				// view mode index is restored after the rebuild.
				if (item.m_ItemType == UI_QuestListItem.ItemType.BeforeTalk)
					item.m_Quest.beforeRead = 1;
				else
					item.m_Quest.afterRead = 1;
				UpdateQuestList();
				ChangeQuestViewMode(m_LocationInfo.m_ShowParamIndex);
			});
		});
	}

	/// <summary>
	/// True when every quest of the location is complete; a location with no quests counts as
	/// complete.
	/// </summary>
	bool IsLocationCompleted(int locationId)
	{
		var qs = m_LocationInfo.m_Quests.Where(q => q.locationId == locationId);
		var qs_list = qs.ToList();
		bool allCleared = true;
		qs_list.ForEach(q => { if (!q.IsComplete) { allCleared = false; } });
		return allCleared;
	}

	/// <summary>
	/// On success it picks the world whose id matches the saved last world, or the first world if
	/// none matches, and saves that choice. For example, a saved id of 7 that is missing falls back
	/// to the first world.
	/// </summary>
	void RequestWorldList(System.Action onComplete)
	{
		Singleton<NetworkManager>.I.Request<WorldListModel>(
			WorldListModel.URL,
			(WorldListModel ret) =>
			{
				switch (ret.Error)
				{
					case App.Network.Error.OK:
						{
							List<WorldModel.Param> worlds = ret.result.worlds;
							var expectedWorld = worlds.Where(w => w.id == Singleton<GlobalDataManager>.I.m_CommonSaveData.lastWorldId);
							bool existed = expectedWorld.Count() > 0;
							WorldModel.Param currentWorld = existed ? expectedWorld.FirstOrDefault() : worlds[0];
							Singleton<GlobalDataManager>.I.m_CurrentWorld = currentWorld;
							Singleton<GlobalDataManager>.I.m_CommonSaveData.lastWorldId = currentWorld.id;
							onComplete();
						}
						break;

					default:
						Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.YesNo, ret.Error, sel =>
						{
							if (sel == Dialog.Result.Yes)
							{
								// Yes repeats the whole request with the same completion callback.
								RequestWorldList(onComplete);
							}
							else
							{
								SceneManager.ChangeOutGame(OutGameManager.Scene.Fatal);
							}
						});
						break;
				}
			});
	}

	/// <summary>
	/// Stores the returned areas on the current world, then picks the saved last area or falls back
	/// to the first one, and saves that choice.
	/// </summary>
	void RequestAreaList(System.Action onComplete)
	{
		AreaListSendParam sendParam = new AreaListSendParam();
		sendParam.wid = Singleton<GlobalDataManager>.I.m_CurrentWorld.worldId;

		Singleton<NetworkManager>.I.Request<AreaListSendParam, WorldModel>(
			WorldModel.URL, sendParam,
			(WorldModel ret) =>
			{
				switch (ret.Error)
				{
					case App.Network.Error.OK:
						{
							List<AreaModel.Param> areaParams = ret.result.areas;
							Singleton<GlobalDataManager>.I.m_CurrentWorld.areas = areaParams;

							var expectedArea = areaParams.Where(a => a.areaId == Singleton<GlobalDataManager>.I.m_CommonSaveData.lastAreaId);
							bool existed = expectedArea.Count() > 0;
							AreaModel.Param area = existed ? expectedArea.FirstOrDefault() : areaParams[0];
							Singleton<GlobalDataManager>.I.m_CurrentArea = area;
							Singleton<GlobalDataManager>.I.m_CommonSaveData.lastAreaId = area.areaId;

							onComplete();
						}
						break;

					default:
						Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.YesNo, ret.Error, sel =>
						{
							if (sel == Dialog.Result.Yes)
							{
								RequestAreaList(onComplete);
							}
							else
							{
								SceneManager.ChangeOutGame(OutGameManager.Scene.Fatal);
							}
						});
						break;
				}
			});
	}

	/// <summary>
	/// Resumes only when resuming is enabled and the current location is one of the event's
	/// locations; in that case it opens that location with the event's quests. Otherwise it goes to
	/// event select.
	/// </summary>
	void TryResumeEventQuestList()
	{
		// resume used location at auto quest resume
		bool doResumeLocationOfAutoQuest = false;
		LocationEventModel.Param resumeLocationOfAutoQuest = null;
		if (Singleton<GlobalDataManager>.I.m_CommonSaveData.enableLastEventResume)
		{
			LocationModel.Param lastEventLocation = Singleton<GlobalDataManager>.I.m_CurrentLocation;
			if (lastEventLocation != null)
			{
				LocationEventModel.Param location = Singleton<GlobalDataManager>.I.m_CurrentEvent.events.Find(eventloc => eventloc.locationId == lastEventLocation.locationId);
				if (location != null)
				{
					resumeLocationOfAutoQuest = location;
					doResumeLocationOfAutoQuest = true;
				}
			}
		}

		// revert event resume after checking;
		Singleton<GlobalDataManager>.I.m_CommonSaveData.isLastQuestEvent = false;
		Singleton<GlobalDataManager>.I.m_CommonSaveData.enableLastEventResume = false;

		// do resume
		if (doResumeLocationOfAutoQuest)
		{
			Singleton<GlobalDataManager>.I.m_CurrentLocation = resumeLocationOfAutoQuest;
			m_LocationInfo.m_Quests = Singleton<GlobalDataManager>.I.m_CurrentEvent.quests;
			ChangePlace(UI_Area.Place.Location);
		}
		else
		{
			ChangePlace(UI_Area.Place.EventSelect);
		}
	}

	void RequestEventQuestList()
	{
		difficultButton.CancelChangeOutGame();
		// The frontal collider blocks input during the request. It is lifted on success or on No,
		// but stays up while a Yes retry is in flight.
		Singleton<UIManager>.I.CommonUI.FrontalCollider = true;
		Singleton<NetworkManager>.I.Request<QuestEventListModel>(
			QuestEventListModel.URL,
			(QuestEventListModel ret) =>
			{
				switch (ret.Error)
				{
					case App.Network.Error.OK:
						{
							Singleton<GlobalDataManager>.I.m_CurrentEvent = ret.result;
							Singleton<UIManager>.I.CommonUI.FrontalCollider = false;
							m_IsEventMode = true;
							TryResumeEventQuestList();
						}
						break;

					default:
						Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.YesNo, ret.Error, sel =>
						{
							if (sel == Dialog.Result.Yes)
							{
								RequestEventQuestList();
							}
							else
							{
								Singleton<UIManager>.I.CommonUI.FrontalCollider = false;
								SceneManager.ChangeOutGame(OutGameManager.Scene.Fatal);
							}
						});
						break;
				}
			});
	}

	bool m_IsCheckRecommendRegistOnetime = true;

	/// <summary>
	/// Passes the result of the startup bundle check straight to the caller.
	/// </summary>
	public void RequestCheckStartupData(System.Action<bool> onComplete)
	{
		StartCoroutine(Singleton<OutGameManager>.I.CheckVersionStartupDownloadBundles(this, (bool r) =>{
			onComplete(r);
		}));
	}
	#endregion

	#region Location移動演出
	public float m_CameraDelay = 0.5f;
	public float m_CameraTime = 1.5f;
	public float m_IconDelay = 1.5f;
	public float m_IconTime = 0.5f;

	public Vector3 m_Ofs = Vector3.down * 30;

	bool m_doesNeedMapInAnimation = true;
	bool m_hasCompletedZoom = true;

	public float m_TestCharaWalkSpeed = 225;

	private UI_VipDetail m_VipDetail;
	private CheckVipModel.Param m_CheckVipInfo;
	bool m_bShowAfterDailyBonus = false;
	#endregion

	#region inspector member
	public ChapterTitleInfo m_ChapterTitleInfo = new ChapterTitleInfo();

	[SerializeField] public GameObject m_OverAll;

	[SerializeField] public GameObject m_PlaceMap;
	[SerializeField] protected GameObject m_PlaceEventSelect;
	[SerializeField] protected GameObject m_PlaceLocation;
	[SerializeField] protected GameObject m_PlaceFriend;
	[SerializeField] protected GameObject m_PlaceDeck;
	[SerializeField] protected GameObject m_PlaceCoop;
	[SerializeField] protected GameObject m_PlaceSearchNum;
	[SerializeField] protected GameObject m_CommonBG;

	/// <summary>
	/// Per-place views. Awake links the location, helper and deck views together, and the request
	/// and list methods fill them.
	/// </summary>
	public MapInfo m_MapInfo = new MapInfo();
	public EventSelectInfo m_EventSelectInfo = new EventSelectInfo();
	public LocationInfo m_LocationInfo = new LocationInfo();
	public DetailInfo m_DetailInfo = new DetailInfo();
	public HelperViewInfo m_FriendInfo = new HelperViewInfo();
	public DeckInfo m_DeckInfo = new DeckInfo();
	public CoopInfo m_CoopInfo = new CoopInfo();
	public SearchNumInfo m_SearchNumInfo = new SearchNumInfo();
	#endregion
}
