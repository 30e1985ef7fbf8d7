/*
 * Fills the top status bar from GlobalDataManager's player data: name, rank, level, experience
 * bar, gold, soul and crystal, a badge count and a VIP logo created on the first refresh. It also
 * drives a boost indicator. showBoostType holds the boost element on display, SearchBoostType
 * moves it along the Type1 cycle until it finds an element that is still valid, and each frame
 * UpdateBoostTimer counts waitBoostTime down. When the count runs out it starts the
 * ChangeBoostType coroutine, which fades the sprite out, steps to the next type and fades it back
 * in. StopBoostTimer hides the indicator and resets this state whenever no boost is active or the
 * shown one has ended.
 */
using System;
using System.Collections;
using UnityEngine;
using CallbackDefs;
using CodeStage.AntiCheat.ObscuredTypes;


public class UI_TopMenu : MonoBehaviour
{
    [SerializeField]
    private UIController.UIBadge m_BadgeMenu;
    [SerializeField]
    private UILabel m_LabelRankValue;
    [SerializeField]
    private UILabel m_LabelName;
    [SerializeField]
    private UILabel m_LabelRankName;
    [SerializeField]
    private UISlider m_SliderExp;

    [SerializeField]
    private UILabel m_LabelGold;
    [SerializeField]
    private UILabel m_LabelSoul;
    [SerializeField]
    private UILabel m_LabelCrystal;

    [SerializeField]
    private GameObject m_ObjectBoost;
    [SerializeField]
    private UITexture m_TextureBoostIcon;
    [SerializeField]
    private UISprite m_SpriteBoostType;
    [SerializeField]
    private UISprite m_SpriteBoostRatio;
    [SerializeField]
    private UISlider m_SliderBoostTime;
    [SerializeField]
    private UILabel m_LabelBoostTime;

    private UI_VipLogo m_VipLogo;

    /// <summary>
    /// How long each boost type stays on display; waitBoostTime is reset to this and counted down
    /// by TimeManager's DeltaTime3D each frame.
    /// </summary>
    private static float changeBoostTime = 5f;
    /// <summary>
    /// Both button transforms stay null until ShowOnlyTopStatus looks them up by name, so Refresh
    /// can only re-show them after that call.
    /// </summary>
    private Transform m_ButtonItem;
    private Transform m_ButtonMenu;

    private const float m_fHideBoostEaseTime = 0.2f;
    private const float m_fShowBoostEaseTime = 0.2f;
    /// <summary>
    /// The tween names let iTween.StopByName cancel a fade that is still running when the player
    /// taps the boost area.
    /// </summary>
    private string m_HideBooseEaseName = "tweenHideBoostInfo";
    private string m_ShowBoostEaseName = "tweenShowBoostInfo";

    /// <summary>
    /// None means no boost type is picked; UpdateBoostTimer then runs a search starting from
    /// Type1_Exp.
    /// </summary>
    private BoostType showBoostType;
    /// <summary>
    /// Countdown to the next automatic switch; it starts at changeBoostTime and is reset whenever
    /// SearchBoostType moves to another type.
    /// </summary>
    private float waitBoostTime;

    private Refer.BoostCategory nowBoostCategory = Refer.BoostCategory.None;

    /// <summary>
    /// Re-reads the player data each time the menu becomes active.
    /// </summary>
    private void OnEnable()
    {
        Refresh();
    }

    private void Update()
    {
        UpdateBoostTimer();
    }

