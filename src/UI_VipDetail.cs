/*
 * Runs the VIP detail screen: it shows one page per VIP level, plays the level-up celebration, and
 * hands off to and from the purchase screen. Two reusable page objects take turns as the visible
 * page, and m_CurrentPageId says which one is shown. m_CurrentPage is the 1-based index into
 * m_VipInfo.result, and m_LockFlip blocks swipes while an overlay or the celebration is up. Open
 * must run before FlipPage or the touch handlers, because it sets m_VipInfo and subscribes to the
 * gesture events. A level-up runs ShowVipLvUp, then m_LvUpBox, then the item list, and a touch
 * dismisses the list back to the detail view.
 */
using UnityEngine;
using System;
using System.Linq;
using System.Collections;
using System.Collections.Generic;
using JsonFx.Json;
using Ionic.Zlib;
using Ionic.Zip;

public partial class UI_VipDetail : FeatureBase
{
	public const string UI_PATH = "UI_VipDetail";
	
	[SerializeField]
	UILabel m_ExpDescLabel;
	
	[SerializeField]
	GameObject m_HeadRoot;
	
	[SerializeField]
	UIPanel m_PagePanel;
	
	[SerializeField]
	UISprite m_LeftArrow;
	
	[SerializeField]
	UISprite m_RightArrow;
	
	[SerializeField]
	UI_VipLvUpBox m_LvUpBox;
	
	[SerializeField]
	GameObject m_LvUpItemRoot;
	
	[SerializeField]
	GameObject m_DetailRoot;
	
	/// <summary>
	/// Created once in Awake under m_HeadRoot and reused, since Open only calls Open on it again.
	/// </summary>
	UI_VipLogo m_VipIcon;
	    
    /// <summary>
    /// When set, CloseSelf calls this with false and clears it instead of destroying the screen, so
    /// the owner decides what closing means.
    /// </summary>
    public Action<bool> m_OnClose;
    public UI_Purchase m_UIPurchase;
    
	List<UI_VipLvUpItem>   m_LvUpItems = new List<UI_VipLvUpItem>();
	/// <summary>
	/// Only one of these two page objects is on screen at a time; the other waits off to the side
	/// as the target of the next flip.
	/// </summary>
	UI_VipDetailPage	   m_Page_1;
	UI_VipDetailPage	   m_Page_2;
	UI_VipIconDetail	   m_UIVipIconDetail;
	
	/// <summary>
	/// Level page currently shown, 1-based, so page n shows m_VipInfo.result[n-1].
	/// </summary>
	int m_CurrentPage;
    /// <summary>
    /// Target page saved by FlipPage_Impl and applied by onTweenComplete once the slide ends.
    /// </summary>
    int m_NextPage;
    /// <summary>
    /// Holds 1 or 2 and picks the visible page object through getUsedPage and getUnUsedPage.
    /// </summary>
    int m_CurrentPageId;
    
    VipInfoModel  m_VipInfo;
    
    Vector2 m_SwipStartPos;
    Vector2 m_SwipEndPos;
	CheckVipModel.Param m_CheckVipInfo;
    bool m_IsShowLvUpItems = false;
    bool m_IsTouched=false;
	/// <summary>
	/// Set by ShowVipLvUp and cleared by ToPurchase, so the purchase page is refreshed only once
	/// after a level-up.
	/// </summary>
	bool m_IsLvUped;
	bool m_LockFlip;
	/// <summary>
	/// Number of level-up item slide tweens that have finished, which is also the index of the next
	/// item to chain.
	/// </summary>
	int m_lvupItemFinishCount;
   
    public bool LockFlip
    {
        get { return m_LockFlip; }
        set { m_LockFlip = value; }
    }
    
    void Awake()
    {
		if( m_VipIcon == null )
		{
			m_VipIcon = CNFeatureManager.I.AppendUI<UI_VipLogo>("UI_VipLogo", m_HeadRoot.transform, null);
			m_VipIcon.gameObject.transform.localPosition = new Vector3(-190.0f, -20.0f, 0.0f);
		}
		
		// The header stays hidden until Open fills it in.
		m_HeadRoot.SetActive(false);
    }

