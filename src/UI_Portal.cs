/*
 * Runs the co-op portal screen. Open_Imp checks asset bundles, fetches the co-op quest list, loads
 * the portal counter prefab, parks every sub-menu, and then opens either Top or, for a pending
 * direct join, Room. After that, navigation goes through ChangePlace, which closes the menu for
 * CurrentPlace before opening the next one. The Select* properties carry the player's choices from
 * one step to the next. The nested serializable classes hold inspector-tuned iTween settings for
 * sliding panels in and out. A VIP level-up popup appears from Update only after both the open
 * sequence and the VIP info request have set their flags.
 */
using System;
using System.Linq;
using System.Collections;
using System.Collections.Generic;

using UnityEngine;

using MasterDataTable;

/// <summary>
/// ポータルUI
/// </summary>
public class UI_Portal : UIController
{
	/// <summary>
	/// Passed as the first argument to searchNumMenu.Open when the Search place is entered.
	/// </summary>
	private const int roomDigitNum = 5;

	// サブUI
	[SerializeField]
	UI_PortalTopMenu topMenu;

	/// <summary>
	/// Opened for plain missions, and for event missions whose hasBgImg() is false.
	/// </summary>
	[SerializeField]
	UI_PortalDifficultMenu difficultMenu;

	/// <summary>
	/// Opened instead of difficultMenu when SelectEventMission has a background image.
	/// </summary>
	[SerializeField]
	UI_PortalDifficultMenu difficultMenuEvent;

	//トップ画面news ボタンオブジェクト
	[SerializeField]
	GameObject buttonNews;

	/// <summary>
	/// Shared by the Quest and Event places, which open it with SelectMission and
	/// SelectEventMission respectively.
	/// </summary>
	[SerializeField]
	UI_PortalQuestMenu questMenu;

	[SerializeField]
	UI_PortalSelectMenu selectMenu;

	/// <summary>
	/// Used in place of selectMenu when GlobalDataManager.isEnableFollowMatch is true.
	/// </summary>
	[SerializeField]
	UI_PortalSelectMenu selectMenu2;

	[SerializeField]
	UI_PortalSearchNumMenu searchNumMenu;

	[SerializeField]
	UI_PortalRoomMenu roomMenu;

	// 背景
	[SerializeField]
	UISprite blackBG;

	/// <summary>
	/// Read by OnFadeInBlackBG and OnFadeOutBlackBG, which drive its alpha from the counter
	/// animation's ratio.
	/// </summary>
	public UISprite BlackBG { get { return blackBG; } }

	// カメラ
	private UI_PortalCounter m_PortalCounter;
	/// <summary>
	/// Null until Open_Imp has loaded the Portal_v2 prefab, and null again after Close destroys it.
	/// </summary>
	public UI_PortalCounter PortalCount { get { return m_PortalCounter; } }
	public Camera cameraPlayer;

	/// <summary>
	/// Created once in Open_Imp, and only while chat is enabled. ChangePlace hides it and only the
	/// normal Top branch shows it again.
	/// </summary>
	UI_PortalTalkButton m_PortalChatButton;

	// VIP
	UI_VipDetail m_VipDetail;
	/// <summary>
	/// Result of the VIP check made during Open_Imp. Update passes it to ShowVipLvUp.
	/// </summary>
	CheckVipModel.Param m_VipCheckInfo;
	/// <summary>
	/// Set true at the very end of Open_Imp.
	/// </summary>
	bool m_IsOpenOver;
	/// <summary>
	/// Set true only after a VIP level-up has refreshed the VIP info and created the detail UI.
	/// Without a level-up it stays false and Update never shows the popup.
	/// </summary>
	bool m_IsRequestOver;

	// アニメーション情報
	[Serializable]
	public class TopInfo
	{
		public iTween.EaseType m_EaseTypeListItemOut;
		public float m_EaseTimeListItemOut;
		public float m_DelayTimeListItem;
		public float m_EaseListItemLeft;

		public List<GameObject> m_ListItems = new List<GameObject>();

		/// <summary>
		/// Slides every list item left by m_EaseListItemLeft from its current x, staggering the
		/// start times by index. With three items and a delay of 0.1, the tweens start at 0, 0.1
		/// and 0.2. Only the tween of the last index (Count - 1) calls onComplete, so an empty list
		/// never calls it.
		/// </summary>
		public void AnimateToForward(System.Action onComplete)
		{
			Vector3 offsetListItems = Vector3.left * m_EaseListItemLeft;

			System.Action delegateOtherComplete = () => {};
			System.Action delegateComplete = () => { onComplete(); };

			// Pairs each item with its index so the stagger delay and the last-item check can both
			// use it.
			foreach(var item in m_ListItems.Select((v, i) => new { v, i }))
			{
				var forwardPosX = item.v.transform.localPosition.x + offsetListItems.x;
				iTween.MoveTo(item.v, iTween.Hash("x", forwardPosX, "islocal", true, "time", m_EaseTimeListItemOut, "delay", m_DelayTimeListItem * item.i, "easetype", m_EaseTypeListItemOut,
					"oncomplete", item.i >= m_ListItems.Count - 1 ? delegateComplete : delegateOtherComplete));
			}
		}
	}

	[Serializable]
	public class DifficultInfo
	{
		public iTween.EaseType m_EaseTypeListItemOut;
		public iTween.EaseType m_EaseTypeTitleOut;
		public float m_EaseTimeListItemOut;
		public float m_EaseTimeTitleOut;
		public iTween.EaseType m_EaseTypeButtonOut;
		public float m_EaseTimeButtonOut;

		public iTween.EaseType m_EaseTypeListItemIn;
		public iTween.EaseType m_EaseTypeTitleIn;
		public float m_EaseTimeListItemIn;
		public float m_EaseTimeTitleIn;
		public iTween.EaseType m_EaseTypeButtonIn;
		public float m_EaseTimeButtonIn;

		public float m_DelayTimeListItem;

		public float m_EaseTitleLeft;
		public float m_EaseListItemRight;
		public float m_EaseListItemLeft;
		public float m_EaseButtonDown;

		public GameObject m_LocationName;
		public GameObject m_BtnBack;
		public UITexture m_TextureImage;
		public GameObject m_LocationImageBG;
		public Vector3 m_BtnBackPos;

		public List<GameObject> m_ListItems = new List<GameObject>();

		/// <summary>
		/// Captures the back button's resting position. AnimateToForward computes the button's
		/// target from this value, so this call must come first.
		/// </summary>
		public void SetupDefaultPos()
		{
			m_BtnBackPos = m_BtnBack.transform.localPosition;
		}

		/// <summary>
		/// No tween is played; the callback runs at once.
		/// </summary>
		public void AnimateFromBackWard(System.Action onComplete)
		{
			onComplete();
		}

		/// <summary>
		/// The title moves to the absolute x of -m_EaseTitleLeft, the list items move relative to
		/// where they are, and the back button drops below its saved position. onComplete is tied
		/// only to the last list item's tween.
		/// </summary>
		public void AnimateToForward(System.Action onComplete)
		{
			m_LocationName.SetActive(true);
			iTween.MoveTo(m_LocationName, iTween.Hash(
				"x", -m_EaseTitleLeft, "islocal", true, "time", m_EaseTimeTitleOut, "easetype", m_EaseTypeTitleOut
			));

			Vector3 offsetListItems = Vector3.left * m_EaseListItemLeft;
			System.Action delegateComplete = () => { onComplete(); };
			System.Action delegateOtherComplete = () => {};

			foreach(var item in m_ListItems.Select((v, i) => new { v, i }))
			{
				var forwardPosX = item.v.transform.localPosition.x + offsetListItems.x;
				iTween.MoveTo(item.v, iTween.Hash(
					"x", forwardPosX, "islocal", true, "time", m_EaseTimeListItemOut, "delay", m_DelayTimeListItem  * item.i, "easetype", m_EaseTypeListItemOut,
					"oncomplete", item.i >= m_ListItems.Count - 1 ? delegateComplete : delegateOtherComplete
				));
			}

			iTween.MoveTo(m_BtnBack.gameObject, iTween.Hash(
				"position", m_BtnBackPos + Vector3.down * m_EaseButtonDown, "islocal", true, "time", m_EaseTimeButtonOut, "easetype", m_EaseTypeButtonOut
			));
		}
	}

