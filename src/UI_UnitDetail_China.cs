/*
 * Extends the unit detail dialog with a grid of follower icons. Each Open destroys the icons from
 * the previous call, then builds new ones from the unit's retinue unless the level gate stops it.
 * HidePageObj and ShowPageObj toggle the icon grid and the virtual return key opposite to each
 * other.
 */
using UnityEngine;
using System;
using System.Collections.Generic;


public class UI_UnitDetail_China : UI_UnitDetail {

    [SerializeField]
    private UIGrid m_FollowerIconsRoot;

    [SerializeField]
    private GameObject m_VirtualReturnKey;
    /// <summary>
    /// Holds the icons created by the last Open, so they can be destroyed on the next one.
    /// </summary>
    private List<UI_UnitListItem> fUnitListItems = new List<UI_UnitListItem>();

    public FriendInfo m_Friend;

    public override void Open(UnitModel.Param unit, Dialog.Type type, Action<UI_UnitDetail, bool> onButton)
    {
        base.Open(unit, type, onButton);
        foreach (UI_UnitListItem unitItem in fUnitListItems)
        {
            unitItem.gameObject.SetActive(false);
            Destroy(unitItem.gameObject);
        }
        fUnitListItems.Clear();

        // When viewing a friend their level is checked, otherwise the local player's; below 20 the
        // method returns with the grid left empty.
        if ((m_Friend == null && Singleton<GlobalDataManager>.I.m_Player.status.level < 20) ||
            (m_Friend != null && m_Friend.userStatus.level < 20))
        {
            return;
        }
        for (int i = 0; i < unit.FollowersInfo.retinues.Count; i++)
        {
            RetinueModel.Param param = unit.FollowersInfo.retinues[i];
            GameObject go = Instantiate(Resources.Load("Resources_CN/UI/Prefabs/UI_UnitListItem_Valet")) as GameObject;
            go.transform.parent = m_FollowerIconsRoot.transform;
            go.transform.localScale = Vector3.one;
            go.transform.localPosition = Vector3.zero;

            UI_UnitListItem_Valet unitItem = go.GetComponent<UI_UnitListItem_Valet>();
            unitItem.SetTouchEnable(false);

            // 跟随状态
            int followType = (int)UI_UnitListItem_Valet.FOLLOWER_TYPE.DEAD;
            // Followed entries get a skill detail; empty slots are NOT; anything else falls back
            // to DEAD.
            if (param.IsFollowered())
            {
                unitItem.EnableShowSkillDetail();
                followType = (int)UI_UnitListItem_Valet.FOLLOWER_TYPE.FOLLOWED;
            }
            else if (param.IsEmpty())
            {
                followType = (int)UI_UnitListItem_Valet.FOLLOWER_TYPE.NOT;
            }
            else
            {
                followType = (int)UI_UnitListItem_Valet.FOLLOWER_TYPE.DEAD;
            }

            // fUnits is read at the same index as retinues, so it must have at least as many
            // entries.
            unitItem.Open(unit.FollowersInfo.fUnits[i], UI_UnitListItem.ParamShowType.None, false, null, followType);
            fUnitListItems.Add(unitItem);
        }
        // The grid is repositioned after all icons are added, because each one was placed at the
        // origin.
        m_FollowerIconsRoot.Reposition();
    }

    protected override void HidePageObj()
    {
        base.HidePageObj();

        m_FollowerIconsRoot.gameObject.SetActive(false);
        // Each item in the list is the valet type created in Open, so this cast holds.
        foreach (UI_UnitListItem_Valet unitItem in fUnitListItems)
        {
            unitItem.m_SkillDetail.gameObject.SetActive(false);
        }

        m_VirtualReturnKey.SetActive(true);
    }

    protected override void ShowPageObj()
    {
        base.ShowPageObj();

        m_FollowerIconsRoot.gameObject.SetActive(true);

        m_VirtualReturnKey.SetActive(false);
    }
}
