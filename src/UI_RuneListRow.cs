/*
 * Shows the items of one rune category as a grid of item buttons, three per row, and passes button
 * presses up through OnPushItem. SetItems rebuilds the grid from scratch each time, and
 * RefreshItems repeats it with the category and textures saved from the last call. getHeight tells
 * the parent tab how much vertical space the grid takes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class UI_RuneListRow : MonoBehaviour
{
	[SerializeField]
	private UILabel m_LabelRuneType;

	[SerializeField]
	private Transform m_RowsTrans;

	private Dictionary<string, Texture2D> m_Textures;

	private int m_CategoryId;

	/// <summary>
	/// Grid origin plus column and row steps: item index 4 lands at row 1, column 1, which is (-150
	/// + 150, -180, 0) = (0, -180, 0).
	/// </summary>
	private Vector3 m_ItemPosOffset = new Vector3(-150f, 0f, 0f);

	private Vector3 m_ItemPosMarginX = Vector3.right * 150f;

	private Vector3 m_ItemPosMarginY = Vector3.down * 180f;

	private int m_ItemColNum = 3;

	private List<UI_ItemListItemButton> m_UIListItems = new List<UI_ItemListItemButton>();

	public Action<ItemModel.Param> OnPushItem;

	public void SetItems(int categoryId, List<ItemModel.Param> items, Dictionary<string, Texture2D> textures)
	{
		this.m_CategoryId = categoryId;
		this.m_Textures = textures;
		using (List<UI_ItemListItemButton>.Enumerator enumerator = this.m_UIListItems.GetEnumerator())
		{
			while (enumerator.MoveNext())
			{
				UI_ItemListItemButton listItem = enumerator.Current;
				UnityEngine.Object.Destroy(listItem.gameObject);
			}
		}
		this.m_UIListItems.Clear();
		IEnumerable<ItemModel.Param> source = from w in items
		where w.cId == this.m_CategoryId
		select w;
		// The header shows the category name taken from the first matching item, or null when the
		// category has no items.
		this.m_LabelRuneType.text = (from w in source
		select w.cName).FirstOrDefault<string>();
		int shownCount = 0;
		foreach (ItemModel.Param item in source)
		{
			// Items with no loaded texture are skipped, and shownCount advances only for placed
			// items, so the grid has no gaps.
			if (textures.ContainsKey(item.GetImagePath()))
			{
				int row = shownCount / this.m_ItemColNum;
				int col = shownCount % this.m_ItemColNum;
				GameObject itemObj = UnityEngine.Object.Instantiate(Resources.Load("UI/Prefabs/UI_ItemListItemButton")) as GameObject;
				itemObj.transform.parent = this.m_RowsTrans;
				itemObj.transform.localScale = Vector3.one;
				itemObj.transform.localPosition = this.m_ItemPosOffset + this.m_ItemPosMarginX * col + this.m_ItemPosMarginY * row;
				UI_ItemListItemButton itemButton = itemObj.GetComponent<UI_ItemListItemButton>();
				itemButton.SetItem(item, textures);
				itemButton.OnPushItem = delegate(ItemModel.Param _item)
				{
					if (this.OnPushItem != null)
					{
						this.OnPushItem(_item);
					}
				};
				this.m_UIListItems.Add(itemButton);
				shownCount++;
			}
		}
	}

	public void RefreshItems(List<ItemModel.Param> items)
	{
		this.SetItems(this.m_CategoryId, items, this.m_Textures);
	}

	/// <summary>
	/// Height is the number of grid rows times 180. With 4 items, lastIndex 3 gives 3 / 3 + 1 = 2
	/// rows, so 360. An empty grid still reports one row.
	/// </summary>
	public float getHeight()
	{
		int lastIndex = (this.m_UIListItems.Count <= 0) ? 0 : (this.m_UIListItems.Count - 1);
		return (lastIndex / this.m_ItemColNum + 1) * Mathf.Abs(this.m_ItemPosMarginY.y);
	}
}
