using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// アイテム一覧のタブ: the held items of the tab's kind, one item button each with its image and
/// number; a tap hands the item on. This tab shows the items that are neither runes nor
/// consumables.
/// </summary>
public class UI_ItemTab : MonoBehaviour
{
	[SerializeField] protected UILabel m_LabelItemNotFound;
	[SerializeField] protected UIGrid m_Grid;

	public Action<ItemModel.Param> OnPushItem;

	protected List<ItemModel.Param> m_Items = new List<ItemModel.Param>();
	private List<UI_ItemListItemButton> m_Buttons = new List<UI_ItemListItemButton>();

	protected virtual bool IsDisplayItem(ItemModel.Param item)
	{
		return item.CategoryGroup_ != ItemModel.Param.CategoryGroup.Rune
			&& item.CategoryGroup_ != ItemModel.Param.CategoryGroup.Consumption;
	}

	public void Open(List<ItemModel.Param> items)
	{
		RefreshItems(items);
	}

	public void RefreshItems(List<ItemModel.Param> items)
	{
		m_Items = items.Where(i => i.num > 0 && IsDisplayItem(i)).ToList();
		m_LabelItemNotFound.gameObject.SetActive(m_Items.Count == 0);
		var paths = m_Items.Select(i => i.GetImagePath()).Distinct().ToList();
		Singleton<ResourceManager>.I.LoadAsyncRequest(paths, this, (AssetsModel assets) =>
		{
			// The tab may be gone before the images arrive.
			if (this == null)
			{
				return;
			}
			var textures = new Dictionary<string, Texture2D>();
			foreach (var path in paths)
			{
				AssetModel asset;
				if (assets.results.TryGetValue(path, out asset))
				{
					textures[path] = asset.asset as Texture2D;
				}
			}
			CreateButtons(textures);
		});
	}

	private void CreateButtons(Dictionary<string, Texture2D> textures)
	{
		foreach (var button in m_Buttons)
		{
			Destroy(button.gameObject);
		}
		m_Buttons.Clear();
		for (int i = 0; i < m_Items.Count; i++)
		{
			var go = Instantiate(Resources.Load("UI/Prefabs/UI_ItemListItemButton")) as GameObject;
			go.name = "Item " + i;
			go.transform.parent = m_Grid.transform;
			go.transform.localScale = Vector3.one;
			var button = go.GetComponent<UI_ItemListItemButton>();
			button.SetItem(m_Items[i], textures);
			button.OnPushItem = (item) =>
			{
				if (OnPushItem != null)
				{
					OnPushItem(item);
				}
			};
			m_Buttons.Add(button);
		}
		m_Grid.Reposition();
	}
}
