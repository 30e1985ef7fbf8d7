/*
 * Shows the server zone picker. It requests the zone list over the network and may first open a
 * one-time news page. It then rebuilds the scroll list of zone items and picks a current zone,
 * whose hosts it writes into NetworkManager. Choosing a valid item applies that zone and toggles
 * the list, which expands or collapses through an iTween value tween that moves the title and list
 * objects. canList blocks a new toggle while a tween runs, mIsShowingPartitions tracks whether the
 * list is open, and a touch outside the scroll panel's clip region closes the open list.
 */
using UnityEngine;
using System.Collections;
using JsonFx.Json;

public class UI_ServerPartitionSelector : FeatureBase
{
    public const string UI_PATH = "UI_PartitionSelect";

    /// <summary>分区列表时间</summary>
    public const float LIST_TWEEN_DURATION = 0.3f;

    /// <summary>
    /// Set in Awake and cleared in OnDestroy, so it is null before this component wakes and after
    /// it is destroyed.
    /// </summary>
    public static UI_ServerPartitionSelector I;

    [SerializeField] public GameObject title;
    [SerializeField] public GameObject listobj;

    [SerializeField] public UIScrollView partitionScrollView;               // 分区列表滚动列表
    [SerializeField] public UIGrid partitionContainer;                      // 存在分区选项的容器
    [SerializeField] public UI_ServerPartitionItem currPartition;           // 当前选中分区item
    [SerializeField] public UI_ServerPartitionLastItem lastLoginPartition;  // 上一次登录分区信息item
    
    [SerializeField] public GameObject PublicAnnouncement;
    [SerializeField] public GameObject border;
    [SerializeField] public GameObject borderoff;
    [SerializeField] public GameObject titlebg;

    /// <summary>
    /// Flipped only by ShowOrHideServerPartitions, right after a tween starts, so tween completion
    /// callbacks already see the new state.
    /// </summary>
    private bool mIsShowingPartitions = false;  // 是否展开展示分区
    /// <summary>
    /// False while an expand or collapse tween runs; each tween's completion callback sets it back
    /// to true.
    /// </summary>
    private bool canList;
    
    private void Awake()
    {
        canList = true;
        I = this;
        partitionScrollView.disableDragIfFits = true;
        // A stored value of -1 means no remembered zone, and SetUpPartitionList skips its lookup
        // for any negative id.
        GAME_GLOBAL.I.lastServerid = PlayerPrefs.GetInt("last_server_id", -1);
        PublicAnnouncement.SetActive(false);
    }

    private void OnEnable()
    {
        // Removing before adding keeps the handler from being subscribed twice when the object is
        // enabled again.
        Gesture.onTouchDownE -= OnTouchOutSide;
        Gesture.onTouchDownE += OnTouchOutSide;
    }

    private void OnDestroy()
    {
        Gesture.onTouchDownE -= OnTouchOutSide;
        I = null;
    }

    public void SetAlpha(float alpha)
    {
        // The call without the includeInactive argument returns only active widgets (this object's
        // own included), so inactive children keep their old alpha.
        UIWidget[] children = transform.GetComponentsInChildren<UIWidget>();
        foreach (var child in children)
        {
            child.alpha = alpha;
        }
    }

    /// <summary>
    /// onComplete runs once: either when the news page closes or right after the list is built. The
    /// user id comes from the SDK login when logged in, otherwise from the device placeholder.
    /// </summary>
    public void LoadPartitionsInfo(global::System.Action onComplete = null)
    {
        ServerPartitionsSender sender = new ServerPartitionsSender();
        string deviceId = NetworkNative.getUniqueDeviceId();
        sender.platformUserId = Singleton<WcatSdkObject>.I.IsLogin() ? Singleton<WcatSdkObject>.I.loginParam.mtUserID : GAME_DEFINE.TMP_DEVICE;
        sender.platformId = GAME_DEFINE.PLATFORM_ID;

        Singleton<NetworkManager>.I.Request<ServerPartitionsSender, ServerPartitionsModel>(ServerPartitionsModel.URL, sender, delegate (ServerPartitionsModel servers)
        {
            // When the news page opens, onComplete is deferred to that page's close callback
            // instead of running at the end of this handler.
            var isShow = false;

            // A null response leaves the previously stored list in GAME_GLOBAL, so
            // SetUpPartitionList rebuilds from that list or shows the retry dialog when there is
            // none.
            if (servers != null)
            {
                GAME_GLOBAL.I.partitionList = servers;

                if (IsShowChinaNotification(servers))
                {
                    isShow = true;
                    string url = GlobalDataManager.NotificationUrl_News_PUBLIC + "?id=" + servers.result.newsId + "&platformId=" + GAME_DEFINE.PLATFORM_ID;
                    Singleton<NotificationManager>.I.Open(url, msg =>
                    {
                        // Clearing the flag makes IsShowChinaNotification return false on later
                        // loads, so the page is not opened again while the flag stays false.
                        GlobalDataManager.IsFirstShowChinaNews = false;

                        if (onComplete != null)
                        {
                            onComplete();
                        }
                    }, false);
                }
            }

            SetUpPartitionList();

            if (!isShow && onComplete != null) onComplete();
        });
    }

