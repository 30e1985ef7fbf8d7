/*
 * Fills one event-quest list entry from a LocationEventModel.Param and manages its badges. Open
 * stores the entry and the click callback, hides the name, date, time-limit and banner, decides
 * the date label's content from the daily battle limit and membership tier, calls ShowVIP,
 * requests the banner asynchronously and resets the status badges. The banner callback runs later
 * and may show the date label again, so its visibility is settled only once loading ends.
 * SetQuestStatus can be called afterwards to show New, cleared or complete badges, and OnButton
 * forwards clicks to the stored callback.
 */
using UnityEngine;

/// <summary>
///	イベント関連クエスト選択の常設UI
/// </summary>
public class UI_EventLocationListItem : MonoBehaviour 
{
	[SerializeField] public UILabel m_LabelName;
	[SerializeField] public UILabel m_LabelDate;
	[SerializeField] public UITexture m_TextureHeader;
    [SerializeField] private BoxCollider m_BoxcolliderButton;   //ロケーションボタン（表示できなくなる時使う
    [SerializeField] private UISprite m_SpriteNewBG;
    [SerializeField] private UISpriteAnimation m_SpriteNewShine;
    [SerializeField] private UISprite m_SpriteCleared;
    [SerializeField] private UISprite m_SpriteClearedQuestion;
    [SerializeField] private UISprite m_SpriteComplete;

	/// <summary>
	/// Set by Open and later read by the banner callback, ShowVIP and OnButton, so Open must run
	/// before any of them.
	/// </summary>
	private LocationEventModel.Param	m_EventLocation;
	private System.Action<LocationEventModel.Param> m_OnButton;

	public LocationEventModel.Param EventLocation { get { return m_EventLocation; } }

    /// <summary>
    /// Copied from the entry only when its daily limit is nonzero; otherwise it keeps its earlier
    /// value.
    /// </summary>
    public int dailyBattleTimes = 0;  // VIPイベント対応　残り回数

    // VIP関連　ここから

    [SerializeField] protected UISprite m_VipLock;
    [SerializeField] protected UILabel m_VipInfo;
    [SerializeField] protected GameObject m_TimelimitObject;
    [SerializeField] protected UILabel m_TimelimitInfo;

    /// <summary>
    /// Formats the remaining count into the localized message; for a limit of 5 with 2 used the
    /// placeholder receives 3.
    /// </summary>
    private string textForBattleTimes(int dailyBattleTimes, int userUsedBattleTimes)
    {
        string ret = string.Format(Singleton<MessageManager>.I.GetMessage(Message.Common_msg.EVENT_BATTLE_TIMES_REMAINS), dailyBattleTimes-userUsedBattleTimes);
       
        return ret;
    }

    // VIP関連　ここまで

