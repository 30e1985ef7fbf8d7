/*
 * A point ranking screen with guild, personal and single rank panels. Open starts the OpenImpl
 * coroutine, which fills the guild and the personal StepAsyncScroll lists one after the other,
 * waiting for each one's completion callback. It then opens the single rank panel, loads the bonus
 * tables from the server, loads a portal counter prefab and slides the screen in. Each scroll gets
 * rows from a Create method, fills them through a Refresh method and fetches pages through an
 * Async network method. Tab changes swap the visible panel and slide the mid tab marker. The bonus
 * table is kept on the global player data, where the static OpenPointBonus reads it.
 */
using UnityEngine;
using System.Collections;

public class UI_Point : UIController
{
    #region SERIALIZED
    //resouces path
    public const string UI_PATH_ROOT = "Resources_CN/UI/Prefabs/Point/";

    [SerializeField]
    private UI_Tab m_Tabs;

    [SerializeField]
    private GameObject m_MidTabItem;

    [SerializeField]
    private GameObject m_GuildRankObj;

    [SerializeField]
    private UI_Point_GuildItem m_MyGuildInfo;

    [SerializeField]
    private StepAsyncScroll m_GuildScroll;

    [SerializeField]
    private GameObject m_GuildItemParent;

    [SerializeField]
    private GameObject m_PersonalRankObj;

    [SerializeField]
    private UI_Point_Item m_MyInfo;

    [SerializeField]
    private StepAsyncScroll m_PersonalScroll;

    [SerializeField]
    private GameObject m_PersonalItemParent;

    [SerializeField]
    private GameObject m_SingleRankObj;

    [SerializeField]
    private UI_Point_SingleRank m_SingleRank;

    [SerializeField]
    private GameObject m_PointQuestBtn;

    [SerializeField]
    private GameObject m_PointQuestBtnDisable;

    [SerializeField]
    private GameObject m_NoRankHint;

    #endregion SERIALIZED

    //------------------
    // field
    //------------------
    OutGameManager.Scene m_BackScene = OutGameManager.Scene.Guild;
    /// <summary>
    /// Set by the load callback in OpenImpl and destroyed in Close; OpenImpl dereferences it after
    /// the load finishes, so it relies on that callback having run.
    /// </summary>
    UI_PortalCounter m_PortalCounter;


    //------------------
    // props
    //------------------
    public OutGameManager.Scene BackScene 
    { 
        get { return m_BackScene; }
        set { m_BackScene = value;}
    }

    //------------------
    // public
    //------------------
    public override void Open(System.Action<bool> onComplete)
    {
        // Returns at once; onComplete is called later from the coroutine, once the slide-in tween
        // has started.
        StartCoroutine(OpenImpl(onComplete));
    }

