/*
 * Drives an in-game chat board with public, portal, official, guild and private channels, on top
 * of a GameCommunication singleton that holds the message lists, rooms and audio state. Open
 * stores the close callback and the starting channel, restores the public-chat cooldown from save
 * data, and ends in ActivateAvailableChannel, which picks a channel GameCommunication allows and
 * hands it to ActiveChannel to restyle tabs, labels and the message list. Each frame, Update polls
 * GameCommunication for audio and send flags, refreshes the input area and cooldown banner, and
 * re-renders the current channel when new messages arrive or the shown list grows past its cap.
 * Text, emotion and voice sends go to the room chosen by getRoom, and Close stops audio, leaves
 * the rooms and invokes the stored callback.
 */
using System;
using System.Collections.Generic;
using Draretro.TcpClientImplementation;
using gotye;
using gotye.Common;
using UnityEngine;
using UnityTools;

public partial class UI_IMBoard : MonoBehaviour
{

    /// <summary>
    /// チャットスタイル
    /// </summary>
    public enum STATE
    {
        PUBLIC, // ゲーム内プレミアム

        PORTAL, // Portalチャット

        OFFICAL, // 公式チャット

        PRIVATE, // プライベートチャット


        /// <summary>
        /// Guild channel. The Private tab selects it whenever the board was not opened with
        /// PRIVATE.
        /// </summary>
        GUILD
    }

    /// <summary>
    /// チャットスタイル
    /// </summary>
    private STATE state = STATE.PUBLIC;

    /// <summary>
    /// The channel passed to Open. It is kept apart from state because it decides, for the whole
    /// session, whether the Private tab means PRIVATE (greyed and locked) or GUILD.
    /// </summary>
    private STATE originState;

    /// <summary>
    /// Parent of the rendered UI_IMMessage rows. ActiveChannel hides every row under it before
    /// drawing the new channel.
    /// </summary>
    [SerializeField]
    private UIPanel m_MessageList;

    #region SerializeField

    //IMボートを閉じる処理
    private Action m_OnClose;

	/// <summary>
	/// Shifted up and down by the emotion list's show and hide callbacks so that the panel makes
	/// room for the emotion picker.
	/// </summary>
	[SerializeField]
	private GameObject m_MainContainer;	
    #region Channel Page

    [SerializeField]
    private UIButton m_PortalButton;

    [SerializeField]
    private UISprite m_PortalActivedSprite;

    [SerializeField]
    private UIButton m_OfficalButton;

    [SerializeField]
    private UISprite m_OfficalActivedSprite;

    [SerializeField]
    private UIButton m_PublicButton;

    [SerializeField]
    private UISprite m_PublicActivedSprite;

    [SerializeField]
    private UIButton m_PrivateButton;

    [SerializeField]
    private UISprite m_PrivateActivedSprite;

    /// <summary>
    /// Its sprite name switches between "talktab_3" and "talktab_5" depending on originState, which
    /// relabels the Private tab.
    /// </summary>
    [SerializeField]
    private UISprite m_PrivateSpriteLabel;

    /// <summary>
    /// 禁止メーッセージを表示する部分
    /// </summary>
    [SerializeField]
    private UISprite m_talkbarDisableSprite;

    /// <summary>
    /// Shows whichever notice the disable sprite carries: the cooldown countdown, a room-full
    /// message, a channel note or a guild error.
    /// </summary>
    [SerializeField]
    private UILabel m_talkbarDisableLabel;

    #endregion Channel Page

    #region InputArea

    [SerializeField]
    private UIButton m_textButton;

    [SerializeField]
    private UIButton m_audioButton;

    [SerializeField]
    private UIButton m_emotionButton;

    /// <summary>
    /// Its emptiness decides, each frame, whether the Send button or the other input buttons are
    /// visible.
    /// </summary>
    [SerializeField]
    private UIInput m_textInput;

    /// <summary>
    /// Press-and-hold voice button. OnStartTalk and OnStopTalk are its press and release handlers,
    /// and the text and audio modes swap it with m_textInput.
    /// </summary>
    [SerializeField]
    private UIButton m_audioInput;

    #endregion InputArea

    #region AudioArea

    [SerializeField]
    private UILabel m_TitleLabel;

    [SerializeField]
    private UISprite m_TalkIcon;

    /// <summary>
    /// Shown only while the text input holds text, in place of m_Buttons.
    /// </summary>
    [SerializeField]
    private GameObject m_SendButton;

    [SerializeField]
    private GameObject m_Buttons;

    /// <summary>
    /// Mirrors GameCommunication.HasNewOfficalMessage every frame. Opening the official channel
    /// clears that flag.
    /// </summary>
    [SerializeField]
    private GameObject m_OfficalNewSprite;

    /// <summary>
    /// Its colour also acts as a one-shot marker: UpdateCommunication starts the bar animation only
    /// when it is not yet green.
    /// </summary>
    [SerializeField]
    private UISprite m_MicSprite;

    [SerializeField]
    private GameObject m_MicHoldLabel;

    /// <summary>
    /// Level bars that FlashTalkBarList animates while a voice message is being sent. OnStartTalk
    /// hides them until sending begins.
    /// </summary>
    [SerializeField]
    private List<UISprite> m_MicBarList;

    [SerializeField]
    private UILabel m_FreeTimeLabel;

    [SerializeField]
    private UILabel m_CostNumberLabel;

    /// <summary>
    /// Both info objects are hidden on every Open.
    /// </summary>
    [SerializeField]
    private GameObject m_ChatFreeInfo;

