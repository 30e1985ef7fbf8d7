/*
 * Fills a unit menu with the unit's name, weapon, level, tribes and follower-skill texts, and
 * embeds a list-item prefab instance as the unit's head icon. Open must run before the menu is
 * used. It rebuilds the head item only when the unit object changes, and it sets whether the
 * weapon-change and soul-board buttons are on. Clicks reach OnButton by GameObject name and are
 * passed on to the three callback fields, each given this menu. Setting m_EnableClickUnitMenu to
 * false greys the buttons, mutes the head item and makes OnButton ignore everything but the close
 * button.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using System.Linq;

/// <summary>
/// ユニットメニュー UI
/// </summary>
public class UI_UnitMenu : MonoBehaviour
{
	[SerializeField] private GameObject m_ParentUnitListItem;
	[SerializeField] private UILabel m_NameLabel;
	[SerializeField] private UILabel m_WeaponLabel;
	[SerializeField] private UILabel m_LvLabel;
	[SerializeField] public UIButton m_ButtonChangeWeapon;
	[SerializeField] public UIButton m_ButtonSoulBoard;
	[SerializeField] public GameObject m_FollowerSkill;
	[SerializeField] public UILabel m_FollowerSkillDesc;
	[SerializeField] public UILabel m_FollowerSkillTitle;
	[SerializeField] public UILabel m_FollowerSkillLevelUp;
	[SerializeField] UILabel m_LabelTribe;
	[SerializeField] UISprite m_SpriteEvoPotential;

	public Action<UI_UnitMenu> m_OnClickWeaponChange;
	public Action<UI_UnitMenu> m_OnClickShowEnhanceTree;
	public Action<UI_UnitMenu> m_OnClose;

	// ボタン操作許可
	public bool _m_EnableClickUnitMenu = true;
	public bool m_EnableClickUnitMenu
	{
		get
		{
			return _m_EnableClickUnitMenu;
		}

		// Setting true only stores the flag. The buttons come back on only through a later Open,
		// and the head components only when Open creates a new head.
		set
		{
			_m_EnableClickUnitMenu = value;

			if( _m_EnableClickUnitMenu == false )
			{
				DisableButton();

				// m_Head stays null until the first Open creates the head item. The code expects
				// the head to carry UIButtonScale and UIPlaySound components.
				if( m_Head != null )
				{
					m_Head.m_OnClick = null;

					UIButtonMessage[] buttonMessages = m_Head.GetComponents<UIButtonMessage>();
					foreach( UIButtonMessage buttonMessage in buttonMessages )
					{
						buttonMessage.enabled = false;
					}

					UIButtonScale buttonScale = m_Head.GetComponent<UIButtonScale>();
					buttonScale.enabled = false;

					UIPlaySound playSound = m_Head.GetComponent<UIPlaySound>();
					playSound.enabled = false;
				}
			}
		}
	}

	public UnitModel.Param m_Unit;	// ユニットデータ
	private UI_UnitListItem m_UnitListItem;
	private UI_UnitListItem_Valet m_Head;

	public void Open( UnitModel.Param unit, bool disableButton = false )
	{
		this.m_Unit = unit;
		m_NameLabel.text		= m_Unit.Name;
		m_WeaponLabel.text		= m_Unit.Weapon.name;
		m_LvLabel.text 			= m_Unit.Level.ToString();
		
		// ユニットアイテムUI生成
		if ( m_UnitListItem == null || m_UnitListItem.m_Unit != m_Unit )
		{
			if ( m_UnitListItem != null )
			{
				Destroy( m_UnitListItem.gameObject );
				m_UnitListItem = null;
			}
			GameObject item = Instantiate( Resources.Load( "Resources_CN/UI/Prefabs/UI_UnitListItem_Valet" ) ) as GameObject;
			m_Head = item.GetComponent<UI_UnitListItem_Valet>();
			item.transform.parent = m_ParentUnitListItem.transform;
			item.transform.localScale = Vector3.one;
			item.transform.localPosition = Vector3.zero;

			// Puts the item one depth above the background sprite so it draws on top. For example,
			// a background depth of 5 gives the item and its children depth 6. If "Panel/Sprite
			// BG" is absent, the depth is left as the prefab has it.
			Transform sprite_bg = gameObject.transform.FindChild( "Panel/Sprite BG" );
			if ( sprite_bg != null )
			{
				int depth = sprite_bg.gameObject.GetComponent<UISprite>().depth;
				UI_Common.RecursivelyDepth( item.gameObject, ( depth + 1 ) );
			}

			m_UnitListItem = item.GetComponent<UI_UnitListItem>();
			m_UnitListItem.Open(m_Unit, UI_UnitListItem.ParamShowType.None, false, false);
			// Clicking the head opens the detail view for the item's unit.
			m_UnitListItem.m_OnClick = (UI_UnitListItem listItem) =>
			{
				Singleton<OutGameManager>.I.Menu.OpenUnitDetail(listItem.m_Unit, null);
			};
		}

		SetupTribe(m_Unit, m_LabelTribe);

		if (m_SpriteEvoPotential != null)
		{
			m_SpriteEvoPotential.gameObject.SetActive(m_Unit.Card.IsEnableShowEvolvPotential);
		}
		// Visibility follows tutorial progress. Whether the buttons can be clicked is set
		// separately at the end of Open.
		m_ButtonChangeWeapon.gameObject.SetActive(Singleton<GlobalDataManager>.I.m_Tutorial.IsEnableInnWeaponChange());
        m_ButtonSoulBoard.gameObject.SetActive(Singleton<GlobalDataManager>.I.m_Tutorial.IsEnableInnUnitEnhance());


		m_FollowerSkillDesc.text = unit.FollowersInfo.myMainSkill.mSkillInfo.description;
		m_FollowerSkillTitle.text = string.Format(
			Singleton<MessageManager>.I.GetMessage(Message.Common_msg.FOLLOWER_SKILL_LEVEL),
			unit.FollowersInfo.myMainSkill.GetLvString()
			);
		// An efficient skill that can still level up shows the level it needs next. An efficient
		// skill that cannot level up shows the max message. Any other skill shows the no-skill
		// hint.
		m_FollowerSkillLevelUp.text = unit.FollowersInfo.myMainSkill.IsSkillEfficient()?(
			unit.FollowersInfo.myMainSkill.CanSkillUp()?string.Format(
				Singleton<MessageManager>.I.GetMessage(Message.Common_msg.FOLLOWER_SKILL_LEVEL_NEED),
				unit.FollowersInfo.myMainSkill.GetNextSkillUpLevel()
			):Singleton<MessageManager>.I.GetMessage(Message.Common_msg.FOLLOWER_SKILL_LEVEL_MAX)
			):Singleton<MessageManager>.I.GetMessage(Message.Common_msg.FOLLOWER_NO_SKILL_HINT);
		m_FollowerSkill.SetActive(false);

		// 探索に行かせているユニットは選択不可にする
		if ( disableButton || unit.Card.IsInExplore )
		{
			DisableButton();
		}
		else
		{
			EnableButton();
		}
	}

	/// <summary>
	/// Joins the tribe names with "、", so ["A","B","C"] becomes "A、B、C". An empty list leaves the
	/// label empty.
	/// </summary>
	private void SetupTribe(UnitModel.Param unit, UILabel label)
	{
		List<string> tribeNames = unit.Card.TribeNames;

		label.text = string.Empty;
		if (tribeNames.Count > 0)
		{
			foreach (var tribe in tribeNames.Select((v, i) => new { v, i }))
			{
				if (tribe.i != 0)
				{
					label.text += "、";
				}

				label.text += tribe.v;
			}
		}
	}

	/// <summary>
    /// ボタン入力不可
    /// </summary>
    private void DisableButton()
	{
		// Child sprites are recolored too, so the whole button looks disabled. EnableButton
		// restores defaultColor the same way.
		m_ButtonChangeWeapon.isEnabled = false;
        m_ButtonSoulBoard.isEnabled = false;

		UISprite[] changeWeaponSprites = m_ButtonChangeWeapon.GetComponentsInChildren<UISprite>();
		foreach(UISprite sprite in changeWeaponSprites)
		{
			sprite.color = m_ButtonChangeWeapon.disabledColor;
		}

		UISprite[] soulBoardSprites = m_ButtonSoulBoard.GetComponentsInChildren<UISprite>();
		foreach( UISprite sprite in soulBoardSprites )
		{
			sprite.color = m_ButtonSoulBoard.disabledColor;
		}
	}

    /// <summary>
    /// ボタン入力有効
    /// </summary>
    private void EnableButton()
	{
		m_ButtonChangeWeapon.isEnabled = true;
        m_ButtonSoulBoard.isEnabled = true;

		UISprite[] changeWeaponSprites = m_ButtonChangeWeapon.GetComponentsInChildren<UISprite>();
		foreach( UISprite sprite in changeWeaponSprites )
		{
			sprite.color = m_ButtonChangeWeapon.defaultColor;
		}

		UISprite[] soulBoardSprites = m_ButtonSoulBoard.GetComponentsInChildren<UISprite>();
		foreach( UISprite sprite in soulBoardSprites )
		{
			sprite.color = m_ButtonSoulBoard.defaultColor;
		}
	}

	// クリックイベント
	private void OnButton( GameObject buttonObj )
	{
		// The close button works even while clicks are disabled. Names that match no case do
		// nothing.
		if( m_EnableClickUnitMenu == false && buttonObj.name != "Button Close" )
		{
			return;
		}

		switch ( buttonObj.name )
		{
		// Weapon Change ボタン
		case "Button Weapon Change":
			if(m_OnClickWeaponChange != null)
			{
				m_OnClickWeaponChange(this);
			}
			break;

			// 魂ツリー表示ボタン
		case "Button Show Enhance Tree":
			if(m_OnClickShowEnhanceTree != null)
			{
				m_OnClickShowEnhanceTree(this);
			}
			break;

		// 閉じるボタン
		case "Button Close":
			if(m_OnClose != null)
			{
				m_OnClose(this);
			}
			break;
		}
	}
}
