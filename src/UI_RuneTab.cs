/*
 * Lists rune items in pages, where each page holds up to CountPerPage rune categories and each
 * category is drawn as one UI_RuneListRow. Open filters the items, sets up the pager and builds
 * the first page. CreateItems loads the page's textures asynchronously, then creates and stacks
 * the rows. While a load is running, the page buttons are disconnected, so presses do nothing.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class UI_RuneTab : MonoBehaviour
{
	[Serializable]
	public class PagerInfo
	{
		public UILabel m_LabelPage;

		public UILabel m_LabelPageTotal;

		public UIButton m_ButtonPageP;

		public UIButton m_ButtonPageM;

		public UILabel m_LabelCount;

		/// <summary>
		/// Counts category rows per page, not single items.
		/// </summary>
		public int CountPerPage = 10;

		private int m_CurrentPage;

		private int m_TotalCount;

		private int m_TotalRowCount;

		public Action<int> OnPageNext;

		public Action<int> OnPagePrev;

		public int CurrentPage
		{
			get
			{
				return this.m_CurrentPage;
			}
			set
			{
				this.m_CurrentPage = value;
				this.SetPageLabel();
				// P is the next-page button and M the previous-page button; each button's
				// collider, enabled state and tween follow whether that direction is possible.
				bool canPageNext = this.m_CurrentPage < this.PageMax - 1;
				bool canPagePrev = this.m_CurrentPage > 0;
				this.m_ButtonPageP.collider.enabled = canPageNext;
				this.m_ButtonPageP.isEnabled = canPageNext;
				this.m_ButtonPageM.collider.enabled = canPagePrev;
				this.m_ButtonPageM.isEnabled = canPagePrev;
				this.m_ButtonPageP.GetComponent<TweenPosition>().enabled = canPageNext;
				this.m_ButtonPageM.GetComponent<TweenPosition>().enabled = canPagePrev;
			}
		}

		public void SetPageLabel()
		{
			this.m_LabelPage.text = string.Format("{0}/{1}", this.m_CurrentPage + 1, this.PageMax);
		}

		/// <summary>
		/// Number of pages, never less than 1: with 25 rows and 10 per page, 24 / 10 + 1 = 3; with
		/// 0 rows, 0 / 10 + 1 = 1.
		/// </summary>
		public int PageMax
		{
			get
			{
				return Mathf.Max(this.m_TotalRowCount - 1, 0) / this.CountPerPage + 1;
			}
		}

		public int TotalCount
		{
			get
			{
				return this.m_TotalCount;
			}
			set
			{
				this.m_TotalCount = value;
				this.m_LabelCount.text = string.Format("{0}種", this.m_TotalCount);
			}
		}

		public int TotalRowCount
		{
			get
			{
				return this.m_TotalRowCount;
			}
			set
			{
				// Only the label is refreshed here, so the buttons show correct states only after
				// CurrentPage is set, which is why Open sets it afterwards.
				this.m_TotalRowCount = value;
				this.SetPageLabel();
			}
		}

		public void PageNext()
		{
			if (this.m_CurrentPage < this.PageMax - 1)
			{
				// Changing the page through the property refreshes the label and buttons before
				// the listener rebuilds the page.
				this.CurrentPage++;
				if (this.OnPageNext != null)
				{
					this.OnPageNext(this.m_CurrentPage);
				}
			}
		}

		public void PagePrev()
		{
			if (this.m_CurrentPage > 0)
			{
				this.CurrentPage--;
				if (this.OnPagePrev != null)
				{
					this.OnPagePrev(this.m_CurrentPage);
				}
			}
		}
	}

	[SerializeField]
	private UIPanel m_PanelItemList;

	[SerializeField]
	private UILabel m_LabelItemNotFound;

	public UI_RuneTab.PagerInfo m_PagerInfo = new UI_RuneTab.PagerInfo();

	private Vector3 m_RowPositionOffset = Vector3.up * 210f;

	private List<ItemModel.Param> m_Items = new List<ItemModel.Param>();

	private Dictionary<int, UI_RuneListRow> m_RuneListRows = new Dictionary<int, UI_RuneListRow>();

	private Action m_OnPushPageNext;

	private Action m_OnPushPagePrev;

	public Action<ItemModel.Param> OnPushItem;

	public void Open(List<ItemModel.Param> items)
	{
		this.m_Items = this.getDisplayItems(items);
		this.m_PagerInfo.TotalCount = this.m_Items.Count;
		this.m_PagerInfo.TotalRowCount = this.getRowCount(this.m_Items);
		this.m_PagerInfo.CurrentPage = 0;
		this.m_PagerInfo.OnPageNext = delegate(int page)
		{
			this.CreateItems();
		};
		this.m_PagerInfo.OnPagePrev = delegate(int page)
		{
			this.CreateItems();
		};
		if (this.m_Items.Count > 0)
		{
			this.m_LabelItemNotFound.gameObject.SetActive(false);
			this.CreateItems();
		}
		else
		{
			this.m_LabelItemNotFound.gameObject.SetActive(true);
		}
	}

	/// <summary>
	/// Keeps only items whose category group is Rune.
	/// </summary>
	private List<ItemModel.Param> getDisplayItems(List<ItemModel.Param> items)
	{
		return (from w in items
		where w.CategoryGroup_ == ItemModel.Param.CategoryGroup.Rune
		select w).ToList<ItemModel.Param>();
	}

	/// <summary>
	/// One row per distinct category id among rune items.
	/// </summary>
	private int getRowCount(List<ItemModel.Param> items)
	{
		items = this.getDisplayItems(items);
		return (from w in items
		select w.cId).Distinct<int>().Count<int>();
	}

	/// <summary>
	/// Category ids are taken in the order they first appear, and the slice for the current page is
	/// clamped to the list end. With 25 ids on page 2 and 10 per page, the slice starts at 20 with
	/// min(10, 5) = 5 ids. Every item in those categories is returned.
	/// </summary>
	private List<ItemModel.Param> getRangeItems(UI_RuneTab.PagerInfo pager, List<ItemModel.Param> items)
	{
		items = this.getDisplayItems(items);
		List<int> cIdRange = (from w in items
		select w.cId).Distinct<int>().ToList<int>();
		int count = cIdRange.Count;
		int startIndex = Mathf.Min(pager.CurrentPage * pager.CountPerPage, count);
		int pageRowCount = Mathf.Min(pager.CountPerPage, count - startIndex);
		cIdRange = cIdRange.GetRange(startIndex, pageRowCount);
		return (from w in items
		where cIdRange.Contains(w.cId)
		select w).ToList<ItemModel.Param>();
	}

	private void CreateItems()
	{
		using (Dictionary<int, UI_RuneListRow>.Enumerator enumerator = this.m_RuneListRows.GetEnumerator())
		{
			while (enumerator.MoveNext())
			{
				KeyValuePair<int, UI_RuneListRow> entry = enumerator.Current;
				UnityEngine.Object.Destroy(entry.Value.gameObject);
			}
		}
		this.m_RuneListRows.Clear();
		// Page actions are cleared so that button presses are ignored until this page finishes
		// loading.
		this.m_OnPushPageNext = null;
		this.m_OnPushPagePrev = null;
		Util.ClearPanelScroll(this.m_PanelItemList, Vector3.zero);
		List<ItemModel.Param> items = this.getRangeItems(this.m_PagerInfo, this.m_Items);
		this.LoadResouces(items, delegate(Dictionary<string, Texture2D> textures)
		{
			// The load completes later, so this check stops work when the panel has already been
			// destroyed.
			if (this.m_PanelItemList == null)
			{
				return;
			}
			foreach (ItemModel.Param item in items)
			{
				int cId = item.cId;
				if (!this.m_RuneListRows.ContainsKey(cId))
				{
					GameObject rowObj = UnityEngine.Object.Instantiate(Resources.Load("UI/Prefabs/UI_RuneListRow")) as GameObject;
					rowObj.transform.parent = this.m_PanelItemList.transform;
					rowObj.transform.localScale = Vector3.one;
					UI_RuneListRow row = rowObj.GetComponent<UI_RuneListRow>();
					// Each row gets the whole page list and keeps only its own category.
					row.SetItems(cId, items, textures);
					row.OnPushItem = new Action<ItemModel.Param>(this.OnPushItemInRow);
					this.m_RuneListRows.Add(cId, row);
				}
			}
			this.ResetLayout();
			this.m_OnPushPageNext = delegate
			{
				this.m_PagerInfo.PageNext();
			};
			this.m_OnPushPagePrev = delegate
			{
				this.m_PagerInfo.PagePrev();
			};
		});
	}

	/// <summary>
	/// Stacks the rows downward from (0, 210, 0) in the dictionary's enumeration order, moving each
	/// next row down by the previous row's reported height.
	/// </summary>
	public void ResetLayout()
	{
		Vector3 offset = Vector3.zero;
		using (Dictionary<int, UI_RuneListRow>.Enumerator enumerator = this.m_RuneListRows.GetEnumerator())
		{
			while (enumerator.MoveNext())
			{
				KeyValuePair<int, UI_RuneListRow> entry = enumerator.Current;
				entry.Value.transform.localPosition = this.m_RowPositionOffset + offset;
				offset += Vector3.down * entry.Value.getHeight();
			}
		}
	}

	/// <summary>
	/// Only existing rows are refreshed; the pager counts are not recalculated and no rows are
	/// added for new categories.
	/// </summary>
	public void RefreshItems(List<ItemModel.Param> items)
	{
		this.m_Items = this.getDisplayItems(items);
		using (Dictionary<int, UI_RuneListRow>.Enumerator enumerator = this.m_RuneListRows.GetEnumerator())
		{
			while (enumerator.MoveNext())
			{
				KeyValuePair<int, UI_RuneListRow> entry = enumerator.Current;
				entry.Value.RefreshItems(this.m_Items);
			}
		}
		this.ResetLayout();
	}

	private void OnPushItemInRow(ItemModel.Param item)
	{
		if (this.OnPushItem != null)
		{
			this.OnPushItem(item);
		}
	}

	public void Close()
	{
	}

	private void LoadResouces(List<ItemModel.Param> items, Action<Dictionary<string, Texture2D>> onComplete)
	{
		List<string> paths = (from w in items
		select w.GetImagePath()).ToList<string>();
		Singleton<ResourceManager>.I.LoadAsyncRequest(paths, this, delegate(AssetsModel assets)
		{
			// On a load error, a Yes/No dialog offers a retry with the same items and callback;
			// choosing No leaves for the Fatal scene.
			if (assets.Error != App.Network.Error.None)
			{
				Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.YesNo, assets.Error, delegate(Dialog.Result sel)
				{
					if (sel == Dialog.Result.Yes)
					{
						this.LoadResouces(items, onComplete);
					}
					else
					{
						SceneManager.ChangeOutGame(OutGameManager.Scene.Fatal);
					}
				});
				return;
			}
			Dictionary<string, Texture2D> textures = new Dictionary<string, Texture2D>();
			foreach (string path in paths)
			{
				textures.Add(path, assets.results[path].asset as Texture2D);
			}
			onComplete(textures);
		}, true, false, true);
	}

	/// <summary>
	/// Any button not named "Button Page -" is treated as next page.
	/// </summary>
	private void OnButton(GameObject buttonObj)
	{
		string buttonName = buttonObj.name;
		if (buttonName == "Button Page -")
		{
			if (this.m_OnPushPagePrev != null)
			{
				this.m_OnPushPagePrev();
			}
		}
		else if (this.m_OnPushPageNext != null)
		{
			this.m_OnPushPageNext();
		}
	}
}