    /// <summary>
    /// True only when the response carries a nonzero newsId and the first-show flag is still set.
    /// </summary>
    private bool IsShowChinaNotification(ServerPartitionsModel servers)
    {
        if (servers.result.newsId == 0)
            return false;

        if (!GlobalDataManager.IsFirstShowChinaNews)
            return false;

        return true;
    }

    private void SetUpPartitionList()
    {
        if (!Singleton<GlobalDataManager>.IsValid())
        {
            return;
        }

        if (partitionContainer == null)
        {
            return;
        }

        // The true argument includes inactive items. The container's own transform is skipped.
        // Items are detached and hidden before Destroy, which is deferred to frame end, so the old
        // items are gone from the grid before Reposition lays out the new ones.
        foreach (Transform trans in partitionContainer.GetComponentsInChildren<Transform>(true))
        {
            if (trans.Equals(partitionContainer.transform))
                continue;

            trans.parent = null;
            trans.gameObject.SetActive(false);
            Destroy(trans.gameObject);
        }

        ServerPartitionsModel partitionsInfo = GAME_GLOBAL.I.partitionList;
        // With no list, the UI shows placeholders and asks to retry. Yes calls LoadPartitionsInfo,
        // whose callback comes back here.
        if (partitionsInfo == null || partitionsInfo.result.gamezones.Count == 0)
        {
            currPartition.PartitionInfo = null;
            lastLoginPartition.partitionName.text = "---";
            lastLoginPartition.serverName.text = "---";

            Singleton<UIManager>.I.CommonUI.OpenContinueDialog(Singleton<MessageManager>.I.GetMessage(Message.Common_msg.SERVER_PARTITION_NOT_LOAD_HINT), (res =>
            {
                if (res == Dialog.Result.Yes)
                {
                    LoadPartitionsInfo();
                }
            }));
            return;
        }

        int count = partitionsInfo.result.gamezones.Count;

        // Ends as the last Normal zone in list order. For example, statuses [Normal, Full, Normal]
        // leave index 2. It is the default when no remembered zone is found.
        ServerPartitionInfo partitionLatestOpened = null;
        for (int i = 0; i < count; i++)
        {
            ServerPartitionInfo partitionInfo = partitionsInfo.result.gamezones[i];
            if (partitionInfo == null)
                continue;

            // The prefab is loaded for each zone. A null result stops the loop, and the remaining
            // zones get no item.
            GameObject obj = Instantiate(Resources.Load<GameObject>("Resources_CN/UI/Prefabs/UI_PartitionSelectItem")) as GameObject;
            if (obj == null)
                break;

            Transform objTransform = obj.transform;
            UI_ServerPartitionItem partitionItem = obj.GetComponent<UI_ServerPartitionItem>();
            UIDragScrollView dragScrollView = obj.GetComponent<UIDragScrollView>();
            partitionItem.PartitionInfo = partitionInfo;
            if (partitionInfo.status == (int)ServerStatus.Normal)
            {
                partitionLatestOpened = partitionInfo;
            }

            // Parenting happens before scale and rotation are reset, so those values are relative
            // to the grid.
            objTransform.parent = partitionContainer.transform;
            objTransform.position = Vector3.zero;
            objTransform.localScale = Vector3.one;
            objTransform.localRotation = Quaternion.identity;
            partitionItem.onChoose = OnChoosePartition;
            // The drag target is the UIScrollView on the grid's own object, looked up for each
            // item.
            dragScrollView.scrollView = partitionContainer.transform.GetComponent<UIScrollView>();
        }

        // Called once after all items are added, so the grid lays them out together.
        partitionContainer.Reposition();
        // A remembered id that is not in the list falls back to the default zone choice below.
        if (GAME_GLOBAL.I.lastServerid >= 0 && partitionsInfo.result.gamezones.Exists(res => { return res.id == GAME_GLOBAL.I.lastServerid; }))
        {
            ServerPartitionInfo foundInfo = partitionsInfo.result.gamezones.Find(res => { return res.id == GAME_GLOBAL.I.lastServerid; });
            if (foundInfo != null)
            {
                currPartition.PartitionInfo = foundInfo;
                GAME_GLOBAL.I.currPartition = foundInfo;
                // These static hosts are where later network requests go, so picking a zone
                // switches servers.
                NetworkManager.APP_HOST = foundInfo.server;
                NetworkManager.IMG_HOST = foundInfo.imgHost;
                NetworkManager.PUBLIC_HOST = foundInfo.publicHost;
                // A sequence below 10 gets a leading zero: 7 becomes "07区" and 12 becomes "12区".
                lastLoginPartition.partitionName.text = foundInfo.sequence < 10 ? "0" + foundInfo.sequence + "区" : "" + foundInfo.sequence + "区";
                lastLoginPartition.serverName.text = foundInfo.name;
            }
        }
        else
        {
            // Falls back to the last Normal zone, or to the first entry when none is Normal. The
            // last-login labels then show "---".
            ServerPartitionInfo currShowPartition = partitionLatestOpened ?? partitionsInfo.result.gamezones[0];

            currPartition.PartitionInfo = currShowPartition;
            GAME_GLOBAL.I.currPartition = currShowPartition;
            NetworkManager.APP_HOST = currShowPartition.server;
            NetworkManager.IMG_HOST = currShowPartition.imgHost;
            NetworkManager.PUBLIC_HOST = currShowPartition.publicHost;

            lastLoginPartition.partitionName.text = "---";
            lastLoginPartition.serverName.text = "---";
        }
    }