    public void Refresh()
    {
        // The logo is created only once, under the name label's parent; later refreshes only
        // reopen it with the current VIP level.
        if (null == m_VipLogo)
        {
            m_VipLogo = CNFeatureManager.I.AppendUI<UI_VipLogo>(
                "UI_VipLogo", 
                m_LabelName.transform.parent, 
                null);
            m_VipLogo.transform.localScale = new Vector3(0.5f, 0.5f, 1f);
            m_VipLogo.transform.localPosition = new Vector3(-115f, -5f, 0f);
            m_VipLogo.SetDepth(9);
        }

        // Font sizes and label positions are applied on every refresh, overriding whatever the
        // scene holds.
        m_LabelName.fontSize = 23;
        m_LabelRankName.fontSize = 23;

        m_LabelName.transform.localPosition = new Vector3(25f, 16f, 0f);
        m_LabelRankName.transform.localPosition = new Vector3(25f, -14f, 0f);

		m_VipLogo.Open( 
			Singleton<GlobalDataManager>.I.m_Player.status.vipLevel,
			false, 
			true,
			"SystemGUI", false);
		
        // Undoes ShowOnlyTopStatus: the buttons and the boost group's parent are shown again.
        if (m_ButtonItem != null)
        {
            m_ButtonItem.gameObject.SetActive(true);
        }

        if (m_ButtonMenu != null)
        {
            m_ButtonMenu.gameObject.SetActive(true);
        }

        // The parent is toggled here, while m_ObjectBoost itself is shown and hidden by the boost
        // timer.
        if (m_ObjectBoost != null)
        {
            m_ObjectBoost.transform.parent.gameObject.SetActive(true);
        }

        // The name shows as "???" until the player's IsModiedName flag is set.
        m_LabelName.text = Singleton<GlobalDataManager>.I.m_Player.info.IsModiedName
            ? Singleton<GlobalDataManager>.I.m_Player.info.name
            : "???";

        m_LabelRankName.text = Singleton<GlobalDataManager>.I.m_Player.status.bpName;
        m_SliderExp.value = Singleton<GlobalDataManager>.I.m_Player.status.ExpProgress01;

        m_LabelGold.text = Singleton<GlobalDataManager>.I.m_Player.status.gold.ToString("#,0");
        m_LabelSoul.text = Singleton<GlobalDataManager>.I.m_Player.status.soul.ToString("#,0");
        m_LabelCrystal.text = Singleton<GlobalDataManager>.I.m_Player.status.crystal.ToString("#,0");

        // The badge adds presentNum and noReadNum, for example 2 presents and 3 unread give 5, but
        // shows 0 while the name flag is unset.
        var badgeNum = Singleton<GlobalDataManager>.I.m_Player.info.IsModiedName
            ? Singleton<GlobalDataManager>.I.m_Player.status.presentNum
            + Singleton<GlobalDataManager>.I.m_Player.status.noReadNum
            : 0;
        m_BadgeMenu.SetNum(badgeNum);

        // Applies the boost state at once; like the per-frame call, it also subtracts one
        // DeltaTime3D from waitBoostTime.
        UpdateBoostTimer();

        RefreshBrigadeLv();
    }

    public void RefreshBrigadeLv()
    {
        var x = Singleton<GlobalDataManager>.I.m_Player.status.level;
        m_LabelRankValue.text = x.ToString();
    }

    /// <summary>
    /// Runs when the BoostStatus button is pressed and switches to the next boost type straight
    /// away, without waiting for the countdown.
    /// </summary>
    private void RequestChangeBoostType()
    {
        var category = (null != Singleton<GlobalDataManager>.I)
            ? (Refer.BoostCategory)Singleton<GlobalDataManager>.I.m_Player.status.boostType
            : Refer.BoostCategory.None;
        switch((Refer.BoostCategory)Singleton<GlobalDataManager>.I.m_Player.status.boostType) {
        case Refer.BoostCategory.BC_04_01:
        case Refer.BoostCategory.BC_04_02:
        case Refer.BoostCategory.BC_05_01:
        case Refer.BoostCategory.BC_05_02:
            {
                category = (Refer.BoostCategory)((int)category / 10);
            } break;
        }
        


        // The string form of StopCoroutine is needed because UpdateBoostTimer starts the coroutine
        // by name; both fades are stopped as well, so no tween keeps writing alpha afterwards.
        StopCoroutine("ChangeBoostType");
        iTween.StopByName(m_SpriteBoostType.gameObject, m_ShowBoostEaseName);
        iTween.StopByName(m_SpriteBoostType.gameObject, m_HideBooseEaseName);

        // ShiftBoostType steps to the next type, skips past elements that have ended and redraws
        // the indicator; it gives None when no boost is active.
        ShiftBoostType();

        if (showBoostType == BoostType.None)
        {
            StopBoostTimer();
            return;
        }

        // A fade cancelled halfway could leave the sprite partly transparent, so alpha is restored
        // to full.
        m_SpriteBoostType.alpha = 1f;

        SearchBoostType();
        SetupBoostIndicator();
    }
    
