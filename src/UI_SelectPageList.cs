/*
 * Drives a paged grid of UI items: a subclass supplies the layout, the item count and how each
 * page is filled, and this class handles page state, arrows, the page label, sorting and swipe
 * paging. Init builds one page's worth of item objects once, and later page changes reuse them.
 * Every page change runs the same sequence: UpdateItems activates and fills the items,
 * LaterUpdateItem animates only the active ones in, then the arrows and the page labels are
 * refreshed. Sort type, order and filters are read from and written to the shared save data.
 */
using UnityEngine;
using System;
using System.Linq;
using System.Collections.Generic;

using Random = UnityEngine.Random;
using Message;

public class UI_SelectPageList : MonoBehaviour
{
	[SerializeField]
	protected GameObject m_ItemParent;
	[SerializeField]
	private GameObject m_ArrowL = null;
	[SerializeField]
	private GameObject m_ArrowR = null;
	[SerializeField]
	private UILabel m_itemCount;
	[SerializeField]
	private UILabel m_PageNum;
	[SerializeField]
	private UILabel m_NoItemHint;
	[SerializeField]
	private UI_UnitSortList m_SortList;
	[SerializeField]
	private UILabel m_SortLabel;

	private bool m_HasInitiated = false;

	protected int m_ItemNumParLine = 5;    // 一行放置的項目數
	protected int m_ItemNumParColumn = 3;    // 總共行數
	protected string m_ItemUIPath = String.Empty;
	protected List<GameObject> m_ListItems = new List<GameObject>();
	private List<Vector3> m_ListItemsPos = new List<Vector3>();

	virtual protected ConfigModel.Param.SortTypeCharacter SortType
	{
		get { return Singleton<GlobalDataManager>.I.m_CommonSaveData.sort_v2.unitEditType; }
		set { Singleton<GlobalDataManager>.I.m_CommonSaveData.sort_v2.unitEditType = value; }
	}
	virtual protected ConfigModel.Param.SortOrder SortOrder
	{
		get { return Singleton<GlobalDataManager>.I.m_CommonSaveData.sort_v2.unitEditOrder; }
		set { Singleton<GlobalDataManager>.I.m_CommonSaveData.sort_v2.unitEditOrder = value; }
	}
	virtual protected List<ConfigModel.Param.FilterTypeCharacter> FilterTypes
	{
		get { return Singleton<GlobalDataManager>.I.m_CommonSaveData.filter.unitEditFilterTypes; }
		set { Singleton<GlobalDataManager>.I.m_CommonSaveData.filter.unitEditFilterTypes = value; }
	}

	/// <summary>
	/// Grid capacity; with the defaults, 5 × 3 = 15 items per page.
	/// </summary>
	protected int m_ItemNumParPage        // 一頁最多顯示的項目數
	{
		get { return m_ItemNumParLine * m_ItemNumParColumn; }
	}
	protected int m_PrevPage = 1;
	protected int m_Page = 1;
	/// <summary>
	/// Never less than 1, even with no items; for example, 31 items at 15 per page give ceil(2.07)
	/// = 3 pages.
	/// </summary>
	protected int TotalPage { get { return Mathf.Max(1, Mathf.CeilToInt((float)GetDisplayCount() / (float)m_ItemNumParPage)); } }

	/// <summary>
	/// Runs once. ConfigPageList is called first, so a subclass can set the grid size and item
	/// prefab path before any item is created. Item i goes to column i % line and row i / line, so
	/// with 5 per line index 7 sits at x = 2, y = 1.
	/// </summary>
	protected void Init()
	{
		if (m_HasInitiated) return;

		ConfigPageList();
		Clean();
		for (int i = 0; i < m_ItemNumParPage; ++i)
		{
			int x = i % m_ItemNumParLine;
			int y = i / m_ItemNumParLine;
			GameObject item = Instantiate(Resources.Load(m_ItemUIPath)) as GameObject;
			item.transform.parent = m_ItemParent.transform;
			item.transform.localPosition = PositionAt(x, y);
			item.transform.localScale = Vector3.one;
			item.transform.localRotation = Quaternion.identity;
			item.SetActive(false);
			m_ListItems.Add(item);
			m_ListItemsPos.Add(item.transform.localPosition);
		}
		m_itemCount.text = string.Empty;
		m_PageNum.text = string.Empty;
		m_HasInitiated = true;
	}

