/*
 * Renders one follower slot in a unit list. A filled slot shows the unit with its retinue flag,
 * retinue icons and deck or protagonist masks; otherwise an empty or locked placeholder appears.
 * Mask flags set through EnableInDeckMask and EnabelProtagonistMask only take effect on the next
 * Open. EnableShowSkillDetail wires a tap that briefly shows the unit's main skill description.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class UI_UnitListItem_Valet : UI_UnitListItem
{
	/// <summary>
	/// A follower slot as Open's valetSlotFlag takes it: the unit shown, an empty slot, a locked slot.
	/// </summary>
	public enum FOLLOWER_TYPE
	{
		FOLLOWED = 0,
		NOT = 1,
		DEAD = 2,
	}

	[SerializeField] private GameObject m_IsRetinueFlag;
	[SerializeField] private GameObject[] m_RetinueIcons;
	[SerializeField] private GameObject m_EmptySlotRoot;
	[SerializeField] private GameObject m_LockedSlotRoot;
	[SerializeField] private GameObject m_InDeckMask;
	[SerializeField] private GameObject m_RetinueMask;
	[SerializeField] private GameObject m_ProtagonistMask;

	[SerializeField] public UILabel m_SkillDetail;

	protected bool isEnableInDeckMask = false;
	protected bool isEnableProtagonistMask = false;

	public bool EnableExplore { get; set; }

	public UI_UnitListItem_Valet()
	{
	}

	override public void Open(UnitModel.Param unit, ParamShowType paramShowType, bool isShowMark, List<UnitModel.Param> handUnits, bool isShowLimitBreakBar = false)
	{
		// Resets the placeholder roots, retinue mask and colour first, so a reused item doesn't
		// keep state from a previous slot.
		InitFollowerUI();
		base.Open(unit, paramShowType, isShowMark, handUnits, isShowLimitBreakBar);

		if (unit.FollowersInfo.IsFollowOthers == true)
		{
			m_IsRetinueFlag.SetActive(true);
		}
		else
		{
			m_IsRetinueFlag.SetActive(false);
		}

		// Icon i is shown only when fUnits has an entry at i and that entry is non-null. Extra
		// icons beyond the follower count are hidden.
		for (int i = 0; i < m_RetinueIcons.Length; i++)
		{
			if (i >= unit.FollowersInfo.fUnits.Count)
			{
				m_RetinueIcons[i].SetActive(false);
			}
			else
			{
				UnitModel.Param retinue = unit.FollowersInfo.fUnits[i];

				bool unsetRetinue = (retinue == null);

				m_RetinueIcons[i].SetActive(unsetRetinue == false);
			}
		}

		// Requires the flag from EnableInDeckMask, and the protagonist never gets the deck mask.
		m_InDeckMask.SetActive(isEnableInDeckMask && unit.IsInTheDeck() && unit.IsProtagonist() == false);

		m_ProtagonistMask.SetActive(isEnableProtagonistMask && unit.IsProtagonist());

        // The explore case overrides the mask text and shows the mask even when isEnableInDeckMask
        // is false. m_InDeckMask must carry a UILabel for this.
        if (EnableExplore && unit.Card.IsInExploreDeck)
        {
            m_InDeckMask.GetComponent<UILabel>().text = Singleton<MessageManager>.I.GetMessage(Message.Common_msg.EXPLORE_IN_EXPLORE2);
            m_InDeckMask.SetActive(true);
        }
	}

	public void Open(UnitModel.Param unit, ParamShowType paramShowType, bool isShowMark, List<UnitModel.Param> handUnits, int valetSlotFlag)
	{
		// The flag is compared with raw ints rather than FOLLOWER_TYPE. Values other than 0, 1 and
		// 2 change nothing.
		if (valetSlotFlag == 0)
		{
			this.Open(unit, paramShowType, isShowMark, handUnits, false);
		}
		else if (valetSlotFlag == 1)	//	Empty
		{
			InitFollowerUI();
			m_Root.SetActive(false);
			m_EmptySlotRoot.SetActive(true);
		}
		else if (valetSlotFlag == 2)	//	Locked
		{
			InitFollowerUI();
			m_Root.SetActive(false);
			m_LockedSlotRoot.SetActive(true);
		}
	}

	private void InitFollowerUI()
	{
		m_EmptySlotRoot.SetActive(false);
		m_LockedSlotRoot.SetActive(false);
		m_RetinueMask.SetActive(false);
		SetColorEnable(true);
	}

	public void EnableShowSkillDetail()
	{
		SetTouchEnable(true);

		// Removing before adding keeps exactly one subscription however often this is called.
		this.m_OnClick -= this.ShowSkillDetailOnClick;
		this.m_OnClick += this.ShowSkillDetailOnClick;
	}

	private void ShowSkillDetailOnClick(UI_UnitListItem item)
	{
		const string tweenName = "SkillDetailFadeOut";

		// Ends any earlier fade with the same name before the label is reset, so only one fade
		// runs.
		iTween.StopAndCompleteByName(m_SkillDetail.gameObject, tweenName);

		m_SkillDetail.gameObject.SetActive(true);

		m_SkillDetail.text = m_Unit.FollowersInfo.myMainSkill.mSkillInfo.description;
		m_SkillDetail.alpha = 1f;

		// The label stays fully visible for 2 seconds, then fades from 1 to 0 over 0.3 seconds and
		// is deactivated.
		iTween.ValueTo(m_SkillDetail.gameObject, iTween.Hash("name", tweenName, "from", 1, "to", 0, "time", 0.3f, "delay", 2,
			"onupdate", (Action<float>)((v) =>
			{
				m_SkillDetail.alpha = v;
			}),
			"oncomplete", (Action) (() =>
				{
					m_SkillDetail.gameObject.SetActive(false);
				})));
	}

	public void EnableInDeckMask(bool value)
	{
		this.isEnableInDeckMask = value;
	}

	public void EnabelProtagonistMask(bool value)
	{
		this.isEnableProtagonistMask = value;
	}

	/// <summary>
	/// The next Open runs InitFollowerUI and undoes this, so call it after Open.
	/// </summary>
	public void ShowIsRetinueMask()
	{
		m_RetinueMask.SetActive(true);
		SetColorEnable(false);
	}
}