    /// <summary>
    /// Keeps showBoostType while its element passes ValidateWithDateTime; otherwise it moves to the
    /// next Type1 type, resets waitBoostTime and checks again by recursion. For example, if Exp has
    /// ended and Money is valid, it stops at Money with a full wait. Starting from None, it begins
    /// at Type1_Exp. Values outside Type1 match no case and are left as they are.
    /// </summary>
    private void SearchBoostType() 
    {
        if ( false == Singleton<GlobalDataManager>.I.m_Player.status.boostInfo.IsBoosted() ) {
            showBoostType = BoostType.None;
            return;
        }

        switch ( showBoostType )
        {
            case BoostType.None:
                showBoostType = BoostType.Type1_Exp;
                waitBoostTime = changeBoostTime;
                SearchBoostType();
                break;

            case BoostType.Type1_Exp:
                if (Singleton<GlobalDataManager>.I.m_Player.status.boostInfo.exp.ValidateWithDateTime())
                    return;
                showBoostType = BoostType.Type1_Money;
                waitBoostTime = changeBoostTime;
                SearchBoostType();
                break;

            case BoostType.Type1_Money:
                if (Singleton<GlobalDataManager>.I.m_Player.status.boostInfo.money.ValidateWithDateTime())
                    return;
                showBoostType = BoostType.Type1_Soul;
                waitBoostTime = changeBoostTime;
                SearchBoostType();
                break;

            case BoostType.Type1_Soul:
                if (Singleton<GlobalDataManager>.I.m_Player.status.boostInfo.soul.ValidateWithDateTime())
                    return;
                showBoostType = BoostType.Type1_Rune;
                waitBoostTime = changeBoostTime;
                SearchBoostType();
                break;

            case BoostType.Type1_Rune:
                if (Singleton<GlobalDataManager>.I.m_Player.status.boostInfo.rune.ValidateWithDateTime())
                    return;
                showBoostType = BoostType.Type1_Love;
                waitBoostTime = changeBoostTime;
                SearchBoostType();
                break;

            case BoostType.Type1_Love:
                if (Singleton<GlobalDataManager>.I.m_Player.status.boostInfo.love.ValidateWithDateTime())
                    return;
                showBoostType = BoostType.Type1_Exp;
                waitBoostTime = changeBoostTime;
                SearchBoostType();
                break;

        }
    }

    /// <summary>
    /// After this reset, the next UpdateBoostTimer search starts again from Type1_Exp.
    /// </summary>
    private void StopBoostTimer()
    {
        StopCoroutine("ChangeBoostType");
        m_ObjectBoost.SetActive(false);
        showBoostType = BoostType.None;
        nowBoostCategory = Refer.BoostCategory.None;
    }

    /// <summary>
    /// Runs every frame and also from Refresh; it hides the indicator whenever IsBoosted is false.
    /// </summary>
    private void UpdateBoostTimer()
    {
        if ( Singleton<GlobalDataManager>.I.m_Player.status.boostInfo.IsBoosted() == false) {
            StopBoostTimer();
            return;
        }

        // No type is shown yet, so one is searched for; if the search still finds none, the
        // indicator is stopped.
        if ( BoostType.None == showBoostType ) {
            SearchBoostType();
            if ( BoostType.None == showBoostType ) {
                StopBoostTimer();
                return;
            }    
        }

        m_ObjectBoost.SetActive(true);

        // The indicator is redrawn every frame so the remaining-time label and slider stay
        // current.
        SetupBoostIndicator();

        // For example, with changeBoostTime at 5, the fade starts after about 5 units of
        // DeltaTime3D. The countdown is reset at once, so the next period runs while the 0.2 s
        // fade plays.
        waitBoostTime -= Singleton<TimeManager>.I.DeltaTime3D;
        if ( 0f >= waitBoostTime ) {
            StartCoroutine("ChangeBoostType");
            waitBoostTime = changeBoostTime;
        }
    }