	/// <summary>
	/// Relies on Init having already created at least one page's worth of items. It recomputes and
	/// stores the grid positions that LaterUpdateItem resets to, and it hides every item.
	/// </summary>
	public void Reposition()
	{
		for (int i = 0; i < m_ItemNumParPage; ++i)
		{
			int x = i % m_ItemNumParLine;
			int y = i / m_ItemNumParLine;
			GameObject item = m_ListItems[i].gameObject;
			item.transform.localPosition = PositionAt(x, y);
			item.SetActive(false);
			m_ListItemsPos[i] = item.transform.localPosition;
		}
	}

	/// <summary>
	/// Resets the list to page 1, with the previous page also 1 so items fly in from the right.
	/// UpdateItems must run before LaterUpdateItem, because only the items it activates get
	/// animated.
	/// </summary>
	virtual protected void Open()
	{
		if (m_NoItemHint != null)
		{
			m_NoItemHint.gameObject.SetActive(false);
		}

		for (int i = 0; i < m_ListItems.Count; ++i)
		{
			GameObject item = m_ListItems[i];
			if (item == null) continue;
			item.SetActive(false);
		}

		// 初次顯示預設為第一頁
		m_PrevPage = m_Page = 1;
		// 隱藏排序畫面
		m_SortList.gameObject.SetActive(false);
		// 右側文字for排序
		m_SortLabel.text = SortTypeToMessage(SortType);


		UpdateItems();
		LaterUpdateItem();
		UpdatePageInfo();
		UpdateArrorIndicator();

		// 滑動切換
		if (EnableSweep())
		{
			// Removing the handler before adding it keeps repeated Open calls from subscribing
			// twice.
			Gesture.onSwipeEndE -= onSwipeEnd;
			Gesture.onSwipeEndE += onSwipeEnd;
		}
	}

	// 指定切換頁面。
	public void Open(int page)
	{
		// Out-of-range requests are ignored, so the arrows and swipes can ask for page 0 or
		// TotalPage + 1 without extra checks.
		if (page <= 0) return;
		if (TotalPage < page) return;

		Singleton<SoundManager>.I.Play(SoundManager.SE.off);

		if (m_NoItemHint != null)
		{
			m_NoItemHint.gameObject.SetActive(false);
		}

		// The previous page is kept so LaterUpdateItem can choose the fly-in direction.
		m_PrevPage = m_Page;
		m_Page = page;

		UpdateItems();
		LaterUpdateItem();
		UpdateArrorIndicator();
		UpdatePageInfo();
	}

	virtual public void ConfigPageList()
	{
	}

	// 移轉到下一頁時呼叫。
	virtual public void UpdateItems()
	{
	}

	virtual public int GetDisplayCount()
	{
		return 0;
	}

	virtual public Vector3 PositionAt(int x, int y)
	{
		return Vector3.one;
	}

	virtual public bool EnableSweep()
	{
		return true;
	}

	////////////////////////////////////////////////////////////
	private void UpdateArrorIndicator()
	{
		m_ArrowL.SetActive(m_Page > 1);
		m_ArrowR.SetActive(m_Page < TotalPage);
	}

	private void UpdatePageInfo()
	{
		m_itemCount.text = GetDisplayCount().ToString();
		// Clamps the current page when the item count shrinks below it.
		if (m_Page > TotalPage)
		{
			m_Page = TotalPage;
		}
		m_PageNum.text = m_Page + "/" + TotalPage;
	}

	/// <summary>
	/// Dispatches on the clicked object's name, so the buttons must use exactly these names.
	/// </summary>
	virtual public void OnButton(GameObject buttonObj)
	{
		switch (buttonObj.name)
		{
			#region 翻頁
			case "Button Arrow L":
				{
					Open(m_Page - 1);
				}
				break;
			case "Button Arrow R":
				{
					Open(m_Page + 1);
				}
				break;
			#endregion

			#region 排序
			case "Button Sort":
				{
					// 排序開關
					m_SortList.gameObject.SetActive(true);
					// 帶入當前類型與升降排序
					m_SortList.Open(SortType, SortOrder, FilterTypes,
						(type, order, filters) =>
						{
							m_SortList.gameObject.SetActive(false);

							// Only a real change triggers a refresh. SequenceEqual compares the
							// filter lists element by element, so the same filters in a different
							// order count as a change.
							if (SortType != type || SortOrder != order || !FilterTypes.SequenceEqual(filters))
							{
								SortType = type;
								SortOrder = order;
								FilterTypes = filters;

								// Keeps the page within the new last page; 31 items at 15 per page
								// give (30 / 15) + 1 = 3, and 0 items give (-1 / 15) + 1 = 1,
								// because integer division truncates toward zero.
								m_Page = Mathf.Min(m_Page, (GetDisplayCount() - 1) / m_ItemNumParPage + 1);

								if (m_NoItemHint != null)
								{
									m_NoItemHint.gameObject.SetActive(false);
								}

								UpdateItems();
								LaterUpdateItem();
								UpdateArrorIndicator();
								UpdatePageInfo();

								m_SortLabel.text = SortTypeToMessage(SortType);
							}
						});
				}
				break;
			#endregion
		}
	}