    void OnDestroy()
    {
    }
    
    public void Close()
    {
		if( m_UIPurchase != null )
		{
			m_UIPurchase.Close();
		}
		
        CloseSelf();
    }
    
    public void CloseSelf()
    {
        // Unsubscribes first so a hidden or destroyed screen no longer reacts to touches.
        Gesture.onTouchDownE-= OnTouchDown;
        Gesture.onTouchUpE-= OnTouchUp;
		if( m_OnClose != null )
		{
			m_OnClose(false);
			m_OnClose = null;
		}
		else
		{
			GameObject.Destroy( gameObject );
		}
		
		// Runs on both paths, whether the screen was handed back or destroyed.
		Util.GCCollect();
    }

	public void ToPurchase( Action<bool> onPurchaseComplete = null )
	{
		// This screen is only deactivated, not destroyed, so the purchase screen can bring it back
		// through ShowVipLvUpFromPurchase.
		gameObject.SetActive( false );
		if( m_UIPurchase != null )
		{
			m_UIPurchase.gameObject.SetActive( true );
			if( m_IsLvUped )
			{
				m_IsLvUped = false;
				m_UIPurchase.RefreshPage();
			}
		}
		else
		{
			// The first switch loads the purchase prefab, places it under the system GUI camera at
			// unit scale and origin, and links it back to this screen.
			UnityEngine.Object obj = Resources.Load( "UI/Prefabs/UI_Purchase" );
			GameObject UI_Purchase_Area = Instantiate( obj ) as GameObject;
			
			UI_Purchase_Area.transform.parent = Singleton<UIManager>.I.SystemGUICamera.transform;
			UI_Purchase_Area.transform.localScale = Vector3.one;
			UI_Purchase_Area.transform.localPosition = Vector3.zero;
			m_UIPurchase = UI_Purchase_Area.GetComponent<UI_Purchase>();
			
			m_UIPurchase.SetVipDetailForPurchase( this );

		}
		
		// A null argument leaves any existing close callback on the purchase screen in place.
		if( onPurchaseComplete != null )
		{
			m_UIPurchase.m_OnClose = onPurchaseComplete;
		}
	}

    void OnButton( GameObject buttonObj )
    {
        // Buttons are told apart by GameObject name. FlipPage ignores Left and Right when they
        // would go past the first or last page.
        switch( buttonObj.name )
        {
			case "Button Close":
				Close();
				break;
			
			case "Left":
				FlipPage( m_CurrentPage - 1 );
				break;
			
			case "Right":
				FlipPage( m_CurrentPage + 1 );
				break;
				
			case "SwitchButton":
				ToPurchase();
				break;
        }
    }
	
	public void ShowVipLvUpFromPurchase( CheckVipModel.Param info )
	{
		gameObject.SetActive( true );
		// The object is activated before the coroutine starts, because a coroutine cannot start on
		// an inactive object.
		StartCoroutine( ShowVipLvUp( info ) );
	}
    