    /// <summary>
    /// A Full zone is refused only to players without a character there, and a Maintain zone is
    /// always refused. In both cases a dialog appears and the list stays open. Otherwise the zone
    /// is applied and the list is toggled closed, since items are chosen while it is open.
    /// </summary>
    private void OnChoosePartition(ServerPartitionInfo partitionInfo)
    {
        if (partitionInfo.status == (int)ServerStatus.Full && !partitionInfo.hasCharacter)
        {
            string msg = string.Format(Singleton<MessageManager>.I.GetMessage(Message.Common_msg.SERVER_FULLED_HINT), partitionInfo.name);
            Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.OK, Color.white, msg);
        }
        else if (partitionInfo.status == (int)ServerStatus.Maintain)
        {
            string message = string.Format(Singleton<MessageManager>.I.GetMessage(Message.Common_msg.SERVER_MAINTAIN_HINT), partitionInfo.name);
            Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.OK, Color.white, message);
        }
        else
        {
            currPartition.PartitionInfo = partitionInfo;
            GAME_GLOBAL.I.currPartition = partitionInfo;
            NetworkManager.APP_HOST = partitionInfo.server;
            NetworkManager.IMG_HOST = partitionInfo.imgHost;
            NetworkManager.PUBLIC_HOST = partitionInfo.publicHost;

            ShowOrHideServerPartitions();
        }
    }

    /// <summary>
    /// 一键显示隐藏服务分区
    /// </summary>
    public void ShowOrHideServerPartitions()
    {
        // A toggle during a running tween is ignored, and the state is not flipped.
        if (!canList)
            return;

        if (!mIsShowingPartitions)
        {
            ExpandPartitionsList();
        }
        else
        {
            CollapsePartitionList();
        }

        mIsShowingPartitions = !mIsShowingPartitions;
    }

    /// <summary>
    /// 显示服务器列表
    /// </summary>
    private void ExpandPartitionsList()
    {
        // Item dragging is turned off during the tween so the list cannot scroll while it moves.
        canList = false;
        border.SetActive(true);
        borderoff.SetActive(false);
        titlebg.SetActive(false);

        UIDragScrollView[] draggableItems = partitionContainer.transform.GetComponentsInChildren<UIDragScrollView>(true);
        foreach (UIDragScrollView item in draggableItems)
        {
            item.enabled = false;
        }

        global::System.Action<float> onUpdate = (v) =>
        {
            // Each update lerps from the current position rather than a fixed start, which gives
            // an easing approach that lands on the target when v reaches 1. The list target is 450
            // when the panel is unscrolled (clip offset y of 0) and 255 otherwise.
            title.transform.localPosition = Vector3.Lerp(title.transform.localPosition, new Vector3(0, 304F, 0), v);
            Vector3 targetPos = partitionScrollView.panel.clipOffset.y == 0 ? new Vector3(0, 450F, 0) : new Vector3(0, 255F, 0);
            listobj.transform.localPosition = Vector3.Lerp(listobj.transform.localPosition, targetPos, v);
        };

        global::System.Action call = () =>
        {
            global::System.Action enableDrag = () =>
            {
                foreach (UIDragScrollView item in draggableItems)
                {
                    item.enabled = true;
                }

                // mIsShowingPartitions is already true here, so this puts listobj at 450 and
                // clears the panel's scroll.
                ResetPartitionListPos();

                canList = true;
            };

            enableDrag();
        };

        // No easetype is passed here, while the collapse tween asks for linear.
        iTween.ValueTo(this.gameObject, iTween.Hash("from", 0, "to", 1, "time", LIST_TWEEN_DURATION, "onupdate", onUpdate, "oncomplete", call));
    }

    /// <summary>
    /// 收起服务器列表
    /// </summary>
    private void CollapsePartitionList()
    {
        canList = false;
        // The scroll is reset before the start positions are captured below, so the captures
        // reflect the unscrolled panel.
        ResetPartitionListPos(true);

        UIDragScrollView[] draggableItems = partitionContainer.transform.GetComponentsInChildren<UIDragScrollView>(true);
        foreach (UIDragScrollView item in draggableItems)
        {
            item.enabled = false;
        }

        // Fixed start points make the title move linearly to -95. The list moves by the same
        // amount the title has moved: from a title start of 304, at v = 0.5 the title is at 104.5,
        // so the list drops 199.5.
        Vector3 titleStartPos = title.transform.localPosition;
        Vector3 listStartPos = listobj.transform.localPosition;
        global::System.Action<float> onUpdate = (v) =>
        {
            title.transform.localPosition = Vector3.Lerp(titleStartPos, new Vector3(0, -95F, 0), v);
            listobj.transform.localPosition = new Vector3(0, listStartPos.y - (titleStartPos.y - title.transform.localPosition.y));
        };

        global::System.Action call = () =>
        {
            global::System.Action enableDrag = () =>
            {
                foreach (UIDragScrollView item in draggableItems)
                {
                    item.enabled = true;
                }

                // Reverses Expand's border state: both borders are hidden and the title background
                // is shown again.
                border.SetActive(false);
                borderoff.SetActive(false);
                titlebg.SetActive(true);
                canList = true;
            };

            enableDrag();
        };

        iTween.ValueTo(this.gameObject, iTween.Hash("from", 0, "to", 1, "time", LIST_TWEEN_DURATION, "onupdate", onUpdate, "oncomplete", call, "easetype", iTween.EaseType.linear));
    }

    /// <summary>
    /// 重置服务器列表位置
    /// </summary>
    private void ResetPartitionListPos(bool recalculate = false)
    {
        // The collapse path resets the scroll view itself. The other path, used after expand, also
        // snaps listobj to 450 when the list is open and zeroes the panel position.
        if (recalculate)
        {
            partitionScrollView.ResetPosition();
            partitionScrollView.panel.clipOffset = Vector2.zero;
        }
        else
        {
            if (mIsShowingPartitions)
            {
                listobj.transform.localPosition = new Vector3(0, 450F, 0);
            }

            partitionScrollView.panel.transform.localPosition = Vector3.zero;
            partitionScrollView.panel.clipOffset = Vector2.zero;
        }
    }

    public override void AppendFeature(UnityEngine.Transform parent, Hashtable ht)
    {

    }

    /// <summary>
    /// The screen touch is mapped through the 2D camera to world space and then into this object's
    /// local space. It is tested against baseClipRegion, read as center (x, y) and size (z, w).
    /// </summary>
    public void OnTouchOutSide(Vector2 touchPos)
    {
        if (!mIsShowingPartitions)
            return;

        bool bClose = true;
        Vector3 touchTargetWorldPos = Singleton<CameraManager>.I.root2D.ScreenToWorldPoint(new Vector3(touchPos.x, touchPos.y, Singleton<CameraManager>.I.root2D.nearClipPlane));
        Vector3 localPos = this.transform.InverseTransformPoint(touchTargetWorldPos);

        Vector4 popupArea = this.partitionScrollView.panel.baseClipRegion;
        Vector2 popupMin = new Vector2(popupArea.x, popupArea.y);
        Vector2 popupSize = new Vector2(popupArea.z, popupArea.w);

        // For example, a region of (0, 100, 400, 600) keeps the list open for local x from -200 to
        // 200 and y from -200 to 400.
        if (localPos.x >= popupMin.x - popupSize.x / 2 && localPos.x <= popupMin.x + popupSize.x / 2 && localPos.y >= popupMin.y - popupSize.y / 2 && localPos.y <= popupMin.y + popupSize.y / 2)
        {
            bClose = false;
        }

        if (bClose)
        {
            // While open, this collapses the list. During a tween, canList makes the call do
            // nothing.
            ShowOrHideServerPartitions();
        }

    }
}