	/// <summary>
	/// Every item is first snapped back to its stored grid position, so a tween cut off mid-flight
	/// leaves nothing misplaced. Then each active item flies in from x = ±960 over 0.5 s.
	/// </summary>
	private void LaterUpdateItem(float delay = 0f)
	{
		for (int i = 0; i < m_ListItems.Count; i++)
		{
			GameObject item = m_ListItems[i];
			item.transform.localPosition = m_ListItemsPos[i];

			if (item.active == false)
				continue;

			iTween.StopByName(item.gameObject, "ItemFlyIn");
			int idx = i % m_ItemNumParLine;

			// Going forward staggers the delays by column from the left: 0.01, 0.11, 0.21 and so
			// on. Going back uses (line - column) × 0.1, so with 5 per line column 4 starts at
			// 0.12 and column 0 at 0.52, and the rightmost column leads.
			if (m_PrevPage <= m_Page)
			{
				// 由右邊飛入
				iTween.MoveFrom(item.gameObject,
					iTween.Hash("name", "ItemFlyIn",
						"x", 960f,
						"islocal", true,
						"time", 0.5f,
						"delay", 0.01f + delay + (idx * 0.1f)));
			}
			else
			{
				// 由左邊飛入
				iTween.MoveFrom(item.gameObject,
					iTween.Hash("name", "ItemFlyIn",
						"x", -960f,
						"islocal", true,
						"time", 0.5f,
						"delay", 0.02f + delay + ((m_ItemNumParLine - idx) * 0.1f)));
			}
		}
	}

	/// <summary>
	/// Detaches the swipe handler so a closed list no longer turns pages.
	/// </summary>
	virtual public void ClosePage()
	{
		Gesture.onSwipeEndE -= onSwipeEnd;
		for (int i = 0; i < m_ListItems.Count; i++)
		{
			GameObject objectItem = m_ListItems[i].gameObject;
			objectItem.SetActive(false);
		}
	}

	// 清掉刷出的頁面
	protected void Clean()
	{
		// The items are destroyed, not pooled, and the list is then emptied.
		if (m_ListItems == null || m_ListItems.Count <= 0) return;
		for (int i = 0; i < m_ListItems.Count; i++)
		{
			GameObject obj = m_ListItems[i].gameObject;
			obj.SetActive(false);
			Destroy(obj);
		}
		m_ListItems.Clear();
	}

	// 是否顯示？
	public bool FilterUnit(Refer.WeaponType weaponType, int rarity)
	{
		return !(FilterTypes.Contains((ConfigModel.Param.FilterTypeCharacter)(int)weaponType) ||
			       FilterTypes.Contains((ConfigModel.Param.FilterTypeCharacter)(rarity + 11 - 1)));
	}

	////////////////////////////////////////////////////////////
	protected void ShowNoItemHint(string hint)
	{
		if (m_NoItemHint == null) return;

		m_NoItemHint.text = hint;
		m_NoItemHint.gameObject.SetActive(true);
	}

