/*
 * Shows the guild's pending join applications in a recycled scroll list of eight preloaded rows.
 * Init creates the rows. Open resets scroll state and scales the dialog in, then requests the
 * list, which SetUpApplicationList sorts newest first into the first rows. Each LateUpdate
 * measures scroll distance from the last settled position, CalculateOffset turns it into an item
 * offset through per-row drag intervals, and UpdateScrollList moves rows between the ends of
 * m_PreLoadItem, refilling and placing them. Handling an application slides its row out and shifts
 * the rows below it up.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class UI_Guild_ApplicationList : MonoBehaviour
{
    public const string UI_PATH = "Resources_CN/UI/Prefabs/Guild/UI_Guild_ApplicationList";

    #region 数字常量
    /// <summary>
    /// Vertical step between neighbouring rows with the same date, where the lower row hides its
    /// date; ITEM_DISTANCE_2 is used when the dates differ and both show.
    /// </summary>
    private const float ITEM_DISTANCE_1 = 135f; // 1 条日历项的距离
    private const float ITEM_DISTANCE_2 = 175f; // 2 条日历项的距离
    /// <summary>
    /// Scroll distance that counts as one row in CalculateOffset: 133 for a row with its date
    /// hidden, 170 for one showing it; LateUpdate also ignores movement under 133.
    /// </summary>
    private const float DRAG_INTERVAL_1 = 133f;  // 拉动中心距离
    private const float DRAG_INTERVAL_2 = 170f;  // 拉动中心距离
    /// <summary>
    /// Size of the row pool reused for the whole list, however many applications arrive.
    /// </summary>
    private const int ITEM_PRELOAD_NUM = 8;    // 预加载数量
    #endregion

    #region UI 部件
    [SerializeField]
    private UIScrollView    m_ScrollView;        // 滚动条
    [SerializeField]
    private Transform       m_ListRoot;          // 滚动列表根节点
    [SerializeField]
    private Transform       m_DragCollider;     // 拖动范围
    [SerializeField]
    private UILabel         m_EmptyLabel;        // 空列表提示
    #endregion

    /// <summary>
    /// Set to null when the server returns no applications; otherwise sorted newest first, and rows
    /// show its entries in this order.
    /// </summary>
    private List<GuildApplicationModel>     m_ApplicatitonList = new List<GuildApplicationModel>();   //アプリケーションリスト
    private Vector3                         m_DragColliderWPos = Vector3.zero;              // 拖动范围预制的世界坐标
    /// <summary>
    /// Pooled rows in on-screen order from top to bottom; UpdateScrollList rotates them instead of
    /// creating new rows.
    /// </summary>
    private List<UI_Guild_ApplicationItem>  m_PreLoadItem = new List<UI_Guild_ApplicationItem>();       // 滚动列表预加载项
    
    private UI_Guild_HomePage               m_HomePageParent;   // 父页面

    public Action m_OnClose;

    #region 滚动列表状态
    /// <summary>
    /// Rotating start index into m_DragOverOffset, moved by the same step as m_Offset and wrapped
    /// by ITEM_PRELOAD_NUM.
    /// </summary>
    private int                 m_ItemOffset;       // 滚动项偏移
    /// <summary>
    /// Scroll view local y at which the current offset was settled; LateUpdate and CalculateOffset
    /// measure drag from here.
    /// </summary>
    private float               m_ScrollOffset;     // 滚动条偏移
    /// <summary>
    /// List index reached by the last scroll update, clamped by UpdateScrollList.
    /// </summary>
    private int                 m_Offset;           // 实际滚动偏移
    [Serializable]
    private class DragDown
    {
        public int      offset;     // 滚动位置
        public float    offsetPos;  // 滚动条位置
    }
    /// <summary>
    /// Stack of passed row boundaries pushed while scrolling down and popped by CalculateOffset
    /// when the view moves back up.
    /// </summary>
    private List<DragDown>      m_DragDownOffset = new List<DragDown>();    // 下滚时的历史值
    /// <summary>
    /// Drag distance per visible row, rebuilt by UpdateDragOverOffset from whether each row shows
    /// its date.
    /// </summary>
    private List<float>         m_DragOverOffset = new List<float>();       // 上滑时的历史值
    #endregion
    
    /// <summary>
    /// 预加载滚动列表项
    /// </summary>
    public void Init()
    {
        // Saved so UpdateScrollList can return the drag area to this world position after rows
        // move.
        m_DragColliderWPos = m_DragCollider.position;   // 记录预制的世界坐标

        // 生成滚动项
        for (int i = 0; i < ITEM_PRELOAD_NUM; i++)
        {
            var item = CNFeatureManager.I.InstantiateWithParent("Resources_CN/UI/Prefabs/Guild/UI_Guild_ApplicationItem", m_ListRoot);
            m_PreLoadItem.Add(item.GetComponent<UI_Guild_ApplicationItem>());
            item.SetActive(false);
            // Rows use 0.8 scale; Open applies the same scale again on every reopen.
            item.transform.localScale = new Vector3(0.8f,0.8f,0.8f);
            m_DragOverOffset.Add(0f);
        }

        name = "Anchor (ApplicationDialog)";
    }
    
    /// <summary>
    /// 申請一覧画面を開く
    /// </summary>
    public void Open(UI_Guild_HomePage parent)
    {
        m_HomePageParent = parent;

        // Scroll state is reset on every open.
        m_ItemOffset = 0;
        m_ScrollOffset = 0;
        m_Offset = 0;
        m_DragDownOffset.Clear();
        gameObject.SetActive(true);
        m_EmptyLabel.gameObject.SetActive(false);//申請の個数0の場合の文言
        // The server request in Open_Impl starts only when the open tween completes, while the
        // loop below runs at once and hides every row before data arrives.
        TweenOpenOrClose(true, () => { Open_Impl(); });
        
        for(int i = 0; i < ITEM_PRELOAD_NUM; i ++)
        {
            var item = m_PreLoadItem[i];
            item.gameObject.SetActive(false);
            item.transform.localScale = new Vector3(0.8f,0.8f,0.8f);
            m_DragOverOffset.Add(0f);
        }
    }

    /// <summary>
    /// 申請一覧の描画
    /// </summary>
    private void Open_Impl()
    {
        GuildApplicationListModel.ApplicationSendParam SendData = new GuildApplicationListModel.ApplicationSendParam();
        SendData.guildId = Singleton<GlobalDataManager>.I.m_Player.guildData.userGuildStatus.guildId;

        Singleton<NetworkManager>.I.Request<GuildApplicationListModel.ApplicationSendParam,GuildApplicationListModel>
            ("ajax/guild/listrequest",SendData,(GuildApplicationListModel ret) => 
                                        {
                                                                // An error shows an OK dialog and leaves the list
                                                                // and rows as they were.
                                                                if (ret.error != (int)App.Network.Error.NONE)
                                                                {
                                                                    Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.OK,(App.Network.Error)ret.error);
                                                                }
                                                                else
                                                                {
                                                                    SetUpApplicationList(ret);
                                                                }
                                                            }
                                        );
    }

    private void SetUpApplicationList(GuildApplicationListModel applicationListModel)
    {
        m_ScrollView.gameObject.SetActive(true);
        m_ListRoot.gameObject.SetActive(true);

        // With no applications the empty label shows, the badge is cleared and the list becomes
        // null, which UpdateScrollList and Close test for.
        if (applicationListModel == null || applicationListModel.result == null || applicationListModel.result.Count <= 0)
        {
            m_EmptyLabel.gameObject.SetActive(true);
            m_ListRoot.gameObject.SetActive(false);
            m_HomePageParent.SetApplicationBadgeNum(0);
            m_ApplicatitonList = null;
            return;
        }

        m_ApplicatitonList = applicationListModel.result;
        m_HomePageParent.SetApplicationBadgeNum(m_ApplicatitonList != null? m_ApplicatitonList.Count : 0);

        if (m_ApplicatitonList == null || m_ApplicatitonList.Count <= 0)
        {
            m_EmptyLabel.gameObject.SetActive(true);
            return;
        }

        //按照时间排序
        m_ApplicatitonList.Sort((x,y) => 
        {
            var xTime = TownManager.GetDateTimeFromString(x.createdAt.date);
            var yTime = TownManager.GetDateTimeFromString(y.createdAt.date);
            return yTime.CompareTo(xTime);
        });

        // Fills at most eight rows; with 3 applications rows 3 to 7 stay hidden, and
        // GetAvailableItemCount later counts 3 usable rows.
        for (int i = 0; i < Mathf.Min(ITEM_PRELOAD_NUM, m_ApplicatitonList.Count); i++)
        {
            var item = m_PreLoadItem[i];
            var data = m_ApplicatitonList[i];

            item.gameObject.SetActive(true);
            item.Open(data, true, OnClickItem,OnShowUnitDetail,OnShowUnitDetailComplete);
            // Each row is placed under the previous one; rows with dates A, A, B land at y 0, -135
            // and -310, and the second row hides its date.
            PostPlaceItem(item, i == 0? null : m_PreLoadItem[i - 1]);
        }
        
        UpdateDragOverOffset();
        return;
    }

    private void LateUpdate()
    {
        float currentPos = m_ScrollView.transform.localPosition.y;
        // Movement within 133 of m_ScrollOffset either way is ignored, so offsets are recalculated
        // only after about one row of drag.
        if(currentPos < m_ScrollOffset + DRAG_INTERVAL_1 && currentPos > m_ScrollOffset - DRAG_INTERVAL_1)
        {
            return;
        }

        float realOffsetPos = 0;
        int currOffset = CalculateOffset(currentPos, out realOffsetPos);
        if (currOffset != m_Offset)
        {
            // m_ScrollOffset moves to the boundary CalculateOffset reached, and the drag intervals
            // are rebuilt for the new row order.
            UpdateScrollList(currOffset);
            m_ScrollOffset = realOffsetPos;
            UpdateDragOverOffset();
        }
    }

    private void UpdateScrollList(int itemOffset)
    {
        // A list that fits in the pool needs no recycling, so scroll offsets are ignored for it.
        if (m_ApplicatitonList == null || m_ApplicatitonList.Count <= ITEM_PRELOAD_NUM)
        {
            return;
        }
        if (m_PreLoadItem.Count <= 0)
        {
            return;
        }
        if(itemOffset == m_Offset)
        {
            return;
        }

        // Clamps to 0..Count-7; with 12 applications an itemOffset of 9 becomes 5, and endOffset
        // is min(13, 5+8) = 13.
        int realOffset = Mathf.Max(0, Mathf.Min(itemOffset, m_ApplicatitonList.Count - ITEM_PRELOAD_NUM + 1));
        int endOffset = Mathf.Min(m_ApplicatitonList.Count + 1, realOffset + ITEM_PRELOAD_NUM);

        if (realOffset == m_Offset)
        {
            return;
        }

        // Positive when scrolling down, where rows move from top to bottom; negative when
        // scrolling up.
        int offset = realOffset - m_Offset;

        m_ItemOffset += offset;
        if (offset >= 0)
        {
            m_ItemOffset %= ITEM_PRELOAD_NUM;
            // Rows are recycled only once the requested offset exceeds 1; below that, m_Offset
            // still advances without moving rows.
            if (itemOffset > 1)
            {
                // With endIndex 12 and offset 2, the two recycled rows receive entries 10 and then
                // 11, so appended rows keep list order.
                int endIndex = Math.Max(0, endOffset - 1);
                for (; offset > 0; offset --)
                {
                    var item = m_PreLoadItem[0];
                    var nextItem = m_PreLoadItem[1];
                    var data = m_ApplicatitonList[endIndex - offset];

                    m_PreLoadItem.RemoveAt(0);

                    // The top row is leaving; if it shared a date with the next row, that row
                    // becomes the new top and must show the date itself.
                    if(item.CurDate.Equals(nextItem.CurDate))
                    {
                        nextItem.ShowDate();
                    }

                    item.Open(data, true, OnClickItem );
                    // Appended under the current last row, which decides whether its date shows
                    // and how far below it sits.
                    PostPlaceItem(item, m_PreLoadItem[m_PreLoadItem.Count - 1]);
                    m_PreLoadItem.Add(item);
                }
            }
        }
        else if (offset < 0)
        {
            m_ItemOffset = m_ItemOffset >= 0? m_ItemOffset : (m_ItemOffset + ITEM_PRELOAD_NUM);
            if (m_Offset > 1)
            {
                int startIndex = Mathf.Max(0, realOffset - 1);
                for (; offset < 0; offset ++)
                {
                    var item = m_PreLoadItem[m_PreLoadItem.Count - 1];
                    // With startIndex 2 and offset -2, bottom rows move to the top holding entries
                    // 3 and then 2, so the last one inserted holds the smaller index and sits
                    // first.
                    var data = m_ApplicatitonList[startIndex - (offset + 1)];

                    m_PreLoadItem.RemoveAt(m_PreLoadItem.Count - 1);

                    item.Open(data, true, OnClickItem );
                    PrePlaceItem(item, m_PreLoadItem[0]);
                    m_PreLoadItem.Insert(0, item);
                }
            }
        }

        m_Offset = realOffset;
        // Resets the drag area to the world position saved in Init after rows have been
        // rearranged.
        m_DragCollider.position = m_DragColliderWPos;
    }

    private void PrePlaceItem(UI_Guild_ApplicationItem item, UI_Guild_ApplicationItem nextItem)
    {
        if (nextItem == null)
        {
            item.transform.localPosition = Vector3.zero;
            return;
        }

        var pos = nextItem.transform.localPosition;
        // Same date: the new upper row keeps the date, the row below hides it, and they are 135
        // apart; otherwise both show dates 175 apart.
        if(item.CurDate.Equals(nextItem.CurDate))
        {
            pos.y += ITEM_DISTANCE_1;
            nextItem.ShowDate(false);
            item.ShowDate(true);
        }
        else
        {
            pos.y += ITEM_DISTANCE_2;
            nextItem.ShowDate();
            item.ShowDate();
        }
        item.transform.localPosition = pos;
    }

    /// <summary>
    /// Places item directly below preItem; a null preItem makes it the first row at 0 with its date
    /// shown.
    /// </summary>
    private void PostPlaceItem(UI_Guild_ApplicationItem item, UI_Guild_ApplicationItem preItem)
    {
        if (preItem == null)
        {
            item.transform.localPosition = Vector3.zero;
            item.ShowDate();
            return;
        }

        var pos = Vector3.zero;
        if (item.CurDate.Equals(preItem.CurDate))
        {
            var prePos = preItem.transform.localPosition;
            pos.y = prePos.y - ITEM_DISTANCE_1;
            item.ShowDate(false);
        }
        else
        {
            pos.y = preItem.transform.localPosition.y - ITEM_DISTANCE_2;
            item.ShowDate();
        }
        item.transform.localPosition = pos;
    }
    
    private void UpdateDragOverOffset()
    {
        for (int i = 0; i < ITEM_PRELOAD_NUM; i ++)
        {
            // Reads rows starting one before m_ItemOffset, never below 0, wrapping by
            // ITEM_PRELOAD_NUM; each slot gets 170 if that row shows its date, else 133.
            var itemIndex = (Mathf.Max(0, m_ItemOffset - 1) + i) % ITEM_PRELOAD_NUM;
            var item = m_PreLoadItem[itemIndex];
            m_DragOverOffset[i] = item.IsShowDate? DRAG_INTERVAL_2 : DRAG_INTERVAL_1;
        }
    }

    /// <summary>
    /// Scrolling down adds intervals until one contains currPos; from m_ScrollOffset 0 with
    /// intervals 170 and 133, currPos 200 passes 170, falls within 303, returns m_Offset+1 and sets
    /// offsetPos 170. Each passed boundary is pushed with m_ScrollOffset as its position.
    /// </summary>
    private int CalculateOffset(float currPos, out float offsetPos)
    {
        float startPos = 0;
        offsetPos = 0;
        if (currPos >= m_ScrollOffset)
        {
            for (int i = 0; i < ITEM_PRELOAD_NUM; i ++)
            {
                startPos += m_DragOverOffset[(m_ItemOffset + i) % ITEM_PRELOAD_NUM];
                if (currPos <= m_ScrollOffset + startPos)
                {
                    return m_Offset + i;
                }

                offsetPos = m_ScrollOffset + startPos;
                DragDown dd = new DragDown();
                dd.offsetPos = offsetPos - startPos;
                dd.offset = m_Offset + i;

                m_DragDownOffset.Add(dd);
            }
        }
        else if (currPos < m_ScrollOffset && m_DragDownOffset.Count > 0)
        {
            var offset = m_Offset;
            while (m_DragDownOffset.Count > 0)
            {
                DragDown dd = m_DragDownOffset[m_DragDownOffset.Count - 1];
                if (currPos > dd.offsetPos) { return offset; }

                offset = dd.offset;
                offsetPos = dd.offsetPos;
                m_DragDownOffset.RemoveAt(m_DragDownOffset.Count - 1);
            }

            return offset;
        }

        // Also reached when all eight intervals are passed or there is no history to pop;
        // LateUpdate then treats 0 as the new offset.
        return 0;
    }

    /// <summary>
    /// 各種ボタンの処理
    /// </summary>
    /// <param name="gObj"></param>
    public void OnButton(GameObject gObj)
    {
        // Dispatches on the clicked object's name, so the prefab buttons must keep these names.
        switch (gObj.name)
        {
            case "Button Close":
                Close();
                break;
            case "Button Change View":
                ChangeViewType();
                break;
        }
    }

    /// <summary>
    /// 日付/複数テキスト切り替え
    /// </summary>
    private void ChangeViewType()
    {
        for (int i = 0; i < ITEM_PRELOAD_NUM; i++ )
        {
            var item = m_PreLoadItem[i];
            // Uses Unity's object truth test, which skips destroyed rows.
            if (item)
            {
                item.ChangeInfoType();
            }
        }
    }

    /// <summary>
    /// ダイアログ開閉アニメーション
    /// </summary>
    /// <param name="open">開閉状態</param>
    /// <param name="onFinish">コールバック</param>
    private void TweenOpenOrClose(bool open, Action onFinish = null)
    {
        if (open)
        {
            // Starts at zero scale so the 0.2 s tween grows the dialog; on completion scale is set
            // to 1 and panels are refreshed before onFinish runs.
            transform.localScale = Vector3.zero;
            Action onTweenOpenComplete = () =>
            {
                transform.localScale = Vector3.one;
                RefleshDrawCalls();

                if (onFinish != null)
                    onFinish();
            };

            iTween.ScaleTo(gameObject, iTween.Hash("scale", Vector3.one, "oncomplete", onTweenOpenComplete, "time", 0.2f));
        }
        else
        {
            // The scroll view is hidden during the close tween and shown again when it ends.
            m_ScrollView.gameObject.SetActive(false);
            Action onTweenCloseComplete = () =>
            {
                RefleshDrawCalls();

                m_ScrollView.gameObject.SetActive(true);
                if (onFinish != null)
                    onFinish();
            };
            iTween.ScaleTo(gameObject, iTween.Hash("scale", Vector3.zero, "oncomplete", onTweenCloseComplete, "time", 0.2f));
        }
    }

    /// <summary>
    /// 閉じる
    /// </summary>
    private void Close()
    {
        TweenOpenOrClose(false, () =>
        {
            // Runs after the close tween; the badge is set from the list count, or 0 when no list
            // was loaded.
            gameObject.SetActive(false);
            if (m_OnClose != null)
                m_OnClose();
            m_HomePageParent.SetApplicationBadgeNum(m_ApplicatitonList != null?m_ApplicatitonList.Count : 0);
        });
    }

    private void RefleshDrawCalls()
    {
        //SortPanelが破綻した場合のリフレッシュ
        List<UIPanel> panels = new List<UIPanel>();
        // Collects each distinct panel that draws any child widget, then forces each one to update
        // and rebuild.
        var widgets = this.GetComponentsInChildren<UIWidget>();
        for (int w = 0; w < widgets.Length; ++w)
        {
            var widget = widgets[w];
            if (widget.drawCall == null) continue;
            if (!panels.Contains(widget.drawCall.panel)) panels.Add(widget.drawCall.panel);
        }

        foreach (UIPanel p in panels)
        {
            p.Update();
            p.SetDirty(); //再描画をリクエスト
            p.Refresh(); //再描画
        }
    }

    /// <summary>
    /// クリックされた申請表示リストの詳細を表示
    /// </summary>
    /// <param name="item"></param>
    public void OnClickItem(UI_Guild_ApplicationItem item)
    {
        // Opens the member detail for this application by its id; completion, accepted or not,
        // goes to OnApplyComplete with this row.
        m_HomePageParent.OpenMemberDetailDialog(
            item.m_ApplicationModel.commonInfo,
            UI_Guild_MemberDetail.UseType.Application,
            49,
            null,
            null,
            null,
            //申請相手の対応完了時
            (isAgree,error) => OnApplyComplete(item, isAgree , error), 
            item.m_ApplicationModel.id
            );
    }

    /// <summary>
    /// 処理完了後の後始末
    /// </summary>
    /// <param name="item"></param>
    public void OnApplyComplete(UI_Guild_ApplicationItem item, bool isAgree, App.Network.Error error)
    {
        // The row first slides to local x -800 over 0.3 s; the list and rows are rearranged only
        // when that tween completes.
        Action tweenComplete = () =>
        {
            var itemIndex = m_PreLoadItem.IndexOf(item);
            var dataIndex = m_ApplicatitonList.IndexOf(item.m_ApplicationModel);

            m_EmptyLabel.gameObject.SetActive(m_ApplicatitonList.Count <= 1);
            // When the handled entry is the last in the list, it is removed and its row hidden
            // without shifting other rows.
            if (dataIndex == m_ApplicatitonList.Count - 1)
            {
                m_ApplicatitonList.RemoveAt(dataIndex);
                item.gameObject.SetActive(false);
                return;
            }

            UI_Guild_ApplicationItem lastItem = null;
            Vector3 lastPos = Vector3.zero;
            // The last visible row, but not the last entry: the row is refilled with the next
            // entry and placed under the row above it.
            if (itemIndex == GetAvailableItemCount() - 1)
            {
                item.Open(m_ApplicatitonList[dataIndex + 1], true, OnClickItem,OnShowUnitDetail,OnShowUnitDetailComplete);
                PostPlaceItem(item, m_PreLoadItem[itemIndex - 1]);
                m_ApplicatitonList.RemoveAt(dataIndex);
                return;
            }

            var preItem = itemIndex <= 0? null : m_PreLoadItem[itemIndex - 1];

            // Rows below the handled one move up under their predecessor; removing row 2 of 5
            // places row 3 under row 1, then row 4 under row 3.
            for (int i = itemIndex + 1; i < GetAvailableItemCount(); i ++)
            {
                lastItem = m_PreLoadItem[i];
                PostPlaceItem(lastItem, preItem);
                dataIndex ++;
                preItem = lastItem;
            }

            m_PreLoadItem.RemoveAt(itemIndex);
            m_ApplicatitonList.Remove(item.m_ApplicationModel);
            dataIndex --;
            
            // The freed row is moved to just after the last visible row, then refilled with the
            // next unseen entry or hidden if none is left.
            m_PreLoadItem.Insert(GetAvailableItemCount(), item);

            // dataIndex now points at the entry shown by the last shifted row, so dataIndex+1 is
            // the first entry not on screen.
            if (dataIndex < m_ApplicatitonList.Count - 1)
            {
                item.Open(m_ApplicatitonList[dataIndex + 1], true, OnClickItem,OnShowUnitDetail,OnShowUnitDetailComplete);
                PostPlaceItem(item, m_PreLoadItem[m_PreLoadItem.IndexOf(item) - 1]);
                item.gameObject.SetActive(true);
            }
            else
            {
                item.gameObject.SetActive(false);
            }
          
            m_HomePageParent.SetApplicationBadgeNum(m_ApplicatitonList.Count);
        };
        iTween.MoveTo(item.gameObject, iTween.Hash("x", -800f, "time", 0.3f , "islocal", true, "oncomplete", tweenComplete));
    }

    /// <summary>
    /// Counts active rows from the start of m_PreLoadItem up to the first inactive one, so hidden
    /// rows must sit at the end.
    /// </summary>
    private int GetAvailableItemCount()
    {
        var index = 0;
        for (; index < m_PreLoadItem.Count; index ++)
        {
            if (!m_PreLoadItem[index].gameObject.active) break;
        }

        return index;
    }

    private void OnShowUnitDetail()
    {
        // Hides the parent's system GUI while a unit detail shows; only rows filled by
        // SetUpApplicationList and OnApplyComplete get this callback, not rows refilled while
        // scrolling.
        m_HomePageParent.m_SystemGUIParent.SetActive(false);
    }

    private void OnShowUnitDetailComplete()
    {
        m_HomePageParent.m_SystemGUIParent.SetActive(true);
    }
}
