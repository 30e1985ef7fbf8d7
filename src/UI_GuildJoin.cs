/*
 * Runs the guild panel's three tabs for joining, creating and searching, and talks to the server
 * to list, search, join and create guilds. A tab click goes to OnGuildTabChanged, which calls
 * StateContext.ChangeState. That call locks the tabs, lets the outgoing state play its exit slide
 * through Close, and only then sets the nested State_ object for the new tab; the entering state
 * unlocks the tabs when its own entry tween finishes. Open must run first: it wires the tab
 * callback, initialises the create form, links the context to this panel and fetches the
 * recommended list. Join and search results share SetupGuildItemList, which rebuilds the rows and
 * hooks each one to RequestJoinGuild.
 */
using App.Network;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Message;

public class UI_GuildJoin : MonoBehaviour {

    /// <summary>
    /// Duration in seconds of every tab slide. The join list adds 0.1 s of delay per row on top of
    /// it.
    /// </summary>
    private const float SWTICH_TABS_TIME = 0.3f;

    [SerializeField]
    private UI_Tab m_UITab;

    [SerializeField]
    private GameObject m_RootJoin;
    [SerializeField]
    private UIScrollView m_JoinScrollView;
    [SerializeField]
    private UIGrid m_JoinListGrid;
    [SerializeField]
    private GameObject m_JoinNoRecommandGuild;

    [SerializeField]
    private GameObject m_RootCreate;
    [SerializeField]
    private GuildCreateConfig m_CreateGuildConfig;
    
    [SerializeField]
    private GameObject m_CreateTab;

    [SerializeField]
    private GameObject m_RootSearch;
    [SerializeField]
    private GameObject m_SearchAnchorInput;
    [SerializeField]
    private UIInput m_GuildNameInput;
    [SerializeField]
    private UIScrollView m_SearchRetScrollView;
    [SerializeField]
    private UIGrid m_SearchRetGrid;
    [SerializeField]
    private GameObject m_NoResultHint;

    private UI_Guild m_GuildParent;
    /// <summary>
    /// owner is assigned in Open. ChangeState reads owner's tab component before anything else, so
    /// no tab change should reach it earlier.
    /// </summary>
    private StateContext m_StateContext = new StateContext();

    /// <summary>
    /// Join, Create and Search reach their nested State_ classes through the name lookup in
    /// ChangeState.
    /// </summary>
    public enum State {
        None,
        Join,
        Create,
        Search
    }

    /// <summary>
    /// Forwards the state machine's enter and exit hooks to parameterless overrides. Its Close
    /// finishes at once; the subclasses replace it with an exit animation that calls this version
    /// last.
    /// </summary>
    public abstract class State_Base : UIStateBase<UI_Debris> {
        public UI_GuildJoin owner;
        public override void OnEnter(IState prevState) {
            OnEnter();
        }

        public override void OnExit(IState nextState) {
            OnExit();
        }

        protected virtual void OnEnter() { }
        protected virtual void OnExit() { }

        /// <summary>
        /// ChangeState sets the next state only from inside onComplete, so an override must call it
        /// exactly once, after its exit ends.
        /// </summary>
        public virtual void Close(Action onComplete) {
            if (onComplete != null) onComplete();
        }
    }

    public class StateContext : UIStateContext<State_Base> {
        public UI_GuildJoin owner;
        /// <summary>
        /// ChangeState updates both fields before the outgoing state's Close runs. So during Close,
        /// m_CurrentState already names the incoming tab, and during the next OnEnter, m_OldState
        /// names the tab just left; State_Create reads both to choose its slide direction.
        /// </summary>
        public State m_OldState;
        public State m_CurrentState;

        public void ChangeState(State state) {
            m_OldState = m_CurrentState;
            m_CurrentState = state;
            // The tabs stay locked until the entering state's tween completes, so a second click
            // cannot start a transition that overlaps this one.
            owner.m_UITab.DisableTabChange();
            try {
                // Nested types are found by their runtime name joined with '+'. For example,
                // State.Search gives "UI_GuildJoin+State_Search".
                Type t = Type.GetType("UI_GuildJoin+State_" + state);
                var s = Activator.CreateInstance(t) as State_Base;

                // CurrentState comes from the base context. On the first change it is null, so the
                // new state is set at once with no exit animation.
                if (CurrentState != null) {
                    CurrentState.Close(() => {
                        SetState(s);
                    });
                }
                else {
                    SetState(s);
                }
            }
            catch (Exception) {

            }
        }

        public override void SetState(State_Base state) {
            // Gives the state its owner before the base context activates it, so OnEnter can reach
            // this panel's fields.
            state.owner = owner;
            base.SetState(state);
        }
    }

