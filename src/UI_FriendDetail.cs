/*
 * Shows a friend-detail dialog. Open fills the labels from a FriendInfo, builds a unit icon under
 * m_UnitIconParent and sets which follow buttons are visible. It then scales the dialog in from
 * zero over 0.5 seconds, and Close scales it back to zero. Button presses reach OnButton by
 * GameObject name and pass on to the public m_OnButton* actions, which the owner assigns.
 * UpdateView reads the FriendInfo stored by Open, so Open must run first.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class UI_FriendDetail : MonoBehaviour
{
    [SerializeField]
    private UILabel m_LabelName;
    [SerializeField]
    private UILabel m_LabelRank;
    [SerializeField]
    private UILabel m_LabelComment;
    [SerializeField]
    private UILabel m_LevelDate;
    [SerializeField]
    private UILabel m_LabelHP;
    [SerializeField]
    private UILabel m_LabelSP;
    [SerializeField]
    private UILabel m_LabelAtk;
    [SerializeField]
    private UILabel m_LabelDef;
    [SerializeField]
    private UILabel m_LabelHit;
    [SerializeField]
    private UILabel m_LabelAgi;
    [SerializeField]
    private UILabel m_LabelDateTitle;
    [SerializeField]
    private UILabel m_LabelDate;

    [SerializeField]
    private GameObject m_UnitIconParent;
    [SerializeField]
    private GameObject m_DialogObj;

    [SerializeField]
    public UIButton m_FollowButton;
    [SerializeField]
    public UIButton m_UnFollowButton;
    [SerializeField]
    public UIButton m_DeleteFollowButton;
    [SerializeField]
    public UIButton m_CloseButton;

    /// <summary>
    /// Set by Open and read by UpdateView. If UpdateView is called before Open, following is read
    /// through null and throws.
    /// </summary>
    FriendInfo m_FriendInfo = null;
    /// <summary>
    /// Row component of the icon built in Open and exposed through Icon; each Open call
    /// instantiates a new icon.
    /// </summary>
    UI_UnitListItem m_UnitListItem = null;

    /// <summary>
    /// Assigned by the owner. Each receives this dialog and is invoked from OnButton only when
    /// non-null.
    /// </summary>
    public Action<UI_FriendDetail> m_OnButtonClose = null;
    public Action<UI_FriendDetail> m_OnButtonFollow = null;
    public Action<UI_FriendDetail> m_OnButtonUnFollow = null;
    public Action<UI_FriendDetail> m_OnButtonDeleteFollow = null;

    public UI_UnitListItem Icon { get { return this.m_UnitListItem; } }

    public void Open(FriendInfo friendInfo, Action onComplete = null)
    {
        this.m_FriendInfo = friendInfo;
        m_LabelName.text = friendInfo.userInfo.GetMaskedName();
        // The rank label shows the user's level from userStatus.
        m_LabelRank.text = friendInfo.userStatus.level.ToString();
        m_LabelComment.text = friendInfo.userInfo.comment;

        m_LabelDateTitle.text = Singleton<MessageManager>.I.GetMessage(Message.Common_msg.CMN_LAST_LOGIN);
        m_LabelDate.text = friendInfo.userInfo.lastLogin;

        // Clones the unit-list-item prefab from Resources. It is reparented, then reset to unit
        // scale and zero local position, so it sits at the parent's origin whatever transform it
        // came with.
        var root = GameObject.Instantiate(Resources.Load("Resources_CN/UI/Prefabs/UI_UnitListItem_Valet")) as GameObject;
        root.transform.parent = m_UnitIconParent.transform;
        root.transform.localScale = Vector3.one;
        root.transform.localPosition = Vector3.zero;
        this.m_UnitListItem = root.GetComponent<UI_UnitListItem>();
        // Tapping the icon afterwards routes to OnShowUnitDetail through m_OnClick.
        this.m_UnitListItem.Open(this.m_FriendInfo.Unit, UI_UnitListItem.ParamShowType.None, false, false);
        this.m_UnitListItem.m_OnClick = OnShowUnitDetail;

        this.UpdateView();

        // ScaleFrom animates from zero back to the dialog's current local scale. The wrapper
        // lambda lets onComplete be null without a check at the tween's end.
        iTween.ScaleFrom(m_DialogObj
            , iTween.Hash(
                  "scale", Vector3.zero
                , "isLocal", true
                , "time", 0.5f
                , "delay", 0.0f
                , "oncomplete", new Action(()=> { if (onComplete != null) { onComplete(); } })
                )
            );
    }

    public void Close(Action onComplete = null)
    {
        // Only shrinks the dialog to zero scale; the GameObject stays active and the icon is kept.
        iTween.ScaleTo(m_DialogObj
            , iTween.Hash(
                  "scale", Vector3.zero
                , "isLocal", true
                , "time", 0.5f
                , "delay", 0.0f
                , "oncomplete", new Action(()=> { if (onComplete != null) { onComplete(); } })
                )
            );
    }

    //----------------------------------------.
    // Show Unit Detail Dialog.
    //----------------------------------------.
    public void OnShowUnitDetail(UI_UnitListItem item)
    {
        // Opens the unit detail for the unit held by the tapped row, passing null as the second
        // argument.
        Singleton<OutGameManager>.I.Menu.OpenUnitDetail(item.m_Unit, null);
    }

    /// <summary>
    /// Button visibility follows two flags. If following, only Unfollow shows. If not following but
    /// a follower, Follow and DeleteFollow show. If neither, only Follow shows and is moved to
    /// world x 0.
    /// </summary>
    public void UpdateView()
    {
        if(m_FriendInfo.following == true)
        {
            m_FollowButton.gameObject.SetActive(false);
            m_UnFollowButton.gameObject.SetActive(true);
            m_DeleteFollowButton.gameObject.SetActive(false);
        }
        else
        {
            m_FollowButton.gameObject.SetActive(true);
            m_UnFollowButton.gameObject.SetActive(false);
            if(m_FriendInfo.follower == true)
            {
                m_DeleteFollowButton.gameObject.SetActive(true);
            }
            else
            {
                m_DeleteFollowButton.gameObject.SetActive(false);
                // Centres the lone Follow button horizontally in world space while keeping its y
                // and z.
                m_FollowButton.transform.position = new Vector3(
                    0.0f,
                    m_FollowButton.transform.position.y,
                    m_FollowButton.transform.position.z
                );
            }
        }
    }

    //=========================================================================
    // Callback
    //=========================================================================
    static Dictionary<string, int> drs;
    /// <summary>
    /// Dispatches a press by the exact name of the pressed GameObject. Names not in the table are
    /// ignored, and so is a null name.
    /// </summary>
    private void OnButton(GameObject buttonObj)
    {
        string name = buttonObj.name;
        if (name == null) return;
        // The lookup table is static, built lazily on the first press and shared by every
        // instance. Renaming a button object in the scene makes its press fall through silently.
        if (drs==null) drs = new Dictionary<string, int>(4){{"Follow Button", 0},{"UnFollow Button", 1},{"DeleteFollow Button", 2},{"Close Button", 3}};
        int v; if (drs.TryGetValue(name, out v)) switch (v)
        {
            case 0: {if(this.m_OnButtonFollow != null) this.m_OnButtonFollow(this);} break;
            case 1: {if(this.m_OnButtonUnFollow != null) this.m_OnButtonUnFollow(this);} break;
            case 2: {if(this.m_OnButtonDeleteFollow != null) this.m_OnButtonDeleteFollow(this);} break;
            case 3: {if(this.m_OnButtonClose != null) this.m_OnButtonClose(this);} break;
        }
    }
}