   // VIP LVが上がった時の処理
    public IEnumerator ShowVipLvUp( CheckVipModel.Param info )
    {
        // Flipping stays locked until the item list is dismissed in OnTouchUp.
        m_LockFlip = true;
        m_IsLvUped = true;
        m_CheckVipInfo = info;
        if( m_CheckVipInfo.isVipLevelup )
        {
            if( Singleton<TownManager>.IsValid() == true && Singleton<TownManager>.I.gameObject.activeSelf == true )
            {
                // タウン建築物を更新する  
                yield return StartCoroutine( Singleton<TownManager>.I.UpdateTownInfoAndBuildingsImp() );
            }
            // Refreshes the gacha and hides the area banners before the animation. The purchase
            // screen is then hidden and the three content roots are turned off, so only the logo
            // shows.
            RefreshGachaInfo();
			
            OpenCloseAreaElement(false);

            if( m_UIPurchase != null )
			{
				m_UIPurchase.gameObject.SetActive(false);
			}
			
			gameObject.SetActive(true);
			
            m_DetailRoot.SetActive(false);
			m_LvUpBox.gameObject.SetActive(false);
			m_LvUpItemRoot.SetActive(false);

            // ロゴ表示を行う
            GameObject logoObj = Instantiate(Resources.Load("Resources_CN/Logo/Prefabs/logo_VIPup")) as GameObject;
            logoObj.transform.parent = Singleton<OutGameManager>.I.transform;
            logoObj.transform.localPosition = new Vector3(0.0f, -0.2f, -1.0f);

            int vipLevel = m_CheckVipInfo.userStatus.vipLevel;
            Transform all = logoObj.transform.FindChild("all");

            // The logo has children named digit_position, for example two_left. All thirty
            // combinations are hidden first so only the wanted digits appear.
            string[] prefix = new string[]{"zero", "one", "two", "three", "four", "five", "six", "seven", "eight", "nine"};
            string[] postfix = new string[]{"single", "left", "right"};
            for(int i = 0; i < prefix.Length; i++)
            {
                for(int j = 0; j < postfix.Length; j++)
                {
                    string name = string.Format("{0}_{1}", prefix[i], postfix[j]);
                    Transform t = all.FindChild(name);
                    if(t) t.gameObject.SetActive(false);
                }
            }
            // Level 7 shows seven_single. Level 12 shows two_right (12%10=2) and one_left
            // (floor(12/10f)=1).
            if( vipLevel < 10 )
            {
                all.FindChild(string.Format("{0}_single", prefix[vipLevel])).gameObject.SetActive(true);
            }
            else
            {
                all.FindChild(string.Format("{0}_right", prefix[vipLevel%10])).gameObject.SetActive(true);
                all.FindChild(string.Format("{0}_left", prefix[Mathf.FloorToInt(vipLevel/10f)])).gameObject.SetActive(true);
            }

			//ビップ演出実行中以外のUIを無効にする
			List<Transform> hideTransforms = new List<Transform>();

            //UIのParent値が入ってない状態で呼び出されると強制的にnullエラーで落ちる
			if(Singleton<UIManager>.IsValid())
			{
				// Every other active system GUI root is turned off and remembered, so exactly
				// those are turned back on after the animation.
				foreach (Transform childT in Singleton<UIManager>.I.SystemGUIParent.transform)
				{
					if( childT.name.CompareTo("UI_VipDetail(Clone)") != 0 &&
					    childT.name.CompareTo("UI_Purchase(Clone)") != 0 &&
						childT.gameObject.activeSelf )
					{
						childT.gameObject.SetActive(false);
						hideTransforms.Add(childT);
					}
				}
			}
			
            // ロード完了直後以降は幕がかかる.（ボタンが押せない）
            Singleton<UIManager>.I.CommonUI.FrontalCollider = false;

			// 演出時間帯は光の半透明幕を表示（文字等は見えるようにしない）
			gameObject.transform.FindChild("BG Collider").GetComponent<UISprite>().alpha = 0.005f;
            // The logo's own BG Collider stays on for the whole animation, and this screen's
            // backdrop is made almost clear.
            logoObj.transform.FindChild("BG Collider").gameObject.SetActive(true);

            Singleton<SoundManager>.I.Play(SoundManager.JINGLE.Rankup, false);

            Animation logoAnimation = logoObj.transform.GetComponent<Animation>();
            logoAnimation.Play("Take 001");
            // Polls once per frame, so the steps after the loop run only once the logo animation
            // has stopped.
            while(logoAnimation.isPlaying) {
                yield return new WaitForEndOfFrame();
            }
			
			//ビップ演出実行中以外のUIを有効にする
			foreach (Transform childT in hideTransforms)
			{
				childT.gameObject.SetActive(true);
			}
			
            if(Singleton<OutGameManager>.IsValid())
            {
                // The top menu is refreshed after the hidden UI is restored.
                Singleton<OutGameManager>.I.Menu.RefreshTopMenu();
            }

			// ビップ演出終了時に半透明幕を戻す
			gameObject.transform.FindChild("BG Collider").GetComponent<UISprite>().alpha = 0.752f;
            logoObj.transform.FindChild("BG Collider").gameObject.SetActive(false);
            
			// ビップ演出が終了したらvipMapを表示する
			int upLv = 999;
			// Finds the lowest reward level, for example rewards at levels 5 and 6 give 5. With no
			// rewards, upLv stays 999.
			foreach( CheckVipModel.Param.VipLvUpRewardInfo reward in info.vipRewards )
			{
				upLv = Mathf.Min(upLv, reward.level);
			}
			
			// The box's callback gets a Param and passes it to ShowLvUpItems. The logo is
			// destroyed here, not when the animation ends, so it stays behind the box.
			m_LvUpBox.Open( info, upLv, (ret) => 
			{
				//アップボックスを非表示
				m_LvUpBox.gameObject.SetActive( false );
				//ロゴを消す
				GameObject.Destroy(logoObj);
				//アイテム表示
				ShowLvUpItems( ret );
			});
        }
    }
    
