/*
 * Runs the soul-board enhancement screen for one unit. It shows a posed copy of the character,
 * currency and level labels, and three page windows held in menus and indexed by MenuType. Swipes
 * and the left/right handlers go through ChangeDispMenu, which slides the current page out and the
 * next one in with iTween and blocks further left/right input until the incoming tween finishes.
 * Tree items are previewed on their matching pages by PreviewItem. OpenDetail and
 * DispLimitBreakDetail spawn a detail panel under the bottom anchor whose callbacks confirm with a
 * dialog, send the request, then refresh through SetUnit and the parent tree. Open is expected to
 * run first, since it sets the parent tree and the character that later callbacks use.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class UI_UnitEnhanceTreeMenu : MonoBehaviour
{
	/// <summary>
	/// Values double as indices into menus, so their order must match the list order. Max is the
	/// bound used for wrapping, and Unknown (-1) matches no page index.
	/// </summary>
	public enum MenuType
	{
		Parameter,
		StatusBlock,
		Skill,
		Max,
		Unknown = -1
	}

	/// <summary>
	/// Moving is set when a page transition starts and cleared by OnCompleteAppearMenu. While it is
	/// set, the left/right handlers ignore input.
	/// </summary>
	private enum MenuMove
	{
		Idle,
		Moving,
		Max
	}

	/// <summary>
	/// Holds the instantiated copy made in Open, not the caller's character. This menu destroys it
	/// in OnDestroy.
	/// </summary>
	public Player m_Character;

	public UIPanel panel;

	public UITexture headerBG;

	public UISprite captionBG;

	public UIWidget swipeArea;

	public UIAnchor m_TopLeftAnchor;

	public UIAnchor m_BottomAnchor;

	public UILabel m_PlayerLevel;

	public UILabel m_PlayerName;

	public UILabel m_CrystalNum;

	public UILabel m_SoulNum;

	public UILabel m_Caption;

	public GameObject m_ButtonFullOpen;

	public GameObject m_ButtonBack;

	public Camera m_Camera2D;

	public UI_UnitEnhanceTreeMenuLimitBreakButton limitBreakButton;

	public UI_UnitEnhanceDetail m_UI_UnitEnhanceDetail;

	public UI_UnitEnhanceLimitBreakDetail m_UI_UnitEnhanceLimitBreakDetail;

	public GameObject m_PowerNum;

	/// <summary>
	/// Stays at this default until Open reads panel.width. Update stretches the header, caption
	/// background and swipe area to it every frame, and ChangeDispMenu uses it as the slide-out
	/// distance.
	/// </summary>
	private float panelWidth = 600f;

	private MenuType menuType;

	private MenuMove menuMove;

	private UI_UnitEnhanceTree m_ParentMenu;

	/// <summary>
	/// Must hold one window per page in MenuType order, because pages are looked up as
	/// menus[(int)menuType] and menus[0] is treated as the Parameter page.
	/// </summary>
	public List<UI_UnitEnhanceTreeMenuWindowBase> menus = new List<UI_UnitEnhanceTreeMenuWindowBase>();

	/// <summary>
	/// Starts as an empty Param, so Update can read Level before SetUnit assigns the real unit.
	/// </summary>
	private UnitModel.Param m_Unit = new UnitModel.Param();

	/// <summary>
	/// True only when the current touch began on the swipe area. A swipe that starts elsewhere and
	/// ends over the area is therefore ignored.
	/// </summary>
	private bool isSwipeStart;

	public GameObject levelUpLogo;

	/// <summary>
	/// Power value from the previous SetUnit call, used to show how much power changed since then.
	/// </summary>
	private int power_num_before;

	/// <summary>
	/// Destroys both detail panels at once without their close animations, unlike CloseDetails.
	/// </summary>
	public void Close()
	{
		if (m_UI_UnitEnhanceDetail != null)
		{
			Object.Destroy(m_UI_UnitEnhanceDetail.gameObject);
			m_UI_UnitEnhanceDetail = null;
		}
		if (m_UI_UnitEnhanceLimitBreakDetail != null)
		{
			Object.Destroy(m_UI_UnitEnhanceLimitBreakDetail.gameObject);
			m_UI_UnitEnhanceLimitBreakDetail = null;
		}
	}

	/// <summary>
	/// Lets the detail play its own close and destroys it only in the callback. The null check
	/// there covers the case where Close has already destroyed it in the meantime.
	/// </summary>
	private void CloseDetail()
	{
		if (m_UI_UnitEnhanceDetail != null)
		{
			m_UI_UnitEnhanceDetail.Close(delegate
			{
				if (m_UI_UnitEnhanceDetail != null)
				{
					Object.Destroy(m_UI_UnitEnhanceDetail.gameObject);
					m_UI_UnitEnhanceDetail = null;
				}
			});
		}
	}

	/// <summary>
	/// Clears every page's preview before closing. The limit-break detail is only asked to close
	/// here; its reference is not cleared.
	/// </summary>
	public void CloseDetails()
	{
		PreviewItem(null);
		CloseDetail();
		if (m_UI_UnitEnhanceLimitBreakDetail != null)
		{
			m_UI_UnitEnhanceLimitBreakDetail.Close();
		}
	}

	/// <summary>
	/// These handlers subscribe to static Gesture events and are removed in OnDestroy. Without
	/// that, the static events would keep calling into a destroyed menu.
	/// </summary>
	private void Awake()
	{
		Gesture.onTouchDownE += OnTouchDown;
		Gesture.onSwipeE += OnSwipe;
	}

	private void OnDestroy()
	{
		Gesture.onTouchDownE -= OnTouchDown;
		Gesture.onSwipeE -= OnSwipe;
		if (m_Character != null)
		{
			Object.Destroy(m_Character.gameObject);
			m_Character = null;
		}
	}

	private void OnTouchDown(Vector2 pos)
	{
		if (UICamera.lastHit.collider == swipeArea.collider)
		{
			isSwipeStart = true;
		}
		else
		{
			isSwipeStart = false;
		}
	}

	/// <summary>
	/// Both conditions must hold: the touch began on the swipe area and the last hit is still that
	/// area.
	/// </summary>
	private void OnSwipe(SwipeInfo si)
	{
		if (!isSwipeStart)
		{
			return;
		}
		if (UICamera.lastHit.collider == swipeArea.collider)
		{
			// Angles are in degrees. For example, 180 calls the left handler and 10 calls the
			// right handler, while 90 and 270 fall in neither range and do nothing.
			if (135f < si.angle && si.angle <= 225f)
			{
				OnClickLeftButton(null);
			}
			else if (si.angle < 45f || 315f < si.angle)
			{
				OnClickRightButton(null);
			}
		}
	}

	public void Open(UI_UnitEnhanceTree parent, Player chara, UnitModel.Param unit)
	{
		m_ParentMenu = parent;
		// Cloning lets this menu repose and relayer its own copy without changing the caller's
		// object. EquipWeapon is copied across separately after cloning.
		m_Character = ((GameObject)Object.Instantiate(chara.gameObject)).GetComponent<Player>();
		m_Character.EquipWeapon = chara.EquipWeapon;
		// The controller is disabled so the display copy cannot move or collide while it sits
		// under a UI anchor.
		m_Character.characterController.enabled = false;
		m_Character.transform.parent = m_TopLeftAnchor.transform;
		m_Character.transform.localPosition = new Vector3(100f, -320f, -200f);
		m_Character.TargetRotate = Quaternion.Euler(0f, 180f, 0f);
		// The 260x scale and pixel-sized offsets place the model in the anchor's UI coordinate
		// space.
		m_Character.transform.localScale = Vector3.one * 260f;
		m_Character.tag = "Player";
		// Every child transform is switched to the Player layer, so the whole model, including
		// attachments, ends up on that one layer.
		Transform[] childTransforms = m_Character.gameObject.GetComponentsInChildren<Transform>();
		foreach (Transform child in childTransforms)
		{
			child.gameObject.layer = LayerMask.NameToLayer("Player");
		}
		Singleton<CharacterManager>.I.AttachPlayerAnimationForSoulBoard(m_Character);
		m_Character.animation.cullingType = AnimationCullingType.AlwaysAnimate;
		m_Character.Idle();
		Singleton<GraphicsManager>.I.lightDirection = new Vector4(0.15f, 0.2f, -1f, 0f);
		// Seeding the previous power here makes the first SetUnit show a change of zero.
		power_num_before = unit.PowerNum;
		SetUnit(parent.m_CardDetail, unit);
		m_Caption.text = GetMenuCaption(menuType);
		if (panel != null)
		{
			panelWidth = panel.width;
		}
	}

	/// <summary>
	/// Pushes the unit and card detail into every page window, then updates the limit-break button
	/// and the power display. It is called again after each successful learn or limit break.
	/// </summary>
	public void SetUnit(DeckUserCardDetailModel.CardDetail cardDetail, UnitModel.Param unit)
	{
		m_Unit = unit;
		m_PlayerName.text = m_Unit.Name;
		foreach (UI_UnitEnhanceTreeMenuWindowBase menu in menus)
		{
			menu.unit = m_Unit;
			menu.cardDetail = cardDetail;
			// Only the window for the current menuType stays active.
			menu.gameObject.SetActive(menus[(int)menuType] == menu);
		}
		limitBreakButton.gameObject.SetActive(unit.Card.excludeFlag == 0);
		// SetupRainbow runs once per completed exceed. For example, an exceedCnt of 2 calls it
		// with 0 and 1, and 0 calls it not at all.
		for (int j = 0; j < unit.Card.exceedCnt; j++)
		{
			limitBreakButton.SetupRainbow(j);
		}
		int powerNum = unit.PowerNum;
		// Example: if the previous power was 1200 and the new one is 1350, this shows 1350 with a
		// difference of 150, and 1350 then becomes the new baseline.
		UnitModel.Param.SetPowerNum(m_PowerNum, false, powerNum, powerNum - power_num_before);
		power_num_before = powerNum;
	}

	private void Update()
	{
		// The "#,0" format adds group separators, so 12345 shows as "12,345".
		m_SoulNum.text = Singleton<GlobalDataManager>.I.m_Player.status.soul.ToString("#,0");
		m_CrystalNum.text = Singleton<GlobalDataManager>.I.m_Player.status.crystal.ToString("#,0");
		m_PlayerLevel.text = m_Unit.Level.ToString();
		headerBG.width = (int)panelWidth;
		captionBG.width = (int)panelWidth;
		swipeArea.width = (int)panelWidth;
	}

	private void OnButton(GameObject buttonObj)
	{
		// Dispatches on the GameObject name, so renaming a button in the scene silently disables
		// its case. Names not listed here do nothing.
		string name = buttonObj.name;
		switch (name)
		{
		case "Button Back":
			m_ParentMenu.Close();
			break;
		case "Button Item":
			if (Singleton<OutGameManager>.IsValid())
			{
				Singleton<OutGameManager>.I.Menu.OpenItemList();
			}
			break;
		}
	}

	private void OnClickLeftButton(GameObject buttonObj)
	{
		if (menuMove != MenuMove.Idle)
		{
			return;
		}
		// Steps forward with wrap-around: Parameter to StatusBlock to Skill, and Skill wraps back
		// to Parameter. ChangeDispMenu may then redirect the target.
		MenuType nextMenuType = menuType + 1;
		if (nextMenuType >= MenuType.Max)
		{
			nextMenuType = MenuType.Parameter;
		}
		ChangeDispMenu(nextMenuType);
	}

	private void OnClickRightButton(GameObject buttonObj)
	{
		if (menuMove != MenuMove.Idle)
		{
			return;
		}
		// Steps backward, wrapping from Parameter to Skill.
		MenuType nextMenuType = menuType - 1;
		if (nextMenuType < MenuType.Parameter)
		{
			nextMenuType = MenuType.Skill;
		}
		ChangeDispMenu(nextMenuType);
	}

	public void ChangeDispMenu(MenuType nextMenuType)
	{
		// A request for the page already shown does nothing and starts no tween. This method
		// itself does not check menuMove; only the left/right handlers do.
		if (nextMenuType == menuType)
		{
			return;
		}
		// Entry i is the page that follows page i in forward order. A move counts as forward only
		// when the target is that successor, so from Skill (2) forward means Parameter.
		MenuType[] nextOnForward = new MenuType[3]
		{
			MenuType.StatusBlock,
			MenuType.Skill,
			MenuType.Parameter
		};
		bool isForward = false;
		if (nextOnForward[(int)menuType] == nextMenuType)
		{
			isForward = true;
		}
		// A StatusBlock target is always redirected, to Skill when coming from Parameter and to
		// Parameter otherwise. isForward was computed before this redirect, so the slide
		// direction still reflects the requested page. As a result the StatusBlock page is never
		// shown by this method.
		if (nextMenuType == MenuType.StatusBlock)
		{
			if (menuType == MenuType.Parameter)
			{
				nextMenuType = MenuType.Skill;
			}
			else
			{
				nextMenuType = MenuType.Parameter;
			}
		}
		Singleton<SoundManager>.I.Play(SoundManager.SE.off, false, 0f);
		// Forward moves slide the old page out to negative x and bring the new one in from
		// positive x; backward moves mirror this.
		float outX = ((!isForward) ? panelWidth : (0f - panelWidth));
		menus[(int)menuType].gameObject.transform.localPosition = Vector3.zero;
		// When this 0.5 s slide ends, OnCompleteRemoveMenu receives the outgoing window through
		// oncompleteparams and deactivates it.
		iTween.MoveTo(menus[(int)menuType].gameObject, iTween.Hash("x", outX, "islocal", true, "time", 0.5f, "easetype", iTween.EaseType.easeOutQuad, "oncomplete", "OnCompleteRemoveMenu", "oncompleteparams", menus[(int)menuType], "oncompletetarget", base.gameObject));
		// The caption squashes to zero height in 0.25 s, then OnCompleteCaptionRemove swaps its
		// text.
		iTween.ScaleTo(m_Caption.gameObject, iTween.Hash("y", 0f, "time", 0.25f, "oncomplete", "OnCompleteCaptionRemove", "oncompletetarget", base.gameObject));
		float inX = ((!isForward) ? ((float)(-panel.width)) : ((float)panel.width));
		menus[(int)nextMenuType].gameObject.SetActive(true);
		menus[(int)nextMenuType].gameObject.transform.localPosition = new Vector3(inX, 0f, 0f);
		iTween.MoveTo(menus[(int)nextMenuType].gameObject, iTween.Hash("x", 0f, "islocal", true, "time", 0.5f, "easetype", iTween.EaseType.easeOutQuad, "oncomplete", "OnCompleteAppearMenu", "oncompletetarget", base.gameObject));
		// menuType is updated right away. The caption callback runs 0.25 s later, so it already
		// reads the caption of the new page.
		menuType = nextMenuType;
		menuMove = MenuMove.Moving;
	}

	private void OnCompleteCaptionRemove()
	{
		// Scales the caption back to full height while writing the current page's caption.
		iTween.ScaleTo(m_Caption.gameObject, iTween.Hash("y", 1f, "time", 0.25f, "oncomplete", "OnCompleteCaptionRemove", "oncompletetarget", base.gameObject));
		m_Caption.text = GetMenuCaption(menuType);
	}

	private string GetMenuCaption(MenuType mt)
	{
		switch (mt)
		{
		case MenuType.Parameter:
			return Singleton<MessageManager>.I.GetMessage(Message.Common_msg.SOULBOARD_MENU_STATUS);
		case MenuType.StatusBlock:
			return Singleton<MessageManager>.I.GetMessage(Message.Common_msg.SOULBOARD_MENU_ABNOMALSTATUS_DIFENCE);
		case MenuType.Skill:
			return Singleton<MessageManager>.I.GetMessage(Message.Common_msg.SOULBOARD_MENU_SKILL);
		default:
			// Unknown and Max have no caption and yield an empty string.
			return string.Empty;
		}
	}

	private void OnCompleteRemoveMenu(UI_UnitEnhanceTreeMenuWindowBase window)
	{
		window.gameObject.SetActive(false);
	}

	private void OnCompleteAppearMenu()
	{
		// Runs when the incoming page finishes its slide, which re-enables the left/right
		// handlers.
		menuMove = MenuMove.Idle;
	}

	private void OnClickFullOpen()
	{
		m_ParentMenu.FullOpen();
	}

	/// <summary>
	/// Clears all page previews, switches to the item's page, then walks back along m_PrevItem
	/// previewing each node on its own page. For a chain A(learned) ← B ← C with C selected, C and
	/// B are previewed and the walk stops at A. If C itself is learned, only C is previewed. A null
	/// item only clears the previews.
	/// </summary>
	public void PreviewItem(UI_UnitEnhanceTreeItem item)
	{
		foreach (UI_UnitEnhanceTreeMenuWindowBase menu in menus)
		{
			menu.PreviewOff();
		}
		if (item != null)
		{
			// This local shadows the menuType field.
			MenuType menuType = item.GetMenuType();
			if (menuType != MenuType.Unknown)
			{
				ChangeDispMenu(menuType);
			}
		}
		UI_UnitEnhanceTreeItem node = item;
		while (node != null)
		{
			MenuType nodeMenuType = node.GetMenuType();
			int menuIndex = 0;
			// Finds the window whose index equals the node's page. Unknown (-1) matches none, so
			// such nodes get no preview.
			foreach (UI_UnitEnhanceTreeMenuWindowBase menu in menus)
			{
				if (menuIndex == (int)nodeMenuType)
				{
					menu.PreviewOn(node);
				}
				menuIndex++;
			}
			if (node.m_Skill.learnStatus == (int)SkillTreeListModel.Skill.LearnStatusIndex.Learned)
			{
				break;
			}
			node = node.m_PrevItem;
			if (node == null)
			{
				break;
			}
			if (node.m_Skill.learnStatus == (int)SkillTreeListModel.Skill.LearnStatusIndex.Learned)
			{
				break;
			}
		}
	}

	/// <summary>
	/// Closes the skill detail, creates the limit-break panel from its prefab with the parent's
	/// unit and exceed costs, and shows the limit-break preview on the Parameter page.
	/// </summary>
	public void DispLimitBreakDetail()
	{
		CloseDetail();
		GameObject detailObj = Object.Instantiate(Resources.Load("UI/Prefabs/SoulBoard/UI_UnitEnhanceLimitBreakDetail")) as GameObject;
		detailObj.transform.parent = m_BottomAnchor.transform;
		detailObj.transform.localScale = Vector3.one;
		detailObj.transform.localPosition = Vector3.zero;
		m_UI_UnitEnhanceLimitBreakDetail = detailObj.GetComponent<UI_UnitEnhanceLimitBreakDetail>();
		m_UI_UnitEnhanceLimitBreakDetail.Setup(m_ParentMenu.m_Unit, m_ParentMenu.m_ExceedCosts);
		PreviewLimitBreak(true);
		// Cancel destroys the panel, removes the preview and returns the model to idle.
		m_UI_UnitEnhanceLimitBreakDetail.m_OnClickCancel = delegate
		{
			if (m_UI_UnitEnhanceLimitBreakDetail != null)
			{
				Object.Destroy(m_UI_UnitEnhanceLimitBreakDetail.gameObject);
				m_UI_UnitEnhanceLimitBreakDetail = null;
			}
			PreviewLimitBreak(false);
			m_Character.Idle();
		};
		m_UI_UnitEnhanceLimitBreakDetail.m_OnClickRune = delegate(UI_UnitEnhanceLimitBreakRuneButton btn)
		{
			int stockItemNum = Singleton<GlobalDataManager>.I.m_Player.GetStockItemNum(btn.cost.iId);
			// When stock is short, only an OK dialog is shown, with the item name, the required
			// count and the stock count.
			if (stockItemNum < btn.cost.num)
			{
				string message = string.Format(Singleton<MessageManager>.I.GetMessage(Message.Common_msg.LIMITBREAK_INVALID), btn.cost.name, btn.cost.num, stockItemNum);
				Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.OK, message, delegate
				{
				}, false);
			}
			else
			{
				string question = string.Format(Singleton<MessageManager>.I.GetMessage(Message.Common_msg.LIMITBREAK_QUESTION), btn.cost.name, btn.cost.num, stockItemNum);
				Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.YesNo, question, delegate(Dialog.Result sel)
				{
					// Any answer other than No goes ahead with the request.
					if (sel != Dialog.Result.No)
					{
						DeckExceedSendParam deckExceedSendParam = new DeckExceedSendParam();
						deckExceedSendParam.ucId = m_Unit.ucId;
						deckExceedSendParam.exceedType = btn.cost.exceedType;
						// The frontal collider is raised before the request so input is blocked
						// while it runs.
						Singleton<UIManager>.I.CommonUI.FrontalCollider = true;
						Singleton<NetworkManager>.I.Request<DeckExceedSendParam, DeckExceedModel>(DeckExceedModel.URL, deckExceedSendParam, delegate(DeckExceedModel result)
						{
							switch ((App.Network.Error)result.error)
							{
							case App.Network.Error.None:
							{
								if (m_UI_UnitEnhanceLimitBreakDetail != null)
								{
									Object.Destroy(m_UI_UnitEnhanceLimitBreakDetail.gameObject);
									m_UI_UnitEnhanceLimitBreakDetail = null;
								}
								// The returned card replaces every copy matched by UcId: in
								// stockCards, in each deck's units, and in the parent's unit. A
								// FindIndex result of -1 means no copy there, and that place is
								// skipped.
								CardModel.Param card = result.result.card;
								if (card != null)
								{
									int index = Singleton<GlobalDataManager>.I.m_Player.stockCards.FindIndex((CardModel.Param o) => o.UcId == card.UcId);
									if (index != -1)
									{
										Singleton<GlobalDataManager>.I.m_Player.stockCards[index] = card;
									}
									foreach (DeckModel.Param deck in Singleton<GlobalDataManager>.I.m_Player.decks)
									{
										index = deck.units.FindIndex((UnitModel.Param o) => o.Card.UcId == card.UcId);
										if (index != -1)
										{
											deck.units[index].Card = card;
										}
									}
									m_ParentMenu.m_Unit.Card = card;
									m_ParentMenu.m_Unit.FollowersInfo.SetupMyRetinueSkill();
									Singleton<GlobalDataManager>.I.m_Player.UpdateCard(card);
								}
								// The stock item list is replaced wholesale with the server's
								// list.
								Singleton<GlobalDataManager>.I.m_Player.stockItems = result.result.items;
								SetUnit(m_ParentMenu.m_CardDetail, m_ParentMenu.m_Unit);
								// The parent's limit-break scene runs first. Its callback then
								// refreshes the tree, shows the model and clears the preview.
								m_ParentMenu.PlayLimitBreakScene(delegate
								{
									m_ParentMenu.UpdateViewAll();
									m_Character.gameObject.SetActive(true);
									m_Character.Idle();
									PreviewLimitBreak(false);
									Singleton<SoundManager>.I.Play(SoundManager.JINGLE.Levelup, false);
									Singleton<SoundManager>.I.PlayVoice(m_Unit.Card.cId, SoundManager.VoiceType.Compose);
									// A follower skill level-up dialog appears once exceedCnt
									// reaches exceedMaxCnt.
									if (m_ParentMenu.m_Unit.Card.exceedCnt >= m_ParentMenu.m_Unit.Card.exceedMaxCnt)
									{
										string skillLevelUpMessage = string.Format(Singleton<MessageManager>.I.GetMessage(Message.Common_msg.FOLLOWER_SKILL_LEVELUP), m_ParentMenu.m_Unit.Name, m_ParentMenu.m_Unit.FollowersInfo.myMainSkill.mSkillInfo.description);
										Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.OK, Color.white, skillLevelUpMessage, null);
									}
								});
								// The frontal collider is cleared on success and on the time-over
								// error. Other error branches leave it set.
								Singleton<UIManager>.I.CommonUI.FrontalCollider = false;
								break;
							}
							case App.Network.Error.ERR_SKILL_LIMIT_BREAK_TIME_OVER:
							{
								Singleton<UIManager>.I.CommonUI.FrontalCollider = false;
								string timeOverMessage = Singleton<MessageManager>.I.GetMessage(Message.Common_msg.SOULBOARD_LIMIT_BREAK_TIME_OVER);
								Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.OK, timeOverMessage, delegate
								{
								}, false);
								break;
							}
							default:
								// Any other error shows its dialog, and closing it moves to the
								// fatal out-game scene.
								Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.OK, (App.Network.Error)result.error, delegate
								{
									SceneManager.ChangeOutGame(OutGameManager.Scene.Fatal);
								});
								break;
							}
						}, string.Empty, 0);
					}
				}, false);
			}
		};
	}

	public void CloseLimitBreakDetail()
	{
		// Plays the panel's own Close; the reference is kept.
		if (m_UI_UnitEnhanceLimitBreakDetail != null)
		{
			m_UI_UnitEnhanceLimitBreakDetail.Close();
		}
	}

	public void PreviewLimitBreak(bool isDisp)
	{
		if (isDisp)
		{
			ChangeDispMenu(MenuType.Parameter);
			// Uses the current exceedCnt and the parent's m_ExceedAddParam to fill the preview on
			// menus[0].
			menus[0].PreviewOn(m_Unit.Card.exceedCnt, m_ParentMenu.m_ExceedAddParam);
		}
		else
		{
			// Clears every preview on menus[0], including skill previews there.
			menus[0].PreviewOff();
		}
	}

	/// <summary>
	/// Previews the item, closes the limit-break panel, and creates the skill detail once, reusing
	/// it on later calls. If that detail already shows this item, the method returns before Setup
	/// and before the click handler is replaced.
	/// </summary>
	public void OpenDetail(UI_UnitEnhanceTreeItem item)
	{
		PreviewItem(item);
		if (m_UI_UnitEnhanceLimitBreakDetail != null)
		{
			m_UI_UnitEnhanceLimitBreakDetail.Close();
		}
		if (m_UI_UnitEnhanceDetail == null)
		{
			GameObject detailObj = Object.Instantiate(Resources.Load("UI/Prefabs/SoulBoard/UI_UnitEnhanceDetail")) as GameObject;
			detailObj.transform.parent = m_BottomAnchor.transform;
			detailObj.transform.localScale = Vector3.one;
			detailObj.transform.localPosition = Vector3.zero;
			m_UI_UnitEnhanceDetail = detailObj.GetComponent<UI_UnitEnhanceDetail>();
			m_UI_UnitEnhanceDetail.panel = panel;
		}
		else if (m_UI_UnitEnhanceDetail.treeItem == item)
		{
			return;
		}
		int totalCostCrystal = 0;
		string totalEffectNames = string.Empty;
		// Setup fills in the total crystal cost and effect names, which the confirmation text
		// uses.
		m_UI_UnitEnhanceDetail.Setup(m_Unit, item, out totalCostCrystal, out totalEffectNames);
		m_UI_UnitEnhanceDetail.m_OnClick = delegate(UI_UnitEnhanceDetail.ResultType type, UI_UnitEnhanceDetail d)
		{
			// Only the Crystal and Normal results are handled; any other ResultType does nothing.
			switch (type)
			{
			case UI_UnitEnhanceDetail.ResultType.Crystal:
			case UI_UnitEnhanceDetail.ResultType.Normal:
				if (item.m_Skill.LearnStatus == SkillTreeListModel.Skill.LearnStatusIndex.Learned)
				{
					Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.OK, Singleton<MessageManager>.I.GetMessage(Message.Common_msg.SOULBOARD_OPEN_RELEASED_ALREADY), null, false);
				}
				else if (item.m_Skill.LearnStatus == SkillTreeListModel.Skill.LearnStatusIndex.NotLearnTradeSeal)
				{
					Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.OK, Singleton<MessageManager>.I.GetMessage(Message.Common_msg.SOULBOARD_OPEN_NOT_YET), null, false);
				}
				else
				{
					// The crystal variant also shows the cost and the player's current crystals.
					string message = ((type != UI_UnitEnhanceDetail.ResultType.Crystal) ? string.Format(Singleton<MessageManager>.I.GetMessage(Message.Common_msg.SOULBOARD_OPEN_QUESTION), totalEffectNames) : string.Format(Singleton<MessageManager>.I.GetMessage(Message.Common_msg.SOULBOARD_OPEN_JEWEL_USE_QUESTION), totalEffectNames, totalCostCrystal, Singleton<GlobalDataManager>.I.m_Player.status.crystal));
					Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.YesNo, message, delegate(Dialog.Result sel)
					{
						if (sel != Dialog.Result.No)
						{
							SkillTreeLearnSkillSendParam skillTreeLearnSkillSendParam = new SkillTreeLearnSkillSendParam();
							skillTreeLearnSkillSendParam.no = item.m_Skill.no;
							skillTreeLearnSkillSendParam.ucId = m_Unit.ucId;
							// The flag is 1 only for a crystal purchase.
							skillTreeLearnSkillSendParam.useCrystalFlag = ((type != UI_UnitEnhanceDetail.ResultType.Crystal) ? 0 : 1);
							skillTreeLearnSkillSendParam.nowCrystal = Singleton<GlobalDataManager>.I.m_Player.status.crystal;
							m_ParentMenu.RequestLearnSkill(skillTreeLearnSkillSendParam, delegate(bool bLearned)
							{
								if (bLearned)
								{
									Singleton<SoundManager>.I.Play(SoundManager.SE.soul_open, false, 0f);
									Singleton<SoundManager>.I.Play(SoundManager.JINGLE.Levelup, false);
									Singleton<SoundManager>.I.PlayVoice(m_Unit.Card.cId, SoundManager.VoiceType.Compose);
									CloseDetail();
									PreviewItem(null);
									UI_UnitEnhanceTreeItem node = item;
									// Marks the item and its unlearned predecessors as learned,
									// stopping at the first learned one. This matches the chain
									// that PreviewItem highlighted.
									while (node != null)
									{
										node.m_Skill.LearnStatus = SkillTreeListModel.Skill.LearnStatusIndex.Learned;
										node = node.m_PrevItem;
										if (node == null)
										{
											break;
										}
										if (node.m_Skill.learnStatus == (int)SkillTreeListModel.Skill.LearnStatusIndex.Learned)
										{
											break;
										}
									}
									EffectController effectController = Singleton<EffectManager>.I.Create(EffectManager.Effect.LevelUp, item.transform);
									// The effect's children are moved to the 3DEffect layer,
									// presumably so the camera that draws that layer renders them.
									if (effectController != null)
									{
										Transform[] effectTransforms = effectController.GetComponentsInChildren<Transform>();
										foreach (Transform child in effectTransforms)
										{
											child.gameObject.layer = LayerMask.NameToLayer("3DEffect");
										}
										effectController.Parent = item.transform;
										effectController.LocalPosition = Vector3.zero;
										effectController.LocalScale = Vector3.one;
										effectController.LocalRotation = Quaternion.identity;
									}
									// The unit and tree are refreshed before the logo plays, so
									// the labels already show the new values.
									SetUnit(m_ParentMenu.m_CardDetail, m_ParentMenu.m_Unit);
									m_ParentMenu.UpdateViewAll();
									PlayLevelUpLogo(item);
									m_ParentMenu.TutorialEnhance();
								}
							});
						}
					}, false);
				}
				break;
			}
		};
		m_UI_UnitEnhanceDetail.Open();
	}

	public void PlayLevelUpLogo(UI_UnitEnhanceTreeItem item)
	{
		// Only one logo exists at a time, so a logo still on screen is destroyed first.
		if (levelUpLogo != null)
		{
			Object.Destroy(levelUpLogo);
			levelUpLogo = null;
		}
		// The item's label is hidden while the logo plays, and OnPlayLevelUpComplete restores it.
		item.m_Label.bg.alpha = 0f;
		item.m_Label.text.gameObject.SetActive(false);
		levelUpLogo = (GameObject)Object.Instantiate(Resources.Load("Logo/Prefabs/logo_levelup"));
		levelUpLogo.transform.parent = item.m_Label.transform;
		levelUpLogo.transform.localPosition = new Vector3(0f, 32f, 0f);
		levelUpLogo.transform.localRotation = Quaternion.identity;
		levelUpLogo.transform.localScale = Vector3.one * 200f;
		// The logo destroys itself after 4 s, while the label comes back after 1.6 s, so the two
		// overlap for the remaining 2.4 s.
		Object.Destroy(levelUpLogo, 4f);
		StartCoroutine(OnPlayLevelUpComplete(item));
	}

	public IEnumerator OnPlayLevelUpComplete(UI_UnitEnhanceTreeItem item)
	{
		// Waits 1.6 s, then restores the label's background alpha and text.
		yield return new WaitForSeconds(1.6f);
		item.m_Label.bg.alpha = 0.7529412f;
		item.m_Label.text.gameObject.SetActive(true);
	}
}