    private class State_Join : State_Base {
        protected override void OnEnter() {
            owner.m_RootJoin.SetActive(true);
            // Passing true includes inactive rows, since the previous Close left every row
            // disabled.
            var guildItems = owner.m_JoinListGrid.GetComponentsInChildren<UI_Guild_Item>(true);

            if (guildItems != null && guildItems.Length > 0) {
                for (int i= 0; i < guildItems.Length; i++) {
                    var guildObj = guildItems[i].gameObject;
                    guildObj.SetActive(true);

                    // Each row's completion snaps its x back to 0 and unlocks the tabs. With
                    // several rows, the tabs unlock when row 0, which has no delay, finishes.
                    Action onComplete = () => {
                        var pos = guildObj.transform.localPosition;
                        pos.x = 0;
                        guildObj.transform.localPosition = pos;

                        owner.m_UITab.EnableTabChange();
                    };

                    // MoveFrom places each row at local x = -900 and slides it to its rest
                    // position. Row i=2 starts 0.2 s late and lands at 0.5 s.
                    iTween.MoveFrom(guildObj, iTween.Hash(
                    "x", -900f,
                    "islocal", true,
                    "time", SWTICH_TABS_TIME,
                    "delay", i * 0.1f,
                    "easetype", iTween.EaseType.easeInOutQuart,
                    "oncomplete", onComplete));
                }
            }
            else {
                // With no rows there is nothing to animate, so the tabs unlock right away.
                owner.m_UITab.EnableTabChange();
            }
        }

        /// <summary>
        /// Slides every row out to x = -900 with the same stagger. Only the last row's completion
        /// hides the join root and finishes the Close.
        /// </summary>
        public override void Close(Action onComplete) {
            Action onTweenFinish = () => {
                owner.m_RootJoin.SetActive(false);
                base.Close(onComplete);
            };

            var guildItems = owner.m_JoinListGrid.GetComponentsInChildren<UI_Guild_Item>(true);

            if (guildItems != null && guildItems.Length > 0) {
                for (int i = 0; i < guildItems.Length; i++) {
                    var guildObj = guildItems[i].gameObject;

                    Action onComplete2 = null;
                    // All rows share one duration and the last row has the largest delay, so its
                    // tween ends after every other row's.
                    if (i != guildItems.Length - 1) {
                        onComplete2 = () => {
                            guildObj.SetActive(false);
                            var pos = guildObj.transform.localPosition;
                            pos.x = 0;
                            // Resetting x to 0 after hiding gives the next OnEnter's MoveFrom the
                            // correct rest position to return to.
                            guildObj.transform.localPosition = pos;
                        };
                    }
                    else {
                        onComplete2 = () => {
                            guildObj.SetActive(false);
                            var pos = guildObj.transform.localPosition;
                            pos.x = 0;
                            guildObj.transform.localPosition = pos;
                            onTweenFinish();
                        };
                    }

                    iTween.MoveTo(guildObj, iTween.Hash(
                    "x", -900f,
                    "islocal", true,
                    "time", SWTICH_TABS_TIME,
                    "delay", i * 0.1f,
                    "easetype", iTween.EaseType.easeInOutQuart,
                    "oncomplete", onComplete2));
                }
            }
            else {
                // An empty grid has nothing to slide out, so the root is hidden and Close finishes
                // immediately.
                onTweenFinish();
            }
        }
    }

    private class State_Create : State_Base {
        protected override void OnEnter() {
            owner.m_RootCreate.SetActive(true);
            // The start offset depends on the tab just left: from Join the root enters from x =
            // 900, from Search from -900, and from None (the first change) from 0, which gives no
            // visible slide.
            float fromX = 0f;
            // Resetting to the origin first means MoveFrom always ends at x = 0, even if an
            // earlier tween left the root elsewhere.
            owner.m_RootCreate.transform.localPosition = Vector3.zero;

            if (owner.m_StateContext.m_OldState == State.Join) {
                fromX = 900f;
            }
            else if (owner.m_StateContext.m_OldState == State.Search) {
                fromX = -900f;
            }

            Action tweenFinish = () => {
                owner.m_UITab.EnableTabChange();
            };

            iTween.MoveFrom(owner.m_RootCreate, iTween.Hash(
                "x", fromX,
                "islocal", true,
                "time", SWTICH_TABS_TIME,
                "easetype", iTween.EaseType.easeInOutQuart,
                "oncomplete", tweenFinish));
        }