    public void ShowLvUpItems( CheckVipModel.Param info )
    {
		StartCoroutine( ShowLvUpItems_Impl( info ) );
    }

    /// <summary>
    /// oncomplete target for the root scroll in OnLvUpMoveComplete. It slides in the item at index
    /// m_lvupItemFinishCount with no delay.
    /// </summary>
    void LvUpItemAfterRootMove()
    {
        LvUpItemAnim( m_lvupItemFinishCount, false );
    }

    /// <summary>
    /// Starts item i 800 units below the root's visible area and slides it to y = 540 - i*160. For
    /// example, i=3 ends at y=60, and with delayPlay it waits 0.6 s. Each finished slide calls
    /// OnLvUpMoveComplete.
    /// </summary>
    void LvUpItemAnim( int i, bool delayPlay = true)
    {
        Action action = OnLvUpMoveComplete;
        
        var view = m_LvUpItems[i];
        
        view.gameObject.SetActive( true );
        
        view.transform.localPosition = new Vector3( 0,-m_LvUpItemRoot.transform.localPosition.y - 800,0 );
        iTween.MoveTo( view.gameObject, iTween.Hash(    "y", 540-i*160,
                                                        "time", 0.4f,
                                                        "delay", !delayPlay ? 0.0f : 0.2f * i,
                                                        "islocal", true,
                                                        "easetype",iTween.EaseType.easeInBack,
                                                        "oncomplete", action
                                                        ));
    }

    void OnLvUpMoveComplete()
    {
        // From the eighth finished item on, the root scrolls up to 14 + 160*(count-7) before the
        // next item slides in. For example, count 8 gives root y=174, then item 8 is animated.
        // Below 8, or once count reaches m_LvUpItems.Count, nothing more is started here.
        Action addAction = LvUpItemAfterRootMove;        m_lvupItemFinishCount++;
        if(m_lvupItemFinishCount >= 8 && m_lvupItemFinishCount < m_LvUpItems.Count)
        {
            iTween.MoveTo( m_LvUpItemRoot.gameObject, iTween.Hash(  "y", 14 + 160 * (m_lvupItemFinishCount - 7),
                                                        "time", 0.2f,
                                                        "islocal", true,
                                                        "easetype",iTween.EaseType.easeInBack,
                                                        "oncomplete", addAction
                                                        ));
        }
    }
    
    
    public void Open( VipInfoModel infos, UI_Purchase uiPurchase, Action<bool> onClose )
    {
        // Touches are ignored until a fresh touch-down after Open.
        m_IsTouched = false;
        m_VipInfo = infos;
        m_UIPurchase = uiPurchase;
		m_OnClose = onClose;
		
		// A player at VIP level 0 still opens on page 1.
		m_CurrentPage = Mathf.Max(1, Singleton<GlobalDataManager>.I.m_Player.status.vipLevel);
		
		m_HeadRoot.SetActive(true);
		
		// Page objects from an earlier Open are destroyed and rebuilt, so stale page content is
		// never reused.
		if( m_Page_1 != null )
		{
			Destroy( m_Page_1.gameObject );
			m_Page_1 = null;
		}
		
		if( m_Page_2 != null )
		{
			Destroy( m_Page_2.gameObject );
			m_Page_2 = null;
		}
        
		m_Page_1 = CNFeatureManager.I.AppendUI<UI_VipDetailPage>("UI_VipDetailPage", m_PagePanel.gameObject.transform, null);
		m_Page_2 = CNFeatureManager.I.AppendUI<UI_VipDetailPage>("UI_VipDetailPage", m_PagePanel.gameObject.transform, null);
		
		m_Page_1.transform.localPosition = new Vector3(0, 310.0f, 0);
		// The second page waits one panel width to the right, out of view.
		m_Page_2.transform.localPosition = new Vector3( m_PagePanel.width, 310.0f, 0);
		
		// Page object 1 becomes the visible one, and the first page is placed without animation.
		m_CurrentPageId = 1;
		FlipPage( m_CurrentPage, false );
		
		m_SwipStartPos = m_SwipEndPos = Vector2.zero;
        // Removing the handlers before adding them keeps repeated Open calls from subscribing
        // twice.
        Gesture.onTouchDownE-= OnTouchDown;
        Gesture.onTouchUpE-= OnTouchUp;
        Gesture.onTouchDownE+= OnTouchDown;
        Gesture.onTouchUpE+= OnTouchUp;
    }
	
