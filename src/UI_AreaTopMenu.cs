/*
 * Builds and runs a grid of area-scene top-menu icons. Open first rebuilds the per-icon data list
 * (texture name, click callback, status and badge delegates), then creates one icon object for
 * each entry. Icons and data are matched by list index. Each frame, Update shows or hides the
 * panel depending on the scene and PVP state, manages a tutorial finger on the first icon, swaps
 * textures on the third and last icons, and re-reads each icon's status and badge through its
 * delegates. The badge checks read shared save-data notice parameters, and the PVP check also
 * writes them.
 */
using UnityEngine;
using System.Collections.Generic;

public class UI_AreaTopMenu : UIController
{
	#region variable

	[SerializeField]
	private GameObject m_IconPanel;
	[SerializeField]
	private GameObject m_PositionReference;

	private GameObject m_FingerObject = null;
	public System.Action onClickPvpCallBack = null;

	/// <summary>
	/// Icons per row; InitializeIcons shifts each column index by -2, so the five columns of a row
	/// sit at offsets -2..2 around the reference x.
	/// </summary>
	private int m_ItemColNum = 5;
	private Vector3 m_ItemPosOffset = Vector3.zero;
	private Vector3 m_ItemPosMarginX = Vector3.right * 145f;
	private Vector3 m_ItemPosMarginY = Vector3.down * 120f;
	private bool m_MenuInitialized = false;
	private bool m_ChargeIconSwitched = false;

	private bool m_MenuVisible = true;
	private bool m_FingerVisible = true;
	/// <summary>
	/// The panel sits at this position while visible and at its negation (y = +244) while hidden.
	/// </summary>
	private Vector3 m_DisplayPosition = new Vector3(0, 0-244, 0);

	#endregion
	
	#region property

	protected List<UI_ExtraMenuIcon> m_ListIcons = new List<UI_ExtraMenuIcon>();
	protected List<UI_ExtraMenu.MenuIconData> m_ListIconsData = new List<UI_ExtraMenu.MenuIconData>();

	#endregion

	#region private

	/// <summary>
	/// The menu counts as visible only when OutGameManager exists, the current scene is Area, and
	/// the area UI is not in PVP.
	/// </summary>
	void Update()
	{
		bool visible = false;
		if (Singleton<OutGameManager>.IsValid() && Singleton<OutGameManager>.I.GetCurrentScene() == OutGameManager.Scene.Area )
		{// check PVP 
			
			if( UI_Area.current_ui_area != null && UI_Area.current_ui_area.isInPVP())
				visible = false;
			else
				visible = true;
		}
		
		// The panel is moved only when visibility changes, not on every frame.
		if (m_MenuVisible != visible)
		{
			m_MenuVisible = visible;
			m_IconPanel.gameObject.transform.localPosition = m_DisplayPosition * ((visible)?(1):(-1));
		}
		
		// These refreshes run every frame, whether the panel is shown or hidden.
		DisplayGuideArrow();
		RefreshChargeIconPlay();
		RefreshIconDisplay();
	}

	public void SetFingerVisible(bool fingerVisible)
	{
		m_FingerVisible = fingerVisible;
	}

	/// <summary>
	/// Without a panel, no icons are built. The data must be built before InitializeIcons, which
	/// walks that data.
	/// </summary>
	public void Open()
	{
		if(m_IconPanel == null) {
			return;
		}
			
		getDisplayMenuIcons();
		InitializeIcons();
	}

	public bool GetDisplayGuideArrow()
	{
		bool isPvpTutorial = Singleton<GlobalDataManager>.I.m_Tutorial.IsPvpTutorial();
		if(isPvpTutorial) {
			return true;
		}
		return false;
	}

	/// <summary>
	/// The finger is created once, as a child of the first icon (the arena icon, added first by
	/// getDisplayMenuIcons). It is destroyed when the finger is switched off or the PVP tutorial is
	/// no longer active.
	/// </summary>
	public void DisplayGuideArrow()
	{
		if(!m_FingerVisible)
		{
			if (m_FingerObject != null)
			{
				GameObject.Destroy(m_FingerObject.gameObject);
				m_FingerObject = null;
			}

			return;
		}

		if( GetDisplayGuideArrow() )
		{
			if(m_ListIcons.Count > 0 && m_FingerObject == null)
			{
				m_FingerObject = Instantiate(Resources.Load("UI/Prefabs/UI_Finger")) as GameObject;
				m_FingerObject.transform.parent = m_ListIcons[0].gameObject.transform;
				m_FingerObject.transform.localScale = Vector3.one;
				m_FingerObject.transform.localPosition = Vector3.up*15;
			}
		}
		else
		{
			if (m_FingerObject != null)
			{
				GameObject.Destroy(m_FingerObject.gameObject);
				m_FingerObject = null;
			}
		}
	}