	public void Open(LocationEventModel.Param eventLocation, System.Action<LocationEventModel.Param> onButton)
	{
		m_EventLocation = eventLocation;
		m_OnButton = onButton;

		// Without a callback the collider is turned off so the entry cannot be pressed.
		if (m_OnButton == null)
		{
			m_BoxcolliderButton.enabled = false;
		}
		// クエスト、名前
		{
            m_LabelName.text = m_EventLocation.name;
            m_LabelName.gameObject.SetActive(false);

		}
        // クエスト、表示エリア
        {
            m_LabelDate.gameObject.SetActive(false);
        }

        if(null != m_TimelimitObject)
        {
            m_TimelimitObject.gameObject.SetActive(false);
        }

        // A zero daily limit puts the time-limit text in the date label instead, and that label
        // stays hidden until the banner callback shows it.
        if (eventLocation.dailyBattleTimes != 0)
        {
            dailyBattleTimes = eventLocation.dailyBattleTimes;
            // Only entries without a membership tier show the remaining count; a tiered entry with
            // a daily limit keeps the date label hidden, and the banner callback leaves it hidden
            // too.
            if(eventLocation.openedVipLevel == 0)
            {

                if(eventLocation.dailyBattleTimes != 0)
                {
                    // Example: a limit of 3 with 1 used shows 2 in the time-limit label and the
                    // same number in the date label message.
                    int remaining = eventLocation.dailyBattleTimes - eventLocation.userUsedBattleTimes;

                    if(null != m_TimelimitObject)
                    {
                        m_TimelimitObject.gameObject.SetActive(true);
                        if(null != m_TimelimitInfo)
                        {
                            m_TimelimitInfo.text = remaining.ToString();
                        }
                    }

                }

                 m_LabelDate.text = textForBattleTimes(dailyBattleTimes, eventLocation.userUsedBattleTimes);
                 m_LabelDate.gameObject.SetActive(true);
            }
            else
            {
                m_LabelDate.gameObject.SetActive(false);
            }
        }
        else
        {
            m_LabelDate.text = m_EventLocation.limitTimeInfo;
        }
        
        // Runs after the date label is decided because a locked tier hides that label again.
        ShowVIP();
        // 画像（ロゴ）
		{
            m_TextureHeader.gameObject.SetActive(false);
			// とりあえずロゴは消す
			Singleton<ResourceManager>.I.LoadAsyncRequest(m_EventLocation.GetBannerImgPath(), this,
			(asset) =>
			{
				// The null checks guard against the component having been destroyed before the
				// asynchronous load finishes.
				if(m_TextureHeader != null)
				{
					m_TextureHeader.mainTexture = asset.asset as Texture2D;
				}
				if(m_TextureHeader != null)
				{
					m_TextureHeader.gameObject.SetActive(true);
				}
				// Once the banner has loaded, the callback turns on the date label unless the
				// code above hid it for a membership tier.
				if(m_LabelDate != null && (m_EventLocation.openedVipLevel == 0 ||
					(m_EventLocation.dailyBattleTimes == 0 && !(m_EventLocation.openedVipLevel > 0 && m_EventLocation.vipLocked))))
				{
					// Example: tier 2 unlocked with a zero daily limit shows the label; tier 2
					// locked, or tier 2 with a daily limit, keeps it hidden.
					m_LabelDate.gameObject.SetActive(true);
				}
			});
		}

        // ステータス表示
        SetQuestStatus(QuestModel.Param.Status.Normal, false);
	}
    /// <summary>
    /// Each case sets all five badge sprites, so a later call fully replaces the earlier badge
    /// state; Normal and any unlisted status hide them all.
    /// </summary>
    public void SetQuestStatus(QuestModel.Param.Status questStatus, bool subMissionComplete)
    {
        switch (questStatus)
        {
            case QuestModel.Param.Status.New:
                m_SpriteNewBG.gameObject.SetActive(true);
                m_SpriteNewShine.gameObject.SetActive(true);
                m_SpriteCleared.gameObject.SetActive(false);
                m_SpriteClearedQuestion.gameObject.SetActive(false);
                m_SpriteComplete.gameObject.SetActive(false);

                NewAnimation(m_SpriteNewBG.gameObject, m_SpriteNewShine);

                break;

            // CLEARED表示 
            case QuestModel.Param.Status.ClearedHalfway:
                m_SpriteNewBG.gameObject.SetActive(false);
                m_SpriteNewShine.gameObject.SetActive(false);
                m_SpriteCleared.gameObject.SetActive(false);
                m_SpriteClearedQuestion.gameObject.SetActive(true);
                m_SpriteComplete.gameObject.SetActive(false);
                break;
            case QuestModel.Param.Status.ClearedComplete:
                m_SpriteNewBG.gameObject.SetActive(false);
                m_SpriteNewShine.gameObject.SetActive(false);
                m_SpriteClearedQuestion.gameObject.SetActive(false);
                // A fully cleared quest shows the complete badge when its sub-missions are done
                // and the plain cleared badge otherwise.
                if (subMissionComplete)
                {
                    m_SpriteCleared.gameObject.SetActive(false);
                    m_SpriteComplete.gameObject.SetActive(true);
                }
                else
                {
                    m_SpriteCleared.gameObject.SetActive(true);
                    m_SpriteComplete.gameObject.SetActive(false);
                }
                break;
	
            case QuestModel.Param.Status.Normal:
            default:
                m_SpriteNewBG.gameObject.SetActive(false);
                m_SpriteNewShine.gameObject.SetActive(false);
                m_SpriteCleared.gameObject.SetActive(false);
                m_SpriteClearedQuestion.gameObject.SetActive(false);
                m_SpriteComplete.gameObject.SetActive(false);
                break;
        }
    }
    /// <summary>
    /// Loops without end: the background springs elastically from a squashed 1.25 by 0.5 scale to
    /// full size over 0.75 seconds, the shine restarts, and after a 1.75 second pause a 0.01 second
    /// tween returns it to the squashed scale and calls this method again, about 2.5 seconds per
    /// cycle.
    /// </summary>
    public void NewAnimation(GameObject obj, UISpriteAnimation spriteAnimation)
    {
        // Stopping the named tween first keeps repeated calls from running several loops on the
        // same object.
        iTween.StopByName(obj, "NewAnimation");
        Vector3 startScale = new Vector3(1.25f, 0.5f, 1.0f);

        System.Action resetAnimation = delegate
        {
            spriteAnimation.Reset();

            System.Action onComplete = () => { 
                NewAnimation(obj, spriteAnimation); 
            };

            iTween.ScaleTo(obj, iTween.Hash("name", "NewAnimation",
                                "scale", startScale,
                                "islocal", true,
                                "time", 0.01f,
                                "delay", 1.75f,
                                "oncomplete", onComplete
            ));
        };

        // Set directly so the elastic tween always starts from the squashed scale.
        obj.transform.localScale = startScale;

        iTween.ScaleTo(obj, iTween.Hash("name", "NewAnimation",
                                    "scale", Vector3.one,
                                    "islocal", true,
                                    "time", 0.75f,
                                    "easetype", iTween.EaseType.easeOutElastic,
                                    "oncomplete", resetAnimation
        ));
    }
    /// <summary>
    /// Ignores the pressed object and passes the stored entry to the callback if one was given.
    /// </summary>
    void OnButton(GameObject buttonObj)
    {
        if (m_OnButton != null)
        {
            m_OnButton(m_EventLocation);
        }
    }

    // VIP関連
    private void ShowVIP()
    {
        // A tiered entry shows its tier text and shows the lock only while still locked, a locked
        // entry also hiding the date label; an entry without a tier hides both.
        if (m_EventLocation.openedVipLevel > 0)
        {
            if (m_EventLocation.vipLocked)
            {
                m_VipLock.gameObject.SetActive(true);
                m_LabelDate.gameObject.SetActive(false);
            }
            else
            {
                // クエストが解放済み
                m_VipLock.gameObject.SetActive(false);
            }
            m_VipInfo.gameObject.SetActive(true);
            m_VipInfo.text = m_EventLocation.GetVipText();
        }
        else
        {
            m_VipLock.gameObject.SetActive(false);
            m_VipInfo.gameObject.SetActive(false);
        }
    }
}