    [SerializeField]
    private GameObject m_ChatCostInfo;

    [SerializeField]
    private GameObject m_PublicChannelLabel;

    #endregion AudioArea

    /// <summary>
    /// Disabled in InitializeChat so it does not cover the board while it is open.
    /// </summary>
    [SerializeField]
    private GameObject m_FrontCoverCollider;
	#endregion SerializeField

    #region member

    /// <summary>
    /// Moment of the last public send. countdownTimeCalc measures the cooldown from it, and it is
    /// persisted to save data as a string.
    /// </summary>
    private DateTime m_ChatStartTime;

    /// <summary>
    /// Emotion picker created in Start. Its selections arrive in SendEmotionMessage.
    /// </summary>
    private UI_IMEmotionList emotionList;

    /// <summary>
    /// Rendered rows per channel, passed by ref to UpdateView with the matching GameCommunication
    /// list. Update compares their counts with that list to decide when to re-render.
    /// </summary>
    private List<UI_IMMessage> m_PublicMessageItems = new List<UI_IMMessage>();
    private List<UI_IMMessage> m_GuildMessageItems = new List<UI_IMMessage>();
    private List<UI_IMMessage> m_OfficalMessageItems = new List<UI_IMMessage>();
    private List<UI_IMMessage> m_PortalMessageItems = new List<UI_IMMessage>();

    /// <summary>
    /// Seconds left in the public-chat cooldown. Any positive value shows the countdown banner on
    /// the public channel, and 0 or less hides it.
    /// </summary>
    private int m_CurRemainTime = 300;
    /// <summary>
    /// Last value written into the cooldown label. It starts different from m_CurRemainTime so that
    /// the label is formatted on the first frame, and later it keeps the text from being
    /// reformatted every frame.
    /// </summary>
    private int m_PrevRemainTime = 999;

    /// <summary>
    /// Starting alpha of the first mic bar and the step added per bar and per tick in
    /// FlashTalkBarList. It is reset to 0.4 whenever a new send animation starts.
    /// </summary>
    private float basicAlpha = 0.4f;
    private float deltaAlpha = 0.2f;

    /// <summary>
    /// Guards ActiveChannel so that a channel switch runs as one block.
    /// </summary>
    private object private_lock = new object();

	// メッセージ保持数　ゴチャゴチャしないように
	private static int PUBLIC_LIMIT_MESSAGE_COUNT = 25;
	/// <summary>
	/// All four caps are static, so they are shared by every board instance. They start at 25 and
	/// are overwritten from GameCommunication in ActivateAvailableChannel before the first channel
	/// is drawn.
	/// </summary>
	private static int PORTAL_LIMIT_MESSAGE_COUNT = 25;
	private static int SYSTEM_LIMIT_MESSAGE_COUNT = 25;
	private static int GUILD_LIMIT_MESSAGE_COUNT = 25;

    #endregion member

    #region Life Cycle

    // Use this for initialization
    public void Start()
    {

        // Loads the emotion picker prefab, parents it under this board at scale one, and places it
        // at y = -640, below the visible area.
        GameObject emotionObj = Instantiate(Resources.Load("Resources_CN/UI/Prefabs/IM/UI_IMEmotionList")) as GameObject;
        emotionObj.transform.parent = this.transform;
        emotionObj.transform.localScale = Vector3.one;
        emotionObj.transform.localPosition = new Vector3(0, -640, -10);

        emotionList = emotionObj.GetComponent<UI_IMEmotionList>();

        // Registers SendEmotionMessage as the picker's selection callback, so choosing an emotion
        // sends it to the current room.
        emotionList.Open(SendEmotionMessage);

		// The hide and show callbacks move the main container by the same y in opposite
		// directions, so one show followed by one hide returns it to where it started.
		emotionList.hideCallback = (y) =>
		{
			var p = this.m_MainContainer.transform.localPosition;
			this.m_MainContainer.transform.localPosition = p - Vector3.up * y;
        };

		emotionList.showCallback = (y) =>
		{
			var p = this.m_MainContainer.transform.localPosition;
			this.m_MainContainer.transform.localPosition = p + Vector3.up * y;
        };
    }
	
	/// <summary>
	/// The talk bar.
	/// </summary>
	public void FlashTalkBarList()
	{
        // Gives bar i the alpha basicAlpha + 0.2 * i and wraps anything above 1 back down by 1.
        // For example, with basicAlpha at 0.6, bar 3 gets 1.2, which becomes 0.2. This makes a
        // bright band travel along the bars.
        int i = 0;
        foreach (UISprite mic in m_MicBarList)
        {
            float alpha = (basicAlpha + deltaAlpha * i);
            mic.alpha = (alpha > 1) ? alpha - 1.0f : alpha;

            i++;
        }

        // Advances the pattern by one step per call. Once the base passes 1.0 it restarts at 0.4,
        // so the animation loops while InvokeRepeating keeps calling it every 0.2 s.
        basicAlpha += deltaAlpha;

        if (basicAlpha > 1.0f)
        {
            basicAlpha = 0.4f;
        }
    }

