/*
 * Shows one row of a point ranking: a player's name, weapon element, power, leading card with its
 * stars and face icon, VIP logo, score and rank. Open takes a prepared ranking model, while the
 * player overload builds one from the local player's global data and switches on the extended rank
 * display with hints. Open hides the optional widgets, then SetupUserInfo and SetupPointInfo turn
 * on only the ones that apply. Clicking the face background opens the unit detail for the row's
 * unit.
 */
using Refer;
using System;
using System.Collections.Generic;
using UnityEngine;

public class UI_Point_Item : MonoBehaviour
{
    [SerializeField]
    private UI_FaceIcon m_FaceIcon;
    [SerializeField]
    private CardStar m_Stars;
    [SerializeField]
    private UISprite m_SpriteElm;
    [SerializeField]
    private GameObject m_MajorCharacterStar;
    [SerializeField]
    private UI_VipLogo m_VipLogo;
    [SerializeField]
    private UILabel m_LabelName;
    [SerializeField]
    private UISprite m_SpriteRankType;
    [SerializeField]
    private UILabel m_LabelRankNum;
    [SerializeField]
    private UI_Rank m_UIRank;
    [SerializeField]
    private UIDragScrollView m_DragView;

    [SerializeField]
    private UILabel m_NoRankHint;
    [SerializeField]
    private UILabel m_RankErrorHint;

    [SerializeField]
    private UILabel m_PowValue;

    [SerializeField]
    private GameObject m_Outter;

    /// <summary>
    /// Row model set by Open; OnShowCardDetail reads it to find the unit to show.
    /// </summary>
    public PointRankItemModel m_PointData;

    private RankListType m_PointRankType;

    /// <summary>
    /// Set only by the player overload and never cleared here, so later Opens on the same instance
    /// keep the extended display.
    /// </summary>
    private bool m_ShowExtMyPointInfo;

    public UIScrollView ScrollView
    {
        get
        {
            return m_DragView.scrollView;
        }
        set
        {
            m_DragView.scrollView = value;
        }
    }

    public void Open(PointRankItemModel data, RankListType type)
    {
        m_PointRankType = type;
        m_PointData = data;

        // Widgets are reset to hidden on each Open so a reused row does not keep state from a
        // previous entry. The Setup calls below re-enable whatever applies.
        m_Stars.gameObject.SetActive(false);
        m_MajorCharacterStar.SetActive(false);
        m_FaceIcon.gameObject.SetActive(false);
        m_UIRank.gameObject.SetActive(false);
        m_NoRankHint.gameObject.SetActive(false);
        m_RankErrorHint.gameObject.SetActive(false);

        SetupUserInfo();
        SetupPointInfo();
    }

    public void Open(PlayerModel.Param player, RankListType type)
    {
        // The model is filled from the global player, not from the player argument.
        PointRankItemModel data = new PointRankItemModel();
        data.user.userInfo = Singleton<GlobalDataManager>.I.m_Player.info;
        data.user.userStatus = Singleton<GlobalDataManager>.I.m_Player.status;
        data.user.equipment = Singleton<GlobalDataManager>.I.m_Player.CurrentDeck.HandLeaderUnit;
        data.user.card = data.user.equipment.Card;
        data.user.weapon = data.user.equipment.Weapon;
        // Without an entry for this ranking type, pointInfo keeps whatever the new model holds.
        if (Singleton<GlobalDataManager>.I.m_Player.userPointInfos.pointInfos.ContainsKey(type))
        {
            data.pointInfo = Singleton<GlobalDataManager>.I.m_Player.userPointInfos.pointInfos[type];
        }
        m_ShowExtMyPointInfo = true;
        Open(data, type);
    }

    private void SetupUserInfo()
    {
        m_LabelName.text = m_PointData.user.userInfo.name;
        m_SpriteElm.spriteName = m_PointData.user.Unit.Weapon.GetSpriteElmName();
        m_PowValue.text = m_PointData.user.Unit.PowerNum.ToString();

        CardModel.Param card = m_PointData.user.Unit.Card;
        // A missing card ends setup here, leaving stars and face icon hidden and the VIP logo
        // unchanged.
        if (card == null)
        {
            return;
        }
        // Lead characters show a single special star sprite, and other cards show rarity stars.
        if (card != null && card.isMajorCharacter())
        {
            m_MajorCharacterStar.SetActive(true);
            UISprite mcSprite = m_MajorCharacterStar.GetComponent<UISprite>();
            if (mcSprite != null)
            {
                mcSprite.spriteName = card.MajorStarName;
            }
        }
        else
        {
            m_Stars.gameObject.SetActive(true);
            m_Stars.setStar(CNFeatureManager.I.GetRarityStarSpriteName(card.rarity, false), card.rarity);
        }

        SetupFaceIcon(card);
        setVipLogo(m_PointData.user.userStatus.vipLevel);
    }

