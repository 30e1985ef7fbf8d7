/*
 * A sweep confirmation placed inside a UI_Dialog. Awake fills the fixed hint labels. Open stores
 * the ticket count, time and crystal cost, fills the variable labels, shows either the ticket
 * panel or the crystal panel, and hides the parent dialog's own Yes and No buttons. OnYes and OnNo
 * destroy this content and close the parent with the matching result, so Open must run first to
 * set parentDialog.
 */
using UnityEngine;



public class UI_SweepDialog : FeatureBase
{
    public const string UI_PATH = "/UI_SweepDialog";

    [SerializeField]
    private UILabel m_Label1;
    [SerializeField]
    private UILabel m_Label2;
    [SerializeField]
    private UILabel m_Label3;
    [SerializeField]
    private UILabel m_Label4;
    [SerializeField]
    private UILabel m_Label5;
    [SerializeField]
    private UILabel m_CostCrystal;
    [SerializeField]
    private GameObject m_SweepPanel;
    [SerializeField]
    private GameObject m_CrystalPanel;
    [SerializeField]
    private UISprite m_BgSprite;

    private int ticketOwn;
    private int ticketNeed;
    private int ticketTime;
    private int crystal;

    private UI_Dialog parentDialog;



    public void Awake()
    {
        string Msg1 = Singleton<MessageManager>.I.GetMessage(Message.Common_msg.HINT_START_SWEEP1);
        string Msg2 = Singleton<MessageManager>.I.GetMessage(Message.Common_msg.HINT_START_SWEEP2);
        string Msg4 = Singleton<MessageManager>.I.GetMessage(Message.Common_msg.HINT_START_SWEEP4);
        m_Label1.text = Msg1;
        m_Label2.text = Msg2;
        m_Label4.text = Msg4;
    }

    public void Open(int _ticketOwn, int _ticketNeed, int _ticketTime, int _crystal, UI_Dialog _parent)
    {
        ticketOwn = _ticketOwn;
        ticketNeed = _ticketNeed;
        ticketTime = _ticketTime;
        crystal = _crystal;
        parentDialog = _parent;

        // ticketTime is in seconds. A value of 125 gives 2 and 5, which selects the
        // minutes-and-seconds message; 120 gives 2 and 0, which selects the minutes-only message.
        int minute = ticketTime / 60;
        int second = ticketTime % 60;
        string Msg3 = string.Format(Singleton<MessageManager>.I.GetMessage(Message.Common_msg.HINT_START_SWEEP3),ticketOwn);
        string Msg5 = string.Empty;

        if (second != 0)
        {
            Msg5 = string.Format(Singleton<MessageManager>.I.GetMessage(Message.Common_msg.HINT_START_SWEEP6), minute, second);
        }
        else
        {
            Msg5 = string.Format(Singleton<MessageManager>.I.GetMessage(Message.Common_msg.HINT_START_SWEEP5), minute);
        }

        m_Label3.text = Msg3;
        m_Label5.text = Msg5;

        // A zero time hides the time label entirely, even though the minutes-only text was set
        // above.
        if (ticketTime == 0)
        {
            m_Label5.gameObject.SetActive(false);
        }

        

        m_CostCrystal.text = crystal.ToString();

        // With no tickets owned, the crystal panel shows and the background is 610 high; otherwise
        // the ticket panel shows at 631.
        if (ticketOwn == 0)
        {
            m_SweepPanel.SetActive(false);
            m_CrystalPanel.SetActive(true);
            m_BgSprite.height = 610;
        }
        else
        {
            m_SweepPanel.SetActive(true);
            m_CrystalPanel.SetActive(false);
            m_BgSprite.height = 631;
        }

        // Paths are relative to the parent dialog, and a button that is not found is simply left
        // alone.
        Transform tempTr = parentDialog.gameObject.transform.Find("Anchor/Button Yes");

        if (tempTr != null)
        {
            tempTr.gameObject.SetActive(false);
        }

        tempTr = parentDialog.gameObject.transform.Find("Anchor/Button No");

        if (tempTr != null)
        {
            tempTr.gameObject.SetActive(false);
        }


    }

    void CloseDialog()
    {
        // Hiding and detaching take effect at once, while Destroy is deferred to frame end.
        this.gameObject.SetActive(false);

        this.transform.parent = null;
        Destroy(gameObject);

    }

    public void OnYes(GameObject o)
    {
        // The content is removed before the parent closes, for both Yes and No.
        CloseDialog();
        parentDialog.Close(Dialog.Result.Yes);
    }

    public void OnNo(GameObject o)
    {
        CloseDialog();
        parentDialog.Close(Dialog.Result.No);
    }

}
