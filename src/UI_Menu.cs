/*
 * Runs the out-game menu overlay: a top bar with status and item/menu buttons, a bottom tab bar
 * that switches scenes, a common menu of secondary actions, and pop-up panels built from Resources
 * prefabs. Awake points the anchors at the UI camera, builds the hidden unit-detail panel, applies
 * the platform and download-button state, and closes everything. After that, Update re-evaluates
 * the town, portal and gacha tab badges and the recharge button every frame from GlobalDataManager
 * state. Clicks reach OnButton and the OnButton-prefixed handlers, which dispatch on the clicked
 * GameObject or open panels. Most panels are destroyed and re-instantiated on each open, and a
 * close callback destroys them, clears the field and calls RefreshBadge. Network actions raise the
 * common UI's FrontalCollider around each request.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class UI_Menu : UIController
{
	[SerializeField]
	UI_TopMenu m_TopMenu;

	[SerializeField]
	GameObject m_TopMenuStatus;

	[SerializeField]
	GameObject m_TopMenuBoost;

	[SerializeField]
	UIButton m_TopMenuItemButton;

	[SerializeField]
	UIButton m_TopMenuMenuButton;

	[SerializeField]
	UIBadge m_BottomBadgeQuest;

	[SerializeField]
	UIBadge m_BottomBadgeTown;

	[SerializeField]
	UIBadge m_BottomBadgeDeck;

	[SerializeField]
	UIBadge m_BottomBadgePortal;

	[SerializeField]
	UIBadge m_BottomBadgeGacha;

	[SerializeField]
	GameObject m_BottomMenu;

	/// <summary>
	/// Awake gives every anchor in this list the system GUI camera. Both bottom-menu screen
	/// animations also reset each anchor's local y to 0, so the tween moves only the menu root.
	/// </summary>
	[SerializeField]
	List<UIAnchor> m_BottomButtonAnchors;

	[SerializeField]
	UIButton m_ButtonBottomQuest;

	[SerializeField]
	UIButton m_ButtonBottomTown;

	[SerializeField]
	UIButton m_ButtonBottomInn;

	[SerializeField]
	UIButton m_ButtonBottomPortal;

	[SerializeField]
	UIButton m_ButtonBottomGacha;

	[SerializeField]
	UIButton m_ButtonBottomShop;

	[SerializeField]
	UISprite m_SpriteBottomQuest;

	[SerializeField]
	UISprite m_SpriteBottomTown;

	[SerializeField]
	UISprite m_SpriteBottomInn;

	[SerializeField]
	UISprite m_SpriteBottomPortal;

	[SerializeField]
	UISprite m_SpriteBottomGacha;

	[SerializeField]
	UISprite m_SpriteBottomShop;

	[SerializeField]
	UISprite m_SpriteBottomQuestLabel;

	[SerializeField]
	UISprite m_SpriteBottomTownLabel;

	[SerializeField]
	UISprite m_SpriteBottomInnLabel;

	[SerializeField]
	UISprite m_SpriteBottomPortalLabel;

	[SerializeField]
	UISprite m_SpriteBottomGachaLabel;

	[SerializeField]
	UISprite m_SpriteBottomShopLabel;

	[SerializeField]
	UISprite m_RequestMutualFollowBadge;

	[SerializeField]
	UISprite m_RequestInviteMultiplayBadge;

	[SerializeField]
	UITexture m_SpriteBottomQuestSelectingLight;

	[SerializeField]
	UITexture m_SpriteBottomTownSelectingLight;

	[SerializeField]
	UITexture m_SpriteBottomInnSelectingLight;

	[SerializeField]
	UITexture m_SpriteBottomPortalSelectingLight;

	[SerializeField]
	UITexture m_SpriteBottomGachaSelectingLight;

	[SerializeField]
	GameObject m_CommonMenu;

	[SerializeField]
	UIButton m_CommonMenuButtonSerial;

	[SerializeField]
	UIButton m_CommonMenuButtonFriend;

	[SerializeField]
	UIButton m_CommonMenuButtonPresent;

	[SerializeField]
	UIButton m_CommonMenuButtonProfile;

	[SerializeField]
	UIButton m_CommonMenuButtonOption;

	[SerializeField]
	UIButton m_CommonMenuButtonMutualFollow;

	[SerializeField]
	UI_InputSerial m_SerialInput;

	[SerializeField]
	UI_Opinion m_OpinionInput;

	[SerializeField]
	UIBadge m_BadgeFriend;

	[SerializeField]
	UIBadge m_BadgePresent;

	/// <summary>
	/// The m_cDL objects are switched on and off as one group by SetupPlatform, depending on
	/// tutorial and area progress.
	/// </summary>
	[SerializeField]
	GameObject m_cDLParent;

	[SerializeField]
	GameObject m_cDLBtn1;

	[SerializeField]
	GameObject m_cDLBtn1Update;

	[SerializeField]
	GameObject m_cDLBtn2;

	[SerializeField]
	GameObject m_cDLBtn2Update;

	[SerializeField]
	GameObject m_cDLBg;

	[SerializeField]
	GameObject m_cDLBtnBack;

	[SerializeField]
	GameObject m_cDLOldTittle;

	[SerializeField]
	GameObject m_cDLOldBg;

	[SerializeField]
	GameObject m_cDLOldBtn0;

	/// <summary>
	/// Each of these panel fields holds an instance only while that panel is open. The panel's
	/// close callback or CloseAll destroys the object and sets the field back to null.
	/// </summary>
	UI_UserStatus m_UserStatus;

	UI_Option m_Option;

	UI_ItemList m_ItemList;

	UI_Present m_Present;

	UI_TownMission m_TownMission;

	public UI_AreaTalkReadReward AreaTalkReadReward { get { return m_AreaTalkReadReward; } }
	[SerializeField]
	UI_AreaTalkReadReward m_AreaTalkReadReward;

	UI_BrigadeStatus m_BrigadeStatus;

	/// <summary>
	/// Unlike most panels, this one is created once by InitUnitDetail and then reused by activating
	/// and deactivating it.
	/// </summary>
	UI_UnitDetail_China m_UnitDetail;
	public bool IsUnitDetailOpen {
		// Uses activeInHierarchy, so this also reads false while the menu itself is inactive. It
		// reads false before the panel exists.
		get { return m_UnitDetail != null ? m_UnitDetail.gameObject.activeInHierarchy : false; }
	}

	/// <summary>
	/// The weapon detail is rebuilt on every OpenWeaponSkillDetail, so the prefab variant always
	/// matches the accessory flag passed for that open.
	/// </summary>
	UI_WeaponSkillDetail m_WeaponSkillDetail;
	public bool IsWeaponDetailOpen {
		get { return m_WeaponSkillDetail != null ? m_WeaponSkillDetail.gameObject.activeInHierarchy : false; }
	}

	UI_MutualFollow m_MutualFollow;

	/// <summary>
	/// At most one finger exists at a time, because OpenBottomMenu and its createFinger helper
	/// destroy any previous finger before making a new one.
	/// </summary>
	public UI_Finger m_TutorialFinger { get; private set; }
	/// <summary>
	/// Found by a fixed hierarchy path in Awake. If that path changes, Find returns null and Update
	/// simply stops toggling the recharge button.
	/// </summary>
	Transform m_ChargeButton;

	/// <summary>
	/// Slot positions used by OpenCommonMenu. Five entries are needed when the mutual-follow button
	/// is shown and four otherwise. A shorter array leaves every button where it is.
	/// </summary>
	[SerializeField] private Vector3[] commonButtonPos;

	[SerializeField]
	private UIButton m_ButtonAchievement;
	[SerializeField]
	private UISprite m_SpriteIconAchievement_ios;
	[SerializeField]
	private UISprite m_SpriteIconAchievement_ggl;
	/// <summary>
	/// Filled by the first successful achievement request and returned directly on later requests.
	/// The achievement button clears it after pushing not-uploaded entries, so the next press
	/// fetches fresh data.
	/// </summary>
	AchievementListModel.Param m_AchievementListCache;

	/// <summary>
	/// Returns the top menu object if one is assigned and otherwise the bottom menu. Unity's object
	/// truth test also treats a destroyed top menu as absent.
	/// </summary>
	public GameObject GetExtraMenuParentObject()
	{
		if( m_TopMenu )
		{
			return m_TopMenu.gameObject;
		}
		return m_BottomMenu;
	}

	/// <summary>
	/// The order matters: the unit-detail panel and platform state are set up before CloseAll hides
	/// the menus and clears any panels.
	/// </summary>
	void Awake()
	{
		foreach( UIAnchor anchor in m_BottomButtonAnchors )
		{
			anchor.uiCamera = Singleton<UIManager>.I.SystemGUICamera.camera;
		}
		
		InitUnitDetail();
		SetupPlatform();
		
		CloseAll();
		
		m_BottomBadgeQuest.SetBadgeVisible(false);
		
		// The town, portal and gacha badges are switched into alert style before being hidden.
		// Update later only toggles their visibility. The quest and deck badges are only hidden.
		m_BottomBadgeTown.SetAlert();
		m_BottomBadgeTown.SetBadgeVisible(false);
		
		m_BottomBadgeDeck.SetBadgeVisible(false);
		
		m_BottomBadgePortal.SetAlert();
		m_BottomBadgePortal.SetBadgeVisible(false);
		
		m_BottomBadgeGacha.SetAlert();
		m_BottomBadgeGacha.SetBadgeVisible(false);

		m_ChargeButton = this.transform.Find("Anchor (TopMenu)/TopMenu/Status/Sprite (header02)/Button Recharge");
	}


	/// <summary>
	/// Unity calls this on both pausing and resuming, and the flag is ignored, so the follow and
	/// invite badges are re-read on every transition.
	/// </summary>
	void OnApplicationPause( bool _pauseStatus )
	{
		RefreshBottomMenu();
	}

	
	/// <summary>
	/// Badge checks run only while the bottom menu is active, and each one only once the tutorial
	/// has enabled its tab. The recharge button is updated whenever it was found.
	/// </summary>
	void Update()
	{
		if( m_BottomMenu != null )
		{
			if( m_BottomMenu.activeSelf )
			{
				if( Singleton<GlobalDataManager>.I.m_Tutorial.IsEnableTown() )
				{
					m_BottomBadgeTown.SetBadgeVisible( CheckTownAlertDisplay() );
				}

				if( Singleton<GlobalDataManager>.I.m_Tutorial.IsEnablePortal() )
				{
					// The portal badge needs the portal tab to be usable (area 2 or later,
					// tutorial over, or at the World step) and a co-op event id newer than the
					// last one noted. For example, noted 3 and coopEvent 5 shows the badge, and
					// coopEvent 0 never does.
					m_BottomBadgePortal.SetBadgeVisible(
							( Singleton<GlobalDataManager>.I.m_CurrentArea.areaId >= 2 || 
									!Singleton<GlobalDataManager>.I.m_Tutorial.IsTutorial() || 
									Singleton<GlobalDataManager>.I.m_Tutorial.CurrentStep >= Tutorual.Step.World ) &&
							Singleton<GlobalDataManager>.I.m_CommonSaveData.m_NoticeParams.getLatestCoopQuestId < Singleton<GlobalDataManager>.I.m_Player.status.eventRemind.coopEvent && 
							Singleton<GlobalDataManager>.I.m_Player.status.eventRemind.coopEvent > 0 );
				}

				if( Singleton<GlobalDataManager>.I.m_Tutorial.IsEnableGacha() )
				{
					// Same rule for gacha: with a noted id of 7 the badge appears once shopEvent
					// reaches 8. A shopEvent of 0 keeps it hidden.
					m_BottomBadgeGacha.SetBadgeVisible(
							Singleton<GlobalDataManager>.I.m_CommonSaveData.m_NoticeParams.getLatestGachaEventId < Singleton<GlobalDataManager>.I.m_Player.status.eventRemind.shopEvent && 
							Singleton<GlobalDataManager>.I.m_Player.status.eventRemind.shopEvent > 0 );
				}
			}
		}

		if(m_ChargeButton != null)
		{
			m_ChargeButton.gameObject.SetActive(Singleton<GlobalDataManager>.I.m_Tutorial.IsEnableGachaChara());
		}
	}

	/// <summary>
	/// Returns true when the building must be skipped by the town alert scan: a null building, null
	/// Data, or a resourceType of 98. Only other buildings are checked for production or build
	/// completion.
	/// </summary>
	bool CheckEscapeBuildingType(Building townBuilding)
	{
		if(townBuilding == null)
			return true;

		if(townBuilding.Data == null)
			return true;

		bool isEscapeBuildingType = false;
		
		if(townBuilding.Data.resourceType == 98)
		{
			isEscapeBuildingType = true;
		}
		
		return isEscapeBuildingType;
	}

	/// <summary>
	/// Decides the town tab badge. Mission flags win first. Then any finished production or
	/// construction among the loaded buildings raises it. With no buildings at all, a saved
	/// countdown from NoticeParams decides instead.
	/// </summary>
	bool CheckTownAlertDisplay()
	{
		// ミッションクリア可能、ミッション達成のみはどの状態でもアラート表示
		if( Singleton<GlobalDataManager>.I.m_Player.status.hasTownMissionClear == 1 ||
				Singleton<GlobalDataManager>.I.m_Player.status.hasTownMissionNew == 1 )
		{
			return true;
		}
		
		bool isAlert = false;
		// Set for every building visited, including ones skipped below. It only says whether
		// TownManager had any buildings to scan.
		bool isExits = false;
		
		// The building scan is skipped when TownManager is missing or inactive, so outside the
		// town scene the result falls to the saved countdown below.
		if( Singleton<TownManager>.IsValid() && Singleton<TownManager>.I.gameObject.activeSelf )
		{
			foreach( var building in Singleton<TownManager>.I.Buildings )
			{
				isExits = true;

				if(CheckEscapeBuildingType(building) == true)
					continue;
				
				int nowValue    = 0;
				int maxValue    = 0;
				
				// Production is full when the current value reaches a positive maximum. For
				// example, 5 of 5 alerts, while 0 of 0 does not because the maximum must exceed
				// zero.
				if( building.GetProductionValue( out nowValue, out maxValue ) )
				{
					if( nowValue >= maxValue && maxValue > 0 )
					{
						isAlert = true;
						break;
					}
				}
				
				if( building.Info != null && building.Info.buildRestTime != null )
				{
					// Only buildings with status 0 and a non-empty rest time are timed. The rest
					// time is parsed as a TimeSpan and compared with the time since construction
					// started.
					if( building.Info.status == 0 && !string.IsNullOrEmpty(building.Info.buildRestTime) )
					{
						TimeSpan limit = TimeSpan.Parse( building.Info.buildRestTime );
						// Remaining = limit − elapsed. For example, a limit of 01:00:00 with
						// construction started 70 minutes ago gives −10 minutes, so the alert is
						// raised.
						TimeSpan ts    = limit - new TimeSpan( System.DateTime.Now.Ticks - building.ConstructStartTime.Ticks );
						if( ts.TotalSeconds < 0.0d )
						{
							isAlert = true;
							break;
						}
					}
				}
			}
		}

		// 一つも建物ないとき = 見たことがない方幕の可能性あり
		if (!isExits)
		{
			// A value of 0 means the alert is already due. A positive value counts down from the
			// saved start time. A negative value never raises the alert here.
			var remainSec = Singleton<GlobalDataManager>.I.m_CommonSaveData.m_NoticeParams.getTownAlertRemainSeconds;

			if (remainSec == 0)
			{
				isAlert = true;
			}
			else if (remainSec > 0 && !string.IsNullOrEmpty(Singleton<GlobalDataManager>.I.m_CommonSaveData.m_NoticeParams.getTownAlertStartTime))
			{
				// The start time is stored as a tick count in a string. For example, a remaining
				// value of 300 with 400 seconds elapsed since those ticks clears the countdown to
				// 0 and raises the alert.
				var begin = Int64.Parse(Singleton<GlobalDataManager>.I.m_CommonSaveData.m_NoticeParams.getTownAlertStartTime);
				var ts = new TimeSpan(System.DateTime.Now.Ticks - begin);
				if (ts.TotalSeconds > Singleton<GlobalDataManager>.I.m_CommonSaveData.m_NoticeParams.getTownAlertRemainSeconds)
				{
					// 発生時間を過ぎていたら消去する
					Singleton<GlobalDataManager>.I.m_CommonSaveData.m_NoticeParams.getTownAlertRemainSeconds = 0;
					isAlert = true;
				}
			}
		}
		
		return isAlert;
	}

	//=====================================================================
	//=====================================================================
	//=====================================================================
	//=====================================================================
	//=====================================================================
	//=====================================================================

	public void InitWeaponSkillDetail(bool isAccessoryOpen)
	{
		// Always destroys the old panel before creating the new one, so only one weapon-detail
		// instance exists. The new panel starts hidden until OpenWeaponSkillDetail shows it.
		DestroyWeaponSkillDetail();

		CreateWeaponSkillDetail(isAccessoryOpen);

		if (m_WeaponSkillDetail != null)
		{
			m_WeaponSkillDetail.gameObject.SetActive(false);
		}
	}

	public void InitUnitDetail()
	{
		// Same destroy-then-create cycle as the weapon detail. It is called from Awake, so the
		// panel exists before any OpenUnitDetail call.
		DestroyUnitDetail();
		
		CreateUnitDetail();
		
		if( m_UnitDetail != null )
		{
			m_UnitDetail.gameObject.SetActive(false);
		}
	}

	void CreateUnitDetail()
	{
		// Loads the panel prefab from Resources, parents it under this menu, and keeps a reference
		// to its UI_UnitDetail_China component.
		string path = "Resources_CN/UI/Prefabs/UI_UnitDetail_China";
		
		GameObject go = Instantiate( Resources.Load( path ) ) as GameObject;
		go.transform.parent = transform;
		go.transform.localScale = Vector3.one;
		// Sets the world position, not the local one, to Vector3.back, which places the panel one
		// unit toward the camera on z.
		go.transform.position = Vector3.back;
		m_UnitDetail = go.GetComponent<UI_UnitDetail_China>();
	}
	
	void DestroyUnitDetail()
	{
		if( m_UnitDetail != null )
		{
			Destroy( m_UnitDetail.gameObject );
			m_UnitDetail = null;
		}
	}

	private void CreateWeaponSkillDetail(bool isOpenAccessorySkill)
	{
		// The plain prefab is used by default, and the v2 prefab is used when accessory skills are
		// requested.
		string path = "UI/Prefabs/UI_WeaponSkillDetail";

		if (isOpenAccessorySkill == true)
		{
			path = "UI/Prefabs/UI_WeaponSkillDetail_v2";
		}
		
		GameObject go = Instantiate( Resources.Load( path ) ) as GameObject;
		// Unlike the unit detail, a failed load here leaves m_WeaponSkillDetail unchanged.
		// InitWeaponSkillDetail has already cleared it, so callers see null.
		if (go != null)
		{
			go.transform.parent = transform;
			go.transform.localScale = Vector3.one;
			go.transform.position = Vector3.zero;
			m_WeaponSkillDetail = go.GetComponent<UI_WeaponSkillDetail>();
		}
	}

	private void DestroyWeaponSkillDetail()
	{
		if( m_WeaponSkillDetail != null )
		{
			Destroy( m_WeaponSkillDetail.gameObject );
			m_WeaponSkillDetail = null;
		}
	}

	//=====================================================================
	//=====================================================================
	//=====================================================================
	void SetupPlatform()
	{
		// Purchase type 1 hides the achievement button. Any other type shows the Google icon
		// variant and hides the iOS one, each only if that sprite is assigned.
		if(Native.GetPurchaseType() == 1)
		{
			m_ButtonAchievement.gameObject.SetActive(false);
		}
		else
		{
			if(m_SpriteIconAchievement_ggl != null)
			{
				m_SpriteIconAchievement_ggl.gameObject.SetActive(true);
			}
			if(m_SpriteIconAchievement_ios != null)
			{
				m_SpriteIconAchievement_ios.gameObject.SetActive(false);
			}
		}

		bool IsDLComplete = false;

		// Download buttons count as available once the tutorial has reached the World step or the
		// current area id is 2 or higher. Both singletons are null-checked here.
		if( (Singleton<GlobalDataManager>.I.m_Tutorial != null && Singleton<GlobalDataManager>.I.m_Tutorial.CurrentStep >= Tutorual.Step.World) || 
				(Singleton<GlobalDataManager>.I.m_CurrentArea != null && Singleton<GlobalDataManager>.I.m_CurrentArea.areaId >= 2) )
		{
			IsDLComplete = true;
		}

		// Both branches hide the old button 0 and show the old background and title. Only the
		// completed branch shows the download parent and its first button.
		if( IsDLComplete )
		{
			m_cDLOldBtn0.SetActive(false);
			m_cDLOldBg.SetActive(true);
			m_cDLOldTittle.SetActive(true);
			m_cDLParent.SetActive(true);
			m_cDLBtn1.SetActive(true);
			m_cDLBtn1Update.SetActive(false);
			m_cDLBtn2.SetActive(false);
			m_cDLBg.SetActive(false);
			m_cDLBtnBack.SetActive(false);
		}
		else
		{
			m_cDLOldBtn0.SetActive(false);
			m_cDLOldBg.SetActive(true);
			m_cDLOldTittle.SetActive(true);
			m_cDLParent.SetActive(false);
			m_cDLBtn1.SetActive(false);
			m_cDLBtn1Update.SetActive(false);
			m_cDLBtn2.SetActive(false);
			m_cDLBg.SetActive(false);
			m_cDLBtnBack.SetActive(false);
		}
	}

	//=====================================================================
	//=====================================================================
	void OpenCommonMenu()
	{
		// Sets up the common menu for the pouch button. The serial button follows the player's
		// codeDispFlag.
		m_CommonMenu.SetActive(true);

		m_CommonMenuButtonSerial.gameObject.SetActive( Singleton<GlobalDataManager>.I.m_Player.info.codeDispFlag );

		// The mutual-follow button is inserted at the first slot only for a player whose
		// IsModiedName flag is set and whose app arguments carry the friend-link key. The other
		// buttons then shift down one slot.
		if( Singleton<GlobalDataManager>.I.m_Player.info.IsModiedName == true
				&& Singleton<GlobalDataManager>.I.m_AppArgKeys.ContainsKey( GlobalDataManager.APPARGKEY_FRIENDLINK ) == true )
		{
			if( commonButtonPos.Length >= 5 )
			{
				m_CommonMenuButtonMutualFollow.gameObject.SetActive(true);
				m_CommonMenuButtonMutualFollow.transform.localPosition = commonButtonPos[0];
				m_CommonMenuButtonFriend.transform.localPosition = commonButtonPos[1];
				m_CommonMenuButtonProfile.transform.localPosition = commonButtonPos[2];
				m_CommonMenuButtonOption.transform.localPosition = commonButtonPos[3];
				m_CommonMenuButtonSerial.transform.localPosition = commonButtonPos[4];
			}
		}
		else
		{
			if (commonButtonPos.Length >= 4)
			{
				m_CommonMenuButtonMutualFollow.gameObject.SetActive(false);
				m_CommonMenuButtonFriend.transform.localPosition = commonButtonPos[0];
				m_CommonMenuButtonProfile.transform.localPosition = commonButtonPos[1];
				m_CommonMenuButtonOption.transform.localPosition = commonButtonPos[2];
				m_CommonMenuButtonSerial.transform.localPosition = commonButtonPos[3];
			}
		}
	}

	//=====================================================================
	//=====================================================================
	public void CloseAll()
	{
		// Hides both menu bars and the common menu, closes the serial input, and destroys every
		// panel held in a field. The unit-detail panel is only deactivated, because it is reused.
		CloseTopMenu();

		CloseBottomMenu();

		m_CommonMenu.SetActive(false);

		m_SerialInput.Close();

		if( m_UserStatus != null )
		{
			Destroy( m_UserStatus.gameObject );
			m_UserStatus = null;
		}

		if( m_Option != null )
		{
			Destroy( m_Option.gameObject );
			m_Option = null;
		}

		if( m_ItemList != null )
		{
			Destroy( m_ItemList.gameObject );
			m_ItemList = null;
		}

		if( m_Present != null )
		{
			Destroy( m_Present.gameObject );
			m_Present = null;
		}

		if( m_TownMission != null )
		{
			Destroy( m_TownMission.gameObject );
			m_TownMission = null;
		}

		if( null != m_BrigadeStatus )
		{
			Destroy( m_BrigadeStatus.gameObject );
			m_BrigadeStatus = null;
		}

		if( m_UnitDetail != null )
		{
			m_UnitDetail.gameObject.SetActive(false);
		}

		if( null != m_MutualFollow )
		{
			Destroy( m_MutualFollow.gameObject );
			m_MutualFollow = null;
		}
	}

	//=====================================================================
	//=====================================================================

	static void OpenLockedMessage()
	{
		// Static so that the static GotoFriend can also use it. It shows an OK dialog with the
		// locked-menu message and a callback that does nothing.
		string msg = Singleton<MessageManager>.I.GetMessage( Message.Common_msg.MENU_WARN_LOCKED );
		Singleton<UIManager>.I.CommonUI.OpenDialog( Dialog.Type.OK, msg, delegate( Dialog.Result ret ){},false );
	}

	//=====================================================================
	//=====================================================================
	//=====================================================================
	//=====================================================================
	public void OpenTopMenu()
	{
		// Reapplies SetupPlatform on every open, so the download buttons track tutorial and area
		// progress reached since Awake.
		SetupPlatform();

		m_TopMenu.Refresh();
		m_TopMenu.gameObject.SetActive(true);

		// Opening the top menu also calls HideExtraMenu(false) on the extra menu, when there is
		// one.
		if( Singleton<OutGameManager>.I.ExtraMenu != null )
		{
			Singleton<OutGameManager>.I.ExtraMenu.HideExtraMenu(false);
		}
	}
	
	public void OpenOnlyTopStatus()
	{
		// Opens the whole top menu first, so Refresh and SetupPlatform still run, and then asks
		// the top menu to leave only the status visible.
		OpenTopMenu();
		
		m_TopMenu.ShowOnlyTopStatus();
	}

	public void CloseTopMenu()
	{
		m_TopMenu.gameObject.SetActive(false);
	}

	public bool IsActiveTopMenu()
	{
		return m_TopMenu.gameObject.activeSelf;
	}

	public bool IsActiveBottomMenu()
	{
		return m_BottomMenu.gameObject.activeSelf;
	}

	// 推定値
	// iTweenの最中は正確でない可能性がある
	public bool isInScreenTopMenu { get; private set; }

	/// <summary>
	/// Stops any running ScreenAnimation tweens first, so repeated calls never stack movements. A
	/// time of exactly 0 snaps into place. Otherwise the parts start off-screen (status 200 up,
	/// item button 400 left, menu button 400 right) and ease back to 0.
	/// </summary>
	public void ScreenInTopMenu( float time = 1.0f )
	{
		// The flag is set before the tween finishes, so it reports the target state rather than
		// the current position.
		isInScreenTopMenu = true;

		iTween.StopByName( m_TopMenuStatus.gameObject, "ScreenAnimation" );
		iTween.StopByName( m_TopMenuItemButton.gameObject, "ScreenAnimation" );
		iTween.StopByName( m_TopMenuMenuButton.gameObject, "ScreenAnimation" );
		if( time == 0.0f )
		{
			m_TopMenuStatus.transform.localPosition = Vector3.zero;
			m_TopMenuItemButton.transform.localPosition = Vector3.zero;
			m_TopMenuMenuButton.transform.localPosition = Vector3.zero;
		}
		else
		{
			m_TopMenuStatus.transform.localPosition = new Vector3( 0, 200 );
			m_TopMenuItemButton.transform.localPosition = new Vector3( -400, 0 );
			m_TopMenuMenuButton.transform.localPosition = new Vector3( 400, 0 );
			iTween.MoveTo( m_TopMenuStatus.gameObject, iTween.Hash( "name", "ScreenAnimation", "y", 0.0f, "islocal", true, "time", time, "easetype", iTween.EaseType.easeOutQuad ) );
			iTween.MoveTo( m_TopMenuItemButton.gameObject, iTween.Hash( "name", "ScreenAnimation", "x", 0.0f, "islocal", true, "time", time, "easetype", iTween.EaseType.easeOutQuad ) );
			iTween.MoveTo( m_TopMenuMenuButton.gameObject, iTween.Hash( "name", "ScreenAnimation", "x", 0.0f, "islocal", true, "time", time, "easetype", iTween.EaseType.easeOutQuad ) );
		}
	}

	/// <summary>
	/// Mirror of ScreenInTopMenu: a time of 0 snaps the three parts to their off-screen offsets.
	/// Otherwise they start at the origin and ease out to y 200, x −400 and x 400.
	/// </summary>
	public void ScreenOutTopMenu( float time = 1.0f )
	{
		isInScreenTopMenu = false;

		iTween.StopByName( m_TopMenuStatus.gameObject, "ScreenAnimation" );
		iTween.StopByName( m_TopMenuItemButton.gameObject, "ScreenAnimation" );
		iTween.StopByName( m_TopMenuMenuButton.gameObject, "ScreenAnimation" );
		if( time == 0.0f )
		{
			m_TopMenuStatus.transform.localPosition = new Vector3( 0, 200 );
			m_TopMenuItemButton.transform.localPosition = new Vector3( -400, 0 );
			m_TopMenuMenuButton.transform.localPosition = new Vector3( 400, 0 );
		}
		else
		{
			m_TopMenuStatus.transform.localPosition = Vector3.zero;
			m_TopMenuItemButton.transform.localPosition = Vector3.zero;
			m_TopMenuMenuButton.transform.localPosition = Vector3.zero;
			iTween.MoveTo( m_TopMenuStatus.gameObject, iTween.Hash( "name", "ScreenAnimation", "y", 200.0f, "islocal", true, "time", time, "easetype", iTween.EaseType.easeOutQuad ) );
			iTween.MoveTo( m_TopMenuItemButton.gameObject, iTween.Hash( "name", "ScreenAnimation", "x", -400.0f, "islocal", true, "time", time, "easetype", iTween.EaseType.easeOutQuad ) );
			iTween.MoveTo( m_TopMenuMenuButton.gameObject, iTween.Hash( "name", "ScreenAnimation", "x", 400.0f, "islocal", true, "time", time, "easetype", iTween.EaseType.easeOutQuad ) );
		}
	}

	/// <summary>
	/// Moves only the item and menu buttons. The status bar and isInScreenTopMenu are left alone.
	/// </summary>
	public void ScreenInItemAndMenu( float time = 1.0f )
	{
		iTween.StopByName( m_TopMenuItemButton.gameObject, "ScreenAnimation" );
		iTween.StopByName( m_TopMenuMenuButton.gameObject, "ScreenAnimation" );
		if( time == 0.0f )
		{
			m_TopMenuItemButton.transform.localPosition = Vector3.zero;
			m_TopMenuMenuButton.transform.localPosition = Vector3.zero;
		}
		else
		{
			m_TopMenuItemButton.transform.localPosition = new Vector3( -400, 0 );
			m_TopMenuMenuButton.transform.localPosition = new Vector3( 400, 0 );
			iTween.MoveTo( m_TopMenuItemButton.gameObject, iTween.Hash( "name", "ScreenAnimation", "x", 0.0f, "islocal", true, "time", time, "easetype", iTween.EaseType.easeOutQuad ) );
			iTween.MoveTo( m_TopMenuMenuButton.gameObject, iTween.Hash( "name", "ScreenAnimation", "x", 0.0f, "islocal", true, "time", time, "easetype", iTween.EaseType.easeOutQuad ) );
		}
	}

	/// <summary>
	/// Reverse of ScreenInItemAndMenu, using the same −400 and 400 offsets and the same snap when
	/// time is 0.
	/// </summary>
	public void ScreenOutItemAndMenu( float time = 1.0f )
	{
		iTween.StopByName( m_TopMenuItemButton.gameObject, "ScreenAnimation" );
		iTween.StopByName( m_TopMenuMenuButton.gameObject, "ScreenAnimation" );

		if( time == 0.0f )
		{
			m_TopMenuItemButton.transform.localPosition = new Vector3( -400, 0 );
			m_TopMenuMenuButton.transform.localPosition = new Vector3( 400, 0 );
		}
		else
		{
			m_TopMenuItemButton.transform.localPosition = Vector3.zero;
			m_TopMenuMenuButton.transform.localPosition = Vector3.zero;
			iTween.MoveTo( m_TopMenuItemButton.gameObject, iTween.Hash( "name", "ScreenAnimation", "x", -400.0f, "islocal", true, "time", time, "easetype", iTween.EaseType.easeOutQuad ) );
			iTween.MoveTo( m_TopMenuMenuButton.gameObject, iTween.Hash( "name", "ScreenAnimation", "x", 400.0f, "islocal", true, "time", time, "easetype", iTween.EaseType.easeOutQuad ) );
		}
	}

	public void RefreshTopMenu()
	{
		m_TopMenu.Refresh();
	}

	//=====================================================================
	//=====================================================================
	//=====================================================================
	//=====================================================================
	public void OpenBottomMenu()
	{
		// Rebuilds the bottom tab bar from tutorial state. It sets tab sprites, button
		// interactivity and labels, places the tutorial finger, lights the tab of the current
		// scene, and finally refreshes the follow and invite badges.
		m_BottomMenu.SetActive(true);

		if( Singleton<OutGameManager>.I.ExtraMenu != null )
		{
			Singleton<OutGameManager>.I.ExtraMenu.gameObject.SetActive(true);
		}

		// タブの点灯消灯
		if( Singleton<OutGameManager>.IsValid() )
		{
			// フォトショのファイル名で中身が決まるので注意
			m_SpriteBottomQuest.spriteName = Singleton<GlobalDataManager>.I.m_Tutorial.IsEnableQuest() ? "btn_bottom_quest" : "btn_bottom_quest_off";
			m_SpriteBottomTown.spriteName = Singleton<GlobalDataManager>.I.m_Tutorial.IsEnableTown() ? "btn_bottom_town" : "btn_bottom_town_off";
			m_SpriteBottomInn.spriteName = Singleton<GlobalDataManager>.I.m_Tutorial.IsEnableInn() ? "btn_bottom_deck" : "btn_bottom_deck_off";
			// The portal tab is lit only when the portal is enabled and the area, tutorial or
			// World-step condition also holds. The button and label below use the same condition.
			m_SpriteBottomPortal.spriteName = Singleton<GlobalDataManager>.I.m_Tutorial.IsEnablePortal() && ( Singleton<GlobalDataManager>.I.m_CurrentArea.areaId >= 2 || !Singleton<GlobalDataManager>.I.m_Tutorial.IsTutorial() || Singleton<GlobalDataManager>.I.m_Tutorial.CurrentStep >= Tutorual.Step.World ) ? "btn_bottom_portal" : "btn_bottom_portal_off";
			m_SpriteBottomGacha.spriteName = Singleton<GlobalDataManager>.I.m_Tutorial.IsEnableGacha() ? "btn_bottom_gacha" : "btn_bottom_gacha_off";
			m_SpriteBottomShop.spriteName = "btn_bottom_shop_off";
		}

		// Both the UIButton state and its collider are set, so a locked tab neither looks active
		// nor receives touches.
		m_ButtonBottomQuest.isEnabled = m_ButtonBottomQuest.collider.enabled = Singleton<GlobalDataManager>.I.m_Tutorial.IsEnableQuest();
		m_ButtonBottomTown.isEnabled = m_ButtonBottomTown.collider.enabled = Singleton<GlobalDataManager>.I.m_Tutorial.IsEnableTown();
		m_ButtonBottomInn.isEnabled = m_ButtonBottomInn.collider.enabled = Singleton<GlobalDataManager>.I.m_Tutorial.IsEnableInn();
		m_ButtonBottomPortal.isEnabled = m_ButtonBottomPortal.collider.enabled = (Singleton<GlobalDataManager>.I.m_CurrentArea.areaId >= 2 || !Singleton<GlobalDataManager>.I.m_Tutorial.IsTutorial() || Singleton<GlobalDataManager>.I.m_Tutorial.CurrentStep >= Tutorual.Step.World ) && Singleton<GlobalDataManager>.I.m_Tutorial.IsEnablePortal();
		m_ButtonBottomGacha.isEnabled = m_ButtonBottomGacha.collider.enabled = Singleton<GlobalDataManager>.I.m_Tutorial.IsEnableGacha();

		m_SpriteBottomQuestLabel.gameObject.SetActive( Singleton<GlobalDataManager>.I.m_Tutorial.IsEnableQuest() );
		m_SpriteBottomTownLabel.gameObject.SetActive( Singleton<GlobalDataManager>.I.m_Tutorial.IsEnableTown() );
		m_SpriteBottomInnLabel.gameObject.SetActive( Singleton<GlobalDataManager>.I.m_Tutorial.IsEnableInn() );
		m_SpriteBottomPortalLabel.gameObject.SetActive( ( Singleton<GlobalDataManager>.I.m_CurrentArea.areaId >= 2 || !Singleton<GlobalDataManager>.I.m_Tutorial.IsTutorial() || Singleton<GlobalDataManager>.I.m_Tutorial.CurrentStep >= Tutorual.Step.World ) && Singleton<GlobalDataManager>.I.m_Tutorial.IsEnablePortal() );
		m_SpriteBottomGachaLabel.gameObject.SetActive( Singleton<GlobalDataManager>.I.m_Tutorial.IsEnableGacha() );

		if( m_TutorialFinger != null )
		{
			Destroy( m_TutorialFinger.gameObject );
			m_TutorialFinger = null;
		}

		// Every call destroys the previous finger first. When several tutorial checks below match,
		// only the last one's finger survives. For example, with both the quest and town tutorials
		// active, the finger ends up on the town tab.
		System.Func<GameObject, UI_Finger> createFinger = delegate( GameObject parent )
		{
			if( m_TutorialFinger != null )
			{
				Destroy( m_TutorialFinger.gameObject );
				m_TutorialFinger = null;
			}
			
			GameObject go = Instantiate( Resources.Load( "UI/Prefabs/UI_Finger" ) ) as GameObject;
			go.transform.parent = parent.transform;
			go.transform.localScale = Vector3.one;
			go.transform.localPosition = Vector3.up * 75.0f;
			m_TutorialFinger = go.GetComponent<UI_Finger>();
			return m_TutorialFinger;
		};

		// A world tutorial still points at the quest tab, unless a UI_World already exists under
		// the UI manager, which means the world screen is up.
		bool doMoveWorld = Singleton<GlobalDataManager>.I.m_Tutorial.IsGoToWorldTutorial();
		UI_World worldUI = Singleton<UIManager>.I.gameObject.GetComponentInChildren<UI_World>();
		if(worldUI != null)
		{
			doMoveWorld = false;
		}
		
		if( Singleton<GlobalDataManager>.I.m_Tutorial.IsQuestTutorial() || doMoveWorld )
		{
			// Each finger is skipped when the player is already in that tab's scene, so it only
			// points somewhere the player has not yet gone.
			if( Singleton<OutGameManager>.I.GetCurrentScene() != OutGameManager.Scene.Area )
			{
				createFinger( m_ButtonBottomQuest.gameObject );
			}
		}
		if( Singleton<GlobalDataManager>.I.m_Tutorial.IsTownTutorial() && Singleton<GlobalDataManager>.I.m_Tutorial.IsEnableTown() )
		{
			if( Singleton<OutGameManager>.I.GetCurrentScene() != OutGameManager.Scene.Town )
			{
				createFinger( m_ButtonBottomTown.gameObject );
			}
		}
		if( Singleton<GlobalDataManager>.I.m_Tutorial.IsInnTutorial() )
		{
			if( Singleton<OutGameManager>.I.GetCurrentScene() != OutGameManager.Scene.Inn )
			{
				createFinger( m_ButtonBottomInn.gameObject );
			}
		}
		if( Singleton<GlobalDataManager>.I.m_Tutorial.IsPortalTutorial() )
		{
			if( Singleton<OutGameManager>.I.GetCurrentScene() != OutGameManager.Scene.Portal )
			{
				createFinger( m_ButtonBottomPortal.gameObject );
			}
		}
		if( Singleton<GlobalDataManager>.I.m_Tutorial.IsGachaTutorial() )
		{
			if( Singleton<OutGameManager>.I.GetCurrentScene() != OutGameManager.Scene.Gacha )
			{
				createFinger( m_ButtonBottomGacha.gameObject );
			}
		}

		// All selection lights are cleared first, so at most one tab is lit. A scene not listed
		// below lights none.
		m_SpriteBottomQuestSelectingLight.gameObject.SetActive(false);
		m_SpriteBottomTownSelectingLight.gameObject.SetActive(false);
		m_SpriteBottomInnSelectingLight.gameObject.SetActive(false);
		m_SpriteBottomPortalSelectingLight.gameObject.SetActive(false);
		m_SpriteBottomGachaSelectingLight.gameObject.SetActive(false);

		TweenColor tweenColor = null;
		switch(Singleton<OutGameManager>.I.GetCurrentScene())
		{
			case OutGameManager.Scene.Area:
				m_SpriteBottomQuestSelectingLight.gameObject.SetActive(true);
				// A new TweenColor is added each time this path runs. It is configured below to
				// ping-pong the light's alpha from 1 to 0 over one second.
				tweenColor = m_SpriteBottomQuestSelectingLight.gameObject.AddComponent<TweenColor>();
				break;
			case OutGameManager.Scene.Town:
				m_SpriteBottomTownSelectingLight.gameObject.SetActive(true);
				tweenColor = m_SpriteBottomTownSelectingLight.gameObject.AddComponent<TweenColor>();
				break;
			case OutGameManager.Scene.Inn:
				m_SpriteBottomInnSelectingLight.gameObject.SetActive(true);
				tweenColor = m_SpriteBottomInnSelectingLight.gameObject.AddComponent<TweenColor>();
				break;
			case OutGameManager.Scene.Portal:
				m_SpriteBottomPortalSelectingLight.gameObject.SetActive(true);
				tweenColor = m_SpriteBottomPortalSelectingLight.gameObject.AddComponent<TweenColor>();
				break;
			case OutGameManager.Scene.Gacha:
				m_SpriteBottomGachaSelectingLight.gameObject.SetActive(true);
				tweenColor = m_SpriteBottomGachaSelectingLight.gameObject.AddComponent<TweenColor>();
				break;
		}
		if(tweenColor != null)
		{
			tweenColor.from = new Color(1f, 1f, 1f, 1f);
			tweenColor.to = new Color(1f, 1f, 1f, 0f);
			tweenColor.duration = 1f;
			tweenColor.style = UITweener.Style.PingPong;
		}

		RefreshBottomMenu();
	}

	//=====================================================================
	public void RefreshBottomMenu()
	{
		// Each badge is updated only if assigned. They show whether GlobalDataManager reports a
		// pending mutual follow or multiplayer invite.
		if( null != m_RequestMutualFollowBadge )
		{
			m_RequestMutualFollowBadge.gameObject.SetActive( Singleton<GlobalDataManager>.I.IsValidMutualFollow() );
		}

		if( null != m_RequestInviteMultiplayBadge )
		{
			m_RequestInviteMultiplayBadge.gameObject.SetActive( Singleton<GlobalDataManager>.I.IsValidInviteToMulti() );
		}
	}

	//=====================================================================
	//=====================================================================
	public void CloseBottomMenu()
	{
		// Hides the extra menu object together with the bottom bar, so neither stays on screen
		// alone.
		m_BottomMenu.SetActive(false);

		if( Singleton<OutGameManager>.I.ExtraMenu != null )
		{
			Singleton<OutGameManager>.I.ExtraMenu.gameObject.SetActive(false);
		}
	}

	public void ScreenInBottomMenu( float time = 1.0f )
	{
		// Clears the ScreenAnimation tweens and puts each anchor back to y 0 before the menu root
		// is moved.
		iTween.StopByName( m_BottomMenu.gameObject, "ScreenAnimation" );

		foreach( UIAnchor anchor in m_BottomButtonAnchors )
		{
			Vector3 lp = anchor.gameObject.transform.localPosition;
			lp.y = 0.0f;
			anchor.gameObject.transform.localPosition = lp;
		}

		// The bottom-menu tweens below carry no name, so the name-based stop above does not reach
		// them. This stops MoveTo tweens on the menu by type instead.
		iTween.Stop( m_BottomMenu, "MoveTo" );
		if( time == 0.0f )
		{
			m_BottomMenu.transform.localPosition = Vector3.zero;
			if( Singleton<OutGameManager>.I.ExtraMenu != null )
			{
				// On a snap, the extra menu is placed at (0, −1000). On the animated path it
				// starts at x −100 and eases to x 0 alongside the bar rising from y −200 to 0.
				Singleton<OutGameManager>.I.ExtraMenu.transform.localPosition = new Vector3( 0.0f, -1000f, 0.0f );
			}
		}
		else
		{
			m_BottomMenu.transform.localPosition = new Vector3( 0, -200 );
			iTween.MoveTo( m_BottomMenu.gameObject, iTween.Hash( "y", 0.0f, "islocal", true, "time", time, "easetype", iTween.EaseType.easeOutQuad ) );
			if( Singleton<OutGameManager>.I.ExtraMenu != null )
			{
				Singleton<OutGameManager>.I.ExtraMenu.transform.localPosition = new Vector3( -100.0f, -1000f, 0.0f );
				iTween.MoveTo( Singleton<OutGameManager>.I.ExtraMenu.gameObject, iTween.Hash( "x", 0, "islocal", true, "time", time, "easetype", iTween.EaseType.easeOutQuad ) );
			}
		}
	}

	/// <summary>
	/// Reverse of ScreenInBottomMenu. The bar goes to y −200, and the extra menu is placed at y
	/// −640 and sent to x −100, either by snapping or by easing from x 0.
	/// </summary>
	public void ScreenOutBottomMenu( float time = 1.0f )
	{
		iTween.StopByName( m_BottomMenu.gameObject, "ScreenAnimation" );

		foreach( UIAnchor anchor in m_BottomButtonAnchors )
		{
			Vector3 lp = anchor.gameObject.transform.localPosition;
			lp.y = 0.0f;
			anchor.gameObject.transform.localPosition = lp;
		}

		iTween.Stop( m_BottomMenu, "MoveTo" );
		if( time == 0.0f )
		{
			m_BottomMenu.transform.localPosition = new Vector3( 0, -200 );
			if( Singleton<OutGameManager>.I.ExtraMenu != null )
			{
				Singleton<OutGameManager>.I.ExtraMenu.transform.localPosition = new Vector3( -100.0f, -640f, 0.0f );
			}
		}
		else
		{
			m_BottomMenu.transform.localPosition = Vector3.zero;
			iTween.MoveTo( m_BottomMenu.gameObject, iTween.Hash( "y", -200.0f, "islocal", true, "time", time, "easetype", iTween.EaseType.easeOutQuad ) );
			if( Singleton<OutGameManager>.I.ExtraMenu != null )
			{
				Singleton<OutGameManager>.I.ExtraMenu.transform.localPosition = new Vector3( 0.0f, -640f, 0.0f );
				iTween.MoveTo( Singleton<OutGameManager>.I.ExtraMenu.gameObject, iTween.Hash( "x", -100, "islocal", true, "time", time, "easetype", iTween.EaseType.easeOutQuad ) );
			}
		}
	}

	//=====================================================================
	//=====================================================================
	//=====================================================================
	//=====================================================================
	public void OpenBrigadeInfo( PlayerModel.Param player )
	{
		// Replaces any open brigade panel with a fresh instance for the given player. Closing it
		// destroys it and refreshes the friend and present badges.
		if( null != m_BrigadeStatus )
		{
			Destroy( m_BrigadeStatus.gameObject );
			m_BrigadeStatus = null;
		}

		GameObject go = Instantiate( Resources.Load( "UI/Prefabs/UI_BrigadeStatus" ) ) as GameObject;
		go.transform.parent = transform;
		go.transform.localPosition = Vector3.zero;
		go.transform.localScale = Vector3.one;

		m_BrigadeStatus = go.GetComponent<UI_BrigadeStatus>();
		m_BrigadeStatus.Open( player,
				delegate
				{
					Destroy( m_BrigadeStatus.gameObject );
					m_BrigadeStatus = null;

					RefreshBadge();
				}
		);
	}

	//=====================================================================
	//=====================================================================
	public void OpenUnitDetail( UnitModel.Param unit, System.Action onComplete = null )
	{
		
		// Shows the reused panel without a friend. The close callback hides it, then runs
		// onComplete, then refreshes badges.
		m_UnitDetail.gameObject.SetActive(true);
		m_UnitDetail.m_Friend = null;
		m_UnitDetail.Open( unit, Dialog.Type.OK, delegate( UI_UnitDetail i, bool d )
		{
			m_UnitDetail.gameObject.SetActive(false);
			if( onComplete != null ) onComplete();
			RefreshBadge();
		} );
	}

	//=====================================================================
	//=====================================================================
	//=====================================================================
	//=====================================================================
	public void OpenUnitDetail( UnitModel.Param unit, FriendInfo friend, System.Action onComplete = null )
	{
		// Same as the overload above, except the friend is stored on the panel before Open, so it
		// can show friend-specific detail.
		m_UnitDetail.gameObject.SetActive(true);
		m_UnitDetail.m_Friend = friend;
		m_UnitDetail.Open( unit, Dialog.Type.OK, delegate( UI_UnitDetail i, bool d )
		{
			m_UnitDetail.gameObject.SetActive(false);
			if( onComplete != null ) onComplete();
			RefreshBadge();
		} );
	}
	
	//=====================================================================
	//=====================================================================
	public void OpenWeaponSkillDetail( WeaponModel.Param weapon, UnitModel.Param unit, bool forceNoDetail = false, System.Action onComplete = null, bool isShowAccessory = false)
	{
		// Rebuilds the panel for the requested prefab variant before opening. On close it is only
		// hidden, and the next open destroys it.
		InitWeaponSkillDetail(isShowAccessory);

		if (m_WeaponSkillDetail != null)
		{
			m_WeaponSkillDetail.gameObject.SetActive(true);
			m_WeaponSkillDetail.Open(weapon, unit, forceNoDetail, delegate()
			{                         
				CloseWeaponSkillDetail();
				if (onComplete != null)
					onComplete();
			}, isShowAccessory);
		}
	}

	//=====================================================================
	//=====================================================================
	public void CloseWeaponSkillDetail()
	{
		if (m_WeaponSkillDetail != null)
		{
			m_WeaponSkillDetail.gameObject.SetActive(false);
		}
	}

	//=====================================================================
	//=====================================================================
	public void CloseUnitDetail()
	{
		// Does nothing if the panel is missing or not showing. Otherwise it goes through the
		// panel's own OnBackButton instead of deactivating it here.
		if( m_UnitDetail == null )
		{
			return;
		}
		
		if( m_UnitDetail.gameObject.activeInHierarchy )
		{
			m_UnitDetail.OnBackButton();
		}
	}

	//=====================================================================
	//=====================================================================
	//=====================================================================
	//=====================================================================
	public void OpenCardDetail( CardModel.Param card, System.Action onComplete = null )
	{
	}

	//=====================================================================
	//=====================================================================
	//=====================================================================
	//=====================================================================
	public void OpenUserStatus( CardModel.Param leader, UserInfoModel.Param userInfo, UserStatusModel.Param userStatus )
	{
		// Destroys any previous instance and then builds a fresh user-status panel from the leader
		// card, user info and status passed in.
		if( null != m_UserStatus )
		{
			Destroy( m_UserStatus.gameObject );
		}

		GameObject go = Instantiate( Resources.Load( "UI/Prefabs/UI_UserStatus" ) ) as GameObject;
		go.transform.parent = transform;
		go.transform.localPosition = Vector3.zero;
		go.transform.localScale = Vector3.one;

		m_UserStatus = go.GetComponent<UI_UserStatus>();
		m_UserStatus.Open( leader, userInfo, userStatus,
				delegate
				{
					Destroy( m_UserStatus.gameObject );
					m_UserStatus = null;

					RefreshBadge();
				}
		);
	}

	//=====================================================================
	//=====================================================================
	//=====================================================================
	//=====================================================================
	public void OpenItemList()
	{
		// The item list opens with the player's stockItems. Its close handler is set through
		// m_OnClose after Open, and it destroys the panel and refreshes badges.
		if( m_ItemList != null )
		{
			Destroy( m_ItemList.gameObject );
		}

		GameObject go = Instantiate( Resources.Load( "UI/Prefabs/UI_ItemList" ) ) as GameObject;
		go.transform.parent = transform;
		go.transform.localPosition = Vector3.zero;
		go.transform.localScale = Vector3.one;

		m_ItemList = go.GetComponent<UI_ItemList>();
		m_ItemList.Open( Singleton<GlobalDataManager>.I.m_Player.stockItems );
		m_ItemList.m_OnClose =
			delegate
		{
			Destroy( m_ItemList.gameObject );
			m_ItemList = null;

			RefreshBadge();
		};
	}

	/// <summary>
	/// Does nothing when the item list is not open.
	/// </summary>
	public void RefreshItemList( List<ItemModel.Param> items )
	{
		if( m_ItemList != null )
		{
			m_ItemList.RefreshView( items );
		}
	}

	//=====================================================================
	//=====================================================================
	//=====================================================================
	//=====================================================================
	public void OpenOpinionPage()
	{
		m_OpinionInput.Open();
	}

	//=====================================================================
	//=====================================================================
	//=====================================================================
	//=====================================================================
	public void OpenTownMission( System.Action onComplete )
	{
		// The panel's bool result is ignored. The panel is destroyed and badges are refreshed
		// before onComplete runs, so onComplete sees m_TownMission as null.
		if( m_TownMission != null )
		{
			Destroy( m_TownMission.gameObject );
		}
		
		GameObject go = Instantiate( Resources.Load( "UI/Prefabs/UI_TownMission" ) ) as GameObject;
		go.transform.parent = transform;
		go.transform.localPosition = Vector3.zero;
		go.transform.localScale = Vector3.one;
		
		m_TownMission = go.GetComponent<UI_TownMission>();
		m_TownMission.Open(
			delegate(bool result)
			{
				Destroy( m_TownMission.gameObject );
				m_TownMission = null;
				
				RefreshBadge();

				if( onComplete != null )
				{
					onComplete();
				}
			}
		);
	}
	
	//=====================================================================
	//=====================================================================
	//=====================================================================
	//=====================================================================
	public void CloseTownMission()
	{
		if( m_TownMission != null )
		{
			m_TownMission.Close();
		}
	}
	
	
	//=====================================================================
	//pouch
	void OnButtonPouch( GameObject buttonObj )
	{
		// Hides the extra menu, opens the item list and refreshes badges.
		if( Singleton<OutGameManager>.I.ExtraMenu != null )
		{
			Singleton<OutGameManager>.I.ExtraMenu.HideExtraMenu(false);
		}

		OpenItemList();
		
		RefreshBadge();
	}
	
	//=====================================================================
	//present
	void OnButtonPresent( GameObject buttonObj )
	{
		// The present box requires the IsModiedName flag. Without it, only the locked message is
		// shown and no panel is created.
		if( Singleton<OutGameManager>.I.ExtraMenu != null )
		{
			Singleton<OutGameManager>.I.ExtraMenu.HideExtraMenu(false);
		}

		if( Singleton<GlobalDataManager>.I.m_Player.info.IsModiedName )
		{
			if( m_Present != null )
			{
				Destroy( m_Present.gameObject );
			}
			
			GameObject go = Instantiate( Resources.Load( "UI/Prefabs/UI_Present" ) ) as GameObject;
			go.transform.parent = transform;
			go.transform.localPosition = Vector3.zero;
			go.transform.localScale = Vector3.one;
			
			m_Present = go.GetComponent<UI_Present>();
			m_Present.Open( 
				delegate
				{
					Destroy( m_Present.gameObject );
					m_Present = null;
					RefreshBadge();
				}        );
		}
		else
		{
			OpenLockedMessage();
		}
	}
	
	//=====================================================================
	//=====================================================================
	//=====================================================================
	//=====================================================================
	void OnButtonUserStatus( GameObject buttonObj )
	{
		// Under the same IsModiedName rule, opens the user status for the leader card of the
		// current deck's hand, along with the player's info and status.
		if ( Singleton<GlobalDataManager>.I.m_Player.info.IsModiedName )
		{
			OpenUserStatus(Singleton<GlobalDataManager>.I.m_Player.CurrentDeck.HandLeaderUnit.Card,Singleton<GlobalDataManager>.I.m_Player.info,Singleton<GlobalDataManager>.I.m_Player.status);
			
			RefreshBadge();
		}
		else
		{
			OpenLockedMessage();
		}
		
	}
	
	//=====================================================================
	//=====================================================================
	//=====================================================================
	//=====================================================================
	void OnButtonOption( GameObject buttonObj )
	{
		// Opens the option panel with false as its first argument. It is rebuilt on each press and
		// destroyed on close.
		if( Singleton<OutGameManager>.I.ExtraMenu != null )
		{
			Singleton<OutGameManager>.I.ExtraMenu.HideExtraMenu(false);
		}

		if( m_Option != null )
		{
			Destroy( m_Option.gameObject );
		}

		GameObject go = Instantiate( Resources.Load( "UI/Prefabs/UI_Option" ) ) as GameObject;
		go.transform.parent = transform;
		go.transform.localPosition = Vector3.zero;
		go.transform.localScale = Vector3.one;

		m_Option = go.GetComponent<UI_Option>();
		m_Option.Open( false,
				delegate
				{
					Destroy( m_Option.gameObject );
					m_Option = null;

					RefreshBadge();
				}
		);
	}

	void OnButtonMutualFollow( GameObject buttonObj )
	{
		OpenMutualFollow();
	}

	/* ---------------------------------------------------------------------------- */
	public void OpenMutualFollow()
	{
		// Replaces any existing mutual-follow panel. Closing it destroys it and refreshes badges.
		if( null != m_MutualFollow )
		{
			Destroy( m_MutualFollow.gameObject );
		}

		GameObject go = Instantiate( Resources.Load( "UI/Prefabs/UI_MutualFollow" ) ) as GameObject;
		go.transform.parent = transform;
		go.transform.localPosition = Vector3.zero;
		go.transform.localScale = Vector3.one;
		
		m_MutualFollow = go.GetComponent<UI_MutualFollow>();
		m_MutualFollow.Open( 
			delegate
			{
				Destroy( m_MutualFollow.gameObject );
				m_MutualFollow = null;
				RefreshBadge();
			}        );
	}

	//=====================================================================
	//=====================================================================
	//=====================================================================
	//=====================================================================
	void RefreshBadge()
	{
		// Friend and present counts are shown only when IsModiedName is set. Otherwise both badges
		// are forced to 0.
		if( Singleton<GlobalDataManager>.I.m_Player.info.IsModiedName )
		{
			m_BadgeFriend.SetNum( Singleton<GlobalDataManager>.I.m_Player.status.noReadNum );
			m_BadgePresent.SetNum( Singleton<GlobalDataManager>.I.m_Player.status.presentNum );
		}
		else
		{
			m_BadgeFriend.SetNum( 0 );
			m_BadgePresent.SetNum( 0 );
		}
	}

	/// <summary>
	/// Returns the cached list straight away when one exists. Otherwise it blocks input with
	/// FrontalCollider, requests the list, caches it on success and passes it on.
	/// </summary>
	private void RequestAchievementStatusList(System.Action<AchievementListModel.Param> onComplete)
	{
		if(m_AchievementListCache != null) {
			onComplete(m_AchievementListCache);
			return;
		}
		
		Singleton<UIManager>.I.CommonUI.FrontalCollider = true;
		Singleton<NetworkManager>.I.Request<AchievementListModel>(AchievementListModel.URL, delegate(AchievementListModel ret)
		{
			if (ret.Error == App.Network.Error.NONE)
			{
				// Succeeded
				Singleton<UIManager>.I.CommonUI.FrontalCollider = false;
				m_AchievementListCache = ret.result;
				onComplete(ret.result);
			}
			else
			{
				// Failed
				Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.YesNo, ret.Error, delegate(Dialog.Result sel) 
				{
					// Yes retries recursively while FrontalCollider stays raised. No lowers it and
					// sends the game to the Fatal scene, so onComplete never runs.
					if (sel == Dialog.Result.Yes)
					{
						RequestAchievementStatusList(onComplete);
					}
					else
					{
						Singleton<UIManager>.I.CommonUI.FrontalCollider = false;
						SceneManager.ChangeOutGame(OutGameManager.Scene.Fatal);
					}
				});
			}
		});
	}

	//=====================================================================
	//=====================================================================
	//=====================================================================
	//=====================================================================
	public static void GotoFriend()
	{
		// Static entry to the friend scene, under the same IsModiedName rule as the other social
		// buttons.
		if( Singleton<GlobalDataManager>.I.m_Player.info.IsModiedName )
		{
			SceneManager.ChangeOutGame( OutGameManager.Scene.Friend );
		}
		else
		{
			OpenLockedMessage();
		}
	}
	
	//=====================================================================
	//=====================================================================
	//=====================================================================
	//=====================================================================
	void DL_All()
	{
		// Requests the download list with input blocked. On success it opens the download-all
		// panel, and on failure it offers a retry or the Fatal scene. FrontalCollider is lowered
		// as soon as any response arrives.
		Singleton<UIManager>.I.CommonUI.FrontalCollider = true;
		Singleton<NetworkManager>.I.Request<DownloadListModel>( DownloadListModel.URL,
			delegate( DownloadListModel ret )
		{
			Singleton<UIManager>.I.CommonUI.FrontalCollider = false;
			
			if( ret.Error == App.Network.Error.NONE )
			{
				GameObject go = Instantiate( Resources.Load( "Resources_CN/UI/Prefabs/UI_Download_all" ) ) as GameObject;
				go.transform.parent = transform;
				go.transform.localPosition = new Vector3(-24.0f, -122.0f, 0);
				go.transform.localScale = Vector3.one;
				
				UI_DownLoad_All s = go.GetComponent<UI_DownLoad_All>();
				
				// Each flag is true only when its PlayerPrefs key holds 1. The default of 0 means
				// false.
				bool IsAllStart = (PlayerPrefs.GetInt("DL_ITEM_all", 0) == 1);
				bool IsVoiceStart = (PlayerPrefs.GetInt("DL_ITEM_voice", 0) == 1);

				// The ZipManager download state is cleared and pointed at the current asset
				// versions before Open, so the panel starts from a fresh state.
				ZipManager.DL_TmpAssetVersions.Clear();
				ZipManager.DL_AssetVersions = Singleton<GlobalDataManager>.I.m_AssetVersions;
				ZipManager.DL_VersionSet.Clear();
				
				s.Open( ret.result,IsAllStart,IsVoiceStart);
			}
			else
			{
				Singleton<UIManager>.I.CommonUI.OpenDialog( Dialog.Type.YesNo, ret.Error, delegate( Dialog.Result sel )
				{
					if( sel == Dialog.Result.Yes )
					{
						DL_All();
					}
					else
					{
						SceneManager.ChangeOutGame( OutGameManager.Scene.Fatal );
					}
				});
			}
		}, string.Empty, 3, true );
	}
	
	//=====================================================================
	//=====================================================================
	//=====================================================================
	//=====================================================================
	void OnButton( GameObject buttonObj )
	{
		// Handles buttons by their GameObject names. Renaming an object in the scene silently
		// drops it to no case. The extra menu is hidden and badges are refreshed before any
		// action.
		if( Singleton<OutGameManager>.I.ExtraMenu != null )
		{
			Singleton<OutGameManager>.I.ExtraMenu.HideExtraMenu(false);
		}
		
		RefreshBadge();
		
		switch( buttonObj.name )
		{
			//===== top =====
		case "Button Recharge":
		{
			// The purchase screen is parented to the system GUI camera, not to this menu, so
			// CloseAll does not remove it.
			GameObject go = Instantiate( Resources.Load( "UI/Prefabs/UI_Purchase" ) ) as GameObject;
			go.transform.parent = Singleton<UIManager>.I.SystemGUICamera.transform;
			go.transform.localScale = Vector3.one;
			go.transform.localPosition = Vector3.zero;
		}
		break;
		// Opens the common menu directly, without OpenCommonMenu. The serial button and, if found,
		// the achievement child are hidden.
		case "Button Menu":
			m_CommonMenu.SetActive(true);
			m_CommonMenuButtonSerial.gameObject.SetActive(false);
			Transform t = m_CommonMenu.transform.FindChild("Button (Achievement) CommonMenu");
			if (t != null)
			{
				t.gameObject.SetActive(false);
			}
			break;
		// The pouch button opens the common menu through OpenCommonMenu, which applies the serial
		// flag and the slot layout.
		case "Button Pouch":
			OpenCommonMenu();
			break;
		case "Button Status":
			OnButtonUserStatus( buttonObj );
			break;
			
			//===== bottom =====
		case "Button (btn_bottom_quest)":
			// Each bottom tab changes the out-game scene. OpenBottomMenu has already disabled the
			// colliders of locked tabs.
			SceneManager.ChangeOutGame( OutGameManager.Scene.Area );
			break;
		case "Button (btn_bottom_simcity)":
			SceneManager.ChangeOutGame( OutGameManager.Scene.Town );
			break;
		case "Button (btn_bottom_deck)":
			SceneManager.ChangeOutGame( OutGameManager.Scene.Inn );
			break;
		case "Button (btn_bottom_portal)":
			SceneManager.ChangeOutGame( OutGameManager.Scene.Portal );
			break;
		case "Button (btn_bottom_gacha)":
			SceneManager.ChangeOutGame( OutGameManager.Scene.Gacha );
			break;
			
			//===== common menu =====
		case "Button (Back) CommonMenu":
			m_CommonMenu.SetActive(false);
			break;
		// Opens news only when NewsId is non-zero. The URL carries the id and the platform id as
		// query parameters.
		case "Button (News) CommonMenu":
			if (GlobalDataManager.NewsId != 0)
			{
				string path = GlobalDataManager.NotificationUrl_News + "?id=" + GlobalDataManager.NewsId + "&platformId=" + GAME_DEFINE.PLATFORM_ID;
				Singleton<NotificationManager>.I.Open(path, null, true);
			}
			break;
		// The common menu is closed only when the player can actually go to Friend. The quest list
		// cache is cleared either way.
		case "Button (Friend) CommonMenu":
			if( Singleton<GlobalDataManager>.I.m_Player.info.IsModiedName )
			{
				m_CommonMenu.SetActive(false);
			}
			GotoFriend();
			// キャッシュクリア
			Singleton<GlobalDataManager>.I.questListModelCache.Clear();
			break;
		// Instantiates the UI_Test prefab under this menu.
		case "Button (Story) CommonMenu":
		{
			GameObject go = Instantiate( Resources.Load( "UI/Prefabs/UI_Test" ) ) as GameObject;
			go.transform.parent = transform;
			go.transform.localScale = Vector3.one;
			go.transform.localPosition = Vector3.zero;
		}
			break;
		case "Button (Help) CommonMenu":
			Singleton<NotificationManager>.I.Open(GlobalDataManager.NotificationUrl_Help, null, false);
			break;
		// Serial entry also needs the IsModiedName flag. Its close callback does nothing.
		case "Button (Serial) CommonMenu":
			if( Singleton<GlobalDataManager>.I.m_Player.info.IsModiedName )
			{
				m_SerialInput.Open( delegate{} );
			}
			else
			{
				OpenLockedMessage();
			}
			break;
		// Both download buttons start the same download-list request.
		case "Button (DL) CommonMenu":
			DL_All();
			break;
		case "Button (DL2) CommonMenu":
			DL_All();
			break;
		case "Button (Achievement) CommonMenu":
			// Achievements not yet uploaded are pushed first and the cache is dropped, and nothing
			// is shown on that press. Otherwise the uploaded ones are synced, and the list opens
			// only if the sync unlocks nothing.
			System.Action process = delegate {
				RequestAchievementStatusList(delegate(AchievementListModel.Param result)
				{
					if(result.notUploaded.Count > 0)
					{
						NetworkNative.unlockAchievements(result.notUploaded);
						m_AchievementListCache = null;
						return;
					}

					Singleton<UIManager>.I.CommonUI.FrontalCollider = true;
					// This one-shot handler lowers FrontalCollider and unregisters itself when the
					// native sync reports back. A null or empty unlock list opens the achievement
					// list.
					Singleton<NativeReceiver>.I.m_OnAchievementSyncUnlock = delegate(List<string> unlocked)
					{
						Singleton<UIManager>.I.CommonUI.FrontalCollider = false;
						Singleton<NativeReceiver>.I.m_OnAchievementSyncUnlock = null;
						if(unlocked == null || unlocked.Count == 0)
						{
							NetworkNative.showAchievementsList();
						}
					};
					NetworkNative.syncUnlockedAchievements(result.uploaded);
				});
			};
			// When the achievement service is not connected, a sign-in dialog is shown instead.
			// Both of its choices destroy the dialog, and only the first starts Google Play Games
			// sign-in.
			if(NetworkNative.isAchievementServicesConnected())
			{
				process();
			}
			else
			{
				GameObject dialogObj = Instantiate( Resources.Load( "UI/Prefabs/UI_GoogleAchievementDialog" ) ) as GameObject;
				dialogObj.transform.parent = transform;
				dialogObj.transform.localScale = Vector3.one;
				dialogObj.transform.localPosition = Vector3.zero;

				UI_GoogleAchievementDialog dialog = dialogObj.GetComponent<UI_GoogleAchievementDialog>();
				dialog.Open(
					delegate{
						Native.goGooglePlayGamesSignIn();
						Destroy(dialogObj);
					},
					delegate{
						Destroy(dialogObj);
					});
			}
			break;
		// On Yes, the title-skip version name is cleared before returning to the Title scene.
		case "Button (Title) CommonMenu":
			Singleton<UIManager>.I.CommonUI.OpenDialog(
				Dialog.Type.YesNo,
				Singleton<MessageManager>.I.GetMessage( Message.Common_msg.SYS_CONFIRM_BACK_TO_TITLE ),
				delegate( Dialog.Result sel )
				{
					if( sel == Dialog.Result.Yes )
					{
						Singleton<GlobalDataManager>.I.m_CommonSaveData.read.titleSkipVersionName = string.Empty;
						Singleton<OutGameManager>.I.ChangeScene( OutGameManager.Scene.Title, true );
					}
				}
                        ,false);
			break;
		case "Button (IslandReset) CommonMenu":
			// The limit shown in the description comes from m_AreaResetInfo.info when IsOpen is
			// set, and is 0 otherwise.
			int resetLimit = 0;
			if( Singleton<GlobalDataManager>.I.m_AreaResetInfo.IsOpen ) resetLimit = Singleton<GlobalDataManager>.I.m_AreaResetInfo.info.limit;
			
			string archipelagoResetDesc = string.Empty;
			if( Singleton<GlobalDataManager>.I.m_AreaResetInfo.Enable )
			{
				// Reads the current dialog's body font size before opening, so the callback can
				// restore it after this dialog's larger text.
				int defaultFontSize = Singleton<UIManager>.I.CommonUI.CurrentDialog.LabelBody.fontSize;
				archipelagoResetDesc = string.Format( Singleton<MessageManager>.I.GetMessage( Message.Common_msg.RESET_DESCRIPTION ), resetLimit );
				Singleton<UIManager>.I.CommonUI.OpenDialog(
					Dialog.Type.YesNo,
					archipelagoResetDesc,
					delegate( Dialog.Result sel )
					{
						if( sel == Dialog.Result.Yes )
						{
							Singleton<UIManager>.I.CommonUI.OpenDialog(
								Dialog.Type.YesNo,
								Singleton<MessageManager>.I.GetMessage( Message.Common_msg.RESET_CONFIRM ),
								delegate( Dialog.Result sel2 )
								{
									if( sel2 == Dialog.Result.Yes )
									{
										RequestAreaReset();
									}
								}
                                                                ,false);
						}
						// Runs for both answers, so the body font size is restored however the
						// first dialog closes.
						Singleton<UIManager>.I.CommonUI.CurrentDialog.LabelBody.fontSize = defaultFontSize;
					}
                           ,false);
				// Set after OpenDialog, so the size of 23 applies to the description dialog that
				// was just opened.
				Singleton<UIManager>.I.CommonUI.CurrentDialog.LabelBody.fontSize = 23;
			}
			else
			{
				archipelagoResetDesc = Singleton<MessageManager>.I.GetMessage( Message.Common_msg.RESET_INVALID );
				Singleton<UIManager>.I.CommonUI.OpenDialog(
					Dialog.Type.OK,
					archipelagoResetDesc,null,false);
			}
			break;
		// Needs the IsModiedName flag. Opens the serial input and then an OK dialog, which appears
		// above it.
		case "Button (Send) Serial":
			if( Singleton<GlobalDataManager>.I.m_Player.info.IsModiedName )
			{
				m_SerialInput.Open( delegate{} );
				Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.OK, string.Empty, null,false);
			}
			else
			{
				OpenLockedMessage();
			}
			break;
		}
	}

	/// <summary>
	/// Sends the area-reset request with input blocked. Known refusal errors only show a message.
	/// Success clears local progress and restarts from Title. Any other error offers a retry or the
	/// Fatal scene.
	/// </summary>
	private void RequestAreaReset() {
		Singleton<UIManager>.I.CommonUI.FrontalCollider = true;
		Singleton<NetworkManager>.I.Request<AreaResetModel>( AreaResetModel.URL, 
			delegate( AreaResetModel ret )
			{
				switch( ret.Error )
				{
				// These four refusals show the server error in an OK dialog, and closing it only
				// lowers FrontalCollider.
				case App.Network.Error.ERR_NEW_GAME_NO_EXIST_CAMPAIGN:
				case App.Network.Error.ERR_NEW_GAME_PREMISE_AREA_NOT_CLEAR:
				case App.Network.Error.ERR_NEW_GAME_LIMIT_OVER:
				case App.Network.Error.ERR_NEW_GAME_REQUIRE_ADVANCED_USER:
					Singleton<UIManager>.I.CommonUI.OpenDialog( Dialog.Type.OK, ret.Error, delegate( Dialog.Result sel )
					{
						Singleton<UIManager>.I.CommonUI.FrontalCollider = false;
					} );
					break;
				// FrontalCollider is lowered only after the success dialog is dismissed, so no
				// other input lands between the reset and the scene change.
				case App.Network.Error.NONE:
					Singleton<UIManager>.I.CommonUI.OpenDialog( Dialog.Type.OK, Singleton<MessageManager>.I.GetMessage( Message.Common_msg.RESET_SUCCESS ), delegate( Dialog.Result sel )
					{
						Singleton<UIManager>.I.CommonUI.FrontalCollider = false;
						// 城アイコン再チュートリアル等のため、タイトルスキップフラグは不要とする
						Singleton<GlobalDataManager>.I.m_CommonSaveData.read.titleSkipVersionName = string.Empty;
						
						// 現在のエリア情報もクリアする
						Singleton<GlobalDataManager>.I.m_CurrentArea = new AreaModel.Param();
						
						// 別マスター情報から再生成されるため、ローカル環境の再活動情報はクリアする
						Singleton<GlobalDataManager>.I.m_CommonSaveData.read.tutorial.Clear();
						// Saved spawn and talk records are cleared along with the tutorial state.
						// The last difficulty is reset to 0 and the last location to −1 before
						// going to Title.
						Singleton<GlobalDataManager>.I.m_CommonSaveData.read.areaSpawn.Clear();
						Singleton<GlobalDataManager>.I.m_CommonSaveData.read.locationSpawn.Clear();
						Singleton<GlobalDataManager>.I.m_CommonSaveData.read.locationSpawnHard.Clear();
						Singleton<GlobalDataManager>.I.m_CommonSaveData.read.locationTalk.Clear();
						Singleton<GlobalDataManager>.I.m_CommonSaveData.lastQuestDifficultyValue = 0;
						Singleton<GlobalDataManager>.I.m_CommonSaveData.lastLocationId = -1;
						Singleton<OutGameManager>.I.ChangeScene( OutGameManager.Scene.Title, true );
					}, false );
					break;
				// Any other error, including network failures, offers a retry. Yes calls this
				// method again with FrontalCollider still raised, and No lowers it and moves to
				// the Fatal scene.
				default:
					Singleton<UIManager>.I.CommonUI.OpenDialog( Dialog.Type.YesNo, ret.Error, delegate( Dialog.Result sel )
					{
						if( sel == Dialog.Result.Yes )
						{
							RequestAreaReset();
						}
						else
						{
							Singleton<UIManager>.I.CommonUI.FrontalCollider = false;
							SceneManager.ChangeOutGame( OutGameManager.Scene.Fatal );
						}
					} );
					break;
				}
			} );
	}
}