    IEnumerator OpenImpl(System.Action<bool> onComplete)
    {
        // Hidden so nothing half-filled shows while the lists load; DisplayDefaultPage and
        // OnTabChanged show them again.
        m_NoRankHint.SetActive(false);
        m_MyInfo.gameObject.SetActive(false);
        m_MyGuildInfo.gameObject.SetActive(false);

        // One flag serves both waits; each scroll's completion callback clears it.
        bool isExec = true;
        m_GuildScroll.Open<UI_Point_GuildItem, GuildInfoModel.Param.MoreInfo>(
            CreateGuildItem, 
            RefreshGuildRankList,
            AsyncGuildRankList,
            () => { isExec = false; } );

        // Polls once per frame; if the scroll never calls its completion callback, the coroutine
        // does not get past this point.
        while(isExec)
            yield return new WaitForEndOfFrame();

        // Reset before the second scroll, or the second wait would pass at once on the value left
        // by the first.
        isExec = true;
        m_PersonalScroll.Open<UI_Point_Item, PointRankItemModel>( 
            CreatePointItem, 
            RefreshPointRankList,
            AsyncRankList,
            () => { isExec = false; } );

        while(isExec)
            yield return new WaitForEndOfFrame();

        // The single rank object is active while m_SingleRank.Open runs; afterwards all three
        // panels are hidden and DisplayDefaultPage shows only the personal one.
        m_SingleRankObj.SetActive(true);
        yield return StartCoroutine(m_SingleRank.Open());
        m_GuildRankObj.SetActive(false);
        m_PersonalRankObj.SetActive(false);
        m_SingleRankObj.SetActive(false);

        // Fills pointBonusTable before the screen appears, so the bonus buttons can find their
        // data.
        yield return StartCoroutine(LoadPointBonus());

        Singleton<SoundManager>.I.Play(SoundManager.BGM.Portal, true, null, false);

        // Loads the portal counter prefab; the callback parents it under OutGameManager with a
        // local x offset of 50 and keeps it hidden until the end of opening.
        yield return StartCoroutine(Singleton<ResourceManager>.I.LoadAsync(
            "OutGame/Portal/Portal.prefab", 
            this, 
            (AssetModel asset) => 
            {
                GameObject item = Object.Instantiate(asset.asset) as GameObject;
                item.transform.parent = Singleton<OutGameManager>.I.transform;
                item.transform.localScale = Vector3.one;
                item.transform.localPosition = Vector3.right * 50f;
                m_PortalCounter = item.GetComponent<UI_PortalCounter>();
                m_PortalCounter.gameObject.SetActive(false);
            }, 
            true, false, true));

        // The tween starts before onComplete is called and before the default page is shown.
        TweenOpen();

        if(onComplete != null)
            onComplete(true);

        DisplayDefaultPage();
        UpdateQuestButton();
        m_PortalCounter.gameObject.SetActive(true);

        // The tab handler is set last, so tab changes before loading finishes are not handled
        // here.
        m_Tabs.m_OnTabChanged = OnTabChanged;  
    }

    //------------------
    // Unity
    //------------------
    void OnEnable()
    {
        // Runs each time this object becomes active, not only on the first open.
        Singleton<OutGameManager>.I.Menu.OpenOnlyTopStatus();
    }

    /// <summary>
    /// Personal ranking is the default page; the tab item for it is not changed here.
    /// </summary>
    void DisplayDefaultPage()
    {
        m_PersonalRankObj.SetActive(true);
        Util.ClearPanelScroll(m_PersonalScroll.ScrollView.panel, Vector3.zero);
        m_MyInfo.gameObject.SetActive(true);
    }

    void UpdateQuestButton()
    {
        // The two objects use different flags (event enabled and rank enabled), so they are set
        // independently of each other.
        m_PointQuestBtn.SetActive(IsPointQuestEnable);
        m_PointQuestBtnDisable.SetActive(!IsPointRankEnable);
    }