	//-----------------------------------------------------------------------//
	// インターフェース
	//-----------------------------------------------------------------------//

	//アイコンのリフレッシュを行います。
	private void InitializeIcons()
	{
		foreach(var tmpIcon in m_ListIcons)
		{
			Destroy(tmpIcon.gameObject);
		}
		m_ListIcons.Clear();
		
		// Only x is taken from the reference object; the y of the offset keeps its initial value
		// of zero.
		m_ItemPosOffset.x = m_PositionReference.transform.localPosition.x;

		//アイコンの表示開始
		int menuCounter = 0;
		var iter = m_ListIconsData.GetEnumerator();
		while(iter.MoveNext())
		{
			UI_ExtraMenu.MenuIconData function_info_data = iter.Current;
			int row = menuCounter / m_ItemColNum;
			// Example: counter 0 gives row 0, col -2; counter 4 gives col 2; counter 5 wraps to
			// row 1, col -2. Position = offset + 145*col right + 120*row down.
			int col = menuCounter % m_ItemColNum - 2;
			GameObject instance = Instantiate(Resources.Load("Resources_CN/UI/Prefabs/UI_AreaTopMenuIcon")) as GameObject;
			instance.transform.parent = m_IconPanel.transform;
			instance.transform.localScale = Vector3.one;
			instance.transform.localPosition = m_ItemPosOffset + m_ItemPosMarginX*col + m_ItemPosMarginY*row;
			
			UI_ExtraMenuIcon sc = instance.GetComponent<UI_ExtraMenuIcon>();
			SetIconRelatedData(ref sc, function_info_data);
			m_ListIcons.Add(sc);
			
			menuCounter++;
		}
	}

	/// <summary>
	/// Relies on getDisplayMenuIcons order: the last icon is the charge icon and index 2 is the
	/// seven-day icon. The charge texture is set and the flag cached whenever hasChargeAllItem's
	/// state differs from the cached value, which starts false.
	/// </summary>
	public void RefreshChargeIconPlay()
	{
		if (this.m_ListIcons != null && this.m_ListIcons.Count > 0)
		{
			UI_ExtraMenuIcon chargeIcon = m_ListIcons[m_ListIcons.Count-1];
			if (this.m_ChargeIconSwitched != GetChargeIconSwitched())
			{
				chargeIcon.SetIconUseTexture("menuTop_button5_b");
				this.m_ChargeIconSwitched = GetChargeIconSwitched();
			}
			
			//第7天礼物
			if (m_ListIcons.Count > 2)
			{
				UI_ExtraMenuIcon sevenDayIcon = m_ListIcons[2];
				// Once the seven-day gift is finished, the icon switches to the finished texture,
				// and only if it is not already using it.
				if (Singleton<GlobalDataManager>.I.m_CommonSaveData.m_NoticeParams.finishSevenDayGift && !sevenDayIcon.CheckUseTexture("menuTop_button6"))
				{
					sevenDayIcon.SetIconUseTexture("menuTop_button6");
				}
				
			}
		}
	}

	private bool GetChargeIconSwitched()
	{
		bool isSwitched = true;
		return (Singleton<GlobalDataManager>.I.m_CommonSaveData.m_NoticeParams.hasChargeAllItem == isSwitched);
	}

	/// <summary>
	/// Walks data and icons in the same order to reapply status and badge. When there are fewer
	/// icons than data entries, the counter stops advancing, so every remaining entry is skipped.
	/// </summary>
	public void RefreshIconDisplay()
	{
		int menuCounter = 0;
		var iter = m_ListIconsData.GetEnumerator();
		while(iter.MoveNext())
		{
			UI_ExtraMenu.MenuIconData function_info_data = iter.Current;
			if( m_ListIcons.Count <= menuCounter )
			{
				continue;
			}
			
			UI_ExtraMenuIcon ui_menu_icon = m_ListIcons[menuCounter];
			ui_menu_icon.SetIconStatus( function_info_data.checkIconFunc() );
			ui_menu_icon.SetBadgeDispInfo(function_info_data.iconDispNum(), function_info_data.iconDispAlert());
			menuCounter++;
		}
	}

