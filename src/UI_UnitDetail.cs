/*
 * Shows the detail screen for one unit. Open captures and closes the top and bottom menus, resets
 * labels and page positions, and rebuilds a unit icon. It then sends a card-detail request, which
 * also carries weapon and accessory ids when weapon skills are enabled. The reply is merged into
 * the unit, and OpenImmediate fills the parameter, skill and description windows, loads the
 * character textures through a coroutine started by name, and plays a join voice. Whether the
 * player owns the card gates the talk buttons, the extra pages, the page arrows and the
 * evolved-image toggle. The yes and no buttons restore the captured menu state before calling the
 * caller's callback.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using CommonSetting;
using Message;

public class UI_UnitDetail : MonoBehaviour
{
	#region Editor Settings
	/// <summary>
	/// When assigned, Start copies this panel's width and height into panelWidth and panelHeight.
	/// UpdateImagePosture reads its height every frame to work out the image scale and vertical
	/// offset.
	/// </summary>
	[SerializeField]
	private UIPanel panel;
	[SerializeField]
	private UILabel m_LabelLevel;
	[SerializeField]
	private UILabel m_LabelCost;
	[SerializeField]
	private UILabel m_LabelLove;
	[SerializeField]
	private UILabel m_LabelRare;
	[SerializeField]
	private UILabel m_LabelExp;
	[SerializeField]
	private UILabel m_LabelExpNext;
	[SerializeField]
	private UISlider m_SliderExp;
	[SerializeField]
	private UILabel m_LabelWeapomName;
	[SerializeField]
	private UILabel m_LabelWeapomLevel;
	[SerializeField]
	private UILabel m_LabelWeapomDescription;
    [SerializeField]
    private UIButton buttonWeaponSkillDetail;
    [SerializeField]
    private UILabel weaponSkillName;
	[SerializeField]
	private UITexture m_TextureFullChara;
	[SerializeField]
	private UITexture m_TextureSpecialChara;
	[SerializeField]
	private UITexture m_TextureSpecialChara2;
	[SerializeField]
	private UITexture m_TextureSpecialFrame;
	[SerializeField]
	private UIButton m_ButtonChageEvolImage;
	[SerializeField]
	private GameObject m_CharacterParent;
	[SerializeField]
	private GameObject m_UnitIconParent;
	/// <summary>
	/// The icon instance built from the prefab in Open. Each Open destroys the previous instance
	/// and creates a new one.
	/// </summary>
	private UI_UnitListItem m_UnitListItem;

	[SerializeField]
	private GameObject m_AnchorImageFull;

	[SerializeField]
	private GameObject m_AnchorImageSpecial;

	[SerializeField]
	private UILabel m_LabelShowTypePageParam;

	[SerializeField]
	private GameObject m_PageDescriptionView;

	[SerializeField]
	private UICenterOnChild m_UICenterOfChild;

	[SerializeField]
	private UISprite m_SpriteArrowL;

	[SerializeField]
	private UISprite m_SpriteArrowR;

	/// <summary>
	/// One dot per page, indexed by the Page value. The count also limits the right arrow, which
	/// shows only while the page index is below Count - 1.
	/// </summary>
	[SerializeField]
	private List<UISprite> m_SpritePageIcons;

	[SerializeField]
	private UIButton m_ButtonEnhance;

	/// <summary>
	/// This root is used when a card has six or fewer talk events; the eight-button root is used
	/// otherwise. In each set, the button list and the sprite list are indexed in parallel, so
	/// button i takes sprite i.
	/// </summary>
	[SerializeField]
	private GameObject m_RootButtonMemory6;
	[SerializeField]
	private List<UIButton> m_ButtonMemorys6;
	[SerializeField]
	private List<UISprite> m_SpriteButtonMemories6;

	[SerializeField]
	private GameObject m_RootButtonMemory8;
	[SerializeField]
	private List<UIButton> m_ButtonMemorys8;
	[SerializeField]
	private List<UISprite> m_SpriteButtonMemories8;

	[SerializeField]
	private GameObject m_AnchorPageObj;

	[SerializeField]
	private UIPanel m_UIPanelPage;

	/// <summary>
	/// The scroll position that Util.ClearPanelScroll restores, both in InitPage and in RestoreHUD.
	/// </summary>
	[SerializeField]
	private Vector3 m_PosUIPanelPageDefault;

	[SerializeField]
	private GameObject m_OverAllObj;

	/// <summary>
	/// Frame texture for cards with rarity below 5; frameTexRare45 is used for rarity 5 and above.
	/// </summary>
	[SerializeField]
	private Texture2D frameTexRare123;

	[SerializeField]
	private Texture2D frameTexRare45;
	
	/// <summary>
	/// Active only for owned units, together with the page dots and arrows.
	/// </summary>
	[SerializeField]
	private GameObject pageSubPartsRoot;

	[SerializeField]
	private GameObject m_PowerNum;
	#endregion
	#region コンポーネント
	/// <summary>
	/// 開く瞬間にTopMenuが表示されていたかどうかを保持する
	/// </summary>
	private bool m_IsActiveTopMenuOnOpen;

	/// <summary>
	/// 開く瞬間にBottomMenuが表示されていたかどうかを保持する
	/// </summary>
	private bool m_IsActiveBottomMenuOnOpen;

	/// <summary>
	/// 再試行による再度のOpenかどうか
	/// </summary>
	private bool m_IsRetryOpen;

	/// <summary>
	/// Saved in OnDisable, and only for owned units. Reopening an owned unit then snaps back to
	/// that page without animation.
	/// </summary>
	private GameObject lastCenterdObject;

	//パラメータ類を表示するウインドウ
	[SerializeField]
	private UI_UnitDetailParameterWindow parameterWindow;
	//スキルを表示するウインドウ
	[SerializeField]
	private UI_UnitDetailSkillWindow skillWindow;
	//説明を表示するウインドウ
	[SerializeField]
	private UI_UnitDetailDescriptionWindow descriptionWindow;
	#endregion

	private UnitModel.Param m_Unit;
	/// <summary>
	/// Assigned in OpenImmediate, so the yes and no buttons do nothing until a detail request has
	/// succeeded.
	/// </summary>
	private System.Action<UI_UnitDetail, bool> m_OnButton;

	/// <summary>
	/// 進化済みかどうか
	/// 進化済みと未進化の立ち絵切り替え時に使用する
	/// </summary>
	private bool m_isEvolved;
	/// <summary>
	/// The talk event at this index marks evolution once it reaches EventEnd. A card needs at least
	/// six events for this to apply. Example: 6 events with event 5 ended gives evolved; 5 events
	/// never does.
	/// </summary>
	private int m_EvolvedTalkIndex = 5;

	bool m_IsMine;

	/// <summary>
	/// Set from excludeFlag == 1. For these cards Open hides both talk-button roots and forces the
	/// unit to count as not evolved.
	/// </summary>
	bool m_IsSpecialCharacter;

	/// <summary>
	/// Defaults used until Start reads the real size from panel.
	/// </summary>
	float panelWidth = 600;
	float panelHeight = 800;

	/// <summary>
	/// Base transforms are recomputed every frame by UpdateImagePosture. Open, LoadUnitImage and
	/// the zoom-out tweens all return the images to these values.
	/// </summary>
	Vector3 baseLocalPosCharaFullImage = Vector3.zero;
	Vector3 baseLocalScaleCharaFullImage = Vector3.one;
	Vector3 baseLocalPosCharaSpecialImage;
	Vector3 baseLocalScaleCharaSpecialImage;

	/// <summary>
	/// StartCoroutine and StopCoroutine look up the method by this string, so it must stay equal to
	/// the name of LoadUnitImage.
	/// </summary>
	string LOAD_UNIT_IMAGE_COROUTINE_NAME = "LoadUnitImage";

	/// <summary>
	/// True while the page anchor is visible. The full-image and evolved-image clicks read it to
	/// choose between zooming in and zooming out.
	/// </summary>
	bool m_isShowedPageObj = true;

	/// <summary>
	/// Each value is also the page's index into m_SpritePageIcons. Scroll children named "Page
	/// Param", "Page Skill" and "Page Description" are parsed into this enum by the text after
	/// "Page ".
	/// </summary>
	private enum Page
	{
		Param = 0,
		Skill = 1,
		Description = 2,
	}

	#region コンポーネント

	private void Awake()
	{
		//イベントの設定はAwakeで行う
		//Startで行うと順番次第で動かないときがある
		m_UICenterOfChild.onStart += OnCenterOfChild;
		// The component is added here, so every instance gets it once when created.
		gameObject.AddComponent<MaterialDisposer>();
    }

	/// <summary>
	/// Takes the panel size, computes the base transforms and snaps all four textures to them, so
	/// the first visible frame already has the final layout.
	/// </summary>
	private void Start()
	{
		if(panel != null)
		{
			panelWidth = panel.width;
			panelHeight = panel.height;
		}
		UpdateImagePosture();
		m_TextureFullChara.transform.localPosition = baseLocalPosCharaFullImage;
		m_TextureFullChara.transform.localScale = baseLocalScaleCharaFullImage;
		m_TextureSpecialChara.transform.localPosition = baseLocalPosCharaSpecialImage;
		m_TextureSpecialChara.transform.localScale = baseLocalScaleCharaSpecialImage;
		m_TextureSpecialChara2.transform.localPosition = baseLocalPosCharaSpecialImage;
		m_TextureSpecialChara2.transform.localScale = baseLocalScaleCharaSpecialImage;
		m_TextureSpecialFrame.transform.localPosition = baseLocalPosCharaSpecialImage;
		m_TextureSpecialFrame.transform.localScale = baseLocalScaleCharaSpecialImage;
	}

	private void Update()
	{
		UpdateImagePosture();
	}

	/// <summary>
	/// Fits all four textures to a 3:4 portrait box. In a landscape panel the height is filled:
	/// 1000x600 gives 450x600. Otherwise the width is filled: 600x800 gives width 600 and height
	/// 600*4/3.0 = 800. The base scale and offset for the full and special images are then derived
	/// from this.
	/// </summary>
	private void UpdateImagePosture()
	{
		if(panelWidth > panelHeight)
		{
			m_TextureFullChara.height = (int)panelHeight;
			m_TextureFullChara.width = (int)(m_TextureFullChara.height * 0.75f);
			m_TextureSpecialChara.height = (int)panelHeight;
			m_TextureSpecialChara.width = (int)(m_TextureSpecialChara.height * 0.75f);
			m_TextureSpecialChara2.height = (int)panelHeight;
			m_TextureSpecialChara2.width = (int)(m_TextureSpecialChara2.height * 0.75f);
			m_TextureSpecialFrame.height = (int)panelHeight;
			m_TextureSpecialFrame.width = (int)(m_TextureSpecialFrame.height * 0.75f);
		}
		else
		{
			m_TextureFullChara.width = (int)panelWidth;
			m_TextureFullChara.height = (int)(m_TextureFullChara.width * 4/3.0f);
			m_TextureSpecialChara.width = (int)panelWidth;
			m_TextureSpecialChara.height = (int)(m_TextureSpecialChara.width * 4/3.0f);
			m_TextureSpecialChara2.width = (int)panelWidth;
			m_TextureSpecialChara2.height = (int)(m_TextureSpecialChara2.width * 4/3.0f);
			m_TextureSpecialFrame.width = (int)panelWidth;
			m_TextureSpecialFrame.height = (int)(m_TextureSpecialFrame.width * 4/3.0f);
		}
		baseLocalScaleCharaFullImage = Vector3.one * 0.8f;//full画像の表示位置などの自然な調整
		// This keeps the scaled full image near the top of the panel, 10 units down. With a panel
		// height of 800 and a texture height of 800: (800 - 800*0.8)*0.5 - 10 = 70.
		baseLocalPosCharaFullImage = new Vector3(0, (panel.height - m_TextureFullChara.height*baseLocalScaleCharaFullImage.y) * 0.5f - 10, 0);

		float padding = 40;
		// Fits the special image into half of the padded height. With a panel height of 800 and a
		// texture height of 800: (800 - 80) / 800 * 0.5 = 0.45.
		float scale = (panel.height - (padding+padding)) / m_TextureSpecialChara.height * 0.5f;
		baseLocalScaleCharaSpecialImage = Vector3.one * scale;
		// With the same numbers: (800 - 800*0.45)*0.5 - 40 = 180, which pins the top of the image
		// 40 units below the panel top.
		baseLocalPosCharaSpecialImage = new Vector3(0, (panel.height - m_TextureSpecialChara.height * scale) * 0.5f - padding, 0) ;
	}

	/// <summary>
	/// Remembers the centered page for owned units only, and stops the image load so it does not
	/// continue on a disabled object.
	/// </summary>
	private void OnDisable()
	{
		if (m_IsMine)
			lastCenterdObject = m_UICenterOfChild.centeredObject;
		StopCoroutine(LOAD_UNIT_IMAGE_COROUTINE_NAME);
	}

	/// <summary>
	/// Unsubscribes the centering event and stops the load. It then passes this, the same owner key
	/// given to LoadAsyncRequest, to ResourceManager.Unload, but only when the manager singleton is
	/// valid.
	/// </summary>
	void OnDestroy()
	{
		m_UICenterOfChild.onStart -= OnCenterOfChild;
		StopCoroutine(LOAD_UNIT_IMAGE_COROUTINE_NAME);
		if(Singleton<ResourceManager>.IsValid())
			Singleton<ResourceManager>.I.Unload(this);
	}
	#endregion

	#region publicメソッド
	/// <summary>
	/// Entry point; it can be called again through the retry dialog. The menu state is captured
	/// only on a first open. On a retry the first open has already closed both menus, so reading
	/// them again would record them as hidden and RestoreHUD would never reopen them.
	/// </summary>
	public virtual void Open(UnitModel.Param unit, Dialog.Type type, System.Action<UI_UnitDetail, bool> onButton)
	{
		unit.TownParam = null;

		if (!m_IsRetryOpen)
		{
			m_IsActiveTopMenuOnOpen = Singleton<OutGameManager>.I.Menu.IsActiveTopMenu();
			m_IsActiveBottomMenuOnOpen = Singleton<OutGameManager>.I.Menu.IsActiveBottomMenu();
		}
		m_IsRetryOpen = false;
		Singleton<OutGameManager>.I.Menu.CloseTopMenu();
		Singleton<OutGameManager>.I.Menu.CloseBottomMenu();

		// Clears the old unit's labels and page positions right away, because the new values only
		// arrive with the network reply.
		InitParam();
		InitPage();

		// The card counts as owned when any stock card shares its ucId.
		bool isMine = Singleton<GlobalDataManager>.I.m_Player.stockCards.Where(c => c.ucId == unit.Card.ucId).Count() > 0;
		m_IsMine = isMine;
		if (isMine)
		{
			// When the owned unit is in the current deck, the deck's instance (matched by ueId)
			// replaces the passed one. TownParam is then cleared on that instance as well.
			UnitModel.Param deckUnit = Singleton<GlobalDataManager>.I.m_Player.CurrentDeck.units.Find(u => u.ueId == unit.ueId);
			if (deckUnit != null)
			{
				unit = deckUnit;
				unit.TownParam = null;
			}
		}

		m_IsSpecialCharacter = (unit.Card.excludeFlag == 1);
		if (!m_IsSpecialCharacter)
		{
			//トーク情報
			if (isMine)
			{
				// talkEvents sets up the memory buttons and also decides m_isEvolved just below,
				// which is guarded by the count before it indexes m_EvolvedTalkIndex.
				var talkEvents = unit.Card.talkEvents;
				var talkEventsCount = talkEvents.Count;

				// Example with four events, of which the first two have ended: buttons 0 and 1 are
				// enabled with "btn_normal3"; buttons 2 and 3 are shown but disabled with
				// "btn_common2_disable"; buttons 4 and 5 are hidden.
				if (talkEventsCount <= 6)
				{
					m_RootButtonMemory6.SetActive(true);
					m_RootButtonMemory8.SetActive(false);

					foreach (var item in m_ButtonMemorys6.Select((v, i) => new { v, i }))
					{
						if (item.i < talkEvents.Count)
						{
							var enabled = (talkEvents[item.i].status == CardModel.Param.TalkEventStatus.EventEnd);
							item.v.collider.enabled = enabled;
							item.v.enabled = enabled;
							m_SpriteButtonMemories6[item.i].spriteName = enabled ? "btn_normal3" : "btn_common2_disable";
							item.v.gameObject.SetActive(true);
						}
						else
						{
							item.v.collider.enabled = false;
							item.v.enabled = false;
							item.v.gameObject.SetActive(false);
						}
					}
				}
				else
				{
					m_RootButtonMemory6.SetActive(false);
					m_RootButtonMemory8.SetActive(true);

					foreach (var item in m_ButtonMemorys8.Select((v, i) => new { v, i }))
					{
						if (item.i < talkEventsCount)
						{
							var enabled = (talkEvents[item.i].status == CardModel.Param.TalkEventStatus.EventEnd);
							item.v.collider.enabled = enabled;
							item.v.enabled = enabled;
							m_SpriteButtonMemories8[item.i].spriteName = enabled ? "btn_normal3" : "btn_common2_disable";
							item.v.gameObject.SetActive(true);
						}
						else
						{
							item.v.collider.enabled = false;
							item.v.enabled = false;
							item.v.gameObject.SetActive(false);
						}
					}
				}
				//last talk is evolve
				m_isEvolved = talkEventsCount > m_EvolvedTalkIndex && (talkEvents[m_EvolvedTalkIndex].status == CardModel.Param.TalkEventStatus.EventEnd);
			}
		}
		else
		{
			//特別キャラクターの場合トーク表示ボタンアクティブを常にOFFにしておく
			m_RootButtonMemory6.SetActive(false);
			m_RootButtonMemory8.SetActive(false);
			m_isEvolved = false;
		}

		//モデル
		SetActiveCharacter(false);

		// Removes the icon from any previous Open before a new one is built.
		if (m_UnitListItem != null)
		{
			Destroy(m_UnitListItem.gameObject);
			m_UnitListItem = null;
		}
		{
			// vipLevel is set on the unit itself before the icon opens with it. Touch is disabled
			// so the icon works only as a picture.
			GameObject UnitItem = Instantiate(Resources.Load("UI/Prefabs/UI_UnitListItem")) as GameObject;

			unit.vipLevel = -1;//リーダやボスの表示をしない設定
			UnitItem.transform.parent = m_UnitIconParent.transform;
			UnitItem.transform.localScale = Vector3.one;
			UnitItem.transform.localPosition = Vector3.zero;
			m_UnitListItem = UnitItem.GetComponent<UI_UnitListItem>();
			m_UnitListItem.Open(unit, UI_UnitListItem.ParamShowType.None, false, false);
			m_UnitListItem.SetTouchEnable(false);

			// Raised before the request. The response handler lowers it on success or when the
			// player chooses the fatal scene. A retry leaves it raised, and the next Open raises
			// it again.
			Singleton<UIManager>.I.CommonUI.FrontalCollider = true;
			// The weapon-skill request also sends the weapon and accessory ids and merges weapon
			// details into the unit.
			if(Singleton<GlobalDataManager>.I.m_Player.IsEnableWeaponSkill)
			{
				SendRequestWithSkill(unit, type, onButton);
			}else
			{
				SendRequest(unit, type, onButton);
			}
			Singleton<OutGameManager>.I.Menu.InitWeaponSkillDetail(Singleton<GlobalDataManager>.I.m_Player.IsEnableAccessory);

			// For owned units, the saved page is restored instantly, or else the parameter page
			// state is applied. The textures are snapped to their base transforms so no zoom from
			// an earlier view remains.
			if(isMine)
			{
				if (lastCenterdObject != null)
				{
					m_UICenterOfChild.CenterOnImmediate(lastCenterdObject.transform);
					OnCenterOfChildImmediate(m_UICenterOfChild.centeredObject);
				}
				else
				{
					OnCenterOfChild(parameterWindow.gameObject);
				}
				// 基準位置を初期化して瞬間表示する
				m_TextureFullChara.transform.localPosition = baseLocalPosCharaFullImage;
				m_TextureFullChara.transform.localScale = baseLocalScaleCharaFullImage;
				m_TextureSpecialChara.transform.localPosition = baseLocalPosCharaSpecialImage;
				m_TextureSpecialChara.transform.localScale = baseLocalScaleCharaSpecialImage;
				m_TextureSpecialChara2.transform.localPosition = baseLocalPosCharaSpecialImage;
				m_TextureSpecialChara2.transform.localScale = baseLocalScaleCharaSpecialImage;
				m_TextureSpecialFrame.transform.localPosition = baseLocalPosCharaSpecialImage;
				m_TextureSpecialFrame.transform.localScale = baseLocalScaleCharaSpecialImage;
			}

			// All three windows stay hidden until OpenImmediate reactivates the right ones after
			// the reply arrives.
			parameterWindow.gameObject.SetActive(false);
			skillWindow.gameObject.SetActive(false);
			descriptionWindow.gameObject.SetActive(false);
		}
	}
	#endregion

	#region privateメソッド
	/// <summary>
	/// Requests card details by ucId, with npc sent as 1 or 0. On success, FrontalCollider is
	/// lowered, the reply is added into unit.Card with the card's + operator, retinue skills are
	/// set up, and OpenImmediate runs with the ownership that Open computed.
	/// </summary>
	private void SendRequest(UnitModel.Param unit, Dialog.Type type, System.Action<UI_UnitDetail, bool> onButton)
    {
        DeckUserCardDetailSendParam param = new DeckUserCardDetailSendParam();

        param.ucId = unit.Card.ucId;
        param.npc = unit.isNpc ? 1 : 0;
        Singleton<NetworkManager>.I.Request<DeckUserCardDetailSendParam, DeckUserCardDetailModel>(DeckUserCardDetailModel.URL, param, (ret) =>
        {
            App.Network.Error err = ret.Error;

            if (err != App.Network.Error.None)
            {
                // On a failed request the player chooses between retrying, which reruns the whole
                // Open with a new request while keeping the HUD state captured first, and leaving
                // for the fatal scene.
                Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.YesNo, ret.Error, (sel) =>
                {
                    //再試行
                    if (sel == Dialog.Result.Yes)
                    {
                        // The flag makes the next Open keep the menu state captured by the first
                        // one.
                        m_IsRetryOpen = true;
                        Open(unit, type, onButton);
                    }
                    else
                    {
                        Singleton<UIManager>.I.CommonUI.FrontalCollider = false;
                        SceneManager.ChangeOutGame(OutGameManager.Scene.Fatal);
                    }
                });
            }
            else
            {
                Singleton<UIManager>.I.CommonUI.FrontalCollider = false;

                unit.Card += ret.result.cardDetail;
                unit.FollowersInfo.SetupMyRetinueSkill();
                OpenImmediate(unit, type, onButton, m_IsMine);
            }
        });
    }

    /// <summary>
    /// Same flow as SendRequest, but the request also sends wId and aId. Both unit.Weapon and
    /// unit.Accessory are dereferenced here, so they must be non-null. On success, the weapon is
    /// replaced with WeaponModel.AddDetails applied to the reply's weapon details.
    /// </summary>
    private void SendRequestWithSkill(UnitModel.Param unit, Dialog.Type type, System.Action<UI_UnitDetail, bool> onButton)
    {
        DeckUserCardDetailWeaponSkillSendParam param = new DeckUserCardDetailWeaponSkillSendParam();

        param.ucId = unit.Card.ucId;
        param.npc = unit.isNpc ? 1 : 0;
        param.wId = unit.Weapon.wId;
        param.aId = unit.Accessory.aId;

        Singleton<NetworkManager>.I.Request<DeckUserCardDetailWeaponSkillSendParam, DeckUserCardDetailWeaponSkillModel>(DeckUserCardDetailWeaponSkillModel.URL, param, (ret) =>
        {
            App.Network.Error err = ret.Error;

            if (err != App.Network.Error.None)
            {
                Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.YesNo, ret.Error, (sel) =>
                {
                    //再試行
                    if (sel == Dialog.Result.Yes)
                    {
                        // Same retry rule as in SendRequest: the captured menu state is kept
                        // across the rerun of Open.
                        m_IsRetryOpen = true;
                        Open(unit, type, onButton);
                    }
                    else
                    {
                        Singleton<UIManager>.I.CommonUI.FrontalCollider = false;
                        SceneManager.ChangeOutGame(OutGameManager.Scene.Fatal);
                    }
                });
            }
            else
            {
                Singleton<UIManager>.I.CommonUI.FrontalCollider = false;

                unit.Card += ret.result.cardDetail;
                unit.Weapon = WeaponModel.AddDetails(unit.Weapon, ret.result.weaponDetail);

                OpenImmediate(unit, type, onButton, m_IsMine);
            }
        });
    }

    /// <summary>
    /// Runs only after a successful reply. The parameter window is always shown. Owned units also
    /// get cost, love, the skill and description pages, the dots, the arrows and drag scrolling.
    /// Other units get only the parameter page, with dragging disabled.
    /// </summary>
    private void OpenImmediate(UnitModel.Param unit, Dialog.Type type, System.Action<UI_UnitDetail, bool> onButton, bool isMine)
	{
		m_Unit = unit;

		// パッシブスキルをセットアップしておく
		m_Unit.SetupPassiveSkill();

		// Stored here rather than in Open, which is why OnButton and OnBackButton do nothing while
		// the request is pending.
		m_OnButton = onButton;

		parameterWindow.gameObject.SetActive(true);
		parameterWindow.Setup(m_Unit, isMine, m_IsSpecialCharacter);

		m_LabelLevel.text = string.Format("{0}", m_Unit.Card.lv);

		if(isMine)
		{
			m_LabelCost.text = m_Unit.Card.cost.ToString();
			// Shown as current/max, for example "30/100".
			m_LabelLove.text = string.Format("{0}/{1}", m_Unit.Card.love, m_Unit.Card.loveMax);
			SetupWeapon();
			skillWindow.gameObject.SetActive(true);
			descriptionWindow.gameObject.SetActive(true);
			skillWindow.Setup(unit);
			descriptionWindow.Setup(unit);
			foreach(var compObj in m_SpritePageIcons)
			{
				compObj.gameObject.SetActive(true);
			}
			// Swiping between pages is possible only when the other pages exist.
			parameterWindow.GetComponent<UIDragScrollView>().enabled = true;
			m_SpriteArrowL.gameObject.SetActive(true);
			m_SpriteArrowR.gameObject.SetActive(true);
			pageSubPartsRoot.SetActive(true);
		}
		else
		{
			SetupWeapon();
			skillWindow.gameObject.SetActive(false);
			descriptionWindow.gameObject.SetActive(false);
			foreach(var compObj in m_SpritePageIcons)
			{
				compObj.gameObject.SetActive(false);
			}
			parameterWindow.GetComponent<UIDragScrollView>().enabled = false;
			m_SpriteArrowL.gameObject.SetActive(false);
			m_SpriteArrowR.gameObject.SetActive(false);
			pageSubPartsRoot.SetActive(false);
		}

		m_OverAllObj.SetActive(false);

		// Restarts the texture load for the new unit; any load still running from an earlier Open
		// is stopped first.
		LoadUnitObject(isMine);
		// The evolved-image toggle needs both ownership and a previous card id, because the second
		// special texture is loaded only in that case.
		if (isMine && m_Unit.Card.HasPrevCardId)
		{
			ReqShowChangeEvolImageBtn();
		}
		else
		{
			HideChangeEvolImageBtn();
		}

		// 起動ボイス再生
		StartCoroutine(Singleton<SoundManager>.I.LoadAsyncVoice(unit.Card.cardId, SoundManager.VoiceType.Join, (a) =>
		{
			Singleton<SoundManager>.I.PlayVoice(unit.Card.cardId, SoundManager.VoiceType.Join);
		}));
		// Syncs the image anchors, arrows and dots with whichever page is currently centered.
		if(isMine)
			OnCenterOfChild();

		//戦闘力ナンバー
		var num = m_Unit.PowerNum;
		// The power number is refreshed again when the enhance tree closes, in OnButton.
		UnitModel.Param.SetPowerNum(m_PowerNum, false, num, 0);
	}

	/// <summary>
	/// Weapon name and level are left empty for a unit without a weapon. The skill detail button
	/// shows when the weapon has a skill or an equipped
	/// accessory exists with accessories enabled; an accessory with uaId "0" means none equipped.
	/// </summary>
	public void SetupWeapon()
	{
        UnitModel.Param unit = m_Unit;
		if(unit == null) return;

        WeaponModel.Param weapon     = unit.Weapon;
        AccessoryModel.Param accessory = unit.Accessory;

		string noWeapon = Singleton<MessageManager>.I.GetMessage(Common_msg.HUD_NOSKILL_L);
        string strPassiveSkill = Singleton<MessageManager>.I.GetMessage(Common_msg.CMN_PASSIVE_SKILL);

		// Without a weapon both labels are empty; otherwise the level reads, for example, "Lv.12".
		m_LabelWeapomName.text		= weapon != null ? weapon.name : string.Empty;
		m_LabelWeapomLevel.text		= weapon != null ? string.Format("Lv.{0}", weapon.level) : string.Empty;
		m_LabelWeapomDescription.text	= "-";

		var hasSkill = false;
		hasSkill = weapon != null ? weapon.HasWewponSkill : false;
		// The accessory can turn the button on even without a weapon skill. Example: no weapon
		// skill, accessories enabled, uaId "12" gives a visible button; uaId "0" hides it and
		// shows the no-skill message.
		hasSkill |= Singleton<GlobalDataManager>.I.m_Player.IsEnableAccessory && accessory != null && accessory.uaId != "0";
		if(!hasSkill)
		{
	        // Both references are optional, so each is null-checked before use.
	        if (buttonWeaponSkillDetail != null)
			    buttonWeaponSkillDetail.gameObject.SetActive(false);
			if(weaponSkillName != null)
				weaponSkillName.text = noWeapon;
		}else
		{
	        if (buttonWeaponSkillDetail != null)
			    buttonWeaponSkillDetail.gameObject.SetActive(true);
			if(weaponSkillName != null)
				weaponSkillName.text = string.Empty;
		}
    }

	/// <summary>
	/// Resets everything that shows unit data before the reply arrives. The page panel is moved
	/// back to x = 0 while its y and z are kept.
	/// </summary>
	void InitParam()
	{
		m_LabelLevel.text = string.Empty;
		m_LabelExpNext.text = string.Empty;
		m_LabelCost.text = string.Empty;
		m_LabelWeapomName.text = string.Empty;
		m_LabelWeapomDescription.text = string.Empty;
		m_SliderExp.value = 0;
		parameterWindow.InitParam();
		skillWindow.InitParam();
		descriptionWindow.InitParam();

		Vector3 tmpPos = m_UIPanelPage.transform.localPosition;
		tmpPos.x = 0;
		m_UIPanelPage.transform.localPosition = tmpPos;
	}

	void InitPage()
	{
		// If an image zoom left the page objects hidden, ShowUIObj brings them back and also opens
		// the bottom menu.
		if (!m_isShowedPageObj) ShowUIObj();

		// Running tweens are stopped first so they cannot pull the anchors away from the reset
		// positions.
		iTween.Stop(m_AnchorImageFull);
		m_AnchorImageFull.transform.localPosition = Vector3.zero;
		iTween.Stop(m_AnchorImageSpecial);
		// The special image anchor is parked 1000 units to the right; the Description page slides
		// it back to the origin.
		m_AnchorImageSpecial.transform.localPosition = Vector3.right * 1000f;

		Util.ClearPanelScroll(m_UIPanelPage, m_PosUIPanelPageDefault);
	}

	void SetActiveCharacter(bool active)
	{
		m_TextureFullChara.gameObject.SetActive(active);
		m_TextureSpecialChara.gameObject.SetActive(active);
		// The second special texture is always turned off here. Only OnClickChangeEvolImage
		// activates it.
		m_TextureSpecialChara2.gameObject.SetActive(false);
		m_TextureSpecialFrame.gameObject.SetActive(active);
	}

	void LoadUnitObject(bool isMine)
	{
		if (m_Unit == null) return;
		// Stopping by name before starting means only the latest unit's load runs. Nothing starts
		// when m_Unit is null.
		StopCoroutine(LOAD_UNIT_IMAGE_COROUTINE_NAME);
		StartCoroutine(LOAD_UNIT_IMAGE_COROUTINE_NAME);
	}

	/// <summary>
	/// Builds a path list: the full image, the evolved image, and optionally the previous card's
	/// evolved image. It polls once per frame until the load callback fires, returns early if
	/// nothing came back, and then assigns textures. Textures are assigned only for paths present
	/// in the results.
	/// </summary>
	IEnumerator LoadUnitImage()
	{
		//Rare情報をUnitModelからCardModelへの構造変更したので、
		//CardModel.Param.rarityから画像情報を取得するようにした

		List<string> paths = new List<string>();
		string imageFullPath = m_Unit.Card.GetImagePath(CardModel.Param.ImageKind.Full);
		string imageEvolPath = string.Empty;
		string imageLegacyEvolPath = string.Empty;
		// Real evolved art is requested only for an owned, evolved card. Every other case uses the
		// fixed path below, so the list always has a second entry.
		if (m_isEvolved)
		{
			//自分の所持品の親なら進化状況で画像を戻す
			if (m_IsMine)
			{
				imageEvolPath = m_Unit.Card.GetImagePath(CardModel.Param.ImageKind.Evol);
				if(m_Unit.Card.HasPrevCardId)
				{
					// Set only when the card is evolved, owned and has a previous card. The third
					// path is added only then, because the string stays empty otherwise.
					imageLegacyEvolPath = CardModel.Param.GetImagePath(CardModel.Param.ImageKind.Evol, m_Unit.Card.prevCardId);
				}
			}
			//他人の所持品の親は共通パスを埋め込んでおく
			else
			{
				imageEvolPath = "Card/3_evol/framebg_kakusei_q.png";
			}
		}
		else
		{
			imageEvolPath = "Card/3_evol/framebg_kakusei_q.png";
		}
		paths.Add(imageFullPath);
		paths.Add(imageEvolPath);
		if (m_IsMine && m_Unit.Card.HasPrevCardId && !string.IsNullOrEmpty(imageLegacyEvolPath))
		{
			paths.Add(imageLegacyEvolPath);
		}

		bool isLoadComplete = false;
		AssetsModel asset = null;
		// The callback is the only thing that ends the wait loop below. Both the flag and the
		// asset are set inside it.
		Singleton<ResourceManager>.I.LoadAsyncRequest(paths, this, (a) =>
		{
			isLoadComplete = true;
			asset = a;
		}, true, false, true);
		while (!isLoadComplete)
		{
			yield return new WaitForEndOfFrame();
		}

		// A null asset or null results ends the coroutine, leaving the character textures inactive
		// as Open set them.
		if (asset == null) yield break;
		if (asset.results == null) yield break;

		// Activates the full image, the special image and the frame; the second special texture
		// stays off.
		SetActiveCharacter(true);

		var imageBust = asset.results.ContainsKey(imageFullPath) ? asset.results[imageFullPath].asset as Texture2D : null;
		if (m_TextureFullChara != null && imageBust != null)
		{
			m_TextureFullChara.mainTexture = imageBust;
		}

		// Non-owned units get only the full image. Their special textures and frame are left as
		// they were.
		if (m_IsMine)
		{
			if (m_TextureSpecialChara != null && asset.results.ContainsKey(imageEvolPath))
			{
				m_TextureSpecialChara.mainTexture = asset.results[imageEvolPath].asset as Texture2D;
			}
			if (m_TextureSpecialChara2 != null && m_Unit.Card.HasPrevCardId && asset.results.ContainsKey(imageLegacyEvolPath))
			{
				m_TextureSpecialChara2.mainTexture = asset.results[imageLegacyEvolPath].asset as Texture2D;
			}

			if (m_TextureSpecialFrame != null)
			{
				// Rarity 1 to 4 uses frameTexRare123, and 5 or more uses frameTexRare45. For
				// example, rarity 4 takes the first and rarity 5 the second.
				if (m_Unit.Card.rarity < 5)
				{
					m_TextureSpecialFrame.mainTexture = frameTexRare123;
				}
				else
				{
					m_TextureSpecialFrame.mainTexture = frameTexRare45;
				}
			}

			if (m_TextureFullChara != null)
			{
				m_TextureFullChara.transform.localPosition = baseLocalPosCharaFullImage;
				m_TextureFullChara.transform.localScale = baseLocalScaleCharaFullImage;
			}
		}
	}

	/// <summary>
	/// Reopens only the menus that were visible when the screen first opened. It then resets the
	/// page scroll. In the Point scene it also opens the top status.
	/// </summary>
	private void RestoreHUD()
	{
		if (m_IsActiveTopMenuOnOpen)
		{
			Singleton<OutGameManager>.I.Menu.OpenTopMenu();
		}

		if (m_IsActiveBottomMenuOnOpen)
		{
			Singleton<OutGameManager>.I.Menu.OpenBottomMenu();
		}

		Util.ClearPanelScroll(m_UIPanelPage, m_PosUIPanelPageDefault);

		if (Singleton<OutGameManager>.I.GetCurrentScene() == OutGameManager.Scene.Point)
		{
			Singleton<OutGameManager>.I.Menu.OpenOnlyTopStatus();
		}
	}

    /// <summary>
    /// Does nothing without a unit and weapon. The detail button can still be visible for an
    /// accessory alone.
    /// </summary>
    private void OpenWeaponSkillDetail()
    {
        if (m_Unit != null && m_Unit.Weapon != null)
        {
			Singleton<OutGameManager>.I.Menu.OpenWeaponSkillDetail(m_Unit.Weapon, m_Unit, false, null, true);
        }
    }
	#endregion
	#region イベント受付
	/// <summary>
	/// Dispatches on the GameObject name, so renaming a button in the scene silently disconnects
	/// it. The yes and no paths call back only after a successful load, when m_OnButton is set.
	/// </summary>
	void OnButton(GameObject buttonObj)
	{
		switch (buttonObj.name)
		{
			case "Button WeaponSkillDetail":
				OpenWeaponSkillDetail();
				break;
			case "Button (btn_yes)":
				if (m_OnButton != null)
				{
					RestoreHUD();
					m_OnButton(this, true);
				}
				break;
			case "Button (btn_no)":
				OnBackButton();
				break;
			case "Button Enhance":
			{
				// The enhance tree is a child of this screen, created with zero scale at y =
				// -1500. Its close callback refreshes the power number and destroys the tree.
				var unitEnhanceTree = Instantiate(Resources.Load("UI/Prefabs/SoulBoard/UI_UnitEnhanceTree")) as GameObject;
				unitEnhanceTree.transform.parent = transform;
				unitEnhanceTree.transform.localScale = Vector3.zero;
				unitEnhanceTree.transform.localPosition = new Vector3(0, -1500, 0);

				var tree = unitEnhanceTree.GetComponent<UI_UnitEnhanceTree>();
				tree.m_OnClose = () =>
				{
					var num = m_Unit.PowerNum;
					UnitModel.Param.SetPowerNum(m_PowerNum, false, num, 0);
					Destroy(tree.gameObject);
				};
			}
				break;
			case "Button Change Page Description":
				m_PageDescriptionView.SetActive(!m_PageDescriptionView.activeInHierarchy);
				break;
			default:
				// Story buttons carry their index in the name. For example, "Button Story 3"
				// parses to 3 and opens talk event 3 when fewer than four events do not cap it,
				// that is, only when 3 < Count. Names that do not parse are ignored.
				if (buttonObj.name.Contains("Button Story "))
				{
					var index = 0;
					var replacedName = buttonObj.name.Replace("Button Story ", string.Empty);
					if (int.TryParse(replacedName, out index))
					{
						var talkEvent = m_Unit.Card.talkEvents;
						if (index < talkEvent.Count)
						{
							Singleton<UIManager>.I.CommonUI.OpenTalk(talkEvent[index].name, gameObject);
						}
					}
				}
				break;
		}
	}

	public void OnBackButton()
	{
		if (m_OnButton != null)
		{
			RestoreHUD();
			m_OnButton(this, false);
		}
	}

	/// <summary>
	/// Toggles a zoom on the full image. It either hides the pages and tweens the image to the
	/// origin at scale 1 over 0.5 s, or shows the pages and tweens back to the base transform.
	/// </summary>
	void OnClickFullImage(GameObject buttonObj)
	{
		if (m_isShowedPageObj)
		{
			HidePageObj();
			iTween.MoveTo(m_TextureFullChara.gameObject, iTween.Hash(
				"position", Vector3.zero,
				"islocal", true,
				"time", 0.5f));
			iTween.ScaleTo(m_TextureFullChara.gameObject, iTween.Hash(
				"scale", Vector3.one,
				"time", 0.5f));
		}
		else
		{
			ShowPageObj();
			iTween.MoveTo(m_TextureFullChara.gameObject, iTween.Hash(
				"position", baseLocalPosCharaFullImage,
				"islocal", true,
				"time", 0.5f));
			iTween.ScaleTo(m_TextureFullChara.gameObject, iTween.Hash(
				"scale", baseLocalScaleCharaFullImage,
				"time", 0.5f));
		}
	}

	/// <summary>
	/// Zooms the evolved view in or out, hiding the toggle button until zoom-out completes. Only
	/// the special textures that are currently active are moved. The frame tween's oncomplete calls
	/// back by method name, and a TweenAlpha fades the frame out on zoom-in and in on zoom-out.
	/// </summary>
	void OnClickEvolImage(GameObject buttonObj)
	{
		HideChangeEvolImageBtn();
		TweenAlpha tweenAlpha = null;

		if (m_isShowedPageObj)
		{
			//カード台詞・進化前台詞再生
			if (m_isEvolved)
			{
				// On zoom-in, the Compose voice plays only for an evolved card.
				StartCoroutine(Singleton<SoundManager>.I.LoadAsyncVoice(
				m_Unit.Card.cardId, SoundManager.VoiceType.Compose, (a) =>
				{
					Singleton<SoundManager>.I.PlayVoice(m_Unit.Card.cardId, SoundManager.VoiceType.Compose);
				}));
			}

			HidePageObj();

			if (m_TextureSpecialChara.isActiveAndEnabled)
			{
				iTween.MoveTo(m_TextureSpecialChara.gameObject, iTween.Hash(
					"position", Vector3.zero,
					"islocal", true,
					"time", 0.5f));
				iTween.ScaleTo(m_TextureSpecialChara.gameObject, iTween.Hash(
					"scale", Vector3.one,
					"time", 0.5f));
			}

			if (m_TextureSpecialChara2.isActiveAndEnabled)
			{
				iTween.MoveTo(m_TextureSpecialChara2.gameObject, iTween.Hash(
					"position", Vector3.zero,
					"islocal", true,
					"time", 0.5f));
				iTween.ScaleTo(m_TextureSpecialChara2.gameObject, iTween.Hash(
					"scale", Vector3.one,
					"time", 0.5f));
			}

			iTween.MoveTo(m_TextureSpecialFrame.gameObject, iTween.Hash(
				"position", Vector3.zero,
				"islocal", true,
				"time", 0.5f,
				"oncomplete", "OnCompleteFrameZoomIn",
				"oncompletetarget", gameObject));
			iTween.ScaleTo(m_TextureSpecialFrame.gameObject, iTween.Hash(
				"scale", Vector3.one,
				"time", 0.5f));

			// A new TweenAlpha is added on every click. The matching completion handler pins the
			// final alpha and destroys the component that GetComponent finds.
			tweenAlpha = m_TextureSpecialFrame.gameObject.AddComponent<TweenAlpha>();
			tweenAlpha.from = 1;
			tweenAlpha.to = 0;
			tweenAlpha.duration = 0.5f;
		}
		else
		{
			ShowPageObj();

			if (m_TextureSpecialChara.isActiveAndEnabled)
			{
				iTween.MoveTo(m_TextureSpecialChara.gameObject, iTween.Hash(
					"position", baseLocalPosCharaSpecialImage,
					"islocal", true,
					"time", 0.5f));
				iTween.ScaleTo(m_TextureSpecialChara.gameObject, iTween.Hash(
					"scale", baseLocalScaleCharaSpecialImage,
					"time", 0.5f));
			}

			if (m_TextureSpecialChara2.isActiveAndEnabled)
			{
				iTween.MoveTo(m_TextureSpecialChara2.gameObject, iTween.Hash(
					"position", baseLocalPosCharaSpecialImage,
					"islocal", true,
					"time", 0.5f));
				iTween.ScaleTo(m_TextureSpecialChara2.gameObject, iTween.Hash(
					"scale", baseLocalScaleCharaSpecialImage,
					"time", 0.5f));
			}

			iTween.MoveTo(m_TextureSpecialFrame.gameObject, iTween.Hash(
				"position", baseLocalPosCharaSpecialImage,
				"islocal", true,
				"time", 0.5f,
				"oncomplete", "OnCompleteFrameZoomOut",
				"oncompletetarget", gameObject));
			iTween.ScaleTo(m_TextureSpecialFrame.gameObject, iTween.Hash(
				"scale", baseLocalScaleCharaSpecialImage,
				"time", 0.5f));

			tweenAlpha = m_TextureSpecialFrame.gameObject.AddComponent<TweenAlpha>();
			tweenAlpha.from = 0;
			tweenAlpha.to = 1;
			tweenAlpha.duration = 0.5f;
		}
	}

	/// <summary>
	/// Called by iTween through the "oncomplete" name, so this method's name must match the string
	/// in OnClickEvolImage.
	/// </summary>
	void OnCompleteFrameZoomIn()
	{
		m_TextureSpecialFrame.alpha = 0;
		Destroy(m_TextureSpecialFrame.gameObject.GetComponent<TweenAlpha>());
	}

	/// <summary>
	/// The toggle button comes back only after the zoom-out finishes, and only if the card has a
	/// previous card id.
	/// </summary>
	void OnCompleteFrameZoomOut()
	{
		m_TextureSpecialFrame.alpha = 1;
		Destroy(m_TextureSpecialFrame.gameObject.GetComponent<TweenAlpha>());

		ReqShowChangeEvolImageBtn();
	}

	/// <summary>
	/// Swaps which special texture is shown, using isActiveAndEnabled to tell which is visible now.
	/// The visible texture's transform is copied onto the hidden one before swapping. Does nothing
	/// without a previous card id.
	/// </summary>
	void OnClickChangeEvolImage(GameObject buttonObj)
	{
		if (!m_Unit.Card.HasPrevCardId) return;

		var isDisplayedCurrent = m_TextureSpecialChara.isActiveAndEnabled;

		if (isDisplayedCurrent)
		{
			/*
			 * 白い画像や変な画像がチラチラ表示割れないように、
			 * 表示する前に座標や大きさを揃えておく
			 * */
			m_TextureSpecialChara2.transform.localPosition = m_TextureSpecialChara.transform.localPosition;
			m_TextureSpecialChara2.transform.localScale = m_TextureSpecialChara.transform.localScale;

			m_TextureSpecialChara.gameObject.SetActive(false);
			m_TextureSpecialChara2.gameObject.SetActive(true);
		}
		else
		{
			m_TextureSpecialChara.transform.localPosition = m_TextureSpecialChara2.transform.localPosition;
			m_TextureSpecialChara.transform.localScale = m_TextureSpecialChara2.transform.localScale;

			m_TextureSpecialChara.gameObject.SetActive(true);
			m_TextureSpecialChara2.gameObject.SetActive(false);
		}
	}

	void ReqShowChangeEvolImageBtn()
	{
		if (m_Unit.Card.HasPrevCardId)
		{
			m_ButtonChageEvolImage.gameObject.SetActive(true);
		}
	}

	void HideChangeEvolImageBtn()
	{
		m_ButtonChageEvolImage.gameObject.SetActive(false);
	}

	/// <summary>
	/// Converts horizontal drag into an angle proportional to screen width. For example, a drag of
	/// 540 on a 1080-wide screen gives 180 degrees.
	/// </summary>
	void OnDrag(UIButtonDragMessage button)
	{
		float angle = 360f * (button.Direction.x / Singleton<UIManager>.I.ScreenWidth);
		CharacterRotate(angle);
	}


	/// <summary>
	/// キャラクターの回転
	/// </summary>
	/// <param name="angle">角度</param>
	void CharacterRotate(float angle)
	{
	}

	void OnShortTap(UIButtonShortTapMessage button)
	{
		CharacterEmotion();
	}

	/// <summary>
	/// キャラクターの感情表示(演出)
	/// </summary>
	void CharacterEmotion()
	{
	}

	private void OnCenterOfChild()
    {
		OnCenterOfChild(m_UICenterOfChild.centeredObject);
    }

	/// <summary>
	/// Ignores objects whose name lacks "Page ". The suffix must exactly match a Page member or
	/// Enum.Parse throws. Param and Skill slide the full image to the origin and the special image
	/// to +1000 over 1 s; Description does the reverse. With three dots: Param shows only the right
	/// arrow, Skill shows both, and Description shows only the left.
	/// </summary>
	private void OnCenterOfChild(GameObject centeredObject)
	{
		if(centeredObject.name.Contains("Page "))
		{
			string pageName = centeredObject.name.Replace("Page ", string.Empty);
			Page page = (Page)System.Enum.Parse(typeof(Page), pageName);

			switch(page)
			{
				case Page.Param:
				case Page.Skill:
					iTween.MoveTo(m_AnchorImageFull, iTween.Hash(
						"position", Vector3.zero,
						"islocal", true,
						"time", 1));
					iTween.MoveTo(m_AnchorImageSpecial, iTween.Hash(
						"position", Vector3.right * 1000f,
						"islocal", true,
						"time", 1));
					break;
				case Page.Description:
					iTween.MoveTo(m_AnchorImageFull, iTween.Hash(
						"position", Vector3.left * 1000f,
						"islocal", true,
						"time", 1));
					iTween.MoveTo(m_AnchorImageSpecial, iTween.Hash(
						"position", Vector3.zero,
						"islocal", true,
						"time", 1));
					break;
			}

			m_SpriteArrowL.gameObject.SetActive((int)page > 0);
			m_SpriteArrowR.gameObject.SetActive((int)page < m_SpritePageIcons.Count - 1);

			foreach(var item in m_SpritePageIcons.Select((v, i) => new{v, i}))
			{
				item.v.spriteName = item.i == (int)page ? "img_dot_on" : "img_dot_off";
			}
		}
	}

	/// <summary>
	/// Same page effects as OnCenterOfChild, but tweens are stopped and positions are set directly.
	/// Open calls it after CenterOnImmediate, and the page name is read from lastCenterdObject.
	/// </summary>
	private void OnCenterOfChildImmediate(GameObject centeredObject)
	{
		if(centeredObject.name.Contains("Page "))
		{
			iTween.Stop(m_AnchorImageFull);
			iTween.Stop(m_AnchorImageSpecial);
			string pageName = lastCenterdObject.name.Replace("Page ", string.Empty);
			Page page = (Page)System.Enum.Parse(typeof(Page), pageName);

			switch(page)
			{
				case Page.Param:
				case Page.Skill:
					m_AnchorImageFull.transform.localPosition = Vector3.zero;
					m_AnchorImageSpecial.transform.localPosition = Vector3.right * 1000f;
					break;
				case Page.Description:
					m_AnchorImageFull.transform.localPosition = Vector3.left * 1000f;
					m_AnchorImageSpecial.transform.localPosition = Vector3.zero;
					break;
			}

			m_SpriteArrowL.gameObject.SetActive((int)page > 0);
			m_SpriteArrowR.gameObject.SetActive((int)page < m_SpritePageIcons.Count - 1);

			foreach(var item in m_SpritePageIcons.Select((v, i) => new{v, i}))
			{
				item.v.spriteName = item.i == (int)page ? "img_dot_on" : "img_dot_off";
			}
		}
	}

	void OnClickChara(string imgTypeName)
	{
	}
	#endregion

	#region pageObj
	/// <summary>
	/// Only changes the flag and the anchor. ShowPageObj reverses both, and the image-click toggles
	/// rely on the flag staying in step with the anchor.
	/// </summary>
	protected virtual void HidePageObj()
	{
		m_isShowedPageObj = false;
		m_AnchorPageObj.SetActive(false);
	}

	protected virtual void ShowPageObj()
	{
		m_isShowedPageObj = true;
		m_AnchorPageObj.SetActive(true);
	}
	private void HideUIObj()
	{
		HidePageObj();
		Singleton<OutGameManager>.I.Menu.CloseBottomMenu();
	}
	/// <summary>
	/// Used by InitPage when a zoom left the pages hidden. It also opens the bottom menu.
	/// </summary>
	private void ShowUIObj()
	{
		ShowPageObj();
		Singleton<OutGameManager>.I.Menu.OpenBottomMenu();
	}
	#endregion
}