        public override void Close(Action onComplete) {
            Action tweenFinish = () => {
                owner.m_RootCreate.SetActive(false);
                // The root returns to the origin while hidden, so the next entry starts from a
                // known position.
                owner.m_RootCreate.transform.localPosition = Vector3.zero;
                base.Close(onComplete);
            };

            // m_CurrentState already holds the incoming tab here. Leaving for Join sends the root
            // to x = 900, for Search to -900, which mirrors the entry offsets in OnEnter.
            float toX = 0f;

            if (owner.m_StateContext.m_CurrentState == State.Join) {
                toX = 900f;
            }
            else if (owner.m_StateContext.m_CurrentState == State.Search) {
                toX = -900f;
            }

            iTween.MoveTo(owner.m_RootCreate, iTween.Hash(
                "x", toX,
                "islocal", true,
                "time", SWTICH_TABS_TIME,
                "easetype", iTween.EaseType.easeInOutQuart,
                "oncomplete", tweenFinish));
        }
    }

    private class State_Search : State_Base {
        protected override void OnEnter() {
            owner.m_RootSearch.SetActive(true);
            // The no-result hint is cleared on entry, but rows from an earlier search stay in the
            // grid.
            owner.ShowNoGuildSearchRetHint(false);
            // The result grid is hidden while the input slides in, and the completion callback
            // shows it again.
            owner.m_SearchRetGrid.gameObject.SetActive(false);
            owner.m_SearchAnchorInput.transform.localPosition = Vector3.zero;

            Action onComplete = () => {
                owner.m_SearchRetGrid.gameObject.SetActive(true);
                owner.m_UITab.EnableTabChange();
            };

            // Only the input anchor moves: from x = 900 back to its reset origin.
            iTween.MoveFrom(owner.m_SearchAnchorInput, iTween.Hash(
                "x", 900f,
                "islocal", true,
                "time", SWTICH_TABS_TIME,
                "easetype", iTween.EaseType.easeInOutQuart,
                "oncomplete", onComplete));
        }

        public override void Close(Action onComplete) {
            Action onTweenFinish = () => {
                // The grid is turned back on inside the root that is about to be hidden, so until
                // OnEnter hides it again, only the root's flag decides whether it shows.
                owner.m_SearchRetGrid.gameObject.SetActive(true);
                owner.m_RootSearch.SetActive(false);
                base.Close(onComplete);
            };

            // Hidden at once so the results do not sit in place while the input slides away.
            owner.m_SearchRetGrid.gameObject.SetActive(false);

            // The anchor leaves toward x = 900, the same side it came in from.
            iTween.MoveTo(owner.m_SearchAnchorInput, iTween.Hash(
                "x", 900f,
                "islocal", true,
                "time", SWTICH_TABS_TIME,
                "easetype", iTween.EaseType.easeInOutQuart,
                "oncomplete", onTweenFinish));
        }
    }

    /// <summary>
    /// Holds the create-form widgets. It exposes the form values as properties and keeps the create
    /// button's look in step with the player's crystal count.
    /// </summary>
    [Serializable]
    public class GuildCreateConfig {
        [SerializeField]
        private UI_Guild_Icon m_GuildIcon;
        /// <summary>
        /// -1 means no icon has been chosen, and RequestCreateGuild refuses to send while this is
        /// below 0.
        /// </summary>
        private int m_GuildIconIndex = -1;
        [SerializeField]
        private UI_Spinner m_GuildJoinLimit;
        [SerializeField]
        private UI_Spinner m_GuildLevelLimit;
        [SerializeField]
        private UIInput m_GuildName;
        [SerializeField]
        private UIInput m_GuildSignature;
        [SerializeField]
        private UILabel m_CrystalCost;

        [SerializeField]
        private GameObject m_CreateDisableShadow;
        [SerializeField]
        private UITweener m_LackCrystalTween;

        /// <summary>
        /// The last crystal count seen. Update compares the player's live value against it to
        /// detect a change.
        /// </summary>
        public int m_CachedUserCrystal;

        /// <summary>
        /// Called once from Open: it shows the empty icon slot (-1), shows the guild cost, caches
        /// the current crystal count and sets the button's look.
        /// </summary>
        public void Init() {
            m_GuildIcon.Open(-1);
            m_CrystalCost.text = Singleton<GlobalDataManager>.I.m_Player.guildData.guildCost.ToString();

            m_CachedUserCrystal = Singleton<GlobalDataManager>.I.m_Player.status.crystal;
            SetupCreateButtonByUserCrystal();
        }

        /// <summary>
        /// Polled every frame by the panel's Update. It recomputes only when the live count differs
        /// from the cache, then stores the new count.
        /// </summary>
        public void Update() {
            if (m_CachedUserCrystal != Singleton<GlobalDataManager>.I.m_Player.status.crystal) {
                NotifyUserCrystalChanged();
                m_CachedUserCrystal = Singleton<GlobalDataManager>.I.m_Player.status.crystal;
            }
        }