	[Serializable]
	public class LocationInfo
	{
		public iTween.EaseType m_EaseTypeListItemOut;
		public iTween.EaseType m_EaseTypeTitleOut;
		public float m_EaseTimeListItemOut;
		public float m_EaseTimeTitleOut;
		public iTween.EaseType m_EaseTypeButtonOut;
		public float m_EaseTimeButtonOut;

		public iTween.EaseType m_EaseTypeListItemIn;
		public iTween.EaseType m_EaseTypeTitleIn;
		public float m_EaseTimeListItemIn;
		public float m_EaseTimeTitleIn;
		public iTween.EaseType m_EaseTypeButtonIn;
		public float m_EaseTimeButtonIn;

		public float m_DelayTimeListItem;

		public float m_EaseTitleLeft;
		public float m_EaseListItemRight;
		public float m_EaseListItemLeft;
		public float m_EaseButtonDown;

		public GameObject m_LocationName;

		public GameObject m_QuestInfo;
		public UILabel m_LabelBattlePoint;
		public UILabel m_QuestLabel;
		public UILabel m_QuestTitle;
		public UILabel m_QuestClearCondition;
		public UILabel m_QuestRestrict;
		public GameObject m_BtnBack;
		public Vector3 m_BtnBackPos;
		public List<GameObject> m_ListItems = new List<GameObject>();

		/// <summary>
		/// Must run before either animation, because both of them place the back button relative to
		/// m_BtnBackPos.
		/// </summary>
		public void SetupDefaultPos()
		{
			m_BtnBackPos = m_BtnBack.transform.localPosition;
		}

		/// <summary>
		/// Hides the location name, then pushes the quest info left and each item right by their
		/// offsets and tweens them all back to local x = 0. This assumes their resting x is 0. The
		/// last item's tween receives onComplete directly, so an empty list never calls it.
		/// </summary>
		public void AnimateFromBackWard(System.Action onComplete)
		{
			m_LocationName.SetActive(false);

			m_QuestInfo.transform.localPosition += Vector3.left * m_EaseTitleLeft;
			iTween.MoveTo(m_QuestInfo, iTween.Hash(
				"x", 0, "islocal", true, "time", m_EaseTimeTitleIn, "easetype", m_EaseTypeTitleIn
			));

			System.Action delegateOtherComplete = () => {};

			foreach(var item in m_ListItems.Select((v, i) => new { v, i }))
			{
				item.v.transform.localPosition += Vector3.right * m_EaseListItemRight;
				iTween.MoveTo(item.v, iTween.Hash(
					"x", 0, "islocal", true, "time", m_EaseTimeListItemIn, "delay", m_DelayTimeListItem * item.i, "easetype", m_EaseTypeListItemIn,
					"oncomplete", item.i >= m_ListItems.Count - 1 ? onComplete : delegateOtherComplete
				));
			}

			// The button is snapped below its saved position first, so it always rises from the
			// same start. This tween gives no easetype, so iTween's default curve applies.
			m_BtnBack.transform.localPosition = m_BtnBackPos + Vector3.down * m_EaseButtonDown;
			iTween.MoveTo(m_BtnBack.gameObject, iTween.Hash(
				"position", m_BtnBackPos, "islocal", true, "time", m_EaseTimeButtonIn
			));
		}

		/// <summary>
		/// The mirror of AnimateFromBackWard. Quest info moves to -m_EaseTitleLeft, items shift
		/// left from their current x, and the back button drops by m_EaseButtonDown.
		/// </summary>
		public void AnimateToForward(System.Action onComplete)
		{
			iTween.MoveTo(m_QuestInfo, iTween.Hash(
				"x", -m_EaseTitleLeft, "islocal", true, "time", m_EaseTimeTitleOut, "easetype", m_EaseTypeTitleOut
			));

			Vector3 offsetListItems = Vector3.left * m_EaseListItemLeft;
			System.Action delegateComplete = () => { onComplete(); };
			System.Action delegateOtherComplete = () => {};

			foreach(var item in m_ListItems.Select((v, i) => new { v, i }))
			{
				var forwardPosX = item.v.transform.localPosition.x + offsetListItems.x;
				iTween.MoveTo(item.v, iTween.Hash(
					"x", forwardPosX, "islocal", true, "time", m_EaseTimeListItemOut, "delay", m_DelayTimeListItem * item.i, "easetype", m_EaseTypeListItemOut,
					"oncomplete", item.i >= m_ListItems.Count - 1 ? delegateComplete : delegateOtherComplete
				));
			}

			iTween.MoveTo(m_BtnBack.gameObject, iTween.Hash(
				"position", m_BtnBackPos + Vector3.down * m_EaseButtonDown, "islocal", true, "time", m_EaseTimeButtonOut, "easetype", m_EaseTypeButtonOut
			));
		}
	}

	[Serializable]
	public class SelectInfo
	{
		public iTween.EaseType m_EaseTypeLocationOut;
		public iTween.EaseType m_EaseTypeLocationIn;
		public iTween.EaseType m_EaseTypeButtonOut;
		public iTween.EaseType m_EaseTypeButtonIn;
		public iTween.EaseType m_EaseTypeBackButtonOut;
		public iTween.EaseType m_EaseTypeBackButtonIn;
		public float m_EaseTimeLocationOut;
		public float m_EaseTimeLocationIn;
		public float m_EaseTimeButtonOut;
		public float m_EaseTimeButtonIn;
		public float m_EaseTimeBackButtonOut;
		public float m_EaseTimeBackButtonIn;
		public float m_EaseLocationOffset;
		public float m_EaseButtonOffset;
		public float m_EaseClaseButtonOffset;
		public GameObject m_QuestInfo;
		public GameObject m_CreateButton;
		public GameObject m_JoinButton;
		public GameObject m_BackButton;
		public GameObject m_RandomJoinButton;
		public GameObject m_FollowJoinButton;

		/// <summary>
		/// Each completed tween decrements a shared counter, and onComplete runs when the counter
		/// reaches 0. There are five tweens when m_FollowJoinButton is null. When it is set there
		/// are six, so onComplete fires on the fifth completion and the sixth only takes the
		/// counter to -1.
		/// </summary>
		public void AnimateFromBackWard(System.Action onComplete)
		{
			int remainTweenCount = 5;
			System.Action delegateComplete = () => { remainTweenCount--; if(remainTweenCount == 0) onComplete(); };

			// Assigns localPosition outright rather than offsetting it, so y and z also become 0.
			// The element always starts at (-m_EaseLocationOffset, 0, 0), whatever its previous
			// position.
			m_QuestInfo.transform.localPosition = Vector3.left * m_EaseLocationOffset;
			iTween.MoveTo(m_QuestInfo, iTween.Hash(
				"x", 0, "islocal", true, "time", m_EaseTimeLocationOut, "easetype", m_EaseTypeLocationOut,
				"oncomplete", delegateComplete
			));

			m_CreateButton.transform.localPosition = Vector3.right * m_EaseButtonOffset;
			iTween.MoveTo(m_CreateButton, iTween.Hash(
				"x", 0, "islocal", true, "time", m_EaseTimeButtonOut, "easetype", m_EaseTimeButtonOut,
				"oncomplete", delegateComplete
			));

			m_JoinButton.transform.localPosition = Vector3.right * m_EaseButtonOffset;
			iTween.MoveTo(m_JoinButton, iTween.Hash(
				"x", 0, "islocal", true, "time", m_EaseTimeButtonOut, "easetype", m_EaseTimeButtonOut,
				"oncomplete", delegateComplete
			));

			m_RandomJoinButton.transform.localPosition = Vector3.right * m_EaseButtonOffset;
			iTween.MoveTo(m_RandomJoinButton, iTween.Hash(
				"x", 0, "islocal", true, "time", m_EaseTimeButtonOut, "easetype", m_EaseTimeButtonOut,
				"oncomplete", delegateComplete
			));

			// The follow-join button is optional, and its tween shares the same completion
			// counter.
			if(null != m_FollowJoinButton)
			{
				m_FollowJoinButton.transform.localPosition = Vector3.right * m_EaseButtonOffset;
				iTween.MoveTo(m_FollowJoinButton, iTween.Hash(
					"x", 0, "islocal", true, "time", m_EaseTimeButtonOut, "easetype", m_EaseTimeButtonOut,
					"oncomplete", delegateComplete
				));
			}

			// The back button enters vertically, starting m_EaseClaseButtonOffset below the origin
			// and tweening to y = 0.
			m_BackButton.transform.localPosition = Vector3.down * m_EaseClaseButtonOffset;
			iTween.MoveTo(m_BackButton, iTween.Hash(
				"y", 0, "islocal", true, "time", m_EaseTimeBackButtonOut, "easetype", m_EaseTypeBackButtonOut,
				"oncomplete", delegateComplete
			));
		}