	/// <summary>
	/// A null icon component is skipped. Badge info is applied after Open, following texture,
	/// status and click callback.
	/// </summary>
	private void SetIconRelatedData(ref UI_ExtraMenuIcon listItem, UI_ExtraMenu.MenuIconData iconData)
	{
		if( listItem == null ) {
			return;
		}
		listItem.SetIconUseTexture(iconData.iconUseTex);
		listItem.SetIconStatus( iconData.checkIconFunc() );
		listItem.OnPushItem = iconData.OnClickIconCallBack;
		listItem.Open ();
		listItem.SetBadgeDispInfo(iconData.iconDispNum(), iconData.iconDispAlert());
	}

	/// <summary>
	/// Destroys existing icons and clears both lists, then adds five entries in a fixed order:
	/// arena, daily sign-in, seven-day gift, news, charge. Other methods depend on these indices.
	/// </summary>
	private void getDisplayMenuIcons()
	{
		foreach(var tmpIcon in m_ListIcons)
		{
			Destroy(tmpIcon.gameObject);
		}
		m_ListIcons.Clear();
		m_ListIconsData.Clear ();
		
		//### リアルタイム対戦
		m_ListIconsData.Add (new UI_ExtraMenu.MenuIconData
		                     (
				"menuTop_button4",		//MenuName
				OnClickArenaIcon,		//Contents
				CheckPvpIconEnabled,	//Func
				null,					//Badge Num
				IsPvpIconAlert			//Badge Alert
				)
		                     );
		
		//### デイリーチェックイン
		m_ListIconsData.Add (new UI_ExtraMenu.MenuIconData
		                     (
				"menuTop_button2",		//MenuName
				OnClickSigninIcon,		//Contents
				null,					//Func
				null,					//Badge Num
				IsDailySigninDispAlert  //Badge Alert
				)
		                     );

		//### 第7天礼物
		if(Singleton<GlobalDataManager>.I.m_CommonSaveData.m_NoticeParams.finishSevenDayGift)
		{
			// Only the texture differs between the finished and unfinished seven-day entries; the
			// callback and badge check are the same.
			m_ListIconsData.Add (new UI_ExtraMenu.MenuIconData
			                     (
					"menuTop_button6",		//MenuName
					OnClickSevenDayIcon,	//Contents
					null,					//Func
					null,					//Badge Num
					IsSevenDayAlert		    //Badge Alert
					)
			                     );
		}
		else
		{
			m_ListIconsData.Add (new UI_ExtraMenu.MenuIconData
			                     (
					"menuTop_button1",		//MenuName
					OnClickSevenDayIcon,	//Contents
					null,					//Func
					null,					//Badge Num
					IsSevenDayAlert			//Badge Alert
					)
			                     );
		}

		//### NEWSページ
		m_ListIconsData.Add (new UI_ExtraMenu.MenuIconData
		                     (
				"menuTop_button3",		//MenuName
				OnClickActivityIcon,	//Contents
				null,					//Func
				null,					//Badge Num
				IsActivityTaskDispAlert	//Badge Alert
				)
		                     );
		
		//### チャージページ
		m_ListIconsData.Add (new UI_ExtraMenu.MenuIconData
		                     (
				"menuTop_button5",		//MenuName
				OnClickChargeIcon,		//Contents
				null,					//Func
				null,					//Badge Num
				null					//Badge Alert
				)
		                     );
	}

	//-----------------------------------------------------------------------//
	// BADGE ALERT
	//-----------------------------------------------------------------------//
	public bool IsSevenDayAlert()
	{
		// Alerts only while the gift is not finished and its display flag is set.
		return (!Singleton<GlobalDataManager>.I.m_CommonSaveData.m_NoticeParams.finishSevenDayGift
		        && Singleton<GlobalDataManager>.I.m_CommonSaveData.m_NoticeParams.dispSevenDayGift);
	}

