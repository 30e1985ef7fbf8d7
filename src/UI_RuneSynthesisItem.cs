/*
 * Shows one fragment tile in the synthesis grid and tracks how many of it are placed. Tapping the
 * tile adds one and "Button Del" removes one, but only when the parent's callback returns true.
 * Adding is capped at the owned count. Holding either one for over 0.5 s repeats the action every
 * 0.1 s.
 */
using System;
using UnityEngine;

/// <summary>
/// ルーン合成画面の欠片アイテム.
/// </summary>
public class UI_RuneSynthesisItem : UI_DebrisCharaItem
{
    private const float PRESS_ADD_SYNTHESIS_EXP_DELTA = 0.1f;
    private const float LONG_PRESS_JUDGE = 0.5f;

    [SerializeField] private GameObject m_DelButton;
    [SerializeField] private UILabel m_DebrisCostNum;
    [SerializeField] private UIEventListener m_DelPressHook;

    private bool m_IsPressing;
    private bool m_IsDelPressing;
    private float m_PressStartTime;
    private float m_PressDeltaTime;

    /// <summary>
    /// A press counts as long after more than 0.5 s of real time since it began.
    /// </summary>
    private bool IsLongPressing { get { return m_IsPressing && Time.realtimeSinceStartup - m_PressStartTime > LONG_PRESS_JUDGE; } }
    private bool IsDelLongPressing { get { return m_IsDelPressing && Time.realtimeSinceStartup - m_PressStartTime > LONG_PRESS_JUDGE; } }

    private UI_RuneDebrisSynthesis.DebrisCardModelEx m_CardDebrisEx;

    public delegate bool OnAddSynthesisExp(DebrisCardModel cardDebris);

    public OnAddSynthesisExp m_OnPutSynthesisExp;
    public OnAddSynthesisExp m_OnDelSynthesisExp;

    private int m_DebrisPutForSynthesis;
    /// <summary>
    /// The setter also toggles the delete button and labels, and writes the value into
    /// m_CardDebrisEx. That field and m_DebrisCountTotal must therefore be set first. For example,
    /// 3 placed of 10 owned shows "3/10" in two colours.
    /// </summary>
    private int DebrisPutCount
    {
        get
        {
            return m_DebrisPutForSynthesis;
        }

        set
        {
            m_DebrisPutForSynthesis = value;
            m_DelButton.SetActive(m_DebrisPutForSynthesis > 0);
            m_DebrisCostNum.gameObject.SetActive(m_DebrisPutForSynthesis > 0);
            m_DebrisCostNum.text = string.Format("[d70d00]{0}[-][4c2e00]/{1}[-]", m_DebrisPutForSynthesis, m_DebrisCountTotal);
            m_DebrisNum.gameObject.SetActive(m_DebrisPutForSynthesis <= 0);        

            m_CardDebrisEx.m_DebrisPutForSynthesis = m_DebrisPutForSynthesis;
        }
    }

    private int m_DebrisCountTotal;

    void Awake()
    {
        // Removing before adding leaves exactly one subscription.
        m_DelPressHook.onPress -= OnDelPress;
        m_DelPressHook.onPress += OnDelPress;

        m_DelPressHook.onDragOut -= OnDelDragOut;
        m_DelPressHook.onDragOut += OnDelDragOut;
    }

    /// <summary>
    /// アイテム情報の設定.
    /// </summary>
    /// <param name="cardModel">受け取るカード情報</param>
    /// <param name="onClick">アイコンクリック時の処理</param>
    public override void Open(DebrisCardModel cardModel, Action<UI_DebrisCharaItem> onClick)
    {
        m_DelButton.SetActive(false);
        // Set before base.Open and the DebrisPutCount assignment, because the setter formats this
        // total.
        m_DebrisCountTotal = cardModel.num;

        base.Open(cardModel, delegate(UI_DebrisCharaItem item)
        {
            OnAddRuneExp();
        });

        // Restores the count placed on this fragment earlier, for example before a page change.
        m_CardDebrisEx = cardModel as UI_RuneDebrisSynthesis.DebrisCardModelEx;
        DebrisPutCount = m_CardDebrisEx.m_DebrisPutForSynthesis;
    }

    private void OnAddRuneExp()
    {
        if (DebrisPutCount >= m_DebrisCountTotal)
        {
            return;
        }

        if (m_OnPutSynthesisExp != null && m_OnPutSynthesisExp(m_CardDebris))
        {
            DebrisPutCount++;
        }
    }

    private void OnDelRuneExp()
    {
        if (DebrisPutCount <= 0)
        {
            return;
        }

        if (m_OnDelSynthesisExp != null && m_OnDelSynthesisExp(m_CardDebris))
        {
            DebrisPutCount--;
        }
    }

    public void OnButton(GameObject buttonObj)
    {
        switch(buttonObj.name)
        {
            case "Button Del":
                OnDelRuneExp();
                break;
        }
    }

    void OnPress(bool isPressed)
    {
        // Starting a tile press cancels any delete press; OnDelPress does the reverse. A change of
        // state resets the repeat timer.
        m_IsDelPressing = false;

        if (m_IsPressing != isPressed)
        {
            m_IsPressing = isPressed;
            m_PressDeltaTime = 0f;

            if (m_IsPressing)
            {
                m_PressStartTime = Time.realtimeSinceStartup;
            }
        }
    }

    void OnDelPress(GameObject gObj, bool isPressed)
    {
        m_IsPressing = false;

        if (m_IsDelPressing != isPressed)
        {
            m_IsDelPressing = isPressed;
            m_PressDeltaTime = 0f;

            if (m_IsDelPressing)
            {
                m_PressStartTime = Time.realtimeSinceStartup;
            }
        }
    }

    void OnDelDragOut(GameObject gObj)
    {
        if (m_IsDelPressing)
        {
            m_IsDelPressing = false;
            m_PressDeltaTime = 0f;
        }
    }

    void OnDragOut()
    {
        if (m_IsPressing)
        {
            m_IsPressing = false;
            m_PressDeltaTime = 0f;
        }
    }

    void Update()
    {
        if (IsLongPressing || IsDelLongPressing)
        {
            // Frame time accumulates only after the long-press threshold. Each time it passes 0.1
            // s, one add or remove fires and 0.1 is subtracted, so any leftover time carries into
            // the next interval.
            m_PressDeltaTime += Time.deltaTime;

            if (m_PressDeltaTime > PRESS_ADD_SYNTHESIS_EXP_DELTA)
            {
                if (m_IsPressing)
                {
                    OnAddRuneExp();
                }

                if (m_IsDelPressing)
                {
                    OnDelRuneExp();
                }

                m_PressDeltaTime -= PRESS_ADD_SYNTHESIS_EXP_DELTA;
            }
        }        
    }
}
