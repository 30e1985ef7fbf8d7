/*
 * Fills a unit bar with a unit's name, weapon, level and leader or member mark, and places a
 * freshly instantiated list item under it. Outside the Pvpdeck scene, the leader mark compares the
 * unit with the current deck's hand leader. Inside it, the PvP deck decides: if that deck has no
 * hand leader, the weapon change and soul board buttons are disabled and greyed and the mark falls
 * back to the current deck; otherwise the buttons are re-enabled in white. Button presses and
 * OpenEnhanceTree forward to the public callbacks, but do nothing in Pvpdeck while the PvP deck
 * has no units.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

public class UI_UnitBar : MonoBehaviour
{
	[SerializeField] private GameObject		m_ParentUnitListItem;
	[SerializeField] private UILabel		m_NameLabel;
	[SerializeField] private UILabel		m_WeaponLabel;
	[SerializeField] private UILabel		m_LvLabel;
	[SerializeField] private GameObject		m_ObjectLeaderMark;
	[SerializeField] private GameObject		m_ObjectMemberMark;
	/// <summary>
	/// Public so other code can reach the buttons; Open enables, greys or hides them on every call.
	/// </summary>
	[SerializeField] public  UIButton		m_ButtonChangeWeapon;
	[SerializeField] public  UIButton		m_ButtonSoulBoard;
	[SerializeField] private UILabel		m_LabelTribe;
	[SerializeField] private UISprite		m_SpriteEvoPotential;

	// Lv表示ラベル.
	public UILabel LvLabel{ get{ return m_LvLabel; } }

	// 武器変更時のコールバック.
	public System.Action<UI_UnitBar> m_OnClickWeaponChange;

	// SP強化ツリーを見る.
	public System.Action<UI_UnitBar> m_OnClickShowEnhanceTree;

	// 表示するキャラ情報.
	public UnitModel.Param	m_Unit;
	// キャラ毎のListItem情報.
	private UI_UnitListItem	m_UnitListItem;

	/// <summary>
	/// プレイヤー情報をGUIにセットします
	/// </summary>
	public void Open(UnitModel.Param unit)
	{
		// ユニットを取得します
		m_Unit = unit;

		m_NameLabel.text   = m_Unit.Name;
		m_WeaponLabel.text = m_Unit.Weapon.name;

		m_LvLabel.text = m_Unit.Level.ToString();

		// リーダーマークを表示します
		bool bLeader = true;
		// PVPの時の処理です
		if(Singleton<OutGameManager>.I.GetCurrentScene() != OutGameManager.Scene.Pvpdeck)
		{
			// Outside the PvP deck screen, leadership is always judged against the current deck.
			bLeader = (m_Unit.ueId == Singleton<GlobalDataManager>.I.m_Player.CurrentDeck.HandLeaderUnit.ueId);
		}
		else
		{
			if(Singleton<GlobalDataManager>.I.m_Player.pvp_deck.HandLeaderUnit == null)
			{
				// Disabling the UIButton blocks clicks, while the colour tween plus the direct
				// colour set on every child widget makes the button look inactive at once.
				m_ButtonChangeWeapon.GetComponent<UIButton>().enabled = false;
				TweenColor.Begin(m_ButtonChangeWeapon.gameObject, 0.2f, Color.gray);
				var widgets = m_ButtonChangeWeapon.gameObject.GetComponentsInChildren<UIWidget>();
				foreach(var w in widgets)
				{
					w.color = Color.gray;
				}
				m_ButtonSoulBoard.GetComponent<UIButton>().enabled = false;
				TweenColor.Begin(m_ButtonSoulBoard.gameObject, 0.2f, Color.gray);
				widgets = m_ButtonSoulBoard.gameObject.GetComponentsInChildren<UIWidget>();
				foreach(var w in widgets)
				{
					w.color = Color.gray;
				}
				// With no PvP hand leader to compare against, the mark falls back to the current
				// deck's leader.
				bLeader = (m_Unit.ueId == Singleton<GlobalDataManager>.I.m_Player.CurrentDeck.HandLeaderUnit.ueId);
			}
			else
			{
				m_ButtonChangeWeapon.GetComponent<UIButton>().enabled = true;
				// Resets the root and all child widgets to white, undoing any grey left by an
				// earlier Open on the same bar.
				m_ButtonChangeWeapon.gameObject.GetComponent<UIWidget>().color = Color.white;
				var widgets = m_ButtonChangeWeapon.gameObject.GetComponentsInChildren<UIWidget>();
				foreach(var w in widgets)
				{
					w.color = Color.white;
				}
				
				m_ButtonSoulBoard.GetComponent<UIButton>().enabled = true;
				m_ButtonSoulBoard.gameObject.GetComponent<UIWidget>().color = Color.white;
				widgets = m_ButtonSoulBoard.gameObject.GetComponentsInChildren<UIWidget>();
				foreach(var w in widgets)
				{
					w.color = Color.white;
				}
				bLeader = (m_Unit.ueId == Singleton<GlobalDataManager>.I.m_Player.pvp_deck.HandLeaderUnit.ueId);
			}
		}
		
		m_ObjectLeaderMark.SetActive(bLeader);
		m_ObjectMemberMark.SetActive(!bLeader);
		
		// 設定済みのUnitListItemを破棄します
		if(m_UnitListItem != null)
		{
			// Destroys the item from a previous Open so reopening the bar does not stack several
			// items under the parent.
			GameObject.Destroy(m_UnitListItem.gameObject);
			m_UnitListItem = null;
		}

		// 再生成
		{
			// The prefab is parented under m_ParentUnitListItem with unit scale and zero offset so
			// it fills that slot.
			var obj = GameObject.Instantiate(Resources.Load("Resources_CN/UI/Prefabs/UI_UnitListItem_Valet")) as GameObject;
			obj.transform.parent = m_ParentUnitListItem.transform;
			obj.transform.localScale = Vector3.one;
			obj.transform.localPosition = Vector3.zero;
			m_UnitListItem = obj.GetComponent<UI_UnitListItem>();
		}

		// 再搭載
		{
			m_UnitListItem.Open(m_Unit, UI_UnitListItem.ParamShowType.None, false, false);
			
			// 押したタイミングで詳細が開くようにします
			m_UnitListItem.m_OnClick = (item) =>
			{
				// Tapping the embedded item opens the detail view for the unit that item holds.
				Singleton<OutGameManager>.I.Menu.OpenUnitDetail(item.m_Unit, null);
			};
			// Tutorial progress decides visibility last, so even a button enabled above stays
			// hidden until the tutorial allows it.
			m_ButtonChangeWeapon.gameObject.SetActive(
				Singleton<GlobalDataManager>.I.m_Tutorial.IsEnableInnWeaponChange());
			m_ButtonSoulBoard.gameObject.SetActive(
				Singleton<GlobalDataManager>.I.m_Tutorial.IsEnableInnUnitEnhance());
		}
	}

	/// <summary>
	/// SP強化ツリーを開きます.
	/// </summary>
	public void OpenEnhanceTree()
	{
		// キャラなしはスキップ
		if(
			Singleton<OutGameManager>.I.GetCurrentScene() == OutGameManager.Scene.Pvpdeck
		&&	Singleton<GlobalDataManager>.I.m_Player.pvp_deck.units.Count <= 0 )
		{
			return;
		}

		// コールバック.
		if( m_OnClickShowEnhanceTree != null )
		{
			// Passes this bar so the receiver can read m_Unit.
			m_OnClickShowEnhanceTree( this );
		}
	}

	private void SetupTribe(UnitModel.Param unit, UILabel label)
	{
		// まずはラベルのリセット.
		List<string> tribes = unit.Card.TribeNames;
		// Clears the label first so an empty tribe list leaves no text from an earlier unit.
		label.text = string.Empty;
			
		// 種族の表示.
		if(tribes.Count > 0)
		{
			// Pairs each name with its index so a newline goes before every name except the first,
			// e.g. ["A","B"] becomes "A\nB".
			foreach(var e in tribes.Select((v, i) => new { v, i }))
			{
				if(e.i != 0)
				{
					label.text += "\n";
				}
				label.text += e.v;
			}
		}
	}

	private void OnButton(GameObject buttonObj)
	{
		// Dispatches on the button object's name; both branches use the same empty PvP deck guard
		// as OpenEnhanceTree.
		switch(buttonObj.name)
		{
		case "Button Weapon Change":
			if(Singleton<OutGameManager>.I.GetCurrentScene() == OutGameManager.Scene.Pvpdeck 
			   && Singleton<GlobalDataManager>.I.m_Player.pvp_deck.units.Count <= 0)
			{
			   return;
			}
			// コールバック.
			if(m_OnClickWeaponChange != null)
			{
				m_OnClickWeaponChange(this);
			}
			break;
		case "Button Show Enhance Tree":
			if(Singleton<OutGameManager>.I.GetCurrentScene() == OutGameManager.Scene.Pvpdeck 
			   && Singleton<GlobalDataManager>.I.m_Player.pvp_deck.units.Count <= 0)
			{
				return;
			}
			// コールバック.
			if(m_OnClickShowEnhanceTree != null)
			{
				m_OnClickShowEnhanceTree(this);
			}
			break;
		}
	}
}