	/// <summary>
	/// Returns false when PVP is disabled or its tutorial is active. Otherwise an interval of 0
	/// means a challenge is available. A nonzero interval is cleared once enough time has passed
	/// since the stored start time. Example: interval 600 and a start 10 minutes ago give 600 s ≥
	/// 600, so the interval is reset to 0 and the alert re-armed.
	/// </summary>
	public bool IsPvpIconAlert()
	{
		bool isInspectPvp = true;
		if (!CheckPvpIconEnabled())
		{
			return false;
		}

		if(Singleton<GlobalDataManager>.I.m_Tutorial != null && Singleton<GlobalDataManager>.I.m_Tutorial.IsPvpTutorial())
		{
			return false;
		}

		bool isPvpIntervalChallenge = (Singleton<GlobalDataManager>.I.m_CommonSaveData.m_NoticeParams.pvpChallengeInterval == 0);
		bool hasRestPvpChallengeTimes = (Singleton<GlobalDataManager>.I.m_CommonSaveData.m_NoticeParams.hasLeftPvpTimes == isInspectPvp);
		
		//プレイヤーがPVPを挑戦する時に、PVPサーバーにはインタラバル挑戦時間を計算する
		//プレイヤーが挑戦後、　Atomサーバーに開始時間を保存する。再ログインで開始時間は計算する
		//クライアントからService.pvpClientChallengeIntervalを貰う得データと合わすと、可能回数を加算する
		if (hasRestPvpChallengeTimes && !isPvpIntervalChallenge && !string.IsNullOrEmpty(Singleton<GlobalDataManager>.I.m_CommonSaveData.m_NoticeParams.getPvpAlertStartTime))
		{
			// The stored start time is parsed as a tick count and compared with
			// DateTime.Now.Ticks; long.Parse throws on non-numeric text.
			long startTime = (string.IsNullOrEmpty(Singleton<GlobalDataManager>.I.m_CommonSaveData.m_NoticeParams.getPvpAlertStartTime)) ? 0 : long.Parse(Singleton<GlobalDataManager>.I.m_CommonSaveData.m_NoticeParams.getPvpAlertStartTime);
			
			System.DateTime endDateTime = System.DateTime.Now;
			System.TimeSpan difTime = new System.TimeSpan(endDateTime.Ticks - startTime);

			
			if (difTime.TotalSeconds >= Singleton<GlobalDataManager>.I.m_CommonSaveData.m_NoticeParams.pvpChallengeInterval)
			{
				Singleton<GlobalDataManager>.I.m_CommonSaveData.m_NoticeParams.pvpChallengeInterval = 0;
				Singleton<GlobalDataManager>.I.m_CommonSaveData.m_NoticeParams.isPvpAlertDisplayed = false;
				
				isPvpIntervalChallenge = true;
			}
		}
		
		//チェック時刻とアラート表時刻を比べる、日が異なると、アラート表を表示しない
		string todayDateTime = System.DateTime.Now.ToString("yyyy-MM-dd");
		bool isSameDate = todayDateTime.Equals(Singleton<GlobalDataManager>.I.m_CommonSaveData.m_NoticeParams.getPvpAlertDate);
		if (!isSameDate)
		{
			Singleton<GlobalDataManager>.I.m_CommonSaveData.m_NoticeParams.isPvpAlertDisplayed = false;
			return isPvpIntervalChallenge;
		}
		
		// On the same day, no alert is shown once it has been displayed or when no challenges
		// remain.
		return (Singleton<GlobalDataManager>.I.m_CommonSaveData.m_NoticeParams.isPvpAlertDisplayed || !hasRestPvpChallengeTimes) ? false : isPvpIntervalChallenge;
	}
	
	public bool CheckPvpIconEnabled()
	{
		bool isInspectPvp = true;
		return ( Singleton<GlobalDataManager>.I.m_Tutorial.IsEnablePvpFunction() == isInspectPvp);
	}
	
	public bool IsDailySigninDispAlert()
	{
		bool isNotCheckedIn = true;
		return (Singleton<GlobalDataManager>.I.m_CommonSaveData.m_NoticeParams.isDailySigninNotCheckin == isNotCheckedIn);
	}
	