		/// <summary>
		/// Moves the same elements from wherever they are out to the offset positions that
		/// AnimateFromBackWard starts them from. It uses the same count-down completion, with the
		/// same five-versus-six tween count.
		/// </summary>
		public void AnimateListsFromBackWard(System.Action onComplete)
		{
			int remainTweenCount = 5;
			System.Action delegateComplete = () => { remainTweenCount--; if(remainTweenCount == 0) onComplete(); };

			iTween.MoveTo(m_QuestInfo, iTween.Hash(
				"x", (Vector3.left * m_EaseLocationOffset).x, "islocal", true, "time", m_EaseTimeLocationOut, "easetype", m_EaseTypeLocationOut,
				"oncomplete", delegateComplete
			));

			iTween.MoveTo(m_CreateButton, iTween.Hash(
				"x", (Vector3.right * m_EaseButtonOffset).x, "islocal", true, "time", m_EaseTimeButtonOut, "easetype", m_EaseTimeButtonOut,
				"oncomplete", delegateComplete
			));

			iTween.MoveTo(m_JoinButton, iTween.Hash(
				"x", (Vector3.right * m_EaseButtonOffset).x, "islocal", true, "time", m_EaseTimeButtonOut, "easetype", m_EaseTimeButtonOut,
				"oncomplete", delegateComplete
			));

			iTween.MoveTo(m_RandomJoinButton, iTween.Hash(
				"x", (Vector3.right * m_EaseButtonOffset).x, "islocal", true, "time", m_EaseTimeButtonOut, "easetype", m_EaseTimeButtonOut,
				"oncomplete", delegateComplete
			));

			if(null != m_FollowJoinButton)
			{
				iTween.MoveTo(m_FollowJoinButton, iTween.Hash(
					"x", (Vector3.right * m_EaseButtonOffset).x, "islocal", true, "time", m_EaseTimeButtonOut, "easetype", m_EaseTimeButtonOut,
					"oncomplete", delegateComplete
				));
			}

			iTween.MoveTo(m_BackButton, iTween.Hash(
				"y", (Vector3.down * m_EaseClaseButtonOffset).y, "islocal", true, "time", m_EaseTimeBackButtonOut, "easetype", m_EaseTypeBackButtonOut,
				"oncomplete", delegateComplete
			));
		}
	}

	[Serializable]
	public class SearchNumInfo
	{
		public iTween.EaseType m_EaseTypeHeaderOut;
		public iTween.EaseType m_EaseTypePanelOut;
		public iTween.EaseType m_EaseTypeFooterOut;
		public iTween.EaseType m_EaseTypeHeaderIn;
		public iTween.EaseType m_EaseTypePanelIn;
		public iTween.EaseType m_EaseTypeFooterIn;
		public float m_EaseTimeHeaderOut;
		public float m_EaseTimePanelOut;
		public float m_EaseTimeFooterOut;
		public float m_EaseTimeHeaderIn;
		public float m_EaseTimePanelIn;
		public float m_EaseTimeFooterIn;
		public float m_EaseHeaderOffset;
		public float m_EasePanelOffset;
		public float m_EaseFooterOffset;
		public GameObject m_HeaderInfo;
		public GameObject m_NumPanel;
		public GameObject m_FooterInfo;

		/// <summary>
		/// Places the header to the left, the number panel to the right and the footer below, then
		/// tweens each back to 0 on its own axis. Exactly three tweens run, so onComplete fires
		/// after the last one finishes, whatever the order.
		/// </summary>
		public void AnimateFromBackWard(System.Action onComplete)
		{
			m_HeaderInfo.transform.localPosition = Vector3.left * m_EaseHeaderOffset;
			m_NumPanel.transform.localPosition = Vector3.right * m_EasePanelOffset;
			m_FooterInfo.transform.localPosition = Vector3.down * m_EaseFooterOffset;

			int remainTweenCount = 3;
			System.Action delegateComplete = () => { remainTweenCount--; if(remainTweenCount == 0) onComplete(); };

			iTween.MoveTo(m_HeaderInfo, iTween.Hash(
				"x", 0, "islocal", true, "time", m_EaseTimeHeaderIn, "easetype", m_EaseTypeHeaderIn,
				"oncomplete", delegateComplete
			));

			iTween.MoveTo(m_NumPanel, iTween.Hash(
				"x", 0, "islocal", true, "time", m_EaseTimePanelIn, "easetype", m_EaseTypePanelIn,
				"oncomplete", delegateComplete
			));

			iTween.MoveTo(m_FooterInfo, iTween.Hash(
				"y", 0, "islocal", true, "time", m_EaseTimeFooterIn, "easetype", m_EaseTypeFooterIn,
				"oncomplete", delegateComplete
			));
		}

		/// <summary>
		/// Sends the header and the panel to the left and the footer down. The counter again
		/// matches the three tweens, so onComplete fires once, after all of them.
		/// </summary>
		public void AnimateToForward(System.Action onComplete)
		{
			int remainTweenCount = 3;
			System.Action delegateComplete = () => { remainTweenCount--; if(remainTweenCount == 0) onComplete(); };

			iTween.MoveTo(m_HeaderInfo, iTween.Hash(
				"x", (Vector3.left * m_EaseHeaderOffset).x, "islocal", true, "time", m_EaseTimeHeaderOut, "easetype", m_EaseTypeHeaderOut,
				"oncomplete", delegateComplete
			));

			iTween.MoveTo(m_NumPanel, iTween.Hash(
				"x", (Vector3.left * m_EasePanelOffset).x, "islocal", true, "time", m_EaseTimePanelOut, "easetype", m_EaseTypePanelOut,
				"oncomplete", delegateComplete
			));

			iTween.MoveTo(m_FooterInfo, iTween.Hash(
				"y", (Vector3.down * m_EaseFooterOffset).y, "islocal", true, "time", m_EaseTimeFooterOut, "easetype", m_EaseTypeFooterOut,
				"oncomplete", delegateComplete
			));
		}
	}

	[Serializable]
	public class RoomInfo
	{
		public iTween.EaseType m_EaseTypeListItemOut;
		public iTween.EaseType m_EaseTypeTitleOut;
		public iTween.EaseType m_EaseTypeInfoFooterOut;
		public iTween.EaseType m_EaseTypePopupOut;
		public float m_EaseTimeListItemOut;
		public float m_EaseTimeTitleOut;
		public float m_EaseTimeInfoFooterOut;

