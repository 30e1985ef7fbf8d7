/*
 * Fills a unit's description panel from a UnitModel.Param: the masked name and nickname, the
 * description text, a voice-actor line, and either an affection line or a special-text line. Setup
 * does all the work, and the card's excludeFlag decides which of the last two labels is shown.
 */
using UnityEngine;
using Message;

public class UI_UnitDetailDescriptionWindow : MonoBehaviour {

	[SerializeField] private UILabel m_LabelNameDescription;	// キャラクター名
	[SerializeField] private UILabel m_LabelNickNameDescription;// ニックネーム
	[SerializeField] private UILabel m_LabelDescription;		// キャラクター説明
	[SerializeField] private UILabel m_SpecialText;			// 特別枠専用テキスト
    [SerializeField] private UILabel m_LabelLove;				// 好感度
    [SerializeField] private UILabel m_LabelCV;				// CV
    /// <summary>
    /// 初期化
    /// </summary>
    public void InitParam()
    {
    }

    /// <summary>
    /// 情報セットアップ
    /// </summary>
    public void Setup( UnitModel.Param unit )
    {
		// セット
		m_LabelNameDescription.text		= UserInfoModel.GetMaskedName(unit.Name);
		m_LabelNickNameDescription.text = UserInfoModel.GetMaskedName(unit.Card.nickName);
        m_LabelDescription.text		    = unit.Card.desc;
        m_LabelCV.text = Singleton<MessageManager>.I.GetMessage( Message.Common_msg.CMN_CV ) + ":" + unit.Card.cvName;

        // When excludeFlag is 0, the affection label is shown as "<localized love>:<value>" and
        // the special label is hidden. Any other value hides the affection label and shows the
        // special label, so exactly one of the two is active after Setup.
        if (unit.Card.excludeFlag == 0)
        {
            m_SpecialText.gameObject.SetActive(false);
            m_LabelLove.gameObject.SetActive(true);

            m_LabelLove.text = Singleton<MessageManager>.I.GetMessage( Message.Common_msg.CMN_LOVE ) + ":" + unit.Card.love;
        }
        else
        {
            m_LabelLove.gameObject.SetActive(false);
            m_SpecialText.gameObject.SetActive(true);

            // Only card ids 10100000 and 20600000 have their own special message. Any other
            // excluded card gets an empty special label.
            switch (unit.Card.cId)
            {
                case 10100000:
                    m_SpecialText.text = Singleton<MessageManager>.I.GetMessage(Message.Common_msg.CARD_DETAIL_HERO_TEXT);
                    break;

                case 20600000:
                    m_SpecialText.text = Singleton<MessageManager>.I.GetMessage(Message.Common_msg.CARD_DETAIL_HEROINE_TEXT);
                    break;

                default:
                    m_SpecialText.text = string.Empty;
                    break;
            }
        }
	}
	
	// Use this for initialization
	void Start ()
    {
	
	}
	
	// Update is called once per frame
	void Update () {
	    	
	}
}
