/*
 * Backs the quest-failed dialog content, which offers shortcuts to card gacha, weapon enhancement,
 * character enhancement and town. Awake fills the four labels with messages. For each feature the
 * tutorial state reports as not enabled, Awake gives the button a disabled sprite, turns off its
 * collider and clears the matching flag. Each shortcut handler checks its flag, sets an auto-open
 * flag in the global environment and closes the current common dialog with Yes. OnClose closes the
 * same dialog with No.
 */
using UnityEngine;

public class UI_MissionLostMessage : FeatureBase
{
    //==========================================================================================
    //【内部変数定義】.
    [SerializeField]
    private UILabel m_Label1 = null;
    [SerializeField]
    private UILabel m_Label2 = null;
    [SerializeField]
    private UILabel m_Label3 = null;
    [SerializeField]
    private UILabel m_Label4 = null;
    [SerializeField]
    private UIButton m_Button1 = null;
    [SerializeField]
    private UIButton m_Button2 = null;
    [SerializeField]
    private UIButton m_Button3 = null;
    [SerializeField]
    private UIButton m_Button4 = null;
    [SerializeField]
    private GameObject m_Icon1 = null;
    [SerializeField]
    private GameObject m_IconText1 = null;
    [SerializeField]
    private GameObject m_Icon2 = null;
    [SerializeField]
    private GameObject m_Icon2_disable = null;
    [SerializeField]
    private GameObject m_IconText2 = null;
    [SerializeField]
    private GameObject m_Icon3 = null;
    [SerializeField]
    private GameObject m_IconText3 = null;
    [SerializeField]
    private GameObject m_Icon4 = null;
    [SerializeField]
    private GameObject m_IconText4 = null;

    /// <summary>
    /// All four start enabled, and Awake clears them for locked features. A handler returns early
    /// on false, so a click that still reaches it sets no flag and keeps the dialog open.
    /// </summary>
    private bool enableGachaCard = true;
    private bool enableGWeapon = true;
    private bool enableCharacter = true;
    private bool enableTown = true;

    //==========================================================================================
    //【内部関数定義】.
    // 閉じる.
    public void OnClose(GameObject buttonObj)
    {
        // Acts on the common UI's current dialog rather than on this object, so the No result
        // reaches whoever opened that dialog.
        UI_Dialog dialog = Singleton<UIManager>.I.CommonUI.CurrentDialog;
        dialog.Close(Dialog.Result.No);
    }

    // カードガチャへ.
    public void OnGachaCard(GameObject buttonObj)
    {
        if (!enableGachaCard) return;
        Singleton<GlobalDataManager>.I.m_Environment.autoOpenCardGacha = true;
        UI_Dialog dialog = Singleton<UIManager>.I.CommonUI.CurrentDialog;
        dialog.Close(Dialog.Result.Yes);
    }

    // 武器強化へ.
    public void OnWeapon(GameObject buttonObj)
    {
        if (!enableGWeapon) return;
        Singleton<GlobalDataManager>.I.m_Environment.autoOpenWeapon = true;
        UI_Dialog dialog = Singleton<UIManager>.I.CommonUI.CurrentDialog;
        dialog.Close(Dialog.Result.Yes);
    }

    // キャラ強化へ.
    public void OnCharacter(GameObject buttonObj)
    {
        if (!enableCharacter ) return;
        Singleton<GlobalDataManager>.I.m_Environment.autoOpenInn = true;
        UI_Dialog dialog = Singleton<UIManager>.I.CommonUI.CurrentDialog;
        dialog.Close(Dialog.Result.Yes);
    }

    // 施設へ.
    public void OnTown(GameObject buttonObj)
    {
        if (!enableTown) return;
        Singleton<GlobalDataManager>.I.m_Environment.autoOpenTown = true;
        UI_Dialog dialog = Singleton<UIManager>.I.CommonUI.CurrentDialog;
        dialog.Close(Dialog.Result.Yes);
    }

    public void Awake()
    {
        string text1 = Singleton<MessageManager>.I.GetMessage(Message.Common_msg.QUEST_FAILED_MESSAGE1);
        string text2 = Singleton<MessageManager>.I.GetMessage(Message.Common_msg.QUEST_FAILED_MESSAGE2);
        string text3 = Singleton<MessageManager>.I.GetMessage(Message.Common_msg.QUEST_FAILED_MESSAGE3);
        string text4 = Singleton<MessageManager>.I.GetMessage(Message.Common_msg.QUEST_FAILED_MESSAGE4);
        m_Label1.text = text1;
        m_Label2.text = text2;
        m_Label3.text = text3;
        m_Label4.text = text4;

        // Each lock disables both the look of its button (the sprite) and its hit area (the
        // BoxCollider).
        if (!Singleton<GlobalDataManager>.I.m_Tutorial.IsEnableGachaChara())
        {
            m_Button1.GetComponent<UISprite>().spriteName = "btn_common2_disable";
            m_Button1.GetComponent<BoxCollider>().enabled = false;
            enableGachaCard = false;
        }

        if (!Singleton<GlobalDataManager>.I.m_Tutorial.IsEnableInnWeaponEnhance())
        {
            m_Button2.GetComponent<UISprite>().spriteName = "btn_common2_disable";
            m_Button2.GetComponent<BoxCollider>().enabled = false;
            enableGWeapon = false;
        }

        if (!Singleton<GlobalDataManager>.I.m_Tutorial.IsEnableInn())
        {
            m_Button3.GetComponent<UISprite>().spriteName = "btn_common2_disable";
            m_Button3.GetComponent<BoxCollider>().enabled = false;
            enableCharacter = false;
        }

        if (!Singleton<GlobalDataManager>.I.m_Tutorial.IsEnableTown())
        {
            m_Button4.GetComponent<UISprite>().spriteName = "btn_common2_disable";
            m_Button4.GetComponent<BoxCollider>().enabled = false;
            enableTown = false;
        }
    }
}
