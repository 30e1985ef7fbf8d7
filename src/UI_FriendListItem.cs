/*
 * Fills one row of a player list from a FriendInfo record and a display mode, and routes the row's
 * taps. CreateItem runs setup in a fixed order: it resolves the mode, picks the info page, writes
 * label text and stat colors, toggles the widgets for that mode, and then builds or reuses the
 * unit icon. The chosen info page is shared by all rows through a label kept in common save data.
 * ChangeInfoType advances that label and SetupInfoType reads it back. Taps are forwarded by object
 * name to the m_OnButton and m_OnButtonBG callbacks, and OnDestroy frees an atlas that the coop
 * modes create.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class UI_FriendListItem : MonoBehaviour
{
	/// <summary>
	/// Chooses which widgets and texts the row shows. CreateItem turns a null record into NOBODY,
	/// except for COOP and DISABLE_COOP.
	/// </summary>
	public enum DispType
	{
		FOLLOW,
		FOLLOWER,
		SEARCH,
		MESSAGE,
		SELECT,
		SELECT_NPC,
		SELECT_FOURSTAR,
		PORTAL,
		NOBODY,
		COOP,
		DISABLE_COOP,
		GUILD_MEMBER,
		GUILD_APPLICATION_MEMBER
	}

	/// <summary>
	/// Listed in the order ChangeInfoType cycles through them. COUNT is never produced by that
	/// cycle, and UpdateViewInfoType gives it the default page.
	/// </summary>
	public enum InfoType
	{
		DEFAULT,
		INGAMEPARAM,
		INGAMESKILL1,
		INGAMESKILL2,
		COUNT
	}

	[SerializeField]
	private UILabel m_LabelName;

	[SerializeField]
	private UILabel m_LabelRank;

	[SerializeField]
	private UILabel m_LabelRankTitle;

	[SerializeField]
	private UILabel m_LabelComment;

	[SerializeField]
	private UISprite m_SpriteFooter;

	[SerializeField]
	private UISprite m_SpriteBG;

	[SerializeField]
	private UILabel m_LabelDateTitle;

	[SerializeField]
	private UILabel m_LabelDate;

	[SerializeField]
	private UILabel m_LabelBP;

	[SerializeField]
	private UISprite m_SpriteFollowing;

	[SerializeField]
	private UISprite m_SpriteFollower;

	[SerializeField]
	private UISprite m_SpriteMutually;

	[SerializeField]
	public UIButton m_Button;

	[SerializeField]
	private GameObject m_UnitIconParent;

	[SerializeField]
	private UILabel m_LabelLevel;

	[SerializeField]
	private GameObject m_LabelDateObject;

	[SerializeField]
	private GameObject m_LabelBPObject;

	[SerializeField]
	private GameObject m_PageName;

	[SerializeField]
	private GameObject m_PageComment;

	[SerializeField]
	private GameObject m_PageParam1;

	[SerializeField]
	private UILabel m_LabelLV;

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
	private GameObject m_PageSkill1;

	[SerializeField]
	private UILabel m_LabelLS1;

	[SerializeField]
	private UILabel m_LabelAS1;

	[SerializeField]
	private UILabel m_LabelAS2;

	[SerializeField]
	private GameObject m_PageSkill2;

	[SerializeField]
	private UILabel m_LabelAuto1;

	[SerializeField]
	private UILabel m_LabelAuto2;

	[SerializeField]
	private UILabel m_LabelAuto3;

	[SerializeField]
	private GameObject m_ObjIconNohelper;

	[SerializeField]
	private GameObject m_ObjIconCoop;

	[SerializeField]
	private UISprite m_SprIconCoop;

	[SerializeField]
	private UISprite m_SprIconCoopFrame;

	[SerializeField]
	private UISprite m_SpriteIconDenyCoop;

	[SerializeField]
	private UIController.UIBadge m_BadgeNoRead;

	[SerializeField]
	private GameObject m_SpriteVote;

	[SerializeField]
	private GameObject m_PowerNum;

	/// <summary>
	/// After CreateItem this is null only in the NOBODY, COOP and DISABLE_COOP modes. Every other
	/// mode reads it in UpdateView without a null check.
	/// </summary>
	public FriendInfo m_FriendInfo;

	public UnitModel.Param m_Unit;

	public DispType m_DispType;

	public InfoType m_InfoType;

	/// <summary>
	/// Invoked when the object named "Button" is pressed. m_OnButtonBG is invoked for "Root" and
	/// "Sprite Name Frame".
	/// </summary>
	public Action<UI_FriendListItem> m_OnButton;

	public Action<UI_FriendListItem> m_OnButtonBG;

	public Action<int, int, bool> m_OpenMessageDetailPage;

	/// <summary>
	/// Created on first need by SetupFaceIcon and reused by later CreateItem calls.
	/// DisposeItemParts destroys it and clears the field.
	/// </summary>
	private UI_UnitListItem m_UnitListItem;

	/// <summary>
	/// Set only in the coop modes by SetupInfo, and destroyed by OnDestroy.
	/// </summary>
	private UIAtlas atlas;

	public UI_UnitListItem Icon
	{
		get
		{
			return m_UnitListItem;
		}
	}

	/// <summary>
	/// Only footer children whose names are exactly "Label BP" or "Label Date" get localized text.
	/// Any other child is left as it is.
	/// </summary>
	private void Start()
	{
		for (int i = 0; i < m_SpriteFooter.transform.childCount; i++)
		{
			GameObject child = m_SpriteFooter.transform.GetChild(i).gameObject;
			if (child.name == "Label BP")
			{
				child.GetComponent<UILabel>().text = Singleton<MessageManager>.I.GetLocallizeMessage(Message.Localize_msg.UI_FriendListItem_BP);
			}
			else if (child.name == "Label Date")
			{
				child.GetComponent<UILabel>().text = Singleton<MessageManager>.I.GetLocallizeMessage(Message.Localize_msg.UI_FriendListItem_Date);
			}
		}
	}

	public void CreateItem(FriendInfo friendInfo, DispType dispType)
	{
		m_FriendInfo = friendInfo;
		m_DispType = dispType;
		// Rows in the coop modes may have no record. Without this remap, a null record in any
		// other mode would be dereferenced by UpdateView.
		if (m_FriendInfo == null && m_DispType != DispType.COOP && m_DispType != DispType.DISABLE_COOP)
		{
			m_DispType = DispType.NOBODY;
		}
		SetupInfoType();
		SetupInfo();
		UpdateView();
		// The icon is built after SetupInfo. So in MESSAGE mode, the tint that SetupInfo applies
		// through SetColorEnable reaches the icon only if an earlier call already created it.
		SetupFaceIcon();
		if (m_FriendInfo != null && m_FriendInfo.Unit != null)
		{
			// A user id of 0 leaves m_PowerNum untouched. A missing record or unit hides it
			// instead.
			if (m_FriendInfo.userInfo.id != 0)
			{
				int powerNum = m_FriendInfo.Unit.PowerNum;
				UnitModel.Param.SetPowerNum(m_PowerNum, false, powerNum);
			}
		}
		else if (m_PowerNum != null)
		{
			m_PowerNum.SetActive(false);
		}
	}

	private void SetupFaceIcon()
	{
		// The deny marker is hidden first so that only the DISABLE_COOP branch can turn it back
		// on.
		if (m_SpriteIconDenyCoop != null)
		{
			m_SpriteIconDenyCoop.gameObject.SetActive(false);
		}
		if (m_DispType == DispType.COOP || m_DispType == DispType.DISABLE_COOP)
		{
			if (m_ObjIconNohelper != null)
			{
				m_ObjIconNohelper.SetActive(false);
			}
			if (m_ObjIconCoop != null)
			{
				m_ObjIconCoop.SetActive(true);
				if (m_DispType == DispType.DISABLE_COOP)
				{
					// The disabled coop row greys both the icon and its frame and shows the deny
					// marker.
					m_SprIconCoop.color = Color.gray;
					m_SprIconCoopFrame.color = Color.gray;
					if (m_SpriteIconDenyCoop != null)
					{
						m_SpriteIconDenyCoop.gameObject.SetActive(true);
					}
				}
			}
		}
		else if (m_FriendInfo == null || m_DispType == DispType.NOBODY)
		{
			if (m_ObjIconNohelper != null)
			{
				m_ObjIconNohelper.SetActive(true);
			}
			if (m_ObjIconCoop != null)
			{
				m_ObjIconCoop.SetActive(false);
			}
		}
		else
		{
			if (m_ObjIconNohelper != null)
			{
				m_ObjIconNohelper.SetActive(false);
			}
			if (m_ObjIconCoop != null)
			{
				m_ObjIconCoop.SetActive(false);
			}
			// The prefab is loaded and parented only once. Later calls skip this and only reopen
			// the existing icon.
			if (m_UnitListItem == null)
			{
				GameObject itemObject = UnityEngine.Object.Instantiate(Resources.Load("Resources_CN/UI/Prefabs/UI_UnitListItem_Valet")) as GameObject;
				if (m_DispType == DispType.GUILD_APPLICATION_MEMBER)
				{
					// Only guild application rows move the new icon onto the "SystemGUI" layer.
					itemObject.layer = LayerMask.NameToLayer("SystemGUI");
				}
				itemObject.transform.parent = m_UnitIconParent.transform;
				itemObject.transform.localScale = Vector3.one;
				itemObject.transform.localPosition = Vector3.zero;
				m_UnitListItem = itemObject.GetComponent<UI_UnitListItem>();
			}
			// The icon is reopened on every call so a reused icon shows the current unit. A tap on
			// it goes to OnShowDetail.
			m_UnitListItem.Open(m_FriendInfo.Unit, UI_UnitListItem.ParamShowType.None, false, false);
			m_UnitListItem.m_OnClick = OnShowDetail;
		}
	}

	private void SetupInfoType()
	{
		// With no saved label the row starts on the default page.
		if (string.IsNullOrEmpty(Singleton<GlobalDataManager>.I.m_CommonSaveData.helperInfoTypelabel))
		{
			m_InfoType = InfoType.DEFAULT;
		}
		else
		{
			try
			{
				// The saved text must match an InfoType name, for example "INGAMESKILL1", because
				// that is what ChangeInfoType stores.
				m_InfoType = (InfoType)Enum.Parse(typeof(InfoType), Singleton<GlobalDataManager>.I.m_CommonSaveData.helperInfoTypelabel);
			}
			catch (UnityException)
			{
				m_InfoType = InfoType.DEFAULT;
			}
		}
		// These modes always show the default page, whatever label is saved.
		if (m_DispType == DispType.PORTAL || m_DispType == DispType.MESSAGE || m_DispType == DispType.NOBODY || m_DispType == DispType.GUILD_MEMBER || m_DispType == DispType.GUILD_APPLICATION_MEMBER)
		{
			m_InfoType = InfoType.DEFAULT;
		}
	}

	private void SetupInfo()
	{
		// The rows with no record and the coop rows both clear the name, level, rank and date
		// texts. Only the coop rows then fill the rank title and comment.
		if (m_FriendInfo == null || m_DispType == DispType.NOBODY || m_DispType == DispType.COOP || m_DispType == DispType.DISABLE_COOP)
		{
			m_LabelName.text = string.Empty;
			m_LabelLevel.text = string.Empty;
			m_LabelRank.text = string.Empty;
			m_LabelDateTitle.text = string.Empty;
			m_LabelDate.text = string.Empty;
			if (m_LabelRankTitle != null)
			{
				m_LabelRankTitle.text = string.Empty;
			}
			if (m_DispType == DispType.COOP || m_DispType == DispType.DISABLE_COOP)
			{
				if (m_SpriteBG != null)
				{
					// The background gets a copy of its atlas that uses the overlay shader. The
					// copy is kept in the atlas field so that OnDestroy can free it.
					Shader shader = Shader.Find("Unlit/Transparent Colored Overlay");
					atlas = Util.CreateOtherShaderAtlas(m_SpriteBG.atlas, shader);
					m_SpriteBG.atlas = atlas;
					if (m_DispType == DispType.DISABLE_COOP)
					{
						// Dark grey for a disabled coop row; the enabled row gets a muted pink.
						m_SpriteBG.color = new Color(0.3f, 0.3f, 0.3f);
					}
					else
					{
						m_SpriteBG.color = new Color(0.635f, 0.435f, 0.525f);
					}
				}
				if (m_DispType == DispType.DISABLE_COOP)
				{
					m_LabelRankTitle.text = Singleton<MessageManager>.I.GetMessage(Message.Common_msg.CAMP_COOP_DENY_HEAD);
					m_LabelComment.text = Singleton<MessageManager>.I.GetMessage(Message.Common_msg.CAMP_COOP_DENY_BODY);
					m_LabelComment.color = Color.white;
				}
				else
				{
					m_LabelRankTitle.text = Singleton<MessageManager>.I.GetMessage(Message.Common_msg.CAMP_COOP_ENABLE_HEAD);
					m_LabelComment.text = Singleton<MessageManager>.I.GetMessage(Message.Common_msg.CAMP_COOP_ENABLE_BODY);
					// In the point event scene, the enabled coop comment uses a different message.
					if (Singleton<OutGameManager>.I.GetCurrentScene() == OutGameManager.Scene.PointEvent)
					{
						m_LabelComment.text = Singleton<MessageManager>.I.GetMessage(Message.Common_msg.CAMP_POINT_COOP_ENABLE_BODY);
					}
				}
			}
			else
			{
				// A row with no record and no coop mode shows the "no helper" title and
				// description instead.
				m_LabelName.text = Singleton<MessageManager>.I.GetMessage(Message.Common_msg.HUD_NOHELPER);
				m_LabelComment.text = Singleton<MessageManager>.I.GetMessage(Message.Common_msg.DESC_NOHELPER);
			}
		}
		else
		{
			// The name passes through GetMaskedName, and the rank label shows the user's level.
			m_LabelName.text = m_FriendInfo.userInfo.GetMaskedName();
			m_LabelRank.text = m_FriendInfo.userStatus.level.ToString();
			m_LabelComment.text = m_FriendInfo.userInfo.comment;
			m_LabelDateTitle.text = Singleton<MessageManager>.I.GetMessage(Message.Common_msg.CMN_LAST_LOGIN);
			m_LabelDate.text = m_FriendInfo.userInfo.lastLogin;
			UI_TextScroll textScroll = null;
			m_LabelLevel.text = string.Format("Lv{0}", m_FriendInfo.Unit.Level);
			if (m_LabelRankTitle != null)
			{
				m_LabelRankTitle.text = Singleton<MessageManager>.I.GetMessage(Message.Common_msg.CMN_RANK);
			}
			Color white = new Color(1f, 1f, 1f);
			// A cyan tint marks stats that passive skills raised. SetupPassiveSkill is called
			// before any Skilled or SkillAdd value is read.
			Color boostedColor = new Color(0.5019608f, 1f, 1f);
			m_FriendInfo.Unit.SetupPassiveSkill();
			if (m_LabelLV != null)
			{
				m_LabelLV.text = m_FriendInfo.Unit.Level.ToString();
			}
			if (m_LabelAtk != null)
			{
				m_LabelAtk.text = m_FriendInfo.Unit.SkilledAtk.ToString();
				// For example, SkillAddAtk of 5 tints the attack label cyan, and 0 resets it to
				// white. The explicit reset matters because a reused row may still carry the tint
				// from an earlier unit.
				if (m_FriendInfo.Unit.SkillAddAtk > 0)
				{
					m_LabelAtk.color = boostedColor;
				}
				else
				{
					m_LabelAtk.color = white;
				}
			}
			if (m_LabelDef != null)
			{
				m_LabelDef.text = m_FriendInfo.Unit.SkilledDef.ToString();
				if (m_FriendInfo.Unit.SkillAddDef > 0)
				{
					m_LabelDef.color = boostedColor;
				}
				else
				{
					m_LabelDef.color = white;
				}
			}
			if (m_LabelHit != null)
			{
				m_LabelHit.text = m_FriendInfo.Unit.SkilledHit.ToString();
				if (m_FriendInfo.Unit.SkillAddHit > 0)
				{
					m_LabelHit.color = boostedColor;
				}
				else
				{
					m_LabelHit.color = white;
				}
			}
			if (m_LabelHP != null)
			{
				m_LabelHP.text = m_FriendInfo.Unit.SkilledHP.ToString();
				if (m_FriendInfo.Unit.SkillAddHP > 0)
				{
					m_LabelHP.color = boostedColor;
				}
				else
				{
					m_LabelHP.color = white;
				}
			}
			if (m_LabelSP != null)
			{
				m_LabelSP.text = m_FriendInfo.Unit.SkilledSP.ToString();
				if (m_FriendInfo.Unit.SkillAddSP > 0)
				{
					m_LabelSP.color = boostedColor;
				}
				else
				{
					m_LabelSP.color = white;
				}
			}
			// Each skill label falls back to this text when the card's name is null or empty.
			string noSkillText = Singleton<MessageManager>.I.GetMessage(Message.Common_msg.HUD_NOSKILL);
			if (m_LabelLS1 != null)
			{
				m_LabelLS1.text = ((!string.IsNullOrEmpty(m_FriendInfo.Unit.Card.lsName)) ? m_FriendInfo.Unit.Card.lsName : noSkillText);
			}
			if (m_LabelAS1 != null)
			{
				m_LabelAS1.text = ((!string.IsNullOrEmpty(m_FriendInfo.Unit.Card.asName1)) ? m_FriendInfo.Unit.Card.asName1 : noSkillText);
			}
			if (m_LabelAS2 != null)
			{
				m_LabelAS2.text = ((!string.IsNullOrEmpty(m_FriendInfo.Unit.Card.asName2)) ? m_FriendInfo.Unit.Card.asName2 : noSkillText);
			}
			if (m_LabelAuto1 != null)
			{
				m_LabelAuto1.text = ((!string.IsNullOrEmpty(m_FriendInfo.Unit.Card.ps1Name)) ? m_FriendInfo.Unit.Card.ps1Name : noSkillText);
				// The text scroll is set up only after the new text is assigned, so it works from
				// the current string.
				textScroll = m_LabelAuto1.GetComponent<UI_TextScroll>();
				if (textScroll != null)
				{
					textScroll.SetupTextScroll();
				}
			}
			if (m_LabelAuto2 != null)
			{
				m_LabelAuto2.text = ((!string.IsNullOrEmpty(m_FriendInfo.Unit.Card.ps2Name)) ? m_FriendInfo.Unit.Card.ps2Name : noSkillText);
				textScroll = m_LabelAuto2.GetComponent<UI_TextScroll>();
				if (textScroll != null)
				{
					textScroll.SetupTextScroll();
				}
			}
			if (m_LabelAuto3 != null)
			{
				m_LabelAuto3.text = ((!string.IsNullOrEmpty(m_FriendInfo.Unit.Card.ps3Name)) ? m_FriendInfo.Unit.Card.ps3Name : noSkillText);
				textScroll = m_LabelAuto3.GetComponent<UI_TextScroll>();
				if (textScroll != null)
				{
					textScroll.SetupTextScroll();
				}
			}
			// Message rows are dimmed when IsPermitted is false.
			if (m_DispType == DispType.MESSAGE)
			{
				SetColorEnable(m_FriendInfo.IsPermitted);
			}
		}
	}

	public void SetColorEnable(bool isEnable)
	{
		// A light grey tint marks a disabled row. An enabled row is reset to white, and the unit
		// icon, if it exists, gets the same state.
		Color disabledColor = new Color(0.75f, 0.75f, 0.75f);
		if (m_SpriteBG != null)
		{
			m_SpriteBG.color = ((!isEnable) ? disabledColor : Color.white);
		}
		if (m_UnitListItem != null)
		{
			m_UnitListItem.SetColorEnable(isEnable);
		}
	}

	public void ChangeInfoType()
	{
		// The cycle runs DEFAULT, INGAMEPARAM, INGAMESKILL1, INGAMESKILL2 and back to DEFAULT.
		// COUNT or any other value restarts at DEFAULT.
		switch (m_InfoType)
		{
		default:
			m_InfoType = InfoType.DEFAULT;
			break;
		case InfoType.DEFAULT:
			m_InfoType = InfoType.INGAMEPARAM;
			break;
		case InfoType.INGAMEPARAM:
			m_InfoType = InfoType.INGAMESKILL1;
			break;
		case InfoType.INGAMESKILL1:
			m_InfoType = InfoType.INGAMESKILL2;
			break;
		case InfoType.INGAMESKILL2:
			m_InfoType = InfoType.DEFAULT;
			break;
		}
		// The new page is saved so that rows created later start on it through SetupInfoType. Rows
		// that already exist keep their own m_InfoType.
		Singleton<GlobalDataManager>.I.m_CommonSaveData.helperInfoTypelabel = m_InfoType.ToString();
		UpdateViewInfoType();
	}

	protected virtual void UpdateViewInfoType()
	{
		// Rows with no record and coop rows are pinned to the default page, even right after
		// ChangeInfoType has advanced them.
		if (m_DispType == DispType.NOBODY || m_DispType == DispType.COOP || m_DispType == DispType.DISABLE_COOP)
		{
			m_InfoType = InfoType.DEFAULT;
		}
		// The name page is always visible. The other four pages are exclusive: the comment page
		// shows only on the default page.
		switch (m_InfoType)
		{
		case InfoType.INGAMEPARAM:
			m_PageName.SetActive(true);
			m_PageComment.SetActive(false);
			m_PageParam1.SetActive(true);
			m_PageSkill1.SetActive(false);
			m_PageSkill2.SetActive(false);
			break;
		case InfoType.INGAMESKILL1:
			m_PageName.SetActive(true);
			m_PageComment.SetActive(false);
			m_PageParam1.SetActive(false);
			m_PageSkill1.SetActive(true);
			m_PageSkill2.SetActive(false);
			break;
		case InfoType.INGAMESKILL2:
			m_PageName.SetActive(true);
			m_PageComment.SetActive(false);
			m_PageParam1.SetActive(false);
			m_PageSkill1.SetActive(false);
			m_PageSkill2.SetActive(true);
			break;
		default:
			m_PageName.SetActive(true);
			m_PageComment.SetActive(true);
			m_PageParam1.SetActive(false);
			m_PageSkill1.SetActive(false);
			m_PageSkill2.SetActive(false);
			break;
		}
	}

	public void DisposeItemParts()
	{
		// After this the next SetupFaceIcon call builds a fresh icon from the prefab.
		if (m_UnitListItem != null)
		{
			UnityEngine.Object.Destroy(m_UnitListItem.gameObject);
			m_UnitListItem = null;
		}
	}

	public virtual void OnShowDetail(UI_UnitListItem item)
	{
		// A missing record still opens the unit detail. With a record, only a user id above 0
		// does, so ids of 0 or below ignore icon taps.
		if (m_FriendInfo == null || m_FriendInfo.userInfo.id > 0)
		{
			Singleton<OutGameManager>.I.Menu.OpenUnitDetail(item.m_Unit, m_FriendInfo);
		}
	}

	public void OnButton(GameObject buttonObj)
	{
		string name = buttonObj.name;
		if (name == null)
		{
			return;
		}
		// Maps the pressed object's name to an action. For example, "Sprite Name Frame" maps to 1
		// and runs the background callback, and a name not in the table does nothing.
		Dictionary<string, int> actionByName = new Dictionary<string, int>(3)
		{
			{
				"Button",
				0
			},
			{
				"Root",
				1
			},
			{
				"Sprite Name Frame",
				1
			}
		};

		int action;
		if (actionByName.TryGetValue(name, out action))
		{
			switch (action)
			{
			case 0:
				if (m_OnButton != null)
				{
					m_OnButton(this);
				}
				// The button stays disabled after a press. Only UpdateView in SEARCH mode turns it
				// back on, when the user is not already followed.
				m_Button.isEnabled = false;
				break;
			case 1:
				if (m_OnButtonBG != null)
				{
					m_OnButtonBG(this);
				}
				break;
			}
		}
	}

	public void UpdateView()
	{
		if (m_SpriteVote != null)
		{
			// The vote sprite is shown only in SELECT_FOURSTAR mode.
			m_SpriteVote.SetActive(m_DispType == DispType.SELECT_FOURSTAR);
		}
		switch (m_DispType)
		{
		case DispType.FOLLOW:
		case DispType.FOLLOWER:
			m_Button.gameObject.SetActive(false);
			m_SpriteFooter.gameObject.SetActive(true);
			m_SpriteFollowing.gameObject.SetActive(false);
			m_SpriteFollower.gameObject.SetActive(false);
			// After the later assignments, exactly one follow sprite shows when following or
			// follower is true. For example, following alone shows the following sprite, both show
			// the mutual sprite, and neither shows none.
			m_SpriteMutually.gameObject.SetActive(m_FriendInfo.following && m_FriendInfo.follower);
			m_LabelBPObject.SetActive(false);
			m_SpriteFollowing.gameObject.SetActive(m_FriendInfo.following && !m_FriendInfo.follower);
			m_SpriteFollower.gameObject.SetActive(!m_FriendInfo.following && m_FriendInfo.follower);
			m_SpriteMutually.gameObject.SetActive(m_FriendInfo.following && m_FriendInfo.follower);
			UpdateViewInfoType();
			break;
		case DispType.SEARCH:
			// The search button appears only for users who are not yet followed.
			m_Button.gameObject.SetActive(!m_FriendInfo.following);
			if (!m_FriendInfo.following)
			{
				m_Button.isEnabled = true;
			}
			m_SpriteFooter.gameObject.SetActive(false);
			m_SpriteFollowing.gameObject.SetActive(false);
			m_SpriteFollower.gameObject.SetActive(false);
			m_SpriteMutually.gameObject.SetActive(false);
			m_LabelBPObject.gameObject.SetActive(false);
			UpdateViewInfoType();
			break;
		case DispType.MESSAGE:
			m_Button.gameObject.SetActive(false);
			m_SpriteFollowing.gameObject.SetActive(false);
			m_SpriteFollower.gameObject.SetActive(false);
			m_SpriteMutually.gameObject.SetActive(false);
			m_LabelBPObject.gameObject.SetActive(false);
			UpdateViewInfoType();
			if (m_BadgeNoRead != null)
			{
				m_BadgeNoRead.SetNum(m_FriendInfo.noReadNum);
			}
			// Message rows whose user id is 0 or below hide the last-login date and its title.
			if (m_FriendInfo.userInfo.id <= 0)
			{
				m_LabelDate.gameObject.SetActive(false);
				m_LabelDateTitle.gameObject.SetActive(false);
			}
			break;
		case DispType.SELECT_NPC:
		case DispType.SELECT_FOURSTAR:
			m_Button.gameObject.SetActive(false);
			m_SpriteFooter.gameObject.SetActive(false);
			m_SpriteFollowing.gameObject.SetActive(m_FriendInfo.following && !m_FriendInfo.follower);
			m_SpriteFollower.gameObject.SetActive(!m_FriendInfo.following && m_FriendInfo.follower);
			m_SpriteMutually.gameObject.SetActive(m_FriendInfo.following && m_FriendInfo.follower);
			UpdateViewInfoType();
			break;
		case DispType.SELECT:
			m_Button.gameObject.SetActive(false);
			m_SpriteFooter.gameObject.SetActive(true);
			m_SpriteFollowing.gameObject.SetActive(m_FriendInfo.following && !m_FriendInfo.follower);
			m_SpriteFollower.gameObject.SetActive(!m_FriendInfo.following && m_FriendInfo.follower);
			m_SpriteMutually.gameObject.SetActive(m_FriendInfo.following && m_FriendInfo.follower);
			UpdateViewInfoType();
			break;
		case DispType.PORTAL:
			m_Button.gameObject.SetActive(false);
			m_SpriteFollowing.gameObject.SetActive(false);
			m_SpriteFollower.gameObject.SetActive(false);
			m_SpriteMutually.gameObject.SetActive(false);
			UpdateViewInfoType();
			// The box collider on the child named "Root" is disabled. "Root" is also the name that
			// OnButton maps to the background callback.
			base.gameObject.transform.FindChild("Root").GetComponent<BoxCollider>().enabled = false;
			break;
		case DispType.NOBODY:
			m_Button.gameObject.SetActive(false);
			m_SpriteFollowing.gameObject.SetActive(false);
			m_SpriteFollower.gameObject.SetActive(false);
			m_SpriteMutually.gameObject.SetActive(false);
			UpdateViewInfoType();
			break;
		case DispType.COOP:
		case DispType.DISABLE_COOP:
			m_Button.gameObject.SetActive(false);
			m_SpriteFollowing.gameObject.SetActive(false);
			m_SpriteFollower.gameObject.SetActive(false);
			m_SpriteMutually.gameObject.SetActive(false);
			UpdateViewInfoType();
			// Coop rows have no login date, so both date labels are hidden after the page update.
			m_LabelDate.gameObject.SetActive(false);
			m_LabelDateTitle.gameObject.SetActive(false);
			break;
		case DispType.GUILD_MEMBER:
			m_Button.gameObject.SetActive(false);
			m_SpriteFooter.gameObject.SetActive(true);
			m_SpriteFollowing.gameObject.SetActive(m_FriendInfo.following && !m_FriendInfo.follower);
			m_SpriteFollower.gameObject.SetActive(!m_FriendInfo.following && m_FriendInfo.follower);
			m_SpriteMutually.gameObject.SetActive(m_FriendInfo.following && m_FriendInfo.follower);
			UpdateViewInfoType();
			break;
		case DispType.GUILD_APPLICATION_MEMBER:
			m_Button.gameObject.SetActive(false);
			m_SpriteFooter.gameObject.SetActive(true);
			m_SpriteFollowing.gameObject.SetActive(m_FriendInfo.following && !m_FriendInfo.follower);
			m_SpriteFollower.gameObject.SetActive(!m_FriendInfo.following && m_FriendInfo.follower);
			m_SpriteMutually.gameObject.SetActive(m_FriendInfo.following && m_FriendInfo.follower);
			UpdateViewInfoType();
			break;
		}
	}

	private void OnDestroy()
	{
		// Only the atlas copy made for coop rows is destroyed here. The unit icon is left to
		// DisposeItemParts.
		if (atlas != null)
		{
			UnityEngine.Object.Destroy(atlas.gameObject);
		}
	}
}
