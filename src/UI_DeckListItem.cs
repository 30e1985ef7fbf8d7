/*
 * Shows one deck as a row of hand unit icons plus an optional helper unit, with its total power
 * and leader skill text. Open stores the deck and its sequence number, calls RefreshDeck to
 * rebuild the hand icons, then fills the helper slot, the power figure and the skill labels. The
 * m_ClickToEditDeck setter decides whether the whole row or each unit icon takes clicks. When the
 * row takes them, OnGotoDeckEdit sends the units to the area's deck edit screen, but only for the
 * deck whose number matches the saved deckNo.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using live;

public class UI_DeckListItem : MonoBehaviour
{
	[SerializeField]
	private List<GameObject> m_HandUnitListItemParents;
	[SerializeField]
	private GameObject m_FriendUnitListItemParents;
	[SerializeField]
	private List<UISprite> m_HandUnitSpriteRestrictIcons;
	[SerializeField]
	private UISprite m_FriendUnitSpriteRestrictIcon;
	[SerializeField]
	private Color m_RestrictIconColor;
	[SerializeField]
	private UILabel m_LeaderSkillName;
	[SerializeField]
	private UILabel m_LeaderSkillDescription;
	[SerializeField]
	private UILabel m_FriendSkillName;
	[SerializeField]
	private UILabel m_FriendSkillDescription;
	[SerializeField]
	private UILabel m_FriendSkillCaution;
	[SerializeField]
	private GameObject m_ObjIconNoHelper;
	[SerializeField]
	private GameObject m_PowerNum;
	private List<UI_UnitListItem> m_HandUnitListItems = new List<UI_UnitListItem>();
	/// <summary>
	/// Number of the deck this row shows, set by Open; it stays -1 until then, so the edit flag
	/// reads false before the first Open unless the saved deckNo is itself -1.
	/// </summary>
	private int seq = -1;
	private UI_UnitListItem m_FriendUnitListItems;
	/// <summary>
	/// Raw flag written by the setter; the getter adds the deck number check on top of it.
	/// </summary>
	private bool _m_ClickToEditDeck;
	private DeckModel.Param _deck;
	/// <summary>
	/// Units from an edit in progress; when non-empty, OnGotoDeckEdit passes them instead of the
	/// deck's own hand units.
	/// </summary>
	public List<UnitModel.Param> m_UnitsEdited;

	public bool m_ClickToEditDeck
	{
		get
		{
			// Only the row whose sequence number matches the saved deckNo can report true,
			// whatever was set.
			if (Singleton<GlobalDataManager>.I.m_CommonSaveData.deckNo != this.seq)
			{
				return false;
			}
			return this._m_ClickToEditDeck;
		}
		set
		{
			this._m_ClickToEditDeck = value;
			// Until the tutorial enables gacha characters the flag is forced off, so clicks fall
			// back to the single unit items.
			if (!Singleton<GlobalDataManager>.I.m_Tutorial.IsEnableGachaChara())
			{
				this._m_ClickToEditDeck = false;
			}
			// The row collider and the unit item clicks are given opposite states, so a tap opens
			// either deck edit for the whole row or one unit's detail, never both.
			this.gameObject.GetComponent<BoxCollider>().enabled = this._m_ClickToEditDeck;
			using (List<UI_UnitListItem>.Enumerator enumerator = this.m_HandUnitListItems.GetEnumerator())
			{
				while (enumerator.MoveNext())
				{
					UI_UnitListItem unitItem = enumerator.Current;
					unitItem.m_EnableClick = !this._m_ClickToEditDeck;
				}
			}
		}
	}

	public void OnGotoDeckEdit()
	{
		if (!this.m_ClickToEditDeck)
		{
			return;
		}
		// An empty m_UnitsEdited list counts as no edit, so the deck's stored hand units are sent;
		// the deck's full units list and this row are passed as well.
		UI_Area.current_ui_area.GotoDeckEdit((this.m_UnitsEdited != null && this.m_UnitsEdited.Count != 0) ? this.m_UnitsEdited : this._deck.HandUnits, this._deck.units, this);
	}

	public void RefreshDeck(DeckModel.Param deck)
	{
		List<UnitModel.Param> HandUnits = deck.HandUnits;
		Action<UI_UnitListItem> onClick = delegate(UI_UnitListItem item)
		{
			Singleton<OutGameManager>.I.Menu.OpenUnitDetail(item.m_Unit, null);
		};
		// Every previous hand item is discarded before rebuilding, so a shorter hand leaves no
		// stale icons behind.
		using (List<UI_UnitListItem>.Enumerator enumerator = this.m_HandUnitListItems.GetEnumerator())
		{
			while (enumerator.MoveNext())
			{
				UI_UnitListItem unitItem = enumerator.Current;
				GameObject itemObject = unitItem.gameObject;
				// Destroy takes effect later in the frame, so the item is hidden and detached
				// first to drop it from its slot at once.
				itemObject.SetActive(false);
				itemObject.transform.parent = null;
				UnityEngine.Object.Destroy(itemObject);
			}
		}
		this.m_HandUnitListItems.Clear();
		using (var enumerator = HandUnits.Select((v, i) => new { v, i }).GetEnumerator())
		{
			while (enumerator.MoveNext())
			{
				var entry = enumerator.Current;
				UI_UnitListItem unitItem = null;
				// An item is made only for an index that has a parent slot; hand units beyond the
				// slot count get no item but still reach the restriction check below.
				if (entry.i >= this.m_HandUnitListItems.Count)
				{
					if (entry.i < this.m_HandUnitListItemParents.Count)
					{
						GameObject itemObject = UnityEngine.Object.Instantiate(Resources.Load("Resources_CN/UI/Prefabs/UI_UnitListItem_Valet")) as GameObject;
						itemObject.transform.parent = this.m_HandUnitListItemParents[entry.i].transform;
						itemObject.transform.localScale = Vector3.one;
						itemObject.transform.localPosition = Vector3.zero;
						unitItem = itemObject.GetComponent<UI_UnitListItem>();
						this.m_HandUnitListItems.Add(unitItem);
						// New items take their click state from the stored flag, matching what the
						// setter gave the others.
						unitItem.m_EnableClick = !this._m_ClickToEditDeck;
					}
				}
				else
				{
					unitItem = this.m_HandUnitListItems[entry.i];
				}
				if (unitItem != null)
				{
					unitItem.Open(entry.v, UI_UnitListItem.ParamShowType.None, false, false);
					unitItem.m_OnClick = onClick;
				}
				QuestModel.Param currentQuest = Singleton<GlobalDataManager>.I.m_CurrentQuest;
				bool restricted = false;
				// A unit counts as restricted only when the current quest has a restriction whose
				// main type is above NONE and that restriction rejects this unit within this deck.
				if (currentQuest.restrict != null && currentQuest.restrict.MainType > QuestRestrict.RestrictMainType.NONE && currentQuest.restrict.IsUnitRestricted(entry.v, deck))
				{
					restricted = true;
				}
				// The restriction icon uses the same index as the slot; it is shown only for
				// restricted units, whose item colour is then switched off.
				this.m_HandUnitSpriteRestrictIcons[entry.i].color = this.m_RestrictIconColor;
				this.m_HandUnitSpriteRestrictIcons[entry.i].gameObject.SetActive(restricted);
				if (unitItem != null)
				{
					unitItem.SetColorEnable(!restricted);
				}
			}
		}
	}

	public void Open(int _seq, DeckModel.Param deck, HelperInfo helperInfo, GameObject unitDetailParent)
	{
		this.seq = _seq;
		this._deck = deck;
		Action<UI_UnitListItem> onClick = delegate(UI_UnitListItem item)
		{
			Singleton<OutGameManager>.I.Menu.OpenUnitDetail(item.m_Unit, null);
		};
		// RefreshDeck runs first so the hand items exist before the helper slot and labels are
		// filled.
		this.RefreshDeck(deck);
		// Hand unit powers are summed, plus the helper's when one is given: hand units of 1200,
		// 900 and 1500 with a 2000 helper show 5600.
		int totalPower = 0;
		using (List<UnitModel.Param>.Enumerator enumerator = deck.HandUnits.GetEnumerator())
		{
			while (enumerator.MoveNext())
			{
				UnitModel.Param unit = enumerator.Current;
				totalPower += unit.PowerNum;
			}
		}
		if (helperInfo != null)
		{
			if (this.m_ObjIconNoHelper != null)
			{
				this.m_ObjIconNoHelper.SetActive(false);
			}
			// The helper item is made once and then reused, only being shown or hidden on later
			// calls.
			if (this.m_FriendUnitListItems == null)
			{
				GameObject itemObject = UnityEngine.Object.Instantiate(Resources.Load("Resources_CN/UI/Prefabs/UI_UnitListItem_Valet")) as GameObject;
				itemObject.transform.parent = this.m_FriendUnitListItemParents.transform;
				itemObject.transform.localScale = Vector3.one;
				itemObject.transform.localPosition = Vector3.zero;
				this.m_FriendUnitListItems = itemObject.GetComponent<UI_UnitListItem>();
			}
			else
			{
				this.m_FriendUnitListItems.gameObject.SetActive(true);
			}
			this.m_FriendUnitListItems.Open(helperInfo.Unit, UI_UnitListItem.ParamShowType.None, false, false);
			this.m_FriendUnitListItems.m_OnClick = onClick;
			totalPower += helperInfo.Unit.PowerNum;
		}
		else
		{
			if (this.m_ObjIconNoHelper != null)
			{
				this.m_ObjIconNoHelper.SetActive(true);
			}
			if (this.m_FriendUnitListItems != null)
			{
				this.m_FriendUnitListItems.gameObject.SetActive(false);
			}
		}
		UnitModel.Param.SetPowerNum(this.m_PowerNum, true, totalPower, 0);
		UnitModel.Param handLeaderUnit = deck.HandLeaderUnit;
		// With no hand leader, the leader skill labels keep whatever text they had.
		if (handLeaderUnit != null)
		{
			this.m_LeaderSkillName.text = handLeaderUnit.Card.LeaderSkillName;
			this.m_LeaderSkillDescription.text = handLeaderUnit.Card.LeaderSkillDescription;
		}
		// Helper skill text appears only when a helper exists and is either followed or has
		// ForceLeaderSkill set; otherwise the caution label takes its place.
		if (helperInfo == null || (!helperInfo.following && !helperInfo.ForceLeaderSkill))
		{
			this.m_FriendSkillName.gameObject.SetActive(false);
			this.m_FriendSkillCaution.gameObject.SetActive(true);
			return;
		}
		this.m_FriendSkillName.text = helperInfo.Unit.Card.LeaderSkillName;
		this.m_FriendSkillDescription.text = helperInfo.Unit.Card.LeaderSkillDescription;
		this.m_FriendSkillName.gameObject.SetActive(true);
		this.m_FriendSkillCaution.gameObject.SetActive(false);
	}
}