	public void RefreshPage()
	{
		// Puts the scroll view of the current page back at its start.
		m_PagePanel.gameObject.GetComponent<UIScrollView>().ResetPosition();
	}
    
    void FlipPage( int page, bool playAnim = true )
    {
        // Pages outside 1..Count are ignored, and so are calls while this object is inactive.
        if (m_VipInfo.result.Count < page || page < 1 || gameObject.activeSelf == false)
            return;
        
        m_LeftArrow.gameObject.SetActive(true);
        m_RightArrow.gameObject.SetActive(true);
        m_LeftArrow.GetComponent<TweenPosition>().enabled=true;
        m_RightArrow.GetComponent<TweenPosition>().enabled=true;
        
        // The last page hides the right arrow; otherwise, page 1 hides the left one.
        if(m_VipInfo.result.Count == page)
        {
            m_RightArrow.gameObject.SetActive(false);
            m_RightArrow.GetComponent<TweenPosition>().enabled=false;
        }
        else if(page == 1)
        {
            m_LeftArrow.gameObject.SetActive(false);
            m_LeftArrow.GetComponent<TweenPosition>().enabled=false;
        }
        
        if(!playAnim)
        {
            // Without animation the visible object is reloaded in place, and the header is
            // refreshed at once.
            getUsedPage().gameObject.transform.localPosition = new Vector3( 0, 310.0f, 0 );
            getUnUsedPage().gameObject.transform.localPosition = new Vector3( m_PagePanel.width, 310.0f, 0);
			getUsedPage().Open( this, page, m_VipInfo.result[page-1], OpenDetail );
            m_CurrentPage = page;
			
			refreshHead();
        }
        else
        {
			// The incoming page starts on the side it enters from: left when going back
			// (m_CurrentPage > page), right when going forward.
			getUnUsedPage().gameObject.transform.localPosition = new Vector3( (m_CurrentPage>page)? -m_PagePanel.width : m_PagePanel.width, 310.0f, 0);
			getUnUsedPage().Open( this, page, m_VipInfo.result[page-1], OpenDetail );
            StartCoroutine( FlipPage_Impl( page ) );
        }
    }
    
 	IEnumerator FlipPage_Impl( int page )
    {
        // Flip中の重複入力防止
        m_PagePanel.gameObject.GetComponent<UIScrollView>().enabled=false;
		m_NextPage = page;

		// The outgoing page slides out the opposite way, so both pages move together in the same
		// direction.
		iTween.MoveTo(  getUsedPage().gameObject, iTween.Hash(  "x", ((m_CurrentPage>page)? m_PagePanel.width : -m_PagePanel.width),
											                    "islocal", true,
                                                                "time", 0.2f,
                                                                "easetype",iTween.EaseType.linear));
		
		iTween.MoveTo(  getUnUsedPage().gameObject, iTween.Hash(    "x", 0,
                                                                    "islocal",true,
                                                                    "time", 0.2f,
                                                                    "easetype",iTween.EaseType.linear));
		
		// Waits the same 0.2 s as the tweens instead of using an iTween callback, then finishes
		// the flip.
		yield return new WaitForSeconds(0.2f);
		
		onTweenComplete();
	}
	