    private void UpdateCommunication()
    {
        // Polls GameCommunication every frame instead of receiving events. Each branch reacts to a
        // flag and either resets it or guards itself so that its work happens once.
        if (Singleton<GameCommunication>.IsValid())
        {
            if (Singleton<GameCommunication>.I.GetAudioMessageSending())
            {
                // The green check makes this block run only on the first frame that sending is
                // seen. Later frames find the sprite already green and leave the animation
                // running.
                if (this.m_MicSprite.color != Color.green)
                {
                    this.m_MicSprite.color = Color.green;
                    m_MicHoldLabel.SetActive(false);

                    foreach (UISprite mic in m_MicBarList)
                    {
                        mic.gameObject.SetActive(true);
                    }

                    this.basicAlpha = 0.4f;
                    // Cancelling before InvokeRepeating keeps a second repeating timer from
                    // stacking on the first.
                    CancelInvoke("FlashTalkBarList");
                    InvokeRepeating("FlashTalkBarList", 0, 0.2f);
                }
            }

            // Once the audio message has been sent, the stop handling runs with a null sender and
            // the audio state is reset so this branch does not fire again next frame.
            if (Singleton<GameCommunication>.I.GetAudioMessageSent())
            {
                OnStopTalk(null);
                Singleton<GameCommunication>.I.ResetAudioState();

                //ボイスを送った後にボタンの位置がズレたので表示でしなし
                //Labelサイズが変わってボタンの判定箇所がずれることがあるので名無しObj入れて判定をなおす バグが治ってないのでRefresh呼ぶ
                m_audioInput.gameObject.SetActive(false);
                m_audioInput.gameObject.SetActive(true);
            }

            // A public send starts the cooldown. The start time is saved as a string (read back in
            // Open with DateTime.Parse), m_CurRemainTime is set positive so the first countdown
            // tick computes instead of cancelling, and the flag is cleared so this runs once per
            // send.
            if (Singleton<GameCommunication>.I.SentPublicMsg)
            {
                m_ChatStartTime = DateTime.Now;

                Singleton<GlobalDataManager>.I.m_CommonSaveData.m_NoticeParams.chatStartTime = m_ChatStartTime.ToString();
                Singleton<OutGameManager>.I.Menu.RefreshTopMenu();

                m_CurRemainTime = 999;

                UpdatePublicChannelDisp();

                CancelInvoke("countdownTimeCalc");
                InvokeRepeating("countdownTimeCalc", 0f, 0.2f);

                Singleton<GameCommunication>.I.SentPublicMsg = false;
            }

            m_OfficalNewSprite.SetActive(Singleton<GameCommunication>.I.HasNewOfficalMessage);
        }
    }

    void UpdateDisplayUI()
    {
        // True when the text field is non-empty. It swaps the Send button in and the other input
        // buttons out, and the activeSelf checks avoid calling SetActive on every frame.
        bool isSendorSpeed = !string.IsNullOrEmpty(m_textInput.value);

        if (isSendorSpeed)
        {
            if (!m_SendButton.gameObject.activeSelf) m_SendButton.gameObject.SetActive(true);
            if (m_Buttons.gameObject.activeSelf) m_Buttons.gameObject.SetActive(false);
        }
        else
        {
            if (m_SendButton.gameObject.activeSelf) m_SendButton.gameObject.SetActive(false);
            if (!m_Buttons.gameObject.activeSelf) m_Buttons.gameObject.SetActive(true);
        }

        // On the public channel the banner follows the cooldown. At 0 it is hidden. While the
        // value is positive it is shown, and its text is rebuilt only when the second count
        // changes (for example, 18 to 17).
        if (state.Equals(STATE.PUBLIC))
        {
            if (m_CurRemainTime <= 0 && m_talkbarDisableSprite.gameObject.activeSelf)
            {
                m_talkbarDisableSprite.gameObject.SetActive(false);
            }
            else if (m_CurRemainTime > 0)
            {
                if (!m_talkbarDisableSprite.gameObject.activeSelf)
                {
                    m_talkbarDisableSprite.gameObject.SetActive(true);
                }

                if (m_PrevRemainTime != m_CurRemainTime)
                {
                    m_talkbarDisableLabel.text = string.Format(Singleton<MessageManager>.I.GetMessage(Message.Common_msg.CHAT_INTERVAL_MESSAGE), m_CurRemainTime);
                    m_talkbarDisableSprite.gameObject.SetActive(true);
                    m_PrevRemainTime = m_CurRemainTime;
                }
            }
        }
    }

    // Update is called once per frame
    public void Update()
    {
        UpdateDisplayUI();
        UpdateCommunication();

        // Re-renders the current channel only when its source list holds more messages than are
        // shown, or the shown rows exceed the cap. For example, with a cap of 25, 26 rows trigger
        // a redraw. Otherwise it returns. PRIVATE has no case, so nothing is redrawn for it here.
        switch (state)
        {
            case STATE.PORTAL:
                if ((Singleton<GameCommunication>.I.PortalMessageList.Count > m_PortalMessageItems.Count
                    || m_PortalMessageItems.Count > PORTAL_LIMIT_MESSAGE_COUNT))
                {
                    UpdateView(ref Singleton<GameCommunication>.I.PortalMessageList, ref m_PortalMessageItems,PORTAL_LIMIT_MESSAGE_COUNT);
                }
                else
                {
                    return;
                }
                break;
            case STATE.OFFICAL:
                if (Singleton<GameCommunication>.I.OfficalMessageList.Count > m_OfficalMessageItems.Count
                    || m_OfficalMessageItems.Count > SYSTEM_LIMIT_MESSAGE_COUNT)
                {
                    UpdateView(ref Singleton<GameCommunication>.I.OfficalMessageList, ref m_OfficalMessageItems,SYSTEM_LIMIT_MESSAGE_COUNT);
                }
                else
                {
                    return;
                }
                break;
            case STATE.PUBLIC:
                if (Singleton<GameCommunication>.I.PublicMessageList.Count > m_PublicMessageItems.Count
                    || m_PublicMessageItems.Count > PUBLIC_LIMIT_MESSAGE_COUNT)
                {
                    UpdateView(ref Singleton<GameCommunication>.I.PublicMessageList, ref m_PublicMessageItems,PUBLIC_LIMIT_MESSAGE_COUNT);
                }
                else
                {
                    return;
                }
                break;
            case STATE.GUILD:
                if (Singleton<GameCommunication>.I.GuildMessageList.Count > m_GuildMessageItems.Count
                    || m_GuildMessageItems.Count > GUILD_LIMIT_MESSAGE_COUNT)
                {
                    UpdateView(ref Singleton<GameCommunication>.I.GuildMessageList, ref m_GuildMessageItems,GUILD_LIMIT_MESSAGE_COUNT);
                }
                else
                {
                    return;
                }
                break;
        }
    }
    #endregion Life Cycle