    IEnumerator LoadPointBonus()
    {
        // Set for the length of the request and cleared in the response callback on both success
        // and error.
        Singleton<UIManager>.I.CommonUI.FrontalCollider = true;

        yield return StartCoroutine(
            Singleton<NetworkManager>.I.RequestCoroutine<PointBonusModel>(
                "ajax/ranking/showrewards", 
                (PointBonusModel ret) => 
                {
                    Singleton<UIManager>.I.CommonUI.FrontalCollider = false;

                    switch(ret.Error)
                    {
                        case App.Network.Error.None:
                            // The table is rebuilt on each successful load, so entries from an
                            // earlier load are dropped; Dictionary.Add throws if a single reward's
                            // rankType repeats GUILD_POINT or another entry.
                            Singleton<GlobalDataManager>.I.m_Player.userPointInfos.pointBonusTable = new System.Collections.Generic.Dictionary<Refer.RankListType, System.Collections.Generic.List<PointBonusGroupModel>>();
                            Singleton<GlobalDataManager>.I.m_Player.userPointInfos.pointBonusTable.Add(Refer.RankListType.GUILD_POINT, ret.result.guildRewards);

                            // Percent and lead are stored only if the player already has a
                            // GUILD_POINT entry; otherwise they are dropped.
                            if(Singleton<GlobalDataManager>.I.m_Player.userPointInfos.pointInfos.ContainsKey(Refer.RankListType.GUILD_POINT))
                            {
                                Singleton<GlobalDataManager>.I.m_Player.userPointInfos.pointInfos[Refer.RankListType.GUILD_POINT].bonusPercent = ret.result.percent;

                                // * 100 float change
                                Singleton<GlobalDataManager>.I.m_Player.userPointInfos.pointInfos[Refer.RankListType.GUILD_POINT].guildMemberLead = ret.result.lead / 100;
                            }

                            foreach(PointBonusModel.SingleRankReward reward in ret.result.singleRewards)
                                Singleton<GlobalDataManager>.I.m_Player.userPointInfos.pointBonusTable.Add((Refer.RankListType)reward.rankType, reward.detail);

                            break;
                        default:
                            // On error the table is not rebuilt and keeps whatever it held before,
                            // which may be null.
                            Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.OK, (App.Network.Error)ret.error, null);
                            break;
                    }
                },
                string.Empty, 0, false));
    }

    // UI Forcus
    void TweenOpen(System.Action onComplete = null)
    {
        // Wraps the optional onComplete so iTween always gets a callback.
        System.Action callback = delegate {
            if(onComplete != null)
                onComplete();
        };
        // MoveFrom starts the screen 1500 units below its local position and eases it back to
        // where it is over 0.5 seconds.
        iTween.MoveFrom(gameObject, 
                        iTween.Hash(
                        "islocal", true, 
                        "time", 0.5f, 
                        "y", -1500.0f, 
                        "easetype", iTween.EaseType.easeInSine,
                        "oncomplete", callback));
    }

    // -------------------------------------------------
    // Guild Rank
    // -------------------------------------------------
    UI_Point_GuildItem CreateGuildItem()
    {
        // Rows are instantiated under the guild item parent; the drag scroll view is pointed at
        // the guild scroll so dragging a row moves the list.
        GameObject item = CNFeatureManager.I.InstantiateWithParent( 
            UI_PATH_ROOT + "UI_Point_GuildItem", 
            m_GuildItemParent.transform);

        UI_Point_GuildItem component = item.GetComponent<UI_Point_GuildItem>();
        component.DragScrollView.scrollView = m_GuildScroll.ScrollView;

        return component;
    }

    void RefreshGuildRankList(UI_Point_GuildItem item, GuildInfoModel.Param.MoreInfo data)
    {
        if( item == null )
            return;

        if(data == null)
            return;

        item.Open(data, false);
        // Highlights only the row whose id matches the player's own guild id.
        item.EnableOutterLight(data.id == Singleton<GlobalDataManager>.I.m_Player.guildData.userGuildStatus.guildId);
    }

    /// <summary>
    /// The scroll passes rankBase and num for one page. On success the rows are set up, ties are
    /// re-ranked and the list is handed back, then the own-guild panel is refreshed. On error it
    /// passes null, so the scroll still gets a reply.
    /// </summary>
    void AsyncGuildRankList(StepAsyncScroll.AsyncCompleted<GuildInfoModel.Param.MoreInfo> onAsyncCompleted, int rankBase, int num)
    {
        Singleton<UIManager>.I.CommonUI.FrontalCollider = true;

        BasePointRankModel.SenderParam sender = new BasePointRankModel.SenderParam();
        sender.rankBase = rankBase;
        sender.rankNum = num;

        Singleton<NetworkManager>.I.Request<BasePointRankModel.SenderParam, GuildRankModel>(
            "ajax/ranking/listguild", 
            sender, 
            (GuildRankModel ret) => 
            {
                Singleton<UIManager>.I.CommonUI.FrontalCollider = false;

                switch(ret.Error)
                {
                    case App.Network.Error.None:
                        ret.result.SetupPointRankItems();
                        ResortForSameRankScore(ret.result.guildList);

                        if(onAsyncCompleted != null)
                            onAsyncCompleted(ret.result.guildList);

                        m_MyGuildInfo.Open(Singleton<GlobalDataManager>.I.guildInfoModel.result.userGuild, true);
                        break;
                    default:
                        Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.OK, (App.Network.Error)ret.error, null);

                        if(onAsyncCompleted != null)
                            onAsyncCompleted(null);

                        break;
                }
            },
            string.Empty, 0);
    }

    // 같은 점수일때 이전 등수와 같은 수로 보여준다.
    void ResortForSameRankScore(System.Collections.Generic.List<GuildInfoModel.Param.MoreInfo> guildList)
    {
        // Lists of zero or one entry have no neighbours to compare.
        if(guildList == null || guildList.Count <= 1)
            return;

        // Only neighbours are compared, so ties merge only when the list comes in ordered by
        // score. Scores 100, 90, 90, 80 with ranks 1, 2, 3, 4 become 1, 2, 2, 4. Because prev
        // moves on after the copy, a run 90, 90, 90 ranked 2, 3, 4 becomes 2, 2, 2. Each page is
        // handled on its own, so a tie across a page boundary keeps two ranks.
        GuildInfoModel.Param.MoreInfo prev = null;
        foreach(GuildInfoModel.Param.MoreInfo item in guildList)
        {
            if(prev == null)
            {
                prev = item;
            }
            else
            {
                if(item.pointScore == prev.pointScore)
                {
                    item.pointRank = prev.pointRank;
                }
                prev = item;
            }
        }
    }


    // -------------------------------------------------
    // Personal Rank
    // -------------------------------------------------
    UI_Point_Item CreatePointItem()
    {
        // Same pattern as CreateGuildItem, but the personal row takes the scroll view through its
        // own ScrollView property.
        GameObject item = CNFeatureManager.I.InstantiateWithParent( 
            UI_PATH_ROOT + "UI_Point_Item", 
            m_PersonalItemParent.transform);

        UI_Point_Item component = item.GetComponent<UI_Point_Item>();
        component.ScrollView = m_PersonalScroll.ScrollView;

        return component;
    }

    void RefreshPointRankList(UI_Point_Item item, PointRankItemModel data)
    {
        if( item == null )
            return;

        if(data == null)
            return;

        item.Open(data, Refer.RankListType.PERSONAL_POINT);
        // Highlights only the row whose user id matches the local player's id.
        item.EnableOutterLight(data.user.userInfo.id == Singleton<GlobalDataManager>.I.m_Player.info.id);
    }

    /// <summary>
    /// Same flow as AsyncGuildRankList for personal points; on success the my-info panel is filled
    /// from the local player data.
    /// </summary>
    void AsyncRankList(StepAsyncScroll.AsyncCompleted<PointRankItemModel> onAsyncCompleted, int rankBase, int num)
    {
        Singleton<UIManager>.I.CommonUI.FrontalCollider = true;

        PointRankModel.SenderParam sender = new PointRankModel.SenderParam();
        sender.rankBase = rankBase;
        sender.rankNum = num;
        sender.rankType = 1;

        Singleton<NetworkManager>.I.Request<PointRankModel.SenderParam, PointRankModel>(
            "/ajax/ranking/listuser",
            sender, 
            (PointRankModel ret) => 
            {
                Singleton<UIManager>.I.CommonUI.FrontalCollider = false;

                switch(ret.Error)
                {
                    case App.Network.Error.None:
                        ret.result.SetupPointRankItems(Refer.RankListType.PERSONAL_POINT);
                        ResortForSameRankScore(ret.result.userPointList);

                        if(onAsyncCompleted != null)
                            onAsyncCompleted(ret.result.userPointList);

                        // 나의 정보.
                        m_MyInfo.Open(Singleton<GlobalDataManager>.I.m_Player, Refer.RankListType.PERSONAL_POINT);
                        break;
                    default:
                        Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.OK, (App.Network.Error)ret.error, null);

                        if(onAsyncCompleted != null)
                            onAsyncCompleted(null);

                        break;
                }
            },
            string.Empty, 0);
    }

    /// <summary>
    /// Same tie rule as the guild version, but it compares pointInfo.pointNum and copies
    /// pointInfo.pointRank.
    /// </summary>
    void ResortForSameRankScore(System.Collections.Generic.List<PointRankItemModel> pointdList)
    {
        if(pointdList == null || pointdList.Count <= 1)
            return;

        PointRankItemModel prev = null;
        foreach(PointRankItemModel item in pointdList)
        {
            if(prev == null)
            {
                prev = item;
            }
            else
            {
                if(item.pointInfo.pointNum == prev.pointInfo.pointNum)
                {
                    item.pointInfo.pointRank = prev.pointInfo.pointRank;
                }
                prev = item;
            }
        }
    }

    // -------------------------------------------------
    // Events
    // -------------------------------------------------
    public void OnButton(GameObject gObj)
    {
        // Dispatches on the clicked object's name, so the strings must match the scene objects
        // exactly; names not listed are ignored.
        switch(gObj.name)
        {
            case "Top Back":
                // BackScene is Guild unless a caller set it before the back button was pressed.
                Singleton<OutGameManager>.I.ChangeScene(BackScene, true);
                break;

            case "Button (View Guild Points Bonus)":
                OpenPointBonus(Refer.RankListType.GUILD_POINT);
                break;

            case "Button (View Total Points Bonus)":
                OpenPointBonus(Refer.RankListType.PERSONAL_POINT);
                break;

            case "Button (Point Activity)":
                Singleton<OutGameManager>.I.ChangeScene(OutGameManager.Scene.PointEvent, true);
                break;
        }
    }

    /// <summary>
    /// Hides every panel first, then shows the one for the chosen tab; an unknown tab name leaves
    /// all panels hidden and moves no marker. Single points has no my-info panel.
    /// </summary>
    void OnTabChanged(UI_TabItem tabItem)
    {
        m_GuildRankObj.SetActive(false);
        m_PersonalRankObj.SetActive(false);
        m_SingleRankObj.SetActive(false);
        m_MyInfo.gameObject.SetActive(false);
        m_MyGuildInfo.gameObject.SetActive(false);
        m_NoRankHint.SetActive(false);

        switch(tabItem.gameObject.name)
        {
            case "Rank Guild Points":
                m_GuildRankObj.SetActive(true);
                m_MyGuildInfo.gameObject.SetActive(true);

                // The marker's local x is 5.5 for guild, 0 for total and -5.5 for single.
                AdjustMidTab(5.5f);
                break;

            case "Rank Total Points":
                m_PersonalRankObj.SetActive(true);
                m_MyInfo.gameObject.SetActive(true);

                AdjustMidTab(0.0f);
                break;

            case "Rank Single Points":
                m_SingleRankObj.SetActive(true);

                AdjustMidTab(-5.5f);
                break;
        }
    }

    /// <summary>
    /// Short-circuits, so it gives false without touching result when the manager is not valid or
    /// guildInfoModel is null.
    /// </summary>
    public static bool IsPointQuestEnable
    {
        get { return Singleton<GlobalDataManager>.IsValid() && Singleton<GlobalDataManager>.I.guildInfoModel != null && Singleton<GlobalDataManager>.I.guildInfoModel.result.PointEventEnable; }
    }

    public static bool IsPointRankEnable
    {
        get { return Singleton<GlobalDataManager>.IsValid() && Singleton<GlobalDataManager>.I.guildInfoModel != null && Singleton<GlobalDataManager>.I.guildInfoModel.result.PointRankEnable; }
    }

    // -------------------------------------------------
    // Public
    // -------------------------------------------------
    public static string GetRankTypeSprite(Refer.RankListType type)
    {
        // Comparing with the literal 0 matches the enum's zero value, which maps to suffix 1;
        // other values use their own number. Both 0 and 1 give "rank_category_1"; a value of 3
        // gives "rank_category_3".
        return type == 0 ? "rank_category_" + ((int)type + 1).ToString() : "rank_category_" + ((int)type).ToString();
    }

    public static string GetRankNameByType(Refer.RankListType type)
    {
        // Builds a Message.Common_msg member name from the numeric rank type, e.g. 2 gives
        // POINT_RANK_2; Enum.Parse throws ArgumentException if there is no such member.
        return Singleton<MessageManager>.I.GetMessage((Message.Common_msg)System.Enum.Parse(typeof(Message.Common_msg), "POINT_RANK_" + ((int)type).ToString()));
    }

    public static string GetRankDependencyByType(Refer.RankListType type)
    {
        // Same lookup with the POINT_RANK_DEPENDENCY_ prefix.
        return Singleton<MessageManager>.I.GetMessage((Message.Common_msg)System.Enum.Parse(typeof(Message.Common_msg), "POINT_RANK_DEPENDENCY_" + ((int)type).ToString()));
    }

    public static string GetRankDescByType(Refer.RankListType type)
    {
        // Same lookup with the POINT_RANK_DESC_ prefix.
        return Singleton<MessageManager>.I.GetMessage((Message.Common_msg)System.Enum.Parse(typeof(Message.Common_msg), "POINT_RANK_DESC_" + ((int)type).ToString()));
    }

    public static void OpenPointBonus(Refer.RankListType type)
    {
        // The dialog is instantiated under the system GUI camera before the table is checked.
        GameObject bonusDialog = CNFeatureManager.I.InstantiateWithParent(
            UI_PATH_ROOT + "UI_Point_Bonus", 
            Singleton<UIManager>.I.SystemGUICamera.transform);

        // The table is null until LoadPointBonus succeeds, and it holds only the types the server
        // sent.
        if(Singleton<GlobalDataManager>.I.m_Player.userPointInfos.pointBonusTable != null 
            && Singleton<GlobalDataManager>.I.m_Player.userPointInfos.pointBonusTable.ContainsKey(type))
        {
            UI_Point_Bonus bonusComp = bonusDialog.GetComponent<UI_Point_Bonus>();
            if(bonusComp != null)
                bonusComp.Open(Singleton<GlobalDataManager>.I.m_Player.userPointInfos.pointBonusTable[type], type, delegate {
                    bonusDialog.SetActive(false);
                    Destroy(bonusDialog);
                });
        }
    }

    /// <summary>
    /// Tweens the marker for 0.1 seconds; the callback then sets x exactly to toX and enables tab
    /// changes again.
    /// </summary>
    void AdjustMidTab(float toX)
    {
        System.Action callback = delegate {
            Vector3 tabPos = m_MidTabItem.transform.localPosition;
            tabPos.x = toX;
            m_MidTabItem.transform.localPosition = tabPos;

            m_Tabs.EnableTabChange();
        };

        iTween.MoveTo(m_MidTabItem, 
                            iTween.Hash(
                            "x", toX, 
                            "islocal", true, 
                            "time", 0.1f,
                            "oncomplete", callback));

        // Called just after the tween starts, so tab changes stay blocked until the callback above
        // runs.
        m_Tabs.DisableTabChange();
    }

    public override void Close()
    {
        // The counter is parented under OutGameManager, not under this screen, so turning this
        // object off would not remove it.
        if(m_PortalCounter != null)
        {
            UnityEngine.Object.Destroy(m_PortalCounter.gameObject);
            m_PortalCounter = null;
        }

        // Deactivating lets a later activation run OnEnable again.
        this.gameObject.SetActive(false);
    }

    //------------------
    // System
    //------------------
    public void OnDestroy()
    {
    }
}