	public void onTweenComplete()
	{
		m_CurrentPage = m_NextPage;
		// Swapping the id makes the page that just slid in the visible one, and the other becomes
		// the next off-screen target.
		m_CurrentPageId = ((m_CurrentPageId != 1) ? 1 : 2);

		m_PagePanel.gameObject.GetComponent<UIScrollView>().enabled = true;

		m_PagePanel.gameObject.GetComponent<UIScrollView>().ResetPosition();
		refreshHead();
	}
	
	UI_VipDetailPage getUsedPage()
	{
		return ((m_CurrentPageId != 1) ? m_Page_2 : m_Page_1);
	}
	
	UI_VipDetailPage getUnUsedPage()
	{
		return ((m_CurrentPageId == 1) ? m_Page_2 : m_Page_1);
	}
	
    void refreshHead()
	{
		// The header shows requireGold for the current page's level.
		m_ExpDescLabel.text = string.Format( Singleton<MessageManager>.I.GetMessage(Message.Common_msg.VIP_TOTAL), m_VipInfo.result[m_CurrentPage-1].requireGold.ToString() );
		m_VipIcon.Open( m_CurrentPage, true, true, "SystemGUI", false );
    }
	
	public void ModifyPackageData( int page )
	{
		// Marks the gift pack as bought in the cached level data only, so the page shows it as
		// bought if shown again. page is 1-based, as in FlipPage.
		m_VipInfo.result[page-1].giftPack.isPurchased = 1;
	}
    
    public void OpenDetail( VipRewardTemplate vipInfo )
    {
        // Made lazily the first time and then reused. Flipping is locked until its close callback
        // hides it.
        if( null == m_UIVipIconDetail )
        {
            m_UIVipIconDetail = CNFeatureManager.I.AppendUI<UI_VipIconDetail>("UI_VipIconDetail", transform, null);
        }
        
        m_LockFlip = true;
        m_UIVipIconDetail.Open( vipInfo, ()=>
        {
            m_UIVipIconDetail.gameObject.SetActive( false );
            m_LockFlip = false;
        });
    }

    protected void OnTouchDown( Vector2 pos )
    {
        m_SwipStartPos = m_SwipEndPos = pos;
        m_IsTouched=true;
    }

    protected void OnTouchUp( Vector2 pos )
    {
        // While the level-up list is shown, any touch-up dismisses it. The root drops 1280 units
        // over 0.8 s, then the items are destroyed, the detail view returns, the flip lock is
        // released and the area banners are shown again. The return keeps this touch from also
        // being read as a swipe.
        if( m_IsShowLvUpItems && m_LvUpItemRoot.gameObject.activeSelf)
        {
            m_IsShowLvUpItems = false;
            
            Action<GameObject> SafeDestroy = (obj) =>
                                             {
                                                if(obj != null)
                                                {
                                                    GameObject.Destroy(obj);
                                                    obj = null;
                                                }
                                             };

            Action action = ()=>{
                                    foreach(var view in m_LvUpItems)
                                    {
                                        SafeDestroy(view.gameObject);
                                    }
                                    m_LvUpItems.Clear();
                                    
                                    m_LvUpItemRoot.gameObject.SetActive(false);
                                    m_LockFlip = false;
                                    m_DetailRoot.gameObject.SetActive(true);

                                    // VIPレベル演出時、ホームにてダウンロード処理開始
                                    Singleton<GlobalDataManager>.I.m_VipUpCheck = true;
                                    OpenCloseAreaElement(true);
                                };

            iTween.MoveBy( m_LvUpItemRoot.gameObject, iTween.Hash(  "y", -1280,
                                                        "time", 0.8f,
                                                        "islocal", true,
                                                        "easetype",iTween.EaseType.easeInBack,
                                                        "oncomplete", action
                                                    ));
            return;
        }

        // Touches must start after Open, so a touch-up with no touch-down since then is not a
        // swipe.
        if(!m_IsTouched){
            return;
        }

        if(LockFlip)
            return;

        m_SwipEndPos = pos;
        // delta is start minus end, so a finger moving right gives a negative x. For example, x
        // from 300 to 340 gives -40, which turns back a page. Moves under 20 units, or more
        // vertical than horizontal, are ignored.
        Vector2 delta = m_SwipStartPos - m_SwipEndPos;
        //20ピクセルヨコに動かないと判定にいれない
        if(Mathf.Abs(delta.y) < Mathf.Abs(delta.x) && Mathf.Abs(delta.x) >= 20.0f)
        {
            if(0.0f > delta.x)
            {
                FlipPage( m_CurrentPage - 1 );
            }
            else
            {
               FlipPage( m_CurrentPage + 1 );
            }
        }
    }
    