        private void NotifyUserCrystalChanged() {
            SetupCreateButtonByUserCrystal();
        }

        /// <summary>
        /// Compares the crystals against the guild cost. With 500 crystals and a cost of 1000, the
        /// shadow is shown and the shortage tween runs. The label is set to white only when there
        /// are enough crystals, and is not touched here otherwise.
        /// </summary>
        public void SetupCreateButtonByUserCrystal() {
            var isCrystalEnough = Singleton<GlobalDataManager>.I.m_Player.status.crystal >= Singleton<GlobalDataManager>.I.m_Player.guildData.guildCost;
            m_CreateDisableShadow.SetActive(!isCrystalEnough);
            m_LackCrystalTween.enabled = !isCrystalEnough;

            if (isCrystalEnough) {
                m_CrystalCost.color = Color.white;
            }
        }

        /// <summary>
        /// The setter also redraws the icon preview with the new index.
        /// </summary>
        public int GuildIcon {
            get {
                return m_GuildIconIndex;
            }
            set {
                m_GuildIconIndex = value;
                m_GuildIcon.Open(m_GuildIconIndex);
            }
        }

        /// <summary>
        /// The getter reads the input's value, while the setter writes its text.
        /// </summary>
        public string GuildName {
            get {
                return m_GuildName.value;
            }
            set {
                m_GuildName.text = value;
            }
        }

        public string GuildSignature {
            get {
                return m_GuildSignature.value;
            }
            set {
                m_GuildSignature.text = value;
            }
        }

        /// <summary>
        /// Returns the spinner's position index, not its shown value. RequestCreateGuild sends it
        /// as openFlag.
        /// </summary>
        public int GuildJoinLimit {
            get {
                return m_GuildJoinLimit.m_CurrIndex;
            }
        }

        /// <summary>
        /// The spinner's current value must be a numeric string, because int.Parse throws
        /// FormatException otherwise.
        /// </summary>
        public int GuildLevelLimit {
            get {
                return int.Parse(m_GuildLevelLimit.m_CurrValue);
            }
        }
    }

    /// <summary>
    /// Hides all three roots, so no tab shows until the first tab callback arrives. It then waits
    /// for the recommended list before the coroutine ends.
    /// </summary>
    public IEnumerator Open(UI_Guild guildParent) {
        this.m_GuildParent = guildParent;

        m_RootJoin.SetActive(false);
        m_RootCreate.SetActive(false);
        m_RootSearch.SetActive(false);

        m_UITab.m_OnTabChanged = OnGuildTabChanged;

        m_CreateGuildConfig.Init();

        m_StateContext.owner = this;

        yield return StartCoroutine(RequestGuildRecommonList());
    }

    // Update is called once per frame
    void Update () {
        // Drives the create form's crystal polling once per frame.
        m_CreateGuildConfig.Update();
    }

    private void SetupGuildRecommandList(List<GuildInfoModel.Param.MoreInfo> guildList) {
        // An empty list shows the hint and leaves any existing rows in place.
        if (guildList.Count <= 0) {
            ShowNoRecommondGuildHint(true);
        }
        else {
            ShowNoRecommondGuildHint(false);
            // Orders by openFlag ascending. Within the same openFlag, it returns 1 when x has
            // fewer or equal members, so fuller guilds come first: openFlag 0 with 30 members
            // sorts before openFlag 0 with 10, and both come before any openFlag 1 entry.
            guildList.Sort((x, y) => {
                if (x.openFlag > y.openFlag) return 1;
                if (x.openFlag < y.openFlag) return -1;
                return x.currentMember <= y.currentMember ? 1 : -1;
            });

            SetupGuildItemList(m_JoinListGrid, guildList);
        }
    }

    private void SetupGuildSearchResult(List<GuildInfoModel.Param.MoreInfo> guildList) {
        // An empty result shows the hint and returns without touching the rows already in the
        // grid.
        if (guildList.Count <= 0) {
            ShowNoGuildSearchRetHint(true);
            return;
        }

        ShowNoGuildSearchRetHint(false);
        SetupGuildItemList(m_SearchRetGrid, guildList);
    }

