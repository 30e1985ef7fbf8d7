using System;
using UnityEngine;

/// <summary>
/// 武具工房トップのメニュー: the enhance, evolution, sell, trade and back buttons. Its buttons
/// report to OnButton, which hands the pressed button to the inn.
/// </summary>
public class UI_InnWeaponTop : MonoBehaviour
{
	public Action<GameObject> m_OnButton;

	public UIButton ButtonEnhance;
	public UIButton ButtonTrade;

	/// <summary>
	/// The trade button stands only once weapon trade is open to the player.
	/// </summary>
	public void Setup()
	{
		ButtonTrade.gameObject.SetActive(Singleton<GlobalDataManager>.I.m_Player.IsEnableWeaponTrade);
	}

	private void OnButton(GameObject button)
	{
		if (m_OnButton != null)
		{
			m_OnButton(button);
		}
	}
}