    /// <summary>武器ガチャの神ガチャ情報を更新する</summary>
    protected void RefreshGachaInfo()
    {
        // Acts only in the Gacha scene when UI_Gacha is loaded and the cached entry for the
        // player's VIP level enables the god gacha.
        if(Singleton<OutGameManager>.IsValid() && Singleton<OutGameManager>.I.GetCurrentScene() == OutGameManager.Scene.Gacha)
        {
            var ui = Singleton<UIManager>.I.UIParent.transform.FindChild("UI_Gacha(Clone)");
            if(ui != null)
            {          
                var vipInfoList = Singleton<GlobalDataManager>.I.m_VipInfoCache.result.Find(o => o.level == Singleton<GlobalDataManager>.I.m_Player.status.vipLevel);
                if(vipInfoList != null && vipInfoList.godGachaEnable > 0)
                {
                    var gacha = ui.GetComponent<UI_Gacha>();
                    gacha.ChangeCNGachaUI();
                    if(gacha.PageType == UI_Gacha.CurrentPageType.Weapon)
                    {
                        if(null != gacha.weaponGachaUIRoot)
                        {
                            gacha.weaponGachaUIRoot.RefreshGodGachaButton();
                        }
                    }
                }
            }
        }
    }
    
    /// <summary>
    /// Shows or hides the event and recharge banners on the area's Main place. It does nothing when
    /// the area's Anchor (BG) is active.
    /// </summary>
    protected void OpenCloseAreaElement(bool enable)
    {
        //クランダンジョンマップ上のエレメントを非表示
        if(Singleton<OutGameManager>.IsValid() && Singleton<OutGameManager>.I.GetCurrentScene() == OutGameManager.Scene.Area)
        {
            var ui = Singleton<UIManager>.I.UIParent.transform.FindChild("UI_Area(Clone)");
            if( ui != null )
            {
                var anchor = ui.FindChild("Anchor (BG)");
                if(anchor!=null && anchor.gameObject.activeSelf) {
                    return;
                }
                
                var area = ui.GetComponent<UI_Area>();
                if(area != null && UI_Area.Place.Main == area.CurrentPlace)
                {
                    //新クランダンジョン Open
                    UI_Area.MapInfo info = area.m_MapInfo;
                    if(null != info.m_EventBanner)
                    {
                        info.m_EventBanner.gameObject.SetActive(enable);
                        // SetEnable runs only when the banner is still active after SetActive,
                        // which here is only when enable is true.
                        if(info.m_EventBanner.gameObject.activeSelf)
                        {
                            info.m_EventBanner.SetEnable(enable);
                        }
                    }
                    if(null != info.m_rechargeBanner)
                    {
                        info.m_rechargeBanner.gameObject.SetActive(enable);
                        if(info.m_rechargeBanner.gameObject.activeSelf)
                        {
                            info.m_rechargeBanner.SetEnable(enable);
                        }
                    }
                }
            }
        }
    }
}
