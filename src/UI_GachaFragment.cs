using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// フラグメントガチャページ: one UI_GachaFragmentCrystal per fragment draw on offer; its button
/// asks UI_Gacha for the draw, the back button returns to the weapon gacha's top page.
/// </summary>
public class UI_GachaFragment : MonoBehaviour
{
	[SerializeField] private UIPanel m_PanelList;
	[SerializeField] public UIButton m_ButtonBack;

	private List<UI_GachaFragmentCrystal> m_Items = new List<UI_GachaFragmentCrystal>();
	private Action m_ReturnToTopPage;

	public UI_Gacha Owner { get; set; }

	/// <summary>True once the page is built and may be filled.</summary>
	public bool IsDonePageChange { get; private set; }

	void Start()
	{
		IsDonePageChange = true;
	}

	public void Open(List<GodGachaMaster> gachaList, Action returnToTopPage)
	{
		m_ReturnToTopPage = returnToTopPage;
		UIEventListener.Get(m_ButtonBack.gameObject).onClick = (obj) => OnButtonBack();

		float y = 0.0f;
		for (int i = 0; i < gachaList.Count; i++)
		{
			UI_GachaFragmentCrystal item = CNFeatureManager.I.AppendUI<UI_GachaFragmentCrystal>(UI_GachaFragmentCrystal.UI_PATH, m_PanelList.transform);
			item.transform.localPosition = new Vector3(0.0f, y, 0.0f);
			item.transform.localScale = Vector3.one;
			item.Setup(gachaList[i], i);
			item.SetupGachaButton();
			// A draw that ran leaves this page; its result page brings a new one back.
			item.m_OnButton = (crystal) => {
				Owner.uiFragmentGacha = crystal;
				Owner.RequestFragmentGacha(crystal.m_GodGachaMaster, (b) => {
					if (b) { Destroy(gameObject); }
				});
			};
			m_Items.Add(item);
			y -= item.Height + 30.0f;
		}
		if (m_Items.Count > 0)
		{
			m_Items[m_Items.Count - 1].DisableBottomSprite();
		}

		Singleton<OutGameManager>.I.Menu.OpenTopMenu();
		Singleton<TransitionManager>.I.FadeIn(0, 0.3f);
		Singleton<UIManager>.I.CommonUI.FrontalCollider = false;
	}

	private void OnButtonBack()
	{
		if (m_ReturnToTopPage != null)
		{
			m_ReturnToTopPage();
		}
	}
}