    #region EventHandler

    /// <summary>
    /// Marks the board as showing in GameCommunication and activates this object. Open already does
    /// the same before calling InitializeChat.
    /// </summary>
    void OpenInEditor()
    {
        Singleton<GameCommunication>.I.IsIMBoardShowing = true;
        this.gameObject.SetActive(true);
    }

    /// <summary>
    /// Second half of Open. It shows the board, hides the area's top finger if an area exists,
    /// removes the front cover collider, and then selects a channel.
    /// </summary>
    private void InitializeChat()
    {
        OpenInEditor();

        if (UI_Area.current_ui_area != null)
            UI_Area.current_ui_area.HideAreaTopFinger(); 
		
		m_FrontCoverCollider.gameObject.SetActive(false);
        ActivateAvailableChannel();
    }

    void UpdatePublicChannelDisp()
    {
    }

    /// <summary>
    /// Repeating cooldown tick. It stops itself once the remaining time has reached 0, or when the
    /// configured m_ChatInterval is 0 or less, and leaves m_CurRemainTime at 0 so the banner hides.
    /// </summary>
    void countdownTimeCalc()
    {

        if (m_CurRemainTime <= 0 || Singleton<GlobalDataManager>.I.m_ChatInterval <= 0)
        {
            CancelInvoke("countdownTimeCalc");
            m_CurRemainTime = 0;
            return;
        }

        DateTime now = DateTime.Now;

        // Remaining seconds are the interval minus the seconds elapsed since the last public send,
        // clamped at 0. For example, an interval of 30 with 12.4 s elapsed gives 30 - 12 = 18. The
        // tick that reaches 0 stores it, and the next tick cancels the timer.
        TimeSpan ts = new TimeSpan(now.Ticks - m_ChatStartTime.Ticks);

        int elap = Singleton<GlobalDataManager>.I.m_ChatInterval -  Convert.ToInt32(ts.TotalSeconds);
        if (elap < 0) elap = 0;

        if (m_CurRemainTime != elap)
        {
            m_CurRemainTime = elap;
        }

    }

    /// <summary>
    /// Restores the saved start time when one exists, forces a 10-second remaining value and
    /// restarts the countdown at a 0.5 s period. Because countdownTimeCalc recomputes from the
    /// start time, the 10 only decides whether the first tick runs.
    /// </summary>
    void SetTestInfo()
    {
        if (!string.IsNullOrEmpty(Singleton<GlobalDataManager>.I.m_CommonSaveData.m_NoticeParams.chatStartTime)) {
                m_ChatStartTime = DateTime.Parse(Singleton<GlobalDataManager>.I.m_CommonSaveData.m_NoticeParams.chatStartTime);

        }

        m_CurRemainTime = 10;

        CancelInvoke ("countdownTimeCalc");
        InvokeRepeating ("countdownTimeCalc", 0f, 0.5f);
    }

    /// <summary>
    ///  チャットボートを開く
    /// </summary>
    public void Open(Action onClose, STATE state = STATE.PUBLIC)
    {
        // The order matters. state is assigned before InitializeChat, so ActivateAvailableChannel
        // finds it equal to the requested channel and must pass forceUpdate to redraw it.
        Singleton<GameCommunication>.I.IsIMBoardShowing = true;
        this.gameObject.SetActive(true);
        m_OnClose = onClose;
        originState = state;
        this.state = state;

        // A saved start time means a public send happened earlier, so the countdown restarts and
        // recomputes the true remainder. With no saved time the cooldown is off.
        if (!string.IsNullOrEmpty(Singleton<GlobalDataManager>.I.m_CommonSaveData.m_NoticeParams.chatStartTime))
        {
            m_ChatStartTime = DateTime.Parse(Singleton<GlobalDataManager>.I.m_CommonSaveData.m_NoticeParams.chatStartTime);
            m_CurRemainTime = 999;

            CancelInvoke("countdownTimeCalc");
            InvokeRepeating("countdownTimeCalc", 0f, 0.2f);
        }
        else
        {
            m_CurRemainTime = 0;
        }    

        Singleton<OutGameManager>.I.Menu.RefreshTopMenu();

        UpdatePublicChannelDisp();

        m_ChatFreeInfo.gameObject.SetActive(false);
        m_ChatCostInfo.gameObject.SetActive(false);

        InitializeChat();
    }

    /// <summary>
    /// 撃王メッセージ募集するのにポータルゲンキ が足りるかどうかを返す
    /// </summary>
    public bool CheckCrystalEnough()
    {
        // Returns true unconditionally, so the guard at the top of each send method never returns
        // early.
        return true;
    }