	public bool IsActivityTaskDispAlert()
	{
		// Alerts when the banner event id is positive and newer than the last one seen;
		// OnClickActivityIcon stores that id, which clears the alert.
		return (Singleton<GlobalDataManager>.I.m_CommonSaveData.m_NoticeParams.getLatestActivityEventId < Singleton<GlobalDataManager>.I.m_Player.status.eventRemind.bannerEvent && Singleton<GlobalDataManager>.I.m_Player.status.eventRemind.bannerEvent > 0) ;
	}

	//-----------------------------------------------------------------------//
	// INTERFACE CALLBACK
	//-----------------------------------------------------------------------//
	public void OnClickArenaIcon()
	{
		// autoOpenPvp is set before either path. With a callback set, it jumps to the PVP top;
		// otherwise it reloads the Area scene.
		Singleton<GlobalDataManager>.I.m_Environment.autoOpenPvp = true;
		if (this.onClickPvpCallBack != null)
		{
			this.onClickPvpCallBack();
			UI_PvP.GotoPvPTop();
			return;
		}
		
		SceneManager.ChangeOutGame (OutGameManager.Scene.Area);
	}
	
	public void OnClickSigninIcon()
	{
		Singleton<NetworkManager>.I.Request<LoginStampModel>(LoginStampModel.URL, 
		                                                     msg => {
			if (msg.Error != Error.OK) {
				// Yes retries by issuing the whole request again; any other choice goes to the
				// Fatal scene.
				Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.YesNo, msg.Error, 
				                                           sel => {
					                                           if (sel == Dialog.Result.Yes) {
						                                           OnClickSigninIcon(); // Retry
					                                           } else {
						                                           SceneManager.ChangeOutGame(OutGameManager.Scene.Fatal);
					                                           }
				                                           });
				return;
			}
			
			StartCoroutine(UI_LoginStamp.OpenLoginStamp(
				msg, isChecked => 
				{
					// The save flag, and with it the sign-in badge, is cleared only when the stamp
					// dialog reports a check-in.
					if (isChecked)
					{
						Singleton<GlobalDataManager>.I.m_CommonSaveData.m_NoticeParams.isDailySigninNotCheckin = false;
					}
				}));
		});
	}

	public void OnClickActivityIcon()
	{
		Singleton<GlobalDataManager>.I.m_CommonSaveData.m_NoticeParams.getLatestActivityEventId = Singleton<GlobalDataManager>.I.m_Player.status.eventRemind.bannerEvent;
		Singleton<NotificationManager>.I.Open (GlobalDataManager.NotificationUrl_Campaign, null, true);
	}
	
	/// <summary>
	/// Before the gift is finished, this opens the campaign info page. Afterwards it opens the news
	/// page with id and platformId query parameters, but only when a news id is set.
	/// </summary>
	public void OnClickSevenDayIcon()
	{
		if (!Singleton<GlobalDataManager>.I.m_CommonSaveData.m_NoticeParams.finishSevenDayGift)
		{
			string sevenDayInfoUrl = GlobalDataManager.NotificationUrl_Campaign;
			sevenDayInfoUrl += "/info?campaignId=1";
			Singleton<NotificationManager>.I.Open(sevenDayInfoUrl, null, true);
			return;
		}
		
		if (0 != GlobalDataManager.NewsId)
		{
			string urlAndPrams = GlobalDataManager.NotificationUrl_News;
			string newsId = GlobalDataManager.NewsId.ToString();
			string platformId = GAME_DEFINE.PLATFORM_ID.ToString();
			urlAndPrams += "?id=" + newsId + "&platformId=" + platformId;
			
			Singleton<NotificationManager>.I.Open(urlAndPrams, null, false);
		}
	}
	
	public void  OnClickChargeIcon()
	{
		// The purchase UI is parented to the system GUI camera and destroys itself on close,
		// whatever the purchase result.
		GameObject purchaeObj = Instantiate(Resources.Load("UI/Prefabs/UI_Purchase")) as GameObject;
		purchaeObj.transform.parent = Singleton<UIManager>.I.SystemGUICamera.transform;
		purchaeObj.transform.localScale = Vector3.one;
		purchaeObj.transform.localPosition = Vector3.zero;
		
		UI_Purchase purchase = purchaeObj.GetComponent<UI_Purchase>();
		purchase.m_OnClose = bPurchased => {
			GameObject.Destroy(purchase.gameObject);
		};
	}

	#endregion
}