		public iTween.EaseType m_EaseTypeListItemIn;
		public iTween.EaseType m_EaseTypeTitleIn;
		public iTween.EaseType m_EaseTypeInfoFooterIn;
		public iTween.EaseType m_EaseTypePopupIn;
		public float m_EaseTimeListItemIn;
		public float m_EaseTimeTitleIn;
		public float m_EaseTimeInfoFooterIn;
		public float m_EaseTimePopupIn;

		public float m_DelayTimeListItem;

		public float m_EaseTitleLeft;
		public float m_EaseListItemRight;
		public float m_EaseListItemLeft;
		public float m_EaseInfoFooterDown;
		public float m_EasePopupLeft;

		public float m_EaseMemberNum;
		public float m_EaseChange;
		public float m_EaseEmotion;

		public GameObject m_LocationName;
		public GameObject m_InfoFooter;
		public GameObject m_MemberNum;
		public GameObject m_ChangeButtons;
		public GameObject m_EmotionObject;
		public Vector3 m_InfoFooterPos;

		public List<GameObject> m_ListItems = new List<GameObject>();

		/// <summary>
		/// Records the info footer's starting position. AnimateFromBackWard uses this value as its
		/// snap-from base.
		/// </summary>
		public void SetupDefaultPos()
		{
			m_InfoFooterPos = m_InfoFooter.transform.localPosition;
		}

		/// <summary>
		/// Slides the title and the list items in to x = 0, staggering the items by index, and
		/// raises the info footer. The member-count and change-button popups are then placed with
		/// fixed targets that depend on room ownership. Only the last list item's tween calls
		/// onComplete.
		/// </summary>
		public void AnimateFromBackWard(System.Action onComplete)
		{
			m_LocationName.SetActive(true);
			m_LocationName.transform.localPosition += Vector3.left * m_EaseTitleLeft;
			iTween.MoveTo(m_LocationName, iTween.Hash(
				"x", 0, "islocal", true, "time", m_EaseTimeTitleIn, "easetype", m_EaseTypeTitleIn
			));

			System.Action delegateOtherComplete = () => {};

			foreach(var item in m_ListItems.Select((v, i) => new { v, i }))
			{
				item.v.transform.localPosition += Vector3.right * m_EaseListItemRight;
				iTween.MoveTo(item.v, iTween.Hash(
					"x", 0, "islocal", true, "time", m_EaseTimeListItemIn, "delay", m_DelayTimeListItem * item.i, "easetype", m_EaseTypeListItemIn,
					"oncomplete", item.i >= m_ListItems.Count - 1 ? onComplete : delegateOtherComplete
				));
			}

			// The footer starts below the previously saved position. Then m_InfoFooterPos is
			// replaced with (0, 0, -400), which becomes both this tween's target and the base for
			// the next call.
			m_InfoFooter.transform.localPosition = m_InfoFooterPos + Vector3.down * m_EaseInfoFooterDown;
			m_InfoFooterPos = new Vector3(0,0,-400);
			iTween.MoveTo(m_InfoFooter.gameObject, iTween.Hash(
				"position", m_InfoFooterPos, "islocal", true, "time", m_EaseTimeInfoFooterIn
			));

			// The pair of fixed x targets depends on whether auto matching is open and this player
			// owns the room: 0 and -780 when both hold, -30 and -390 otherwise.
			if(Singleton<CoopManager>.I.isAutoMatchingOpen && Singleton<CoopManager>.I.IsRoomOwner())
			{
				m_MemberNum.transform.localPosition += Vector3.left * m_EaseMemberNum;
				iTween.MoveTo(m_MemberNum, iTween.Hash(
					"x", 0, "islocal", true, "time", m_EaseTimePopupIn, "easetype", m_EaseTypePopupIn
				));

				m_ChangeButtons.transform.localPosition += Vector3.right * m_EaseChange;
				iTween.MoveTo(m_ChangeButtons, iTween.Hash(
					"x", -780, "islocal", true, "time", m_EaseTimePopupIn, "easetype", m_EaseTypePopupIn
				));
			}
			else
			{
				m_MemberNum.transform.localPosition += Vector3.left * m_EaseMemberNum;
				iTween.MoveTo(m_MemberNum, iTween.Hash(
					"x", -30, "islocal", true, "time", m_EaseTimePopupIn, "easetype", m_EaseTypePopupIn
				));

				m_ChangeButtons.transform.localPosition += Vector3.right * m_EaseChange;
				iTween.MoveTo(m_ChangeButtons, iTween.Hash(
					"x", -390, "islocal", true, "time", m_EaseTimePopupIn, "easetype", m_EaseTypePopupIn
				));
			}

			m_EmotionObject.transform.localPosition += Vector3.left * m_EaseEmotion;
			iTween.MoveTo(m_EmotionObject, iTween.Hash(
				"x", 0, "islocal", true, "time", m_EaseTimePopupIn, "easetype", m_EaseTypePopupIn
			));
		}
	}

	/// <summary>
	/// Animation settings edited in the inspector. m_SearchNumInfo is played when Search opens, and
	/// m_LocationInfo's title is hidden after an invite join succeeds.
	/// </summary>
	public TopInfo m_TopInfo = new TopInfo();
	public DifficultInfo m_DifficultInfo = new DifficultInfo();
	public LocationInfo m_LocationInfo = new LocationInfo();
	public SelectInfo m_SelectInfo = new SelectInfo();
	public SelectInfo m_SelectInfo2 = new SelectInfo();
	public SearchNumInfo m_SearchNumInfo = new SearchNumInfo();
	public RoomInfo m_RoomInfo = new RoomInfo();

	/// <summary>
	/// Set from the server's quest list in Open_Imp. The direct-join lookup searches its coopQuests
	/// and coopLists.
	/// </summary>
	public CoopQuestModel.Param CoopQuest { get; private set; }
	public CoopQuestModel.EventMission SelectEventMission { get; private set; }
	public CoopQuestModel.Mission SelectMission { get; private set; }
	/// <summary>
	/// Must be non-null before Search opens, because OpenMenu reads its questId and name there.
	/// </summary>
	public CoopQuestModel.Quest SelectQuest { get; private set; }
	public int SelectDifficult { get; private set; }

	/// <summary>
	/// Written by OpenMenu before it switches, and read by CloseMenu to decide which sub-menu to
	/// shut.
	/// </summary>
	public Place CurrentPlace { get; private set; }

	/// <summary>
	/// Event and Quest both use questMenu. They differ only in which mission they open it with.
	/// </summary>
	public enum Place
	{
		Top,
		Difficulty,
		Quest,
		Event,
		Select,
		Search,
		Room,
	}

	/// <summary>
	/// 破棄 -> OutGameManager.Destroyの先頭でも行う
	/// </summary>
	public void OnDestroy()
	{
		// Releases the VIP popup and the chat button, then unloads every resource loaded with this
		// object as the owner, such as the portal prefab.
		if(m_VipDetail != null)
		{
			GameObject.Destroy(m_VipDetail);
			m_VipDetail = null;
		}

		if(m_PortalChatButton != null)
		{
			GameObject.Destroy(m_PortalChatButton.gameObject);
			m_PortalChatButton = null;
		}

		// The ResourceManager singleton is checked first, because it may already be gone when this
		// object is destroyed.
		if(Singleton<ResourceManager>.IsValid())
		{
			Singleton<ResourceManager>.I.Unload(this);
		}
	}