    public void ActivateAvailableChannel()
    {
        // Builds the list of channels GameCommunication has not switched off, in the order public,
        // portal, guild, official. It also refreshes the per-channel caps and enables each tab's
        // collider to match. PRIVATE is never added.
        List<STATE> availablestate = new List<STATE>();
        if (Singleton<GameCommunication>.IsValid())
        {
            PUBLIC_LIMIT_MESSAGE_COUNT = Singleton<GameCommunication>.I.GetPublicDispLimitNum();
            PORTAL_LIMIT_MESSAGE_COUNT = Singleton<GameCommunication>.I.GetPortalDispLimitNum();
            SYSTEM_LIMIT_MESSAGE_COUNT = Singleton<GameCommunication>.I.GetSystemDispLimitNum();
            GUILD_LIMIT_MESSAGE_COUNT = Singleton<GameCommunication>.I.GetGuildDispLimitNum();

            m_PublicButton.collider.enabled = !Singleton<GameCommunication>.I.IsPublicChatOff();
            m_PortalButton.collider.enabled = !Singleton<GameCommunication>.I.IsPortalChatOff();
            m_PrivateButton.collider.enabled = !Singleton<GameCommunication>.I.IsGuildChatOff();
            m_OfficalButton.collider.enabled = !Singleton<GameCommunication>.I.IsSystemChatOff();

            if (!Singleton<GameCommunication>.I.IsPublicChatOff())
            {
                availablestate.Add(STATE.PUBLIC);
            }
            if (!Singleton<GameCommunication>.I.IsPortalChatOff())
            {
                availablestate.Add(STATE.PORTAL);
            }
            if (!Singleton<GameCommunication>.I.IsGuildChatOff())
            {
                availablestate.Add(STATE.GUILD);
            }
            if (!Singleton<GameCommunication>.I.IsSystemChatOff())
            {
                availablestate.Add(STATE.OFFICAL);
            } 
        }

        // If the requested state is available it is redrawn with force. Otherwise the first
        // available channel is activated instead, so a board opened as PRIVATE falls back to the
        // first one in the list. With no channels available, nothing is activated.
        bool isActived = false;
        foreach (var aState in availablestate)
        {
            if (state.Equals(aState))
            {
                ActiveChannel(state,true);
                isActived = true;
                break;
            }

        }

        if (!isActived)
        {
            if (availablestate.Count == 0)
            {
                availablestate.Clear();
                return;
            }
            else
            {
                ActiveChannel(availablestate[0], true);
            }
        }

        availablestate.Clear();
    }

    /// <summary>
    /// このチャット画面全てのボタンを捕捉するメソードだった
    /// </summary>
    /// <param name="obj"></param>
    void OnButton(GameObject obj)
    {
        // Dispatches on the clicked object's name, so each case string must match the GameObject
        // name exactly, as with "ProtalButton". Unknown names are ignored.
        switch (obj.name)
        {
            // Top Buttons
            case "CloseButton":
                Close();
                break;
            case "ProtalButton":
                ActiveChannel(STATE.PORTAL,false);
                break;
            // モード切換
            case "OfficalButton":
                ActiveChannel(STATE.OFFICAL,false);
                break;
            case "PublicButton":
                ActiveChannel(STATE.PUBLIC,false);
                break;
            case "PrivateButton":
                // The Private tab goes to PRIVATE only if the board was opened in that mode.
                // Otherwise it acts as the guild tab.
                if (originState.Equals(STATE.PRIVATE))
                {
                    ActiveChannel(STATE.PRIVATE, false);
                }
                else
                {
                    ActiveChannel(STATE.GUILD, false);
                }
                break;
            // 入力Button
            case "TextButton":
                // Switches to text mode: the text field and the audio-switch button become
                // visible, and the text-switch button and hold-to-talk button are hidden.
                // AudioButton does the reverse.
                m_textButton.gameObject.SetActive(false);
                m_audioInput.gameObject.SetActive(false);

                m_audioButton.gameObject.SetActive(true);
                m_textInput.gameObject.SetActive(true);

                break;
            case "AudioButton":
                m_textButton.gameObject.SetActive(true);
                m_audioInput.gameObject.SetActive(true);

                m_audioButton.gameObject.SetActive(false);
                m_textInput.gameObject.SetActive(false);
                break;
            case "EmotionButton":

                // The emotion picker cannot be toggled while a send is being debounced or a public
                // cooldown is pending, and this holds on every channel.
                if (!m_messageSendWait && !Singleton<GameCommunication>.I.SentPublicMsg)
                    emotionList.Toggole();
                break;
            default:
                break;
        }
    }

    /// <summary>
    /// Short debounce for public-channel sends. OnStartTalk and SendEmotionMessage set it, and
    /// ResetMsgSendWait clears it after a delay scheduled with Invoke.
    /// </summary>
    bool m_messageSendWait = false;

    void ResetMsgSendWait()
    {
        m_messageSendWait = false;
        // Also cancels any other pending reset, so only one scheduled clear is outstanding.
        CancelInvoke("ResetMsgSendWait");
    }