    /// <summary>
    /// Looks up the BoostElement for showBoostType and draws its remaining time and its ratio; any
    /// type outside Type1 stops the timer.
    /// </summary>
    private void SetupBoostIndicator()
    {
        UserStatusModel.BoostElement now = null;

        switch ( showBoostType ) {
            case BoostType.Type1_Exp:   now = Singleton<GlobalDataManager>.I.m_Player.status.boostInfo.exp; break;
            case BoostType.Type1_Money: now = Singleton<GlobalDataManager>.I.m_Player.status.boostInfo.money; break;
            case BoostType.Type1_Soul:  now = Singleton<GlobalDataManager>.I.m_Player.status.boostInfo.soul; break;
            case BoostType.Type1_Rune:  now = Singleton<GlobalDataManager>.I.m_Player.status.boostInfo.rune; break;
            case BoostType.Type1_Love:  now = Singleton<GlobalDataManager>.I.m_Player.status.boostInfo.love; break;
            default: StopBoostTimer(); return;
        }

		// elapsedTime holds the time left until BoostEndDate, measured against UtcNow, so
		// BoostEndDate is compared as a UTC time.
		var elapsedTime = now.BoostEndDate - System.DateTime.UtcNow;
		
        // An element whose end time has passed hides the indicator, and the type is reset to None.
        if (elapsedTime.Ticks <= 0) {
            StopBoostTimer();
            return;
        }

		// The slider shows the share of boostEffectTime that is left, clamped to 0–1; for example,
		// 1800 seconds left of 3600 gives 0.5.
		m_SliderBoostTime.value = Mathf.Clamp01( (float)elapsedTime.TotalSeconds / Singleton<GlobalDataManager>.I.m_Player.status.boostEffectTime );

		// Only the largest nonzero unit is shown: 1 day 5 hours shows 1 plus the day text, and 90
		// seconds shows 1 plus the minute text.
		if ( 0 < elapsedTime.Days )
		{
			m_LabelBoostTime.text = elapsedTime.Days.ToString() + Singleton<MessageManager>.I.GetMessage( Message.Common_msg.TIME_DAY );
		} else if ( 0 < elapsedTime.Hours )
		{
			m_LabelBoostTime.text = elapsedTime.Hours.ToString() + Singleton<MessageManager>.I.GetMessage( Message.Common_msg.TIME_HOUR );
		} else if ( 0 < elapsedTime.Minutes )
		{
			m_LabelBoostTime.text = elapsedTime.Minutes.ToString() + Singleton<MessageManager>.I.GetMessage( Message.Common_msg.TIME_MINUTE );
		} else
		{
			m_LabelBoostTime.text = elapsedTime.Seconds.ToString() + Singleton<MessageManager>.I.GetMessage( Message.Common_msg.TIME_SECOND );
		}

        m_SpriteBoostType.spriteName = GetBoostTypeSpriteName( showBoostType );
        m_SpriteBoostRatio.spriteName = GetBoostRatioSpriteName( now.boostRatio );
    }

    /// <summary>
    /// Maps a type to its sprite name; for example, Type1_Money gives "txt_boost_gold", and types
    /// not listed give "txt_boost_" with an empty suffix.
    /// </summary>
    private string GetBoostTypeSpriteName( BoostType boostType )
    {
        var result = string.Empty;
		switch ( boostType ) {
            case BoostType.Type1_Exp:
            case BoostType.Type3_Exp:   result = "exp"; break;
		
			case BoostType.Type1_Money: result = "gold"; break;
		
			case BoostType.Type1_Soul:  result = "soul"; break;
		
			case BoostType.Type1_Rune:
            case BoostType.Type2_Rune:  result = "rune"; break;
		
			case BoostType.Type1_Love:  result = "love"; break;
		}
        return string.Format("txt_boost_{0}", result); 
    }