	/// <summary>
	/// Adjusts the prefab hierarchy by path. It hides the location name and both living-level
	/// panels, points each open-room button's UIButtonMessage at the Room panel, and gives roomMenu
	/// the button set for the current room size. Each path lookup except the final roomMenu
	/// assignments skips silently when the node is missing.
	/// </summary>
	private void Awake()
	{
		if(questMenu != null)
		{
			questMenu.Owner = this;
		}

		// UI修正:リミックス表記の削除（リニューアル向け）
		Transform locationNameTransform = transform.Find("Panel (Portal)/Room/Info Header/Window Location Name");
		if(locationNameTransform != null)
		{
			locationNameTransform.gameObject.SetActive(false);
		}

		// リビングLv撤去
		Transform _4ParsonChange_LivingLvTransform = transform.Find("Panel (Portal)/Room/Info Header/Change/ChangeButtons/Coop4/Online4" );
		if ( _4ParsonChange_LivingLvTransform != null ) {
			_4ParsonChange_LivingLvTransform.gameObject.SetActive( false );
		}

		// リビングLv撤去
		Transform _2ParsonChange_LivingLvTransform = transform.Find("Panel (Portal)/Room/Info Header/Change/ChangeButtons/Coop2p" );
		if ( _2ParsonChange_LivingLvTransform != null ) {
			_2ParsonChange_LivingLvTransform.gameObject.SetActive( false );
		}

		//4人部屋の右下で使われているが、非公開のため、参照経路を変更
		Transform roomTransform4 = transform.Find("Panel (Portal)/Room/Info Header/Change/ChangeButtons/Coop4/ButtonOpenRoom");
		if(roomTransform4 != null)
		{
			var uiButtonMassage = roomTransform4.gameObject.GetComponent<UIButtonMessage>();
			if(uiButtonMassage != null)
			{
				Transform trans4 = transform.Find("Panel (Portal)/Room");
				if(trans4 != null)
				{
					uiButtonMassage.target = trans4.gameObject;
				}
			}
		}

		//2人部屋の時に入るボタンの参照経路追加
		Transform roomTransform2 = transform.Find("Panel (Portal)/Room/Info Header/Change/ChangeButtons/Coop2p/ButtonOpenRoom");
		if(roomTransform2 != null)
		{
			var uiButtonMassage = roomTransform2.gameObject.GetComponent<UIButtonMessage>();
			if(uiButtonMassage != null)
			{
				Transform trans2 = transform.Find("Panel (Portal)/Room");
				if(trans2 != null)
				{
					uiButtonMassage.target = trans2.gameObject;
				}
			}
		}

		//ポータルルームの部屋を入る時の処理
		//2人部屋の時はそのまま(本来は参照が消えてしまうが、2人部屋時は動作OK)
		//4人部屋の時だけ、ボタンの参照経路を4人に合わせる
		if(Singleton<CoopManager>.I.IsCoop2p)
		{
			// These assignments assume the chosen ButtonOpenRoom and its two sprite children
			// exist. Unlike the earlier lookups, they are not null-checked.
			roomMenu.openRoomButton = roomTransform2.gameObject.GetComponent<UIButton>();
			roomMenu.roomNotOpen = roomTransform2.transform.Find("Sprite (icn_wepexchange)").gameObject;
			roomMenu.roomOpened = roomTransform2.transform.Find("Sprite (icn_opened)").gameObject;
		}
		else
		{
			roomMenu.openRoomButton = roomTransform4.gameObject.GetComponent<UIButton>();
			roomMenu.roomNotOpen = roomTransform4.transform.Find("Sprite (icn_wepexchange)").gameObject;
			roomMenu.roomOpened = roomTransform4.transform.Find("Sprite (icn_opened)").gameObject;
		}

		//ポータルSPリニューアルの対応 フォント変更によりプレイヤーリストの名前の表示位置を調整	
		//「プレイ人数 Lv」表記からレベル数字枠の横線を削除
		string path;
		// Player slots 1 to 4 share the same layout, so the rank, rank value and class labels are
		// moved to the same fixed positions in each slot.
		for( int i = 1 ; i <= 4 ; i++ ) {
			path = string.Format( "Panel (Portal)/Room/Panel Player List/{0}_Player/UI_PortalLobbyPlayerItem/", i );

			//ランク
			Transform PWP_Rank_LabelTransform = transform.Find( path + "Page Name/RankLabel" );
			if ( PWP_Rank_LabelTransform != null ) {
				PWP_Rank_LabelTransform.localPosition = new Vector3( -50f, -56.72f, 0f );
			}
			Transform PWP_Rank_ValueLabelTransform = transform.Find( path + "Page Name/RankValueLabel" );
			if ( PWP_Rank_ValueLabelTransform != null ) {
				PWP_Rank_ValueLabelTransform.localPosition = new Vector3( 77f, -56.72f, 0f );
			}

			//クラス
			Transform PWP_Class_LabelTransform = transform.Find( path + "Page Name/ClassLabel" );
			if ( PWP_Class_LabelTransform != null ) {
				PWP_Class_LabelTransform.localPosition = new Vector3( -50f, -86f, 0f );
			}
		}

		//ポータルSPリニューアルの対応 フォント変更によるリード表示時の表記ゆれむ対応
		Transform skillTransform = transform.Find("Panel (Portal)/Room/RoomLeaderSkill");
		if(skillTransform != null)
		{
			skillTransform.localPosition = new Vector3(0f, -400f, 0f);
		}

		// 未開示Newチェック用の保存値を初期化しておく
		Singleton<GlobalDataManager>.I.m_CommonSaveData.m_NoticeParams.getLatestCoopQuestId =
			Singleton<GlobalDataManager>.I.m_Player.status.eventRemind.coopEvent;
	}

	/// <summary>
	/// パーティー管理画面を開く
	/// </summary>
	public override void Open(System.Action<bool> onComplete)
	{
		// Saves application data before anything else. The CoopManager state is cleared only when
		// no direct join is pending, because Open_Imp still needs IsDirectJion and PortalMessage
		// for that case.
		Singleton<GlobalDataManager>.I.SaveApplicationData();

		//既に直接参加のパーティーを作成している場合はスルー
		if(Singleton<CoopManager>.I.IsDirectJion == false)
		{
			//毎回のヘルパー参照に使うフラグ変数を初期化(ポータルスタート時)
			Singleton<CoopManager>.I.Clear();
		}

		StartCoroutine(Open_Imp(onComplete));
	}

	private IEnumerator Open_Imp(System.Action<bool> onComplete)
	{
		// The lobby and clear BGM names are reset every time the portal opens.
		if(Singleton<CoopManager>.IsValid())
		{
			Singleton<CoopManager>.I.bgmNameClear = string.Empty;
			Singleton<CoopManager>.I.bgmNameLobby = string.Empty;
		}

		bool IsValidAssetBundle = false;
		yield return StartCoroutine(Singleton<OutGameManager>.I.CheckVersionStartupDownloadBundles(this,(isValid) =>{
			IsValidAssetBundle = isValid;
		}));

		// If the bundle check fails, the coroutine stops without calling onComplete and without
		// showing the portal.
		if(!IsValidAssetBundle)
			yield break;

		bool isGetQuestListComplete = false;
		yield return StartCoroutine(Singleton<NetworkManager>.I.RequestCoroutine<CoopQuestModel>("ajax/coop/questlist", (ret) =>
		{
			var error = ret.Error;
			if(error != App.Network.Error.SUCCESS)
			{
				// On Yes, Open is called again and restarts the whole sequence in a new coroutine.
				// This coroutine then ends at the isGetQuestListComplete check. On No, the game
				// goes to the Fatal scene.
				Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.YesNo, ret.Error, (sel) =>
				{
					if(sel == Dialog.Result.Yes)
					{
						this.Open(onComplete);
					}
					else
					{
						SceneManager.ChangeOutGame(OutGameManager.Scene.Fatal);
					}
				});
				return;
			}
			//共闘クエスト一覧設定
			this.CoopQuest = ret.result;
			isGetQuestListComplete = true;

			// The quest list result also sets CoopManager's online-match and restricted-quest
			// character-change flags.
			Singleton<CoopManager>.I.isAutoMatchingOpen = ret.result.enableOnlineMatch;
			Singleton<CoopManager>.I.isEnableChangeCharaInRestrictedQuest = ret.result.changeChara;
		}));