    private void SetupGuildItemList(UIGrid grid, List<GuildInfoModel.Param.MoreInfo> guildList) {
        var items = grid.GetComponentsInChildren<UI_Guild_Item>(true);
        if (items != null && items.Length > 0) {
            for(int i = 0; i < items.Length; i++) {
                // Unity's Destroy takes effect at the end of the frame. Detaching the row first
                // removes it from the grid now, so Reposition below lays out only the new rows.
                items[i].transform.parent = null;
                items[i].gameObject.SetActive(false);
                GameObject.Destroy(items[i].gameObject);
            }
        }

        for (int i = 0; i < guildList.Count; i++) {
            // Spawns one row per guild under the grid, in list order.
            var guildObj = CNFeatureManager.I.InstantiateWithParent(
                "Resources_CN/UI/Prefabs/Guild/UI_Guild_Item",
                grid.transform);

            var guildItem = guildObj.GetComponent<UI_Guild_Item>();
            if(guildItem != null) {
                // Each row gets RequestJoinGuild, which the row calls back with itself.
                guildItem.Open(guildList[i], RequestJoinGuild);
            }
        }

        // Repositioning after the rebuild lays the new rows out in the grid's arrangement.
        grid.enabled = true;
        grid.Reposition();
    }

    /// <summary>
    /// Uses the same teardown as SetupGuildItemList but builds no new rows.
    /// </summary>
    private void CleanSearchResult() {
        var items = m_SearchRetGrid.GetComponentsInChildren<UI_Guild_Item>(true);
        if (items != null && items.Length > 0) {
            for (int i = 0; i < items.Length; i++) {
                items[i].transform.parent = null;
                items[i].gameObject.SetActive(false);
                GameObject.Destroy(items[i].gameObject);
            }
        }
    }

    private void ShowNoRecommondGuildHint(bool show) {
        m_JoinNoRecommandGuild.SetActive(show);
    }

    private void ShowNoGuildSearchRetHint(bool show) {
        m_NoResultHint.SetActive(show);
    }

    /// <summary>
    /// Dispatches on the clicked tab's GameObject name; unknown names do nothing. The create tab is
    /// also moved to x = 5.5, 0 or -5.5 for Join, Create and Search.
    /// </summary>
    private void OnGuildTabChanged(UI_TabItem tabItem) {
        var itemName = tabItem.gameObject.name;
        switch(itemName) {
            case "Tab Join":
                m_StateContext.ChangeState(State.Join);
                MoveCreateTab(5.5f);
                break;
            case "Tab Create":
                m_StateContext.ChangeState(State.Create);
                MoveCreateTab(0f);
                break;
            case "Tab Search":
                m_StateContext.ChangeState(State.Search);
                MoveCreateTab(-5.5f);
                break;
        }
    }