    /// <summary>
    /// For example, a ratio of 2 gives "txt_boost_mul_2".
    /// </summary>
    private string GetBoostRatioSpriteName( int ratio )
    {
        return string.Format("txt_boost_mul_{0}", ratio);
    }
   
    
    /// <summary>
    /// Fades the type sprite out, waits out the fade, switches the type (ShiftBoostType also
    /// updates the sprite name) and fades it back in. The named tweens can be cancelled by
    /// RequestChangeBoostType.
    /// </summary>
    private IEnumerator ChangeBoostType()
    {
        iTween.ValueTo(m_SpriteBoostType.gameObject, iTween.Hash(
            "name", m_HideBooseEaseName,
            "from", 1f, "to", 0f, "time", m_fHideBoostEaseTime,
            "onupdate",
            new Action<float>((v) =>
            {
                m_SpriteBoostType.alpha = v;
            })
        ));
        yield return new WaitForSeconds(m_fHideBoostEaseTime);

        ShiftBoostType();

        iTween.ValueTo(m_SpriteBoostType.gameObject, iTween.Hash(
            "name", m_ShowBoostEaseName,
            "from", 0f, "to", 1f, "time", m_fShowBoostEaseTime,
            "onupdate",
            new Action<float>((v) =>
            {
                m_SpriteBoostType.alpha = v;
            })
        ));

    }
    /// <summary>
    /// For the Type1 values, returns the next one in the cycle Exp, Money, Soul, Rune, Love and
    /// back to Exp.
    /// </summary>
    private BoostType GetNextBoostType(BoostType boostType)
    {
        BoostType nextBoostType = BoostType.None;
        switch (boostType)
        {
            case BoostType.Type1_Exp:       nextBoostType = BoostType.Type1_Money; break;
            case BoostType.Type1_Money:     nextBoostType = BoostType.Type1_Soul; break;
            case BoostType.Type1_Soul:      nextBoostType = BoostType.Type1_Rune; break;
            case BoostType.Type1_Rune:      nextBoostType = BoostType.Type1_Love; break;
            case BoostType.Type1_Love:      nextBoostType = BoostType.Type1_Exp; break;
            case BoostType.Type2_Exp:       showBoostType = BoostType.Type2_Mpney; break;
            case BoostType.Type2_Mpney:     showBoostType = BoostType.Type2_Soul; break;
            case BoostType.Type2_Soul:      showBoostType = BoostType.Type2_Rune; break;
            case BoostType.Type2_Rune:      showBoostType = BoostType.Type2_Exp; break;
            case BoostType.Type3_Exp:       showBoostType = BoostType.Type3_Money; break;
            case BoostType.Type3_Money:     showBoostType = BoostType.Type3_Soul; break;
            case BoostType.Type3_Soul:      showBoostType = BoostType.Type3_Rune; break;
            case BoostType.Type3_Rune:      showBoostType = BoostType.Type3_Exp; break;
        }
        return nextBoostType;

    }

    /// <summary>
    /// Steps to the next type; SearchBoostType then skips any elements that have ended, and the
    /// indicator is redrawn for the type it settles on.
    /// </summary>
    private void ShiftBoostType()
    {

        BoostType nextBoostType = GetNextBoostType(showBoostType);
        showBoostType = nextBoostType;
        SearchBoostType();
        SetupBoostIndicator();
    }

    /// <summary>
    /// Hides the Item and Menu children and the boost group so that only the status part of the bar
    /// stays visible; Refresh shows them again.
    /// </summary>
    public void ShowOnlyTopStatus()
    {
        if (m_ButtonItem == null)
        {
            m_ButtonItem = transform.FindChild("Item");
        }

        if (m_ButtonItem != null)
        {
            m_ButtonItem.gameObject.SetActive(false);
        }

        if (m_ButtonMenu == null)
        {
            m_ButtonMenu = transform.FindChild("Menu");
        }

        if (m_ButtonMenu != null)
        {
            m_ButtonMenu.gameObject.SetActive(false);
        }

        if (m_ObjectBoost != null)
        {
            m_ObjectBoost.transform.parent.gameObject.SetActive(false);
        }
    }

    private enum BoostType
    {
        None,

        Type1_Exp,
        Type1_Money,
        Type1_Soul,
        Type1_Rune,
        Type1_Love,

        Type2_Exp,
        Type2_Mpney,
        Type2_Soul,
        Type2_Rune,

        Type3_Exp,
        Type3_Money,
        Type3_Soul,
        Type3_Rune,
    }

    private string GetBoostTextSpriteName( BoostType type )
    {
        var result = string.Empty;
        switch( type )
        {
            case BoostType.Type1_Exp:
            case BoostType.Type2_Exp:
                result = "txt_Boost_exp2";
                break;

            case BoostType.Type3_Exp:
                result = "txt_Boost_exp3";
                break;
            
            case BoostType.Type1_Money:
            case BoostType.Type2_Mpney:
                result = "txt_Boost_gold2";
                break;
            
            case BoostType.Type3_Money:
                result = "txt_Boost_gold3";
                break;

            case BoostType.Type1_Soul:
            case BoostType.Type2_Soul:
                result = "txt_Boost_soul2";
                break;
            
            case BoostType.Type3_Soul:
                result = "txt_Boost_soul3";
                break;

            case BoostType.Type1_Rune:
            case BoostType.Type2_Rune:
                result = "txt_Boost_rune2";
                break;

            case BoostType.Type3_Rune:
                result = "txt_Boost_rune3";
                break;
        }
        
        return result;
    }

    /// <summary>
    /// Chooses the action by the name of the pressed object; only "BoostStatus" is handled.
    /// </summary>
    public void OnButton(GameObject obj)
    {
        switch (obj.name)
        {
            case "BoostStatus": RequestChangeBoostType(); break;
        }

    }
}