		if(!isGetQuestListComplete)
			yield break;

		yield return StartCoroutine(Singleton<ResourceManager>.I.LoadAsync("OutGame/Portal/Portal_v2.prefab", this, (asset) =>
		{
			// The counter prefab is placed under OutGameManager, not under this UI, and gets a
			// MaterialDisposer component. Close destroys it explicitly.
			GameObject portalCount = Instantiate(asset.asset) as GameObject;
			portalCount.transform.parent = Singleton<OutGameManager>.I.transform;
			portalCount.transform.localScale = Vector3.one;
			portalCount.transform.localPosition = Vector3.right * 50f;  //エディタ上で場所ずれが有ったので調整
			portalCount.AddComponent<MaterialDisposer>();

			m_PortalCounter = portalCount.GetComponent<UI_PortalCounter>();
			m_PortalCounter.gameObject.SetActive(false);
		}));

		// Every sub-menu gets its owner and is deactivated before the first ChangePlace, so that
		// only the requested menu becomes visible.
		topMenu.Owner = this;
		topMenu.gameObject.SetActive(false);
		difficultMenu.Owner = this;
		difficultMenu.gameObject.SetActive(false);
		difficultMenuEvent.Owner = this;
		difficultMenuEvent.gameObject.SetActive(false);

		questMenu.Owner = this;
		questMenu.gameObject.SetActive(false);

		selectMenu.Owner = this;
		selectMenu.gameObject.SetActive(false);
		selectMenu2.Owner = this;
		selectMenu2.gameObject.SetActive(false);
		searchNumMenu.Owner = this;
		searchNumMenu.gameObject.SetActive(false);
		roomMenu.Owner = this;
		roomMenu.gameObject.SetActive(false);

		// CurrentPlace is set to Top here, so the first CloseMenu call inside ChangePlace targets
		// topMenu.
		CurrentPlace = Place.Top;
		gameObject.SetActive(true);
		m_PortalCounter.gameObject.SetActive(true);

		Singleton<OutGameManager>.I.Menu.OpenTopMenu();
		Singleton<OutGameManager>.I.Menu.OpenBottomMenu();

		// BGMのセット
		Singleton<SoundManager>.I.Play(SoundManager.BGM.Portal);

		// Both flags are cleared before the VIP check. Update will show the popup only if this run
		// sets both of them again.
		m_VipCheckInfo = null;
		m_IsRequestOver = m_IsOpenOver = false;
		yield return StartCoroutine(RequestCheckVip((p)=>
		{
			m_VipCheckInfo = p;
			// On a level-up, any old detail popup is closed, the player status is replaced, and
			// the VIP cache is cleared. Fresh VIP info is then fetched before a new UI_VipDetail
			// is created hidden and m_IsRequestOver is set.
			if(p!=null && p.isVipLevelup)
			{
				if(null != m_VipDetail)
				{
					m_VipDetail.CloseSelf();
					m_VipDetail = null;
				}
				Singleton<GlobalDataManager>.I.m_Player.status = p.userStatus;
				Singleton<GlobalDataManager>.I.m_VipInfoCache  = null;
				RequestVipInfo(()=>
				{
					if(null == m_VipDetail)
					{
						m_VipDetail = CNFeatureManager.I.AppendUI<UI_VipDetail>("UI_VipDetail", Singleton<UIManager>.I.SystemGUICamera.transform);
						m_VipDetail.gameObject.SetActive(false);
						m_IsRequestOver =true;
					}
				});
			}
		}));

		//ポータルチャットボタンを作る
		if(Singleton<GameCommunication>.IsValid())
		{
			// The chat button is built only when both total chat and portal chat are on. It starts
			// hidden, and OpenMenu's Top branch shows it.
			if(!Singleton<GameCommunication>.I.IsChatTotalOff() && !Singleton<GameCommunication>.I.IsPortalChatOff())
			{
				if(m_PortalChatButton == null)
				{
					GameObject parentObj = Singleton<OutGameManager>.I.Menu.GetExtraMenuParentObject();
					GameObject buttonObj = Instantiate(Resources.Load("Resources_CN/UI/Prefabs/UI_PortalTalkButton")) as GameObject;
					buttonObj.transform.parent = parentObj.transform;
					buttonObj.transform.localScale = Vector3.one;

					m_PortalChatButton = buttonObj.GetComponent<UI_PortalTalkButton>();

					m_PortalChatButton.gameObject.SetActive(false);
				}
			}
		}

		// 直接招待参加状態なら直接参加コルーチンを呼び、それ以外はそのまま処理
		if(Singleton<CoopManager>.I.IsDirectJion == true)
		{
			// The flag is cleared first so that later opens take the normal path.
			Singleton<CoopManager>.I.IsDirectJion = false;
			IMMessagePortal portalMessage = Singleton<CoopManager>.I.PortalMessage;

			// ポータルで見つからなかったときのために今回入る予定のクエストリストを格納
			var sendQuestList = CoopQuest.coopQuests.FindAll((o) => (o.listId == portalMessage.content.locationId));
			// 必要な SelectMission を探して代入する
			this.SelectMission = CoopQuest.coopLists.Find((m) => (m.locationId == portalMessage.content.locationId));
			// 必要な SelectQuest を探して代入する
			this.SelectQuest = sendQuestList.Find(q => (q.difficulty == portalMessage.content.difficulty) && (q.questId == portalMessage.content.questId));

			// The counter's Normal_In animation drives the background fade through
			// OnFadeInBlackBG, and Room opens when it finishes.
			this.PortalCount.Play(UI_PortalCounter.Anim.Normal_In, OnFadeInBlackBG,
				() => { this.ChangePlace ( Place.Room ); } );
		}
		else
		{
			ChangePlace(Place.Top);
		}

		// イベントハンドラの登録
		Singleton<CoopManager>.I.OnConfirm += OnConfirm;

		// onComplete runs only on this success path. The early exits above never call it.
		if(onComplete != null)
		{
			onComplete(true);
		}

