using System;
using UnityEngine;

/// <summary>
/// The item shop offered where an item runs short (the gacha top, the sweep's ticket dialog): its
/// market button opens the black market through m_OnOpenBlackMarket; closing calls m_OnClose, or
/// removes the shop when nobody takes it.
/// </summary>
public class UI_ItemShop : MonoBehaviour
{
	public Action<bool> m_OnOpenBlackMarket;
	public Action<bool> m_OnClose;

	public void Close()
	{
		if (m_OnClose != null)
		{
			m_OnClose(true);
		}
		else
		{
			Destroy(gameObject);
		}
	}

	private void OnButton(GameObject buttonObj)
	{
		switch (buttonObj.name)
		{
			case "Button BlackMarket":
				if (m_OnOpenBlackMarket != null)
				{
					m_OnOpenBlackMarket(true);
				}
				break;

			case "Button Back":
				Close();
				break;
		}
	}
}