    private void SetupFaceIcon(CardModel.Param card)
    {
        m_FaceIcon.gameObject.SetActive(true);
        List<string> imgPaths = new List<string>();
        imgPaths.Add(CardModel.Param.GetImagePath(CardModel.Param.ImageKind.Icon, card.cId));
        imgPaths.Add(CardModel.Param.GetIconMaskPath(card.cId));
        // Icon and mask textures load asynchronously, and the callback looks results up by the
        // same two paths. The icon therefore appears some time after the background, evolution and
        // rarity below are set.
        Singleton<NetworkManager>.I.RequestAssets(imgPaths, delegate (AssetsModel assets)
        {
            m_FaceIcon.Setup((Texture2D)assets.results[imgPaths[0]].asset, (Texture2D)assets.results[imgPaths[1]].asset, -1);
        });
        m_FaceIcon.SetBG(card.WeaponType);
        m_FaceIcon.SetEvol((int)card.evolveStep);
        m_FaceIcon.SetRare(card.rar);
    }

    private void SetupPointInfo()
    {
        m_SpriteRankType.spriteName = UI_Point.GetRankTypeSprite(m_PointRankType);
        m_SpriteRankType.MakePixelPerfect();

        // For TIME_COST, pointNum is milliseconds shown as mm'ss"cc: 83456 ms gives 1 minute, 23
        // seconds and 456 / 10 = 45 hundredths, so 01'23"45.
        if (m_PointRankType == RankListType.TIME_COST)
        {
            TimeSpan timeSpan = new TimeSpan(0, 0, 0, 0, m_PointData.pointInfo.pointNum);
            m_LabelRankNum.text = timeSpan.Minutes.ToString("00") + "'"
                                         + timeSpan.Seconds.ToString("00") + "\""
                                         + Mathf.FloorToInt(timeSpan.Milliseconds / 10).ToString("00");
        }
        else
        {
            m_LabelRankNum.text = m_PointData.pointInfo.pointNum.ToString();
        }

        // The extended display has three cases: not taking part, a negative rank shown as an error
        // hint, and a real rank with a lead detail. Other rows always show the plain rank.
        if (m_ShowExtMyPointInfo)
        {
            if (m_PointData.pointInfo.HasParticipateInPointAct)
            {
                if (m_PointData.pointInfo.pointRank < 0)
                {
                    m_RankErrorHint.gameObject.SetActive(true);
                    // Returning early leaves the rank widget hidden, as Open set it.
                    return;
                }else
                {
                    m_UIRank.gameObject.SetActive(true);
                    m_UIRank.Open(m_PointData.pointInfo.pointRank, true,
                        string.Format(Singleton<MessageManager>.I.GetMessage(Message.Common_msg.POINT_RANK_DETAIL), m_PointData.pointInfo.pointLead));
                }
            }
            else
            {
                m_NoRankHint.gameObject.SetActive(true);
            }
        }
        else
        {
            m_UIRank.gameObject.SetActive(true);
            m_UIRank.Open(m_PointData.pointInfo.pointRank);
        }
    }

    public void setVipLogo(int vipLv)
    {
        // When no logo is assigned, one is created under this row with fixed depth, scale and
        // position, then reused on later calls.
        if (null == m_VipLogo)
        {
            m_VipLogo = CNFeatureManager.I.AppendUI<UI_VipLogo>("UI_VipLogo", transform);
            m_VipLogo.SetDepth(23);
            m_VipLogo.transform.localScale = new Vector3(0.4f, 0.4f, 1);
            m_VipLogo.transform.localPosition = new Vector3(-324, 30, 0);
        }
        m_VipLogo.Open(vipLv, false, false, "WCAT_UI", false);
    }

    private void OnClick()
    {
    }

    public void EnableOutterLight(bool enable)
    {
        m_Outter.SetActive(enable);
    }

    /// <summary>
    /// Routes button clicks by the clicked object's name; only Face BG does anything.
    /// </summary>
    public void OnButton(GameObject gObj)
    {
        switch (gObj.name)
        {
            case "Face BG":
                OnShowCardDetail();
                break;
            default:
                break;
        }
    }

    private void OnShowCardDetail()
    {
        if (m_PointData != null)
        {
            Singleton<OutGameManager>.I.Menu.OpenUnitDetail(m_PointData.user.Unit, null);
        }
    }
}