		// Setting this last means Update cannot show the VIP popup until the whole open sequence
		// has finished.
		m_IsOpenOver = true;
	}

	/// <summary>
	/// 閉じる -> OnDetsroy
	/// </summary>
	public override void Close()
	{
		// The current sub-menu is closed before the counter and the handler are torn down.
		CloseMenu();

		if ( m_PortalCounter != null ) {
			Destroy( m_PortalCounter.gameObject );
			m_PortalCounter = null;
		}

		// イベントハンドラの解除
		Singleton<CoopManager>.I.OnConfirm -= OnConfirm;

		gameObject.SetActive(false);
	}

	void CloseMenu()
	{
		// Only the menu for CurrentPlace is closed. Difficulty and Select close both of their
		// variants, because either one may be the open one.
		switch(CurrentPlace)
		{
		case Place.Top:
			topMenu.Close();
			topMenu.gameObject.SetActive(false);
			break;
		case Place.Difficulty:
			difficultMenu.Close();
			difficultMenu.gameObject.SetActive(false);
			difficultMenuEvent.Close();
			difficultMenuEvent.gameObject.SetActive(false);
			break;
		case Place.Quest:
			questMenu.Close();
			questMenu.gameObject.SetActive(false);
			break;
		case Place.Event:
			questMenu.Close();
			questMenu.gameObject.SetActive(false);
			break;
		case Place.Select:
			selectMenu.Close();
			selectMenu.gameObject.SetActive(false);
			selectMenu2.Close();
			selectMenu2.gameObject.SetActive(false);
			break;
		case Place.Search:
			searchNumMenu.Close();
			searchNumMenu.gameObject.SetActive(false);
			// ボトムメニューインアニメーション
			Singleton<OutGameManager>.I.Menu.ScreenInBottomMenu(0.4f);
			break;
		case Place.Room:
			roomMenu.Close();
			roomMenu.gameObject.SetActive(false);
			UI_WaitStatusDialog.CloseConfirmWaitngMessage();
			// ボトムメニューインアニメーション
			Singleton<OutGameManager>.I.Menu.ScreenInBottomMenu(0.4f);
			break;
		}

		// ロビー入室の確認ダイアログ表示
		UI_WaitStatusDialog.CloseWaitStatusDialog();
	}

	void OpenMenu(Place place)
	{
		// CurrentPlace is updated before the menu opens, so a nested ChangePlace from inside the
		// open path closes the correct menu.
		CurrentPlace = place;

		switch(place)
		{
		case Place.Top:
		{
			// When an invite-to-multi launch is pending, InviteToMulti handles it instead of
			// opening the top menu. On any failure it returns to Top itself.
			if(Singleton<GlobalDataManager>.I.IsValidInviteToMulti())
			{
				InviteToMulti();
			}
			else
			{
				// Returning to Top clears every selection, so a later step cannot pick up a stale
				// mission or quest.
				SelectQuest = null;
				SelectMission = null;
				SelectEventMission = null;
				SelectDifficult = 0;

				topMenu.gameObject.SetActive(true);
				topMenu.Open();

				if(m_PortalChatButton != null)
				{
					m_PortalChatButton.gameObject.SetActive(true);
				}

				// ボトムメニューインアニメーション
				Singleton<OutGameManager>.I.Menu.ScreenInBottomMenu(0f);
			}
		}
		break;
		case Place.Difficulty:
		{
			// 特殊バナー設置のデータ表現に、次の画像ファイルを利用する
			if(SelectEventMission != null && SelectEventMission.hasBgImg())
			{
				difficultMenuEvent.gameObject.SetActive(true);
				difficultMenuEvent.Open(SelectEventMission);
			}
			else
			{
				difficultMenu.gameObject.SetActive(true);
				if(SelectEventMission != null)
				{
					difficultMenu.Open(SelectEventMission);
				}
				else if(SelectMission != null)
				{
					difficultMenu.Open(SelectMission);
				}
			}
		}
		break;
		case Place.Quest:
		{
			// Clears any earlier quest choice; OnSelectCoopQuest sets a new one.
			SelectQuest = null;

			questMenu.gameObject.SetActive(true);
			questMenu.Open(SelectMission);
		}
		break;
		case Place.Event:
		{
			questMenu.gameObject.SetActive(true);
			questMenu.Open(SelectEventMission);
		}
		break;
		case Place.Select:
		{
			if(Singleton<GlobalDataManager>.I.isEnableFollowMatch == true)
			{
				selectMenu2.gameObject.SetActive(true);
				selectMenu2.Open();
			}
			else
			{
				selectMenu.gameObject.SetActive(true);
				selectMenu.Open();
			}
		}
		break;
		case Place.Search:
		{
			searchNumMenu.gameObject.SetActive(true);
			// The back callback returns to Select, and OnSelectCoopRoom is passed in to move to
			// Room.
			searchNumMenu.Open(roomDigitNum, SelectQuest.questId, SelectQuest.name, OnSelectCoopRoom, () => { ChangePlace(Place.Select); });

			m_SearchNumInfo.AnimateFromBackWard(() => {});

			// ボトムメニューアウトアニメーション
			Singleton<OutGameManager>.I.Menu.ScreenOutBottomMenu(0.4f);
		}
		break;
		case Place.Room:
		{
			roomMenu.gameObject.SetActive(true);
			roomMenu.Open();

			// ボトムメニューアウトアニメーション
			Singleton<OutGameManager>.I.Menu.ScreenOutBottomMenu(0.4f);
		}
		break;
		}
	}

	/// <summary>
	/// The chat button is hidden on every move, and only OpenMenu's Top branch shows it again. The
	/// close-then-open order lets CloseMenu still see the old CurrentPlace.
	/// </summary>
	public void ChangePlace(Place place)
	{
		if(m_PortalChatButton != null)
		{
			m_PortalChatButton.gameObject.SetActive(false);
		}

		CloseMenu();
		OpenMenu(place);
	}

	public void OnSelectCoopMission(CoopQuestModel.Mission mission)
	{
		SelectMission = mission;

		// CoopManager is told about the selection before the Difficulty menu opens.
		Singleton<CoopManager>.I.OnMissionSelected(SelectMission);

		ChangePlace(Place.Difficulty);
	}

	public void OnSelectCoopEventMission(CoopQuestModel.EventMission eventMission)
	{
		SelectEventMission = eventMission;

		Singleton<CoopManager>.I.OnMissionSelected(SelectEventMission);

		ChangePlace(Place.Difficulty);
	}

	public void OnSelectCoopQuest(CoopQuestModel.Quest quest)
	{
		SelectQuest = quest;

		ChangePlace(Place.Select);
	}

	/// <summary>
	/// For an event mission, a Mission is built from its locationId and name, so that the Quest
	/// place, which opens with SelectMission, has something to show. With no mission of either
	/// kind, the difficulty is stored but the place does not change.
	/// </summary>
	public void OnSelectDifficulty(int difficulty)
	{
		SelectDifficult = difficulty;
		if(SelectEventMission != null)
		{
			SelectMission = new CoopQuestModel.Mission() {
				locationId = SelectEventMission.locationId,
				name = SelectEventMission.name,
			};
			ChangePlace(Place.Quest);
		}
		else if(SelectMission != null)
		{
			ChangePlace(Place.Quest);
		}
	}

	public void OnSelectCoopTop()
	{
		ChangePlace(Place.Top);
	}

	public void OnSelectCoopRoom()
	{
		ChangePlace(Place.Room);
	}

	public void SetSelectQuest(CoopQuestModel.Quest quest)
	{
		SelectQuest = quest;
	}

	public void OnFadeInBlackBG(float ratio)
	{
		// Maps the animation ratio from 0 to 1 onto alpha from 0 to 0.5. A ratio of 0.4 gives 0.2.
		BlackBG.alpha = 0.5f * ratio;
	}

	public void OnFadeOutBlackBG(float ratio)
	{
		// The inverse of the fade-in. A ratio of 0.4 gives 0.5 × 0.6 = 0.3.
		BlackBG.alpha = 0.5f * (1f - ratio);
	}

	public void OnButton(GameObject buttonObj)
	{
		// Dispatches on the GameObject's name. Only "Button Top Back" does anything, leaving the
		// portal for the Area scene.
		switch(buttonObj.name)
		{
		case "Button Top Back":
			SceneManager.ChangeOutGame(OutGameManager.Scene.Area);
			break;
		default:
			break;
		}
	}

	/// <summary>
	/// 参加完了イベント
	/// </summary>
	void OnConfirm()
	{
		// 各コンポーネントのロックを解除しておく
		roomMenu.ForceCloseOverlayWindow();
		// The room overlay and any open unit detail are closed before the waiting message appears,
		// so neither is left holding input.
		if(Singleton<OutGameManager>.I.Menu.IsUnitDetailOpen == true)
		{
			Singleton<OutGameManager>.I.Menu.CloseUnitDetail();
		}

		UI_WaitStatusDialog.ShowConfirmWaitingMessage();
	}

	/// <summary>
	/// VIPレベルUP！演出
	/// </summary>
	void ShowVipLvUp(CheckVipModel.Param vipInfo, System.Action onComplete)
	{
		// If there is no check result, no level-up, no detail UI or no cached VIP info, the popup
		// is skipped and onComplete runs at once.
		if(vipInfo == null || !vipInfo.isVipLevelup || (null == m_VipDetail) || (Singleton<GlobalDataManager>.I.m_VipInfoCache == null))
		{
			if(onComplete != null)
			{
				onComplete();
			}
			return ;
		}
		m_VipDetail.gameObject.SetActive(true);
		// onComplete runs when the detail window reports it has closed. The level-up effect itself
		// runs in a separate coroutine.
		m_VipDetail.Open(Singleton<GlobalDataManager>.I.m_VipInfoCache, null, (bool b)=>
		{
			if(onComplete != null)
			{
				onComplete();
			}
		});
		StartCoroutine(m_VipDetail.ShowVipLvUp(vipInfo));
	}
	/// <summary>
	/// VIP情報リクエスト
	/// </summary>
	void RequestVipInfo(System.Action onComplete=null)
	{
		// On failure, Yes repeats the request with the same callback, and No goes to the Fatal
		// scene. On success the response is cached in GlobalDataManager before onComplete runs.
		Singleton<NetworkManager>.I.Request<VipInfoModel>(VipInfoModel.URL, (ret) => {
			var error = ret.Error;
			if(error != App.Network.Error.SUCCESS)
			{
				Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.YesNo, ret.Error, (sel) =>
				{
					if(sel == Dialog.Result.Yes)
					{
						RequestVipInfo(onComplete);
					}
					else
					{
						SceneManager.ChangeOutGame(OutGameManager.Scene.Fatal);
					}
				});
				return;
			}
			//VIP情報キャッシュ
			Singleton<GlobalDataManager>.I.m_VipInfoCache = ret;

			if(onComplete != null)
			{
				onComplete();
			}
		});
	}

	IEnumerator RequestCheckVip(System.Action<CheckVipModel.Param> onComplete)
	{
		CheckVipModel ret = null;
		yield return StartCoroutine(Singleton<NetworkManager>.I.RequestCoroutine<CheckVipModel>(CheckVipModel.URL, (r => { ret = r; } )));
		// On error, this coroutine ends as soon as the dialog opens, so the caller's yield
		// finishes without onComplete having run. A Yes retry starts a new coroutine that calls
		// onComplete later.
		var error = ret.Error;
		if(error != App.Network.Error.SUCCESS)
		{
			Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.YesNo, ret.Error, (sel) =>
			{
				if(sel == Dialog.Result.Yes)
				{
					StartCoroutine(RequestCheckVip(onComplete));
				}
				else
				{
					SceneManager.ChangeOutGame(OutGameManager.Scene.Fatal);
				}
			});
		}
		else
		{
			// PVPボタンアイコンの消灯フラグ管理
			Singleton<GlobalDataManager>.I.m_CommonSaveData.m_NoticeParams.hasLeftPvpTimes =
				(ret.result.pvpRestTimeInfo.restTime > 0);
			// hasLeftPvpTimes is true only when restTime is positive. A restTime of 0 clears it.
			// The cooldown is copied as-is.
			Singleton<GlobalDataManager>.I.m_CommonSaveData.m_NoticeParams.pvpChallengeInterval =
				ret.result.pvpRestTimeInfo.cooldown;

			if(onComplete != null)
			{
				onComplete(ret.result);
			}
			yield break;
		}
	}
	/// <summary>
	/// 更新.
	/// </summary>
	public void Update()
	{
		// Waits until Open_Imp has finished and the VIP info request has succeeded. Both flags are
		// cleared before showing, so the popup appears only once per open.
		if(!m_IsOpenOver || !m_IsRequestOver)
		{
			return;
		}
		m_IsOpenOver = m_IsRequestOver = false;
		ShowVipLvUp(m_VipCheckInfo, ()=>
		{
			// After the popup finishes, the detail UI is destroyed, so the next level-up builds a
			// new one.
			if(null != m_VipDetail)
			{
				UnityEngine.GameObject.Destroy(m_VipDetail.gameObject);
				m_VipDetail = null;
			}
		});
	}

	public void OpenButtonNews()
	{
		buttonNews.SetActive(true);
	}

	public void CloseButtonNews()
	{
		buttonNews.SetActive(false);
	}

	void InviteToMulti()
	{
		// チュートリアルの進行によってはポータルから始めてはいけない
		if(!Singleton<GlobalDataManager>.I.m_Tutorial.IsEnablePortal())
		{
			ChangePlace(Place.Top);
			return;
		}

		// 招待多人数の起動でなければ何もしない
		if(!Singleton<GlobalDataManager>.I.m_AppArgKeys.ContainsKey(GlobalDataManager.APPARGKEY_INVITETOMULTI))
		{
			ChangePlace(Place.Top);
			return;
		}

		string appArgKey = Singleton<GlobalDataManager>.I.m_AppArgKeys[GlobalDataManager.APPARGKEY_INVITETOMULTI];
		// The app-arg value names the PlayerPrefs key under which the room code is stored.
		string roomCode = PlayerPrefs.GetString(appArgKey);
		if(string.IsNullOrEmpty(roomCode))
		{
			ChangePlace(Place.Top);
			return;
		}

		// ルームコードの１桁目にゲームタイプが乗る
		Singleton<CoopManager>.I.gameType = (CoopManager.GameType)(int.Parse(roomCode.Substring(0, 1)));

		// The stored code is deleted before the join attempt, so it is used at most once.
		PlayerPrefs.DeleteKey(appArgKey);

		if(Singleton<OutGameManager>.IsValid())
		{
			Singleton<OutGameManager>.I.Menu.RefreshBottomMenu();
		}

		// ロビー入室が完了するまで、経路タップを禁止しておく
		Singleton<UIManager>.I.CommonUI.FrontalCollider = true;
		Singleton<CoopManager>.I.JoinRoomWithCode(roomCode, RoomModel.SlotInfo.Status.WAITING, (joinRet) =>
		{
			Singleton<UIManager>.I.CommonUI.FrontalCollider = false;
			if(joinRet == App.Network.Error.SUCCESS)
			{
				// 参加前にこのフラグを落とさないと彷徨い続けてしまう
				m_LocationInfo.m_LocationName.SetActive(false);

				// After the fade-in, the room's location and quest are copied into
				// GlobalDataManager before Room opens.
				PortalCount.Play(UI_PortalCounter.Anim.Normal_In, OnFadeInBlackBG,
					() => { SetQuestInfo(); OnSelectCoopRoom(); });
			}
			else
			{
				// 入れなかったダイアログ表示
				string message = string.Empty;
				// Lobby-not-found and no-free-slot get their own messages. Restriction violations
				// and every other error share the generic join-failure message.
				switch(joinRet)
				{
				case App.Network.Error.ERR_COOP_SEARCH_NOT_FOUND_LOBBY:
					// 見つからなかった
					message = Singleton<MessageManager>.I.GetMessage(Message.Common_msg.PORTAL_FAILED_SEARCH);
					break;
				case App.Network.Error.ERR_COOP_APPLY_ERR_ALREADY_NO_SLOT:
					// 空きが無かった
					message = Singleton<MessageManager>.I.GetMessage(Message.Common_msg.PORTAL_FAILED_NO_SLOT);
					break;
				case App.Network.Error.ERR_QUEST_RESTRICT_VIOLATE:
				default:
					message = Singleton<MessageManager>.I.GetMessage(Message.Common_msg.PORTAL_FAILED_JOIN);
					break;
				}
				// The room is cancelled first. The OK dialog is shown after that, and it returns
				// to Top when dismissed.
				Singleton<CoopManager>.I.CancelRoom((ret) => 
				{
					Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.OK, message, (retDialog) => {
						ChangePlace(Place.Top);
					}, false);
				});
			}
		});
	}

	void SetQuestInfo()
	{
		// GlobalDataManagerにクエストの情報を入れておく
		if(Singleton<CoopManager>.I.RoomInfo != null)
		{
			Singleton<GlobalDataManager>.I.m_CurrentLocation = Singleton<CoopManager>.I.RoomInfo.locationInfo;
			Singleton<GlobalDataManager>.I.m_CurrentQuest = Singleton<CoopManager>.I.RoomInfo.questInfo;
		}
	}
}