    /// <summary>
    /// Sends the row's guild id to the apply endpoint and picks a dialog for each error code.
    /// </summary>
    private void RequestJoinGuild(UI_Guild_Item guildItem, bool isApply = false) {
        GuildJoinModel.SenderParam senderParam = new GuildJoinModel.SenderParam();
        senderParam.guildId = guildItem.m_GuildData.id;

        // Raised for the length of the request; every response first lowers it again.
        Singleton<UIManager>.I.CommonUI.FrontalCollider = true;
        Singleton<NetworkManager>.I.Request<GuildJoinModel.SenderParam, GuildJoinModel>(
            "ajax/guild/apply", 
            senderParam, 
            (GuildJoinModel ret) => {
                Singleton<UIManager>.I.CommonUI.FrontalCollider = false;

                switch ((App.Network.Error)ret.error) {
                    // After OK, the out-game scene is switched to Guild.
                    case App.Network.Error.ERR_GUILD_ALREADY_IN_GUILD:
                        m_GuildParent.OpenDialog(
                           Dialog.Type.OK,
                           Singleton<MessageManager>.I.GetMessage(Common_msg.GUILD_JOIN_FAIL_TITLE),
                           Singleton<MessageManager>.I.GetMessage(Common_msg.GUILD_ERROR_1), (Dialog.Result r) => {
                               SceneManager.ChangeOutGame(OutGameManager.Scene.Guild);
                           });
                        break;
                    case App.Network.Error.ERR_GUILD_GUILD_NOT_EXIST:
                        m_GuildParent.OpenDialog(
                            Dialog.Type.OK,
                            Singleton<MessageManager>.I.GetMessage(Common_msg.GUILD_JOIN_FAIL_TITLE),
                            Singleton<MessageManager>.I.GetMessage(Common_msg.GUILD_ERROR_3));
                        break;
                    case App.Network.Error.ERR_GUILD_QUIT_RECENTLY:
                        m_GuildParent.OpenDialog(
                            Dialog.Type.OK,
                            Singleton<MessageManager>.I.GetMessage(Common_msg.GUILD_JOIN_FAIL_TITLE),
                            Singleton<MessageManager>.I.GetMessage(Common_msg.GUILD_JOIN_FAIL_QUIT));
                        break;
                    case App.Network.Error.ERR_GUILD_ALREADY_APPLIED:
                        m_GuildParent.OpenDialog(
                            Dialog.Type.OK,
                            Singleton<MessageManager>.I.GetMessage(Common_msg.GUILD_JOIN_FAIL_TITLE),
                            Singleton<MessageManager>.I.GetMessage(Common_msg.GUILD_JOIN_FAIL_ALREADY_APPLY));
                        break;
                    case App.Network.Error.ERR_GUILD_GUILD_IS_FULL:
                        m_GuildParent.OpenDialog(
                            Dialog.Type.OK,
                            Singleton<MessageManager>.I.GetMessage(Common_msg.GUILD_JOIN_FAIL_TITLE),
                            Singleton<MessageManager>.I.GetMessage(Common_msg.GUILD_JOIN_FAIL_FULL_TEXT));
                        break;
                    case App.Network.Error.ERR_GUILD_USER_LEVEL_TOO_LOW:
                        m_GuildParent.OpenDialog(
                            Dialog.Type.OK,
                            Singleton<MessageManager>.I.GetMessage(Common_msg.GUILD_JOIN_FAIL_TITLE),
                            Singleton<MessageManager>.I.GetMessage(Common_msg.GUILD_ERROR_2));

                        break;
                    // On success, a result with a nonzero guildId means the player joined
                    // directly. A null result or guildId 0 means the request is only an
                    // application.
                    case App.Network.Error.None:
                        var isJoined = true;

                        if(ret.result == null || ret.result.guildId == 0) {
                            isJoined = false;
                        }else{
                            isJoined = true;
                        }

                        if (isJoined) {
                            m_GuildParent.OpenDialog(
                                Dialog.Type.OK,
                                Singleton<MessageManager>.I.GetMessage(Common_msg.GUILD_JOIN_OK_TITLE),
                                string.Format(Singleton<MessageManager>.I.GetMessage(Common_msg.GUILD_JOIN_OK_TEXT), guildItem.m_GuildData.name),
                                (Dialog.Result dialogResult) => {
                                    Singleton<OutGameManager>.I.ChangeScene(OutGameManager.Scene.Guild, true);
                                });

                            // The player's guild status is stored right away, while the dialog is
                            // still open, before any scene change.
                            Singleton<GlobalDataManager>.I.m_Player.guildData.userGuildStatus = ret.result;
                        }
                        else {
                            m_GuildParent.OpenDialog(
                                Dialog.Type.OK,
                                Singleton<MessageManager>.I.GetMessage(Common_msg.GUILD_JOIN_OK_TITLE),
                                Singleton<MessageManager>.I.GetMessage(Common_msg.GUILD_APPLE));
                                

                            // An application marks the row as applied with openFlag 1, then
                            // reopens it so the row redraws from the changed data.
                            guildItem.m_GuildData.openFlag = 1;
                            guildItem.m_GuildData.applied = true;
                            guildItem.Open(guildItem.m_GuildData, RequestJoinGuild);
                        }

                        break;
                    default:
                        // Any other code falls back to the shared error dialog.
                        Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.OK, (App.Network.Error)ret.error);
                        break;
                }
            }, string.Empty);
    }

    private void RequestRefreshGuildList() {
        StartCoroutine(RequestGuildRecommonList());
    }

    /// <summary>
    /// Coroutine that fetches the recommended list. The request's callback sets ret, which is read
    /// only after the request coroutine has finished.
    /// </summary>
    private IEnumerator RequestGuildRecommonList() {
        List<GuildInfoModel.Param.MoreInfo> guildList = new List<GuildInfoModel.Param.MoreInfo>();

        Singleton<UIManager>.I.CommonUI.FrontalCollider = true;

        GuildListModel ret = null;
        yield return StartCoroutine(Singleton<NetworkManager>.I.RequestCoroutine<GuildListModel>(
            "ajax/guild/listguild", 
            (GuildListModel r) => {
                ret = r;
            },
            string.Empty,
            0,
            false));

        // Lowered before the result is handled, on both the success and the error path.
        Singleton<UIManager>.I.CommonUI.FrontalCollider = false;

        switch ((App.Network.Error)ret.error) {
            case App.Network.Error.None:
                SetupGuildRecommandList(ret.result);
                // Resets the scroll view after the rebuild, so the list shows from the start.
                m_JoinScrollView.ResetPosition();
                break;
            default:
                // Any error here shows a dialog, and pressing OK moves to the Fatal scene.
                Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.OK, (App.Network.Error)ret.error, (Dialog.Result dialogRet) => {
                    Singleton<OutGameManager>.I.ChangeScene(OutGameManager.Scene.Fatal, true);
                });
                break;
        }
    }

    private void RequestSearchGuild() {
        // An empty input shows a tip and sends nothing.
        if (string.IsNullOrEmpty(m_GuildNameInput.value)) {
            Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.OK, Singleton<MessageManager>.I.GetMessage(Common_msg.GUILD_SEARCH_INPUT_TIP));
            return;
        }

        List<GuildInfoModel.Param.MoreInfo> guildList = new List<GuildInfoModel.Param.MoreInfo>();

        GuildSearchModel.SenderParam senderParam = new GuildSearchModel.SenderParam();
        int id = 0;
        // The text is treated as a guild id: "1234" sends 1234, and any non-numeric text such as
        // "abc" sends 0.
        if (!int.TryParse(m_GuildNameInput.value, out id)) id = 0;
        senderParam.guildId = id;

        Singleton<UIManager>.I.CommonUI.FrontalCollider = true;

        Singleton<NetworkManager>.I.Request<GuildSearchModel.SenderParam, GuildSearchModel>(
            "ajax/guild/guildinfo",
            senderParam,
            (GuildSearchModel ret) => {
                Singleton<UIManager>.I.CommonUI.FrontalCollider = false;

                switch ((App.Network.Error)ret.error) {
                    case App.Network.Error.None:
                        // A successful search returns one guild, which is wrapped in a list so the
                        // shared row builder can be reused.
                        guildList.Add(ret.result.userGuild);
                        SetupGuildSearchResult(guildList);
                        break;
                    case App.Network.Error.ERR_GUILD_GUILD_NOT_EXIST:
                        m_GuildParent.OpenDialog(
                            Dialog.Type.OK,
                            Singleton<MessageManager>.I.GetMessage(Common_msg.GUILD_SEARCH_TITLE),
                            Singleton<MessageManager>.I.GetMessage(Common_msg.GUILD_SEARCH_NOT_FOUND), (Dialog.Result dialogResult) => {
                                // After OK, both the typed id and the shown results are cleared.
                                m_GuildNameInput.value = string.Empty;
                                CleanSearchResult();
                            });
                        break;
                    default:
                        Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.OK, (App.Network.Error)ret.error, (Dialog.Result dialogResult) => {
                            m_GuildNameInput.value = string.Empty;
                            CleanSearchResult();
                        });
                        break;
                }
            }, string.Empty);
    }

    /// <summary>
    /// Checks the icon first and then the name locally, asks for confirmation, and sends the create
    /// request only after Yes.
    /// </summary>
    private void RequestCreateGuild() {
        if (m_CreateGuildConfig.GuildIcon < 0) {
            Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.OK, Singleton<MessageManager>.I.GetMessage(Common_msg.GUILD_CREATE_HINT_1));
            return;
        }

        if (string.IsNullOrEmpty(m_CreateGuildConfig.GuildName)) {
            Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.OK, Singleton<MessageManager>.I.GetMessage(Common_msg.GUILD_CREATE_HINT_2));
            return;
        }

        // The request is built when the player answers Yes, so it reads the form values as they
        // are at that moment.
        Action placeCreateGuild = ()=> {
            GuildCreateModel.SenderParam senderParam = new GuildCreateModel.SenderParam();
            // The name goes through UI_Guild.NomalizeGuildName, while the signature is sent as
            // typed.
            senderParam.name = UI_Guild.NomalizeGuildName(m_CreateGuildConfig.GuildName);
            senderParam.icon = m_CreateGuildConfig.GuildIcon;
            senderParam.signature = m_CreateGuildConfig.GuildSignature;
            senderParam.openFlag = m_CreateGuildConfig.GuildJoinLimit;
            senderParam.minLevel = m_CreateGuildConfig.GuildLevelLimit;
            // Sends the player's current crystal count with the request.
            senderParam.nowCrystal = Singleton<GlobalDataManager>.I.m_Player.status.crystal;

            Singleton<UIManager>.I.CommonUI.FrontalCollider = true;

            Singleton<NetworkManager>.I.Request<GuildCreateModel.SenderParam, GuildCreateModel>(
                "ajax/guild/create",
                senderParam,
                (GuildCreateModel ret) => {
                    Singleton<UIManager>.I.CommonUI.FrontalCollider = false;

                    switch ((App.Network.Error)ret.error) {
                        case App.Network.Error.ERR_GUILD_ALREADY_IN_GUILD:
                            m_GuildParent.OpenDialog(
                                Dialog.Type.OK,
                                Singleton<MessageManager>.I.GetMessage(Common_msg.GUILD_JOIN_FAIL_TITLE),
                                Singleton<MessageManager>.I.GetMessage(Common_msg.GUILD_ERROR_1), (Dialog.Result r) => {
                                    SceneManager.ChangeOutGame(OutGameManager.Scene.Guild);
                                });
                            break;
                        case App.Network.Error.ERR_GUILD_QUIT_RECENTLY:
                            m_GuildParent.OpenDialog(
                                Dialog.Type.OK,
                                Singleton<MessageManager>.I.GetMessage(Common_msg.GUILD_JOIN_FAIL_TITLE),
                                Singleton<MessageManager>.I.GetMessage(Common_msg.GUILD_CREATE_ERROR));
                            break;
                        case App.Network.Error.None:
                            // On success it requests the Guild scene, then stores the returned
                            // guild status and crystal count and refreshes the top menu.
                            Singleton<OutGameManager>.I.ChangeScene(OutGameManager.Scene.Guild, true);
                            Singleton<GlobalDataManager>.I.m_Player.guildData.userGuildStatus = ret.result.userGuildStatus;
                            Singleton<GlobalDataManager>.I.m_Player.status.crystal = ret.result.crystal;
                            Singleton<OutGameManager>.I.Menu.RefreshTopMenu();
                            break;
                        // Both codes share one dialog, whose OK clears the name and the signature.
                        case App.Network.Error.ERR_NAME_NGWORD:
                        case App.Network.Error.ERR_GUILD_INVALID_CHARA:
                            m_GuildParent.OpenDialog(
                                Dialog.Type.OK,
                                Singleton<MessageManager>.I.GetMessage(Common_msg.GUILD_JOIN_FAIL_TITLE),
                                "[5e3a26]" + Singleton<MessageManager>.I.GetMessage(Common_msg.ERR_NG_WORD) + "[-]",
                                (Dialog.Result r) => {
                                    m_CreateGuildConfig.GuildName = string.Empty;
                                    m_CreateGuildConfig.GuildSignature = string.Empty;
                                });
                            break;
                        // Only the name is cleared, and the other fields are kept.
                        case App.Network.Error.ERR_GUILD_NAME_USED:
                            m_GuildParent.OpenDialog(
                                Dialog.Type.OK,
                                Singleton<MessageManager>.I.GetMessage(Common_msg.GUILD_JOIN_FAIL_TITLE),
                                Singleton<MessageManager>.I.GetMessage(Common_msg.GUILD_CREATE_ERROR_1),
                                (Dialog.Result r) => {
                                    m_CreateGuildConfig.GuildName = string.Empty;
                                });
                            break;
                        default:
                            Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.OK, (App.Network.Error)ret.error);
                            break;
                    }
                }, string.Empty);
        };

        m_GuildParent.OpenDialog(
            Dialog.Type.YesNo,
            Singleton<MessageManager>.I.GetMessage(Common_msg.GUILD_CREATE_TITLE),
            Singleton<MessageManager>.I.GetMessage(Common_msg.GUILD_CREATE_TEXT),
            (Dialog.Result dialogResult) => {
                if (dialogResult == Dialog.Result.Yes) {
                    placeCreateGuild();
                }
            });
    }

    /// <summary>
    /// Dispatches on the clicked button's GameObject name; names not listed do nothing.
    /// </summary>
    public void OnButton(GameObject gObj) {
        switch(gObj.name) {
            case "Button Refresh":
                RequestRefreshGuildList();
                break;
            case "Button Search":
                RequestSearchGuild();
                break;
            case "Button Create Guild":
                RequestCreateGuild();
                break;
            case "Button Select Icon":
                ShowGuildIconSelector();
                break;
        }
    }

    private void ShowGuildIconSelector() {
        // The selector is created under the shared system GUI parent, not under this panel.
        var iconListObj = CNFeatureManager.I.InstantiateWithParent(
            "Resources_CN/UI/Prefabs/Guild/UI_Guild_IconList",
            Singleton<UIManager>.I.SystemGUIParent.transform);

        var iconList = iconListObj.GetComponent<UI_Guild_IconList>();
        if(iconList != null) {
            // Passes the current icon as the starting choice. The chosen index goes back through
            // the GuildIcon setter, which also redraws the preview.
            iconList.Open(m_CreateGuildConfig.GuildIcon, (index) => {
                m_CreateGuildConfig.GuildIcon = index;
            });
        }
    }

    /// <summary>
    /// Slides the create tab over 0.1 s. The completion sets x exactly to toX, so the tab rests
    /// precisely on the target once the tween ends.
    /// </summary>
    private void MoveCreateTab(float toX) {
        Action onComplete = () => {
            var pos = m_CreateTab.transform.localPosition;
            pos.x = toX;
            m_CreateTab.transform.localPosition = pos;
        };

        iTween.MoveTo(m_CreateTab, iTween.Hash("x", toX, "islocal", true, "time", 0.1f, "oncomplete", onComplete));
    }
}