    void OnStartTalk(GameObject obj)
    {
        if (!CheckCrystalEnough())
            return;

        // On the public channel the wait flag is set before the alert and mic checks, and later
        // sends are refused until it is cleared.
        if (state.Equals(STATE.PUBLIC))
        {
            if (m_messageSendWait || Singleton<GameCommunication>.I.SentPublicMsg) return;
            m_messageSendWait = true;
        }

        if (Singleton<GameCommunication>.I.AlertChatSystemOn())
            return;

        //MICが起動しなくていけないフラグ

        if (!Singleton<GameCommunication>.I.GetMicEnable())
        {
            string errorMessage = Singleton<MessageManager>.I.GetMessage(Message.Common_msg.IMMESSAGE_MIC_NOT);
            Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.OK, errorMessage, null, false);
            return;
        }

        //マイクにボイスを吹き込む処理
        Singleton<GameCommunication>.I.StartAudioMessageRecord(getRoom());

        //マイクのイメージ
        m_TalkIcon.gameObject.SetActive(true);
        //ボタン長押し中にEditすれ
        m_MicHoldLabel.SetActive(true);

        //オフ
        m_MicSprite.color = new Color32(255, 73, 73, 255);
        foreach (UISprite mic in m_MicBarList)
        {
            mic.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// 私のメッセージは送信したので送信したことを知らせる処置
    /// </summary>
    /// <param name="obj"></param>
    void OnStopTalk(GameObject obj)
    {
        // On the public channel, re-arms the wait flag and clears it 0.6 s later, which blocks an
        // immediate new recording.
        if (state.Equals(STATE.PUBLIC))
        {
            m_messageSendWait = true;
            Invoke("ResetMsgSendWait", 0.6f);
        }

        // Any exception from sending is swallowed, so restoring the volume and stopping the
        // animation still happen.
        try
        {
            Singleton<GameCommunication>.I.SendAudioMessage();
        }
        catch (Exception)
        {
        }

        Singleton<SoundManager>.I.ReopenVolumeAfterChat();

        CancelInvoke("FlashTalkBarList");
        m_TalkIcon.gameObject.SetActive(false);
    }

    public void SendTextMessage()
    {
        if (!CheckCrystalEnough())
            return;

        // Trimmed input. A whitespace-only entry just clears the field, and nothing is sent.
        string str = m_textInput.value.Trim();

        if (str.Length == 0)
        {
            m_textInput.value = String.Empty;
            return;
        }

        IMMessageText msg = IMMessageFactory.createMessage<IMMessageText>();

        msg.content.text = str;
        try
        {
            // The field is cleared only when the send callback reports success, so failed text
            // stays in place. There is no public-channel debounce on text sends.
            Singleton<GameCommunication>.I.SendRoomMessage(getRoom(), msg,
                ret =>
                {
                    if (ret)
                    {
                        m_textInput.value = String.Empty;
                    }
                    else
                    {
                        Singleton<GameCommunication>.I.DebugGotyeLog("SendRoomMessage Failed!");
                    }
                });
        }
        catch (Exception)
        {
        }
    }

    public void SendEmotionMessage(String path)
    {
        if (!CheckCrystalEnough())
            return;

        // Public emotion sends use the same wait flag as voice, and it is released after one
        // second whether or not the send threw.
        if (state.Equals(STATE.PUBLIC))
        {
            if (m_messageSendWait || Singleton<GameCommunication>.I.SentPublicMsg) return;
            m_messageSendWait = true;



        }

        try
        {
            IMMessageEmotion msg = IMMessageFactory.createMessage<IMMessageEmotion>();
            msg.content.filePath = path;

            Singleton<GameCommunication>.I.SendRoomMessage(getRoom(), msg,
                ret =>
                {
                    if (!ret)
                    {
                        Singleton<GameCommunication>.I.DebugGotyeLog("SendRoomMessage Failed!");
                    }
                });
        }
        catch (Exception)
        {
        }

        if (state.Equals(STATE.PUBLIC))
        {
            Invoke("ResetMsgSendWait", 1);
        }
    }

    /// <summary>
    /// Tears the board down. It stops the countdown and any playing audio, restores the sound
    /// volume, hides the board, leaves the rooms and finally calls the callback from Open.
    /// </summary>
    public void Close()
    {
        CancelInvoke("countdownTimeCalc");

        // Only rows from the public list are checked for playing audio.
        foreach (var imessage in m_PublicMessageItems)
        {
            if (imessage is UI_IMMessageAudio)
            {
                ((UI_IMMessageAudio)imessage).StopPlayAudio();
            }
        }

        Singleton<SoundManager>.I.ReopenVolumeAfterChat();
        this.gameObject.SetActive(false);

        if (UI_Area.current_ui_area != null)
            UI_Area.current_ui_area.DispAreaTopFinger();

        // Room leaving is wrapped so that an exception still lets the close callback run, though
        // it skips any rooms after the failing call.
        try
        {
            Singleton<GameCommunication>.I.IsIMBoardShowing = false;
            Singleton<GameCommunication>.I.LeaveRoom(Singleton<GameCommunication>.I.PublicRoom);
            Singleton<GameCommunication>.I.LeaveRoom(Singleton<GameCommunication>.I.GuildRoom);
            Singleton<GameCommunication>.I.LeaveRoom(Singleton<GameCommunication>.I.PortalRoom);
        }
        catch (Exception)
        {
        }

        //撃王UI画面を閉じる

        if (m_OnClose != null)
        {
            m_OnClose();
        }
    }

    /// <summary>
    /// Switches the visible channel. It returns early when already on the channel unless forced,
    /// clears the input, swaps each tab between its button and its active sprite, sets the title
    /// and banner text, and then redraws the message list. this.state is updated only at the end,
    /// so the early check compares against the previous channel.
    /// </summary>
    private void ActiveChannel(STATE state,bool forceUpdate)
    {
        lock (private_lock)
        {
            if (this.state.Equals(state) && (!forceUpdate))
            {
                return;
            }
            //切替えたら入力欄をクリア
            m_textInput.value = String.Empty;
            
            m_PortalButton.gameObject.SetActive(!state.Equals(STATE.PORTAL));
            m_PortalActivedSprite.gameObject.SetActive(state.Equals(STATE.PORTAL));

            m_PublicButton.gameObject.SetActive(!state.Equals(STATE.PUBLIC));
            m_PublicActivedSprite.gameObject.SetActive(state.Equals(STATE.PUBLIC));

            m_OfficalButton.gameObject.SetActive(!state.Equals(STATE.OFFICAL));
            m_OfficalActivedSprite.gameObject.SetActive(state.Equals(STATE.OFFICAL));
            // The banner is on by default only for portal and official. The switch below may turn
            // it on for other channels and overwrite its text.
            m_talkbarDisableSprite.gameObject.SetActive(state.Equals(STATE.PORTAL) || state.Equals(STATE.OFFICAL));
            
            // In PRIVATE mode the Private tab is greyed out and its collider disabled, and it only
            // shows as active while on PRIVATE. Otherwise it is the guild tab, with its collider
            // following GameCommunication's guild chat switch.
            if (originState.Equals(STATE.PRIVATE))
            {
                m_PrivateSpriteLabel.spriteName = "talktab_3";
                m_PrivateButton.GetComponent<BoxCollider>().enabled = false;
                m_PrivateButton.GetComponent<UISprite>().spriteName = "talktab_bg_grey";
                m_PrivateButton.GetComponent<UISprite>().color = new Color(128,128,128,255);

                m_PrivateActivedSprite.gameObject.SetActive(state.Equals(STATE.PRIVATE));
            }
            else
            {
                m_PrivateSpriteLabel.spriteName = "talktab_5";
                if (Singleton<GameCommunication>.I.IsGuildChatOff())
                {
                    //チャットオフの時はボタンを無効にして、SpriteをGrayの色に変更
                    m_PrivateButton.GetComponent<UISprite>().spriteName = "talktab_bg1";
                    m_PrivateActivedSprite.gameObject.SetActive(state.Equals(STATE.GUILD));
                    m_PrivateButton.collider.enabled = false;
                }
                else
                {
                    m_PrivateButton.GetComponent<BoxCollider>().enabled = true;
                    m_PrivateButton.GetComponent<UISprite>().spriteName = "talktab_bg1";
                    m_PrivateButton.GetComponent<UISprite>().color = new Color(255, 255, 255, 255);
                    m_PrivateActivedSprite.gameObject.SetActive(state.Equals(STATE.GUILD));
                }
            }

            switch (state)
            {
                case STATE.OFFICAL:

                    m_TitleLabel.text = Singleton<MessageManager>.I.GetMessage(Message.Common_msg.IMMESSAGE_OFFICAL_CHANNEL);

                    //説明文言
                    string DisableText = string.Empty;

                    // Shows the room-full text when the official room is full, and the official
                    // note otherwise.
                    if (Singleton<GameCommunication>.IsValid() && Singleton<GameCommunication>.I.GetOfficialRoomFull())
                    {
                        DisableText = Singleton<MessageManager>.I.GetMessage(Message.Common_msg.IMMESSAGE_CHANNEL_MAX);
                        m_talkbarDisableSprite.gameObject.SetActive(true);
                    }

                    if (!string.IsNullOrEmpty(DisableText))
                    {
                        m_talkbarDisableLabel.text = DisableText;
                    }
                    else
                    {
                        m_talkbarDisableLabel.text = Singleton<MessageManager>.I.GetMessage(Message.Common_msg.IMMESSAGE_OFFICAL_CHANNEL_NOTE);
                    }

                    break;
                case STATE.PORTAL:
                    m_TitleLabel.text = Singleton<MessageManager>.I.GetMessage(Message.Common_msg.IMMESSAGE_PORTAL_CHANNEL);
                    m_talkbarDisableLabel.text = Singleton<MessageManager>.I.GetMessage(Message.Common_msg.IMMESSAGE_PORTAL_CHANNEL_NOTE);

                    if (Singleton<GameCommunication>.IsValid() && Singleton<GameCommunication>.I.GetPortalRoomFull())
                    {
                        m_talkbarDisableLabel.text = Singleton<MessageManager>.I.GetMessage(Message.Common_msg.IMMESSAGE_CHANNEL_MAX);
                        m_talkbarDisableSprite.gameObject.SetActive(true);
                    }

                    break;
                case STATE.PUBLIC:
                    m_TitleLabel.text = Singleton<MessageManager>.I.GetMessage(Message.Common_msg.IMMESSAGE_PUBLIC_CHANNEL);

                    m_textButton.gameObject.SetActive(false);
                    m_audioInput.gameObject.SetActive(false);
                    m_audioButton.gameObject.SetActive(true);
                    m_textInput.gameObject.SetActive(true);

                    // Public forces text input mode. A positive cooldown overwrites any room-full
                    // text because it is applied afterward, and m_PrevRemainTime is synced so
                    // UpdateDisplayUI does not reformat the label on the next frame.
                    if (Singleton<GameCommunication>.IsValid() && Singleton<GameCommunication>.I.GetPublicRoomFull())
                    {
                        m_talkbarDisableLabel.text = Singleton<MessageManager>.I.GetMessage(Message.Common_msg.IMMESSAGE_CHANNEL_MAX);
                        m_talkbarDisableSprite.gameObject.SetActive(true);
                    }

                    if (m_CurRemainTime > 0)
                    {
                        m_talkbarDisableLabel.text = string.Format(Singleton<MessageManager>.I.GetMessage(Message.Common_msg.CHAT_INTERVAL_MESSAGE), m_CurRemainTime);
                        m_talkbarDisableSprite.gameObject.SetActive(true);
                        m_PrevRemainTime = m_CurRemainTime;
                    }
                    break;
                case STATE.GUILD:
                    m_TitleLabel.text = Singleton<MessageManager>.I.GetMessage(Message.Common_msg.IMMESSAGE_GUILD_CHANNEL);

                    // A guildId of 0 means the player has no guild and gets the not-in-guild
                    // notice. Otherwise the room id must come through a non-null
                    // guildInfoModel.result.userGuild and be non-zero. Only then is the room set
                    // and entered, and any failure on entering is swallowed.
                    int guildId = Singleton<GlobalDataManager>.I.m_Player.guildId();
                    if (guildId == 0)
                    {
                        m_talkbarDisableLabel.text = Singleton<MessageManager>.I.GetMessage(Message.Common_msg.GUILD_ERROR_CHATROOT_TIP_NOT_IN_GUILD);
                        m_talkbarDisableSprite.gameObject.SetActive(true);
                    }
                    else
                    {
                        bool isHasRoom = false;

                        if (Singleton<GlobalDataManager>.I.guildInfoModel != null
                        && Singleton<GlobalDataManager>.I.guildInfoModel.result != null
                        && Singleton<GlobalDataManager>.I.guildInfoModel.result.userGuild != null)
                        {
                            int imeroomid = Singleton<GlobalDataManager>.I.guildInfoModel.result.userGuild.imeroomid;
                            if (imeroomid != 0)
                            {
                                isHasRoom = true;
                                Singleton<GameCommunication>.I.SetGuildRoomID(imeroomid);
                                try
                                {
                                    Singleton<GameCommunication>.I.EnterRoomWithRoomID(imeroomid);
                                }
                                catch (Exception)
                                {
                                }
                            }
                        }

                        if (!isHasRoom)
                        {
                            m_talkbarDisableLabel.text = Singleton<MessageManager>.I.GetMessage(Message.Common_msg.GUILD_ERROR_CHATROOT_TIP_NO_ROOM_ID);
                            m_talkbarDisableSprite.gameObject.SetActive(true);
                        }
                    }
                    break;
            }

   

            // Every rendered row is hidden before the new channel's list is drawn. PRIVATE has no
            // case below, so switching to it leaves the list empty.
            UI_IMMessage[] imItems = m_MessageList.gameObject.GetComponentsInChildren<UI_IMMessage>();
            Singleton<GameCommunication>.I.DebugGotyeLog("total item count" + imItems.Length);
            foreach (var imMsgUI in imItems)
            {
                imMsgUI.gameObject.SetActive(false);
            }
            switch (state)
            {
                case STATE.OFFICAL:
                    UpdateView(ref Singleton<GameCommunication>.I.OfficalMessageList, ref m_OfficalMessageItems, SYSTEM_LIMIT_MESSAGE_COUNT);
                    // Viewing the official channel clears the new-message flag, and with it the
                    // indicator that Update mirrors.
                    Singleton<GameCommunication>.I.HasNewOfficalMessage = false;
                    break;
                case STATE.PORTAL:
                    UpdateView(ref Singleton<GameCommunication>.I.PortalMessageList, ref m_PortalMessageItems,PORTAL_LIMIT_MESSAGE_COUNT);
                    break;
                case STATE.PUBLIC:
                    UpdateView(ref Singleton<GameCommunication>.I.PublicMessageList, ref m_PublicMessageItems,PUBLIC_LIMIT_MESSAGE_COUNT);
                    break;
                case STATE.GUILD:
                    UpdateView(ref Singleton<GameCommunication>.I.GuildMessageList, ref m_GuildMessageItems,GUILD_LIMIT_MESSAGE_COUNT);
                    break;
            }

            this.state = state;

            UpdatePublicChannelDisp();
        }
    }

    public void SetDisplayLatestMessage(GameObject listObj)
    {
        // Scrolls the list so its newest content is visible. After resetting, it moves up by the
        // content height minus the clip height, but only when the content is taller than the view.
        // For example, 900 of content in a 600 view moves up by 300.
        UIScrollView scroller = listObj.GetComponent<UIScrollView>();
        if (scroller != null)
        {
            scroller.ResetPosition();

            Vector3 newPos = scroller.panel.finalClipRegion.w * Vector3.up;
            Vector3 offset = scroller.bounds.extents.y * 2f * Vector3.up;

            if (scroller.bounds.extents.y * 2f > scroller.panel.finalClipRegion.w)
            {
				scroller.MoveRelative(offset - newPos);
            }
        }
    }
	#endregion EventHandler

	#region Utility
    private GotyeRoom getRoom()
    {
        // Only GUILD maps to the guild room. Every other state, including portal and official,
        // sends to the public room.
        return (state == STATE.GUILD) ? Singleton<GameCommunication>.I.GuildRoom : Singleton<GameCommunication>.I.PublicRoom;
    }

    public void OnInputChange()
    {
        // Newlines become spaces so the message stays on one line. For example, "a\nb" becomes "a
        // b".
        m_textInput.value = m_textInput.value.Replace("\n", " ");
    }

    #endregion Utility
}