	////////////////////////////////////////////////////////////
	static public string SortTypeToMessage(ConfigModel.Param.SortTypeCharacter type)
	{
		// Sort types not listed below keep the BLANK message.
		var msg = Message.Common_msg.BLANK;
        switch(type)
        {
		case ConfigModel.Param.SortTypeCharacter.Date: msg = Common_msg.CMN_GET_DATE; break;   // 獲得日期
        	case ConfigModel.Param.SortTypeCharacter.Level: msg = Common_msg.CMN_LEVEL; break;   // レベル
		case ConfigModel.Param.SortTypeCharacter.HP: msg = Common_msg.CMN_HP; break;   // HP
		case ConfigModel.Param.SortTypeCharacter.SP: msg = Common_msg.CMN_SP; break;   // T.SP
		case ConfigModel.Param.SortTypeCharacter.ATK: msg = Common_msg.CMN_ATK; break;   // 攻撃力
		case ConfigModel.Param.SortTypeCharacter.DEF: msg = Common_msg.CMN_DEF; break;   // 防御力
		case ConfigModel.Param.SortTypeCharacter.HIT: msg = Common_msg.CMN_CRITICAL; break;   // 必中
		case ConfigModel.Param.SortTypeCharacter.Cost: msg = Common_msg.CMN_COST; break;   // コスト
		case ConfigModel.Param.SortTypeCharacter.Total: msg = Common_msg.CMN_TOTAL; break;   // 総合値
		case ConfigModel.Param.SortTypeCharacter.Rare: msg = Common_msg.CMN_RARE; break;   // レアリティ
		case ConfigModel.Param.SortTypeCharacter.Exceed: msg = Common_msg.CMN_EXCEED; break;   // 限界解放数
		case ConfigModel.Param.SortTypeCharacter.Love: msg = Common_msg.CMN_LOVE; break;   // 絆Lv
		case ConfigModel.Param.SortTypeCharacter.Num: msg = Common_msg.CMN_DEBRIS_NUM; break;   // 所持数
        }
        return Singleton<MessageManager>.I.GetMessage(msg);
    }

	/// <summary>
	/// A swipe turns the page only if all three checks pass. Its motion must be mostly horizontal,
	/// it must cover at least 0.2 of the viewport, and it must start on m_ItemParent or one of its
	/// descendants.
	/// </summary>
	virtual protected void onSwipeEnd(SwipeInfo sw)
	{
		if (TotalPage <= 1) return;
		bool swipe_left = sw.direction.x < 0 && Mathf.Abs(sw.direction.x) > Mathf.Abs(sw.direction.y);
		bool swipe_right = sw.direction.x > 0 && Mathf.Abs(sw.direction.x) > Mathf.Abs(sw.direction.y);
		if (!swipe_left && !swipe_right) return;

		// 判斷滑的距離是否足夠
		var vs = Singleton<UIManager>.I.UICamera.camera.ScreenToViewportPoint(new Vector3(sw.startPoint.x, sw.startPoint.y));
		var ve = Singleton<UIManager>.I.UICamera.camera.ScreenToViewportPoint(new Vector3(sw.endPoint.x, sw.endPoint.y));
		float distance = Mathf.Sqrt((ve.x - vs.x) * (ve.x - vs.x) + (ve.y - vs.y) * (ve.y - vs.y));
		if (distance < 0.2f) return;

		// 判斷滑動起始點是否正確
		bool checkHit = false;
		Ray ray = Singleton<UIManager>.I.UICamera.camera.ScreenPointToRay(sw.startPoint);
		// The ray uses only the layers that the UI camera both renders and takes events from. Its
		// range is the camera's rangeDistance, or the clip-plane span when that is not positive.
		int mask = Singleton<UIManager>.I.UICamera.camera.cullingMask & Singleton<UIManager>.I.UICamera.eventReceiverMask;
		var distRay = Singleton<UIManager>.I.UICamera.rangeDistance > 0 ? Singleton<UIManager>.I.UICamera.rangeDistance : (Singleton<UIManager>.I.UICamera.camera.farClipPlane - Singleton<UIManager>.I.UICamera.camera.nearClipPlane );
		RaycastHit rayHit;
		if (Physics.Raycast(ray, out rayHit, distRay, mask))
		{
			Transform hitTfm = rayHit.collider.transform;
			// Root 為自己
			if (hitTfm.gameObject == m_ItemParent)
			{
				checkHit = true;
			}
			else
			{
				Transform tfm = hitTfm;
				// Walks up the hierarchy from the hit collider to see whether it lies under
				// m_ItemParent.
				while (tfm.parent != null)
				{
					tfm = tfm.parent;
					if (tfm.gameObject == m_ItemParent)
					{
						checkHit = true;
						break;
					}
				}
			}
		}
		if (!checkHit) return;

		// A left swipe goes to the next page and a right swipe to the previous one; Open ignores
		// pages past either end.
		if (swipe_left)
		{
			Open(m_Page + 1);
		}
		else if(swipe_right)
		{
			Open(m_Page - 1);
		}
	}
}
