/*
 * Builds a vertically scrolling list of friend rows from paged server results and recycles row
 * objects. CreateFriendList stores the first page, creates rows spaced 160 units apart and starts
 * WatchScrollPosition. AddListItems appends the later pages the owner fetches after
 * m_RequestNextPageItems fires. Every few frames the coroutine requests more pages near the bottom
 * and stashes far-off rows into m_ItemPool, leaving null slots. It refills nearby slots from the
 * pool or by creating rows. Row buttons run the follow requests, which block input meanwhile and
 * report success through the owner's actions.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class UI_FriendList : MonoBehaviour
{
    /// <summary>
    /// Chooses the row prefab, the row display mode, what the row button does and which empty-list
    /// message appears.
    /// </summary>
    public enum DispType
    {
        FOLLOW,
        FOLLOWER,
        SEARCH_BY_LEVEL,
        SEARCH_BY_NAME,
        MESSAGE
    }

    [SerializeField]
    private UIPanel m_PanelFriendList;
    [SerializeField]
    private UILabel m_LabelNoFriend;
    [SerializeField]
    private GameObject m_ItemPrefab;
    [SerializeField]
    private GameObject m_ItemSearchPrefab;
    /// <summary>
    /// Total page count from the first response. AddListItems sets it to -1 on an unexpected or
    /// empty page, which ends paging because loadedPageCount &lt; -1 is never true.
    /// </summary>
    public int m_PageNumMax;
    public DispType m_DispType;

    /// <summary>
    /// One inner list per loaded page, in page order. Row index i maps to page i /
    /// m_PageItemNumMax, entry i % m_PageItemNumMax, so pages are expected to hold m_PageItemNumMax
    /// entries each. Example: with 10 per page, row 23 is page 2, entry 3.
    /// </summary>
    [SerializeField] public List<List<FriendInfo>> m_FriendInfoLists = new List<List<FriendInfo>>();
    /// <summary>
    /// Has one slot per loaded row, indexed by row number; a stashed row leaves null in its slot.
    /// </summary>
    public List<UI_FriendListItem> m_ItemList = new List<UI_FriendListItem>();   // item currently in use
    public List<UI_FriendListItem> m_ItemPool = new List<UI_FriendListItem>();     // item not in use
    public int m_PageItemNumMax = 10;

    [SerializeField] private Vector3 m_ItemPosOffset = Vector3.zero;
    /// <summary>
    /// Row i sits at m_ItemPosOffset plus (0, -160 * i, 0), so row y falls as the index rises.
    /// </summary>
    private Vector3 m_ItemPosMargin = Vector3.down * 160;

    public Action<FriendInfo, int, bool> m_OpenMessageDetailPage = null;
    public Action<FriendInfo> m_OpenFriendDetailDialog = null;
    public Action<UI_FriendList,int> m_RequestNextPageItems = null;
    public Action m_FollowSuccess = null;
    public Action m_UnfollowSuccess = null;
    public Action m_DeleteFollowSuccess = null;

    /// <summary>
    /// Starts at -1. After a request it equals the loaded page count, which blocks further requests
    /// until AddListItems adds that page.
    /// </summary>
    public int m_LoadingPageIndex = -1;//ページ稼いだへのリクエスト済、レスポンス待ちはそのインデックス



    /// <summary>
    /// With nothing assigned, loads the prefab from Resources and instantiates a clone to serve as
    /// the template. OnDisable destroys it and clears the field, so the next access loads it again.
    /// </summary>
    private GameObject ItemPrefab
    {
        get
        {
            if (m_ItemPrefab == null)
            {
                //- load
                this.m_ItemPrefab = GameObject.Instantiate(Resources.Load("UI/Prefabs/UI_FriendListItem")) as GameObject;
            }
            return this.m_ItemPrefab;
        }
    }

    private GameObject ItemSearchPrefab
    {
        get
        {
            if (this.m_ItemSearchPrefab == null)
            {
                //- load
                this.m_ItemSearchPrefab = GameObject.Instantiate(Resources.Load("UI/Prefabs/UI_FriendListItemSearch")) as GameObject;
            }
            return this.m_ItemSearchPrefab;
        }
    }



    // Use this for initialization
    void Start()
    {}

    /// <summary>
    /// Destroys both live rows and pooled rows; null slots left by stashing are skipped.
    /// </summary>
    public void OnDestroy()
    {
        this.m_ItemList.ForEach(x => { if (x != null) GameObject.Destroy(x.gameObject); });
        this.m_ItemList.Clear();

        this.m_ItemPool.ForEach(x => { if (x != null) GameObject.Destroy(x.gameObject); });
        this.m_ItemPool.Clear();
    }

    /// <summary>
    /// Appends the page without clearing earlier state and places rows from index 0, so it expects
    /// an empty list on its first call. Later pages go through AddListItems.
    /// </summary>
    public void CreateFriendList(FriendModel friendModel, DispType dispType)
    {

        this.m_PageNumMax = friendModel.result.pageNumMax;

        this.m_DispType = dispType;

        this.m_FriendInfoLists.Add(friendModel.result.friendInfoList);

        List<FriendInfo> friendInfoList = friendModel.result.friendInfoList;

        // Sets the search prompt text and hides the label again. It reappears only in the
        // empty-result branch below.
        this.m_LabelNoFriend.gameObject.SetActive(true);
        this.m_LabelNoFriend.text = Singleton<MessageManager>.I.GetMessage(Message.Common_msg.FRIEND_INPUT_NAME_TO_FIND);
        this.m_LabelNoFriend.gameObject.SetActive(false);

        if(friendInfoList.Count > 0)
        {
            for(int i=0 ; i<friendInfoList.Count ; i++)
            {
                FriendInfo friendInfo = friendInfoList[i];
                UI_FriendListItem item = CreateItem(friendInfo);

                item.gameObject.transform.parent = this.transform;
                item.gameObject.transform.localPosition = m_ItemPosOffset + m_ItemPosMargin * i;
                item.gameObject.transform.localScale = Vector3.one;

                this.m_ItemList.Add(item);

                //- Item Start Tween
                this.PlayItemTween(item, i);
            }
        }
        else
        {
            this.m_LabelNoFriend.gameObject.SetActive(true);

            // An empty page shows a message chosen by display type, and both search types share
            // the not-found message.
            switch (this.m_DispType)
            {
            case DispType.FOLLOW:
                this.m_LabelNoFriend.text = Singleton<MessageManager>.I.GetMessage(Message.Common_msg.FRIEND_HAVE_NO_FOLLOW);
                break;
            case DispType.FOLLOWER:
                this.m_LabelNoFriend.text = Singleton<MessageManager>.I.GetMessage(Message.Common_msg.FRIEND_HAVE_NO_FOLLOWER);
                break;
            case DispType.SEARCH_BY_LEVEL:
            case DispType.SEARCH_BY_NAME:
                this.m_LabelNoFriend.text = Singleton<MessageManager>.I.GetMessage(Message.Common_msg.FRIEND_NOT_FOUND);
                break;
            case DispType.MESSAGE:
                this.m_LabelNoFriend.text = Singleton<MessageManager>.I.GetMessage(Message.Common_msg.FRIEND_HAVE_NO_FRIEND);
                break;
            }
        }

        // Started by name so OnEnable can stop it by the same name.
        this.StartCoroutine("WatchScrollPosition");
    }

    public void OnEnable()
    {
        //- メッセージ表示だけものすごい遅い事もあるので保険かけおく
        if (this.m_DispType == DispType.MESSAGE)
        {
            // Stopping before starting keeps a single watcher running under this name.
            this.StopCoroutine("WatchScrollPosition");
            this.StartCoroutine("WatchScrollPosition");
        }
    }

    /// <summary>
    /// Accepts a page only when it is the next expected index, equal to the loaded page count.
    /// After the first page Count is 1, so only page 1 is accepted. A mismatch or an empty page
    /// turns paging off instead.
    /// </summary>
    public void AddListItems(FriendModel friendModel, int page)
    {
        if (page != this.m_FriendInfoLists.Count)
        {
            this.m_PageNumMax = -1;
            return;
        }

        if (friendModel.result.friendInfoList.Count <= 0)
        {
            this.m_PageNumMax = -1;
            return;
        }

        this.m_FriendInfoLists.Add(friendModel.result.friendInfoList);

        List<FriendInfo> friendInfoList = friendModel.result.friendInfoList;

        for (int i = 0; i < friendInfoList.Count; i++)
        {
            FriendInfo friendInfo = friendInfoList[i];
            UI_FriendListItem item = CreateItem(friendInfo);
            item.gameObject.transform.parent = this.transform;
            // Global row index is page * m_PageItemNumMax + i. Example: page 1, entry 4 with 10
            // per page is row 14, at y = offset.y - 2240.
            item.gameObject.transform.localPosition = m_ItemPosOffset + m_ItemPosMargin * ((this.m_PageItemNumMax * page) + i);
            item.gameObject.transform.localScale = Vector3.one;

            // Appending in order keeps each slot index equal to its row index. The tween delay
            // uses the in-page index, so each page cascades from zero.
            this.m_ItemList.Add(item);

            //- Item Start Tween
            this.PlayItemTween(item, i);
        }
    }


    //########################################################################
    // ItemList
    //########################################################################
    private void StashItem(UI_FriendListItem friendListItem)
    {
        // The caller must null the row's m_ItemList slot itself; this only pools, strips parts and
        // deactivates.
        if (friendListItem == null) return;

        this.m_ItemPool.Add(friendListItem);

        friendListItem.DisposeItemParts();
        friendListItem.gameObject.SetActive(false);
    }

    private UI_FriendListItem DeStashItem(FriendInfo friendInfo)
    {
        // Returns null on an empty pool. Otherwise it takes the most recently stashed row, last
        // in, first out.
        if (this.m_ItemPool.Count <= 0) return null;

        UI_FriendListItem friendListItem = this.m_ItemPool[this.m_ItemPool.Count - 1];

        if (null != friendListItem)
            this.m_ItemPool.Remove(friendListItem);

        friendListItem.gameObject.SetActive(true);

        // Pooled rows still hold the previous row's data and callbacks, so they are rebound to the
        // new FriendInfo here.
        this.SetupFriendListItem(ref friendListItem, friendInfo);

        return friendListItem;
    }

    private GameObject GetItemPrefab()
    {
        GameObject itemPrefab = this.ItemPrefab;

        // Both search types use the search row prefab; follow, follower and message lists use the
        // default one.
        switch (this.m_DispType)
        {
        case DispType.FOLLOW:
        case DispType.FOLLOWER:
        case DispType.MESSAGE:
            break;
        case DispType.SEARCH_BY_LEVEL:
            {
                itemPrefab = this.ItemSearchPrefab;
            } break;
        case DispType.SEARCH_BY_NAME:
            {
                itemPrefab = this.ItemSearchPrefab;
            } break;
        }

        return itemPrefab;
    }

    /// <summary>
    /// Both search types map to the row's SEARCH mode; FOLLOW is the fallback value.
    /// </summary>
    private UI_FriendListItem.DispType GetItemDispType()
    {
        UI_FriendListItem.DispType dispType = UI_FriendListItem.DispType.FOLLOW;

        switch (this.m_DispType)
        {
        case DispType.FOLLOW:
            {
                dispType = UI_FriendListItem.DispType.FOLLOW;
            } break;
        case DispType.FOLLOWER:
            {
                dispType = UI_FriendListItem.DispType.FOLLOWER;
            } break;
        case DispType.SEARCH_BY_LEVEL:
            {
                dispType = UI_FriendListItem.DispType.SEARCH;
            } break;
        case DispType.SEARCH_BY_NAME:
            {
                dispType = UI_FriendListItem.DispType.SEARCH;
            } break;
        case DispType.MESSAGE:
            {
                dispType = UI_FriendListItem.DispType.MESSAGE;
            } break;
        }

        return dispType;
    }


    public void ChangeInfoType()
    {
        if (this.m_ItemList == null)
            return;

        // Forwards to live rows only; null slots for stashed rows are skipped.
        this.m_ItemList.ForEach(x => { if (x != null) x.ChangeInfoType(); });
    }

    /// <summary>
    /// The background lambda captures friendInfo, so each setup binds the current data. The ref
    /// parameter is never reassigned here.
    /// </summary>
    private void SetupFriendListItem(ref UI_FriendListItem friendListItem, FriendInfo friendInfo)
    {
        if (friendListItem == null) return;
        UI_FriendListItem.DispType itemDispType = this.GetItemDispType();

        switch (this.m_DispType)
        {
        case DispType.FOLLOW:
        case DispType.FOLLOWER:
        case DispType.SEARCH_BY_LEVEL:
        case DispType.SEARCH_BY_NAME:
            {
                // The follow list wires the row button to unfollow, the follower list to delete
                // the follower, and search results to follow.
                friendListItem.m_OnButton = this.ExecFollow;
                // Search lists keep ExecFollow as the row button action.
                if (this.m_DispType == DispType.FOLLOW)
                    friendListItem.m_OnButton = this.ExecUnfollow;
                else if (this.m_DispType == DispType.FOLLOWER)
                    friendListItem.m_OnButton = this.ExecDeleteFollow;

                friendListItem.m_OnButtonBG = (UI_FriendListItem item)=>
                {
                    if (this.m_OpenFriendDetailDialog != null)
                        this.m_OpenFriendDetailDialog(friendInfo);
                };
            } break;
        case DispType.MESSAGE:
            {
                friendListItem.m_OnButtonBG = (UI_FriendListItem item)=>
                {
                    // Reads item.m_FriendInfo at click time rather than the captured argument, and
                    // passes 0 and true.
                    if (this.m_OpenMessageDetailPage != null)
                        this.m_OpenMessageDetailPage(item.m_FriendInfo, 0, true);
                };
            } break;
        }

        // The row is filled after its callbacks are wired, using the display mode mapped from this
        // list's type.
        friendListItem.CreateItem(friendInfo, itemDispType);
    }

    private UI_FriendListItem CreateItem(FriendInfo friendInfo)
    {
        GameObject itemPrefab = this.GetItemPrefab();
        // Always makes a fresh instance from the prefab for the current type. The caller parents
        // and positions it.
        GameObject itemObj = (GameObject)GameObject.Instantiate(itemPrefab);
        UI_FriendListItem friendListItem = itemObj.GetComponent<UI_FriendListItem>();

        this.SetupFriendListItem(ref friendListItem, friendInfo);

        return friendListItem;
    }

    //----------------------------------------.
    // Start Item tween
    //----------------------------------------.
    private void PlayItemTween(UI_FriendListItem item, int delayIndex)
    {
        // MoveFrom slides the row in from 800 units to the right of its final spot over 0.5s,
        // delayed 0.05s per index. Index 4 starts after 0.2s.
        float time = 0.5f;
        float delay = 0.05f * delayIndex;

        Vector3 orgPos = item.transform.localPosition;
        Vector3 startPos = orgPos + Vector3.right * 800f;

        iTween.MoveFrom(
                item.gameObject,
                iTween.Hash(
                    "position", startPos,
                    "time", time,
                    "delay", delay,
                    "islocal", true
                )
            );
    }

    //----------------------------------------.
    // Update scroll position
    //----------------------------------------.
    private IEnumerator WatchScrollPosition()
    {
        while(true)
        {
            // Five end-of-frame waits put about five frames between each check.
            yield return new WaitForEndOfFrame();
            yield return new WaitForEndOfFrame();
            yield return new WaitForEndOfFrame();
            yield return new WaitForEndOfFrame();
            yield return new WaitForEndOfFrame();

            float panelHeight = this.m_PanelFriendList.GetViewSize().y;
            Vector3 scrollPosition = this.transform.localPosition;
            float scrollY = scrollPosition.y;
            // Works out the content-space y of the bottom of the view from the content's local y.
            // Example: scrollY 1000 and panel height 800 give viewportY -1400.
            float viewportY = -scrollY - panelHeight / 2f;

            //- content add

            Vector3 bottomItemPosition = m_ItemPosOffset + m_ItemPosMargin * m_ItemList.Count;
            int loadedPageCount = m_FriendInfoLists.Count;

            // Fires when the view bottom passes 130 above the y just past the last row. Example:
            // 10 rows and zero offset give a bottom y of -1600 and a threshold of -1470, so
            // viewportY -1500 triggers it.
            if (viewportY < bottomItemPosition.y + 130//アイテム一つ分見えた時点で読込開始
                && m_LoadingPageIndex < loadedPageCount//コンテンツ追加中でない
                && loadedPageCount < m_PageNumMax)//総ページ数に達してない
            {
                // The index is recorded before the callback, so this check blocks repeat requests.
                // The owner is expected to call AddListItems with this index.
                m_LoadingPageIndex = loadedPageCount;
                if (m_RequestNextPageItems != null) m_RequestNextPageItems(this, m_LoadingPageIndex);
            }


            // Rows are kept within a 2000-unit margin above and below the visible area; rows
            // outside it go to the pool.
            float topLimitY = viewportY + panelHeight + 2000f;
            float bottomLimitY = viewportY - 2000f;

            int i=0;

            // Row y falls as the index rises, so rows split into three contiguous runs: above,
            // inside, below. Example: zero offset, viewportY -1400, height 800 give limits 1400
            // and -3400. Rows 0 to 21 are kept, and row 22 at -3520 onward is stashed.
            while(i<m_ItemList.Count
                && (m_ItemPosOffset + m_ItemPosMargin * i).y > topLimitY)
            {//上まで不要オブジェクトを溜め池に
                if (m_ItemList[i] != null)
                {
                    StashItem(m_ItemList[i]);
                    m_ItemList[i]=null;
                }
                ++i;
            }

            // このアッパーレンジからオブジェクトを作成
            while (i < m_ItemList.Count
                && (m_ItemPosOffset + m_ItemPosMargin * i).y > bottomLimitY)
            {
                UI_FriendListItem item = m_ItemList[i];

                if(item == null)
                {
                    int listIndex = i / m_PageItemNumMax;
                    int infoIndex = i%m_PageItemNumMax;

                    // Skips slots whose page data is missing, which leaves them null.
                    if(listIndex<m_FriendInfoLists.Count && infoIndex < m_FriendInfoLists[listIndex].Count)
                    {
                        // Reuses a pooled row when one exists; otherwise instantiates a new one.
                        // Either way the row is placed at its slot position.
                        if (this.m_ItemPool.Count > 0)
                        {
                            FriendInfo friendInfo = m_FriendInfoLists[listIndex][infoIndex];
                            UI_FriendListItem friendListItem = this.DeStashItem(friendInfo);

                            friendListItem.gameObject.transform.parent = this.transform;
                            friendListItem.gameObject.transform.localPosition = m_ItemPosOffset + m_ItemPosMargin * i;
                            friendListItem.gameObject.transform.localScale = Vector3.one;

                            this.m_ItemList[i] = friendListItem;
                        }
                        else
                        {
                            FriendInfo friendInfo = m_FriendInfoLists[listIndex][infoIndex];
                            UI_FriendListItem friendListItem = this.CreateItem(friendInfo);

                            friendListItem.gameObject.transform.parent = this.transform;
                            friendListItem.gameObject.transform.localPosition = m_ItemPosOffset + m_ItemPosMargin * i;
                            friendListItem.gameObject.transform.localScale = Vector3.one;

                            this.m_ItemList[i] = friendListItem;
                        }
                    }
                }
                ++i;
            }

            // Every remaining row lies below the bottom limit.
            while (i < m_ItemList.Count)
            {//下にあるオブジェクトを溜め池にしまう
                if (m_ItemList[i] != null)
                {
                    StashItem(m_ItemList[i]);
                    m_ItemList[i] = null;
                }
                ++i;
            }
        }
    }

    /// <summary>
    /// Refreshes live rows only; pooled rows are refreshed when they are rebound.
    /// </summary>
    public void UpdateAllItems()
    {
        foreach(UI_FriendListItem item in this.m_ItemList)
        {
            if(item != null)
            {
                item.UpdateView();
            }
        }
    }

    /// <summary>
    /// Turns the front collider on for the request. Success marks following, redraws the row and
    /// notifies. Follow or follower limits show an OK dialog that clears the collider and
    /// re-enables the row button. Other errors ask Yes/No: Yes retries with the collider still on,
    /// and No moves to the Fatal scene.
    /// </summary>
    private void ExecFollow( UI_FriendListItem item)
    {
        Singleton<UIManager>.I.CommonUI.FrontalCollider = true;

        FriendFollowSendParam sendParam = new FriendFollowSendParam();
        sendParam.friendUserId = item.m_FriendInfo.userInfo.id;
        Singleton<NetworkManager>.I.Request<FriendFollowSendParam, FriendFollowModel>(
            FriendFollowModel.URL,
            sendParam,
            (FriendFollowModel ret) =>
        {
            App.Network.Error error = ret.Error;
            switch(error)
            {
            case App.Network.Error.None:
                {
                    Singleton<UIManager>.I.CommonUI.FrontalCollider = false;
                    // Updates the local FriendInfo so the row shows the new state without
                    // reloading.
                    item.m_FriendInfo.following = true;
                    item.UpdateView();

                    if(this.m_FollowSuccess != null)
                        this.m_FollowSuccess();
                }
                break;
            case App.Network.Error.ERR_FRIEND_FOLLOW_MAX:
            case App.Network.Error.ERR_FRIEND_FOLLOWER_MAX:
                {
                    Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.OK, error, (Dialog.Result res) => {
                        Singleton<UIManager>.I.CommonUI.FrontalCollider = false;

                        item.m_Button.isEnabled = true;
                    });
                }
                break;
            default:
                {
                    Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.YesNo, error, (Dialog.Result sel) => {
                        if (sel == Dialog.Result.Yes)
                        {
                            // Each retry sends the request again and sets the collider again;
                            // retries have no limit.
                            this.ExecFollow(item);
                        }
                        else
                        {
                            //- アプリケーション終了
                            SceneManager.ChangeOutGame(OutGameManager.Scene.Fatal);
                        }
                    });
                }
                break;
            }
        });
    }

    /// <summary>
    /// Same flow as ExecFollow, but it clears following on success. The DB error shows an OK
    /// dialog, and other errors offer a retry or the Fatal scene.
    /// </summary>
    private void ExecUnfollow(UI_FriendListItem item)
    {
        Singleton<UIManager>.I.CommonUI.FrontalCollider = true;

        FriendUnfollowSendParam sendParam = new FriendUnfollowSendParam();
        sendParam.friendUserId = item.m_FriendInfo.userInfo.id;
        Singleton<NetworkManager>.I.Request<FriendUnfollowSendParam, FriendUnfollowModel>(
            FriendUnfollowModel.URL,
            sendParam,
            (FriendUnfollowModel ret) =>
        {
            switch(ret.Error)
            {
            case App.Network.Error.None:
                {
                    Singleton<UIManager>.I.CommonUI.FrontalCollider = false;
                    item.m_FriendInfo.following = false;
                    item.UpdateView();

                    if(this.m_UnfollowSuccess != null)
                        this.m_UnfollowSuccess();
                }
                break;
            case App.Network.Error.ERR_FRIEND_UNFOLLOW_SET_DB_ERROR:
                {
                    // On this error the front collider is cleared once the dialog is closed.
                    Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.OK, ret.Error, (Dialog.Result res) => {
                        Singleton<UIManager>.I.CommonUI.FrontalCollider = false;
                    });
                }
                break;
            default:
                {
                    Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.YesNo, ret.Error, (Dialog.Result sel) => {
                        if (sel == Dialog.Result.Yes)
                        {
                            this.ExecUnfollow(item);
                        }
                        else
                        {
                            //- アプリケーション終了
                            SceneManager.ChangeOutGame(OutGameManager.Scene.Fatal);
                        }
                    });
                }
                break;
            }
        });
    }

    /// <summary>
    /// Sends the unfollow parameter type to the delete-follow endpoint. Success clears the follower
    /// flag, and errors are handled as in ExecUnfollow.
    /// </summary>
    private void ExecDeleteFollow(UI_FriendListItem item)
    {
        Singleton<UIManager>.I.CommonUI.FrontalCollider = true;

        FriendUnfollowSendParam sendParam = new FriendUnfollowSendParam();
        sendParam.friendUserId = item.m_FriendInfo.userInfo.id;
        Singleton<NetworkManager>.I.Request<FriendUnfollowSendParam, FriendDeleteFollowModel>(
            FriendDeleteFollowModel.URL,
            sendParam,
            (FriendDeleteFollowModel ret) =>
        {
            switch(ret.Error)
            {
            case App.Network.Error.None:
                {
                    Singleton<UIManager>.I.CommonUI.FrontalCollider = false;
                    item.m_FriendInfo.follower = false;
                    item.UpdateView();

                    if(this.m_DeleteFollowSuccess != null)
                        this.m_DeleteFollowSuccess();
                }
                break;
            case App.Network.Error.ERR_FRIEND_UNFOLLOW_SET_DB_ERROR:
                {
                    Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.OK, ret.Error, (Dialog.Result res) => {
                        Singleton<UIManager>.I.CommonUI.FrontalCollider = false;
                    });
                }
                break;
            default:
                {
                    Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.YesNo, ret.Error, (Dialog.Result sel) => {
                        if (sel == Dialog.Result.Yes)
                        {
                            this.ExecDeleteFollow(item);
                        }
                        else
                        {
                            //- アプリケーション終了
                            SceneManager.ChangeOutGame(OutGameManager.Scene.Fatal);
                        }
                    });
                }
                break;
            }
        });
    }

    //----------------------------------------.
    // MoveItem
    //----------------------------------------.
    private void MoveItween(GameObject obj, int num)
    {
        // Moves to local x 0, y -200 * num with ease-in. Example: num 3 goes to y -600 after a
        // 0.15s delay.
        iTween.MoveTo(obj
            , iTween.Hash(
                  "x", 0
                , "y", num*-200
                , "islocal", true
                , "time", 0.5f
                , "easetype", iTween.EaseType.easeInQuad
                , "delay", (num*0.05f)
            ));
    }

    private void ButtonSetup(GameObject button, GameObject callBackObjSet)
    {
        // Both lines look up the first UIButtonMessage among the children and point it at OnClick
        // on callBackObjSet.
        button.GetComponentInChildren<UIButtonMessage>().target = callBackObjSet;
        button.GetComponentInChildren<UIButtonMessage>().functionName = "OnClick";
    }

    public void OnDisable()
    {
        // Destroys both template instances and clears the fields, so the lazy properties reload
        // them on their next use.
        Destroy(m_ItemPrefab);
        m_ItemPrefab = null;

        Destroy(m_ItemSearchPrefab);
        m_ItemSearchPrefab = null;
    }
}
