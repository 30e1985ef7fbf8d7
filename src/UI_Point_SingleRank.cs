/*
 * Builds the vertical list of per-type ranking panels and keeps at most one expanded at a time.
 * Open is a coroutine: it waits for RequestAvailableList to fetch the ranking types from the
 * server, creates one UI_Point_SingleRankItem per type, then waits until each item reports it has
 * finished opening. Each item is parented to the one before it, so moving an item with iTween also
 * moves every item after it. The expand and fold callbacks use this to slide the rest of the list
 * out of place and back. Update hides the panels while the unit detail menu is open.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Refer;
using UnityEngine;

public class UI_Point_SingleRank : MonoBehaviour
{
    /// <summary>
    /// Local y offset of each item from its parent, which is the previous item.
    /// </summary>
    private const float ITEM_DISTANCE = -120.0f;

    [SerializeField]
    private UIScrollView m_OutterScroll;

    [SerializeField]
    private UIGrid m_ItemGrid;

    private int m_RankNum;

    private List<UI_Point_SingleRankItem> m_RankLists = new List<UI_Point_SingleRankItem>();

    private UI_Point_SingleRankItem m_CurExpandItem;

    /// <summary>
    /// True while the panels are hidden for the unit detail menu, so Update toggles them only once
    /// per transition.
    /// </summary>
    private bool m_IsClosedWhenShowUnitDetail;

    // Open rankList
    private AvailablePointList.Param m_AvailableList = new AvailablePointList.Param();
    public IEnumerator Open()
    {

        yield return StartCoroutine(RequestAvailableList());

        int count = 0;

        GameObject lastItem = null;
        for (int i = 0; i < m_RankNum; i++)
        {
            // Entries equal to 1 are skipped, and the others are cast to RankListType.
            if (m_AvailableList.available[i] == 1)
            {
                continue;
            }  
            // The first item goes under the grid at zero; each later one becomes a child of the
            // previous item, offset ITEM_DISTANCE below it.
            GameObject item =
                CNFeatureManager.I.InstantiateWithParent("Resources_CN/UI/Prefabs/Point/UI_Point_SingleRankItem",
                lastItem == null ? m_ItemGrid.transform : lastItem.transform);
            item.transform.localPosition = (lastItem == null) ? Vector3.zero : new Vector3(0, ITEM_DISTANCE, 0);

            UIDragScrollView dragScrollView = item.GetComponent<UIDragScrollView>();
            if (dragScrollView == null)
            {
                dragScrollView = item.AddComponent<UIDragScrollView>();
            }
            dragScrollView.scrollView = m_OutterScroll;

            UI_Point_SingleRankItem singleItem = item.GetComponent<UI_Point_SingleRankItem>();
            singleItem.m_OnExpand = OnRankListExpand;
            singleItem.m_OnFold = OnRankListFold;
            singleItem.InnerScrollDragView.scrollView = m_OutterScroll;
            m_RankLists.Add(singleItem);

            lastItem = item;

            // count rises for each item and falls in that item's completion callback, and the loop
            // below holds Open until it returns to zero.
            ++count;
            singleItem.Open((RankListType)m_AvailableList.available[i], OnRankListExpand, OnRankListFold,
                delegate
                {
                    --count;
                });
        }

        while (count > 0)
        {
            yield return new WaitForEndOfFrame();
        }
    }

    /// <summary>
    /// Cleared when an expand folds the previous item, so that fold skips the scroll reset; the
    /// fold path then sets it back to true.
    /// </summary>
    private bool m_ShouldReposWhenFold = true;

    private void OnRankListExpand(UI_Point_SingleRankItem item)
    {
        if (m_CurExpandItem != null)
        {
            m_ShouldReposWhenFold = false;
            m_CurExpandItem.FoldRankList();
            m_CurExpandItem = null;
        }

        int index = m_RankLists.IndexOf(item);
        UI_Point_SingleRankItem nextItem = ((index + 1) >= m_RankLists.Count) ? null : m_RankLists[index + 1];
        if (nextItem != null)
        {
            // Pushes the following item, and with it the rest of the chain, to local y -750 below
            // the expanded one over 0.3 s.
            iTween.MoveTo(nextItem.gameObject, iTween.Hash("y",-750.0f, "islocal", true, "time", 0.3f));
        }
        m_CurExpandItem = item;
        AdjustPosToExpand(index);
    }

    private void AdjustPosToExpand(int index)
    {
        // The first two items need no scroll adjustment.
        if (index < 2)
        {
            return;
        }

        m_OutterScroll.ResetPosition();
        Vector3 aimPos = m_OutterScroll.transform.localPosition;
        {
            // Worked values: index 2 gives 80 + 120 + 160 = 360, and index 3 gives 80 + 240 + 80 =
            // 400.
            aimPos.y = 80.0f - (index - 1) * ITEM_DISTANCE + (4 - index) * 80.0f;
        }
        m_OutterScroll.MoveRelative(new Vector3(0, aimPos.y, 0));
    }

    private void OnRankListFold(UI_Point_SingleRankItem item)
    {
        if (item == m_CurExpandItem)
        {
            m_CurExpandItem = null;
        }
        int index = m_RankLists.IndexOf(item);
        // index is pre-incremented, so it now points at the following item.
        UI_Point_SingleRankItem nextItem = ((++index) >= m_RankLists.Count) ? null : m_RankLists[index];

        // Runs after the tween: it snaps the next item to its exact resting offset, then either
        // resets the scroll or re-arms the flag.
        Action callBack = () =>
            {
                if (nextItem != null)
                {
                    nextItem.transform.localPosition = new Vector3(0, ITEM_DISTANCE, 0);
                }
                if (m_ShouldReposWhenFold)
                {
                    m_OutterScroll.ResetPosition();
                }
                else
                {
                    m_ShouldReposWhenFold = true;
                }
            };
        // With a following item, the move back is tweened and the scroll work waits for the tween.
        // For the last item it happens at once.
        if (nextItem != null)
        {
            iTween.MoveTo(nextItem.gameObject, iTween.Hash("y", ITEM_DISTANCE, "islocal", true, "delay", 0.05f, "oncomplete", callBack, "time", 0.4f));
        }
        else if (m_ShouldReposWhenFold)
        {
            m_OutterScroll.ResetPosition();
        }
        else
        {
            m_ShouldReposWhenFold = true;
        }
    }

    // get rankList num
    private IEnumerator RequestAvailableList()
    {
        bool isExce = true;
        // Held on while the request is pending and cleared in the callback on both success and
        // error.
        Singleton<UIManager>.I.CommonUI.FrontalCollider = true;
        Singleton<NetworkManager>.I.Request<AvailablePointList>("ajax/ranking/availablelist", delegate (AvailablePointList ret)
        {
            Singleton<UIManager>.I.CommonUI.FrontalCollider = false;
            isExce = false;
            switch (ret.Error)
            {
                case App.Network.Error.OK:
                    {
                        m_AvailableList = ret.result;
                        m_RankNum = 0;

                        if (m_AvailableList != null)
                        {
                            m_RankNum = m_AvailableList.available.Count;
                        }
                    }
                    break;
                // On error only a dialog is shown, and m_RankNum keeps its prior value. That value
                // starts at 0, in which case Open builds no items.
                default:
                    Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.OK, (App.Network.Error)ret.error, null);
                    break;
            }
        });

        // Polls once per frame until the callback clears isExce.
        while (isExce)
        {
            yield return new WaitForEndOfFrame();
        }
    }

    private void Update()
    {
        if(Singleton<OutGameManager>.I.Menu.IsUnitDetailOpen){
            if (!m_IsClosedWhenShowUnitDetail)
            {
                for (int i = 0; i < m_RankLists.Count; i++)
                {
                    m_RankLists[i].gameObject.SetActive(false);
                }
                m_IsClosedWhenShowUnitDetail = true;
            }
        }else if(m_IsClosedWhenShowUnitDetail)
        {
            for (int i = 0; i < m_RankLists.Count; i++)
            {
                m_RankLists[i].gameObject.SetActive(true);
            }
            m_IsClosedWhenShowUnitDetail = false;
        }
    }
}
