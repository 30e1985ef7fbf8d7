using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// キャラガチャ結果: one panel per drawn character (or rune) with its name, rarity stars, weapon
/// type, parameters and skills; the back button returns to the gacha page, the draw again button
/// draws the same gacha once more.
/// </summary>
public class UI_GachaCharaResult : MonoBehaviour
{
	[SerializeField] protected UIGrid m_GridChara;
	// 一キャラ分のパネル(ひな形)
	[SerializeField] protected GameObject m_CharaPanel;
	[SerializeField] protected UILabel m_LabelCrystalNum;
	[SerializeField] public UIButton m_ButtonBack;
	[SerializeField] public UIButton m_ButtonOnceMore;

	protected List<GameObject> m_Panels = new List<GameObject>();
	protected Action<bool> m_OnComplete;

	public UI_Gacha Owner { get; set; }

	public void Open(GachaExeModel.Param result, Action<bool> onComplete)
	{
		Singleton<UIManager>.I.CommonUI.FrontalCollider = true;
		m_OnComplete = onComplete;

		m_CharaPanel.SetActive(false);
		foreach (var order in result.order)
		{
			// An order whose iId names a present item is a rune; the others are characters.
			GachaExeModel.PresentItem rune = result.presentItems.Find(o => o.iId == order.iId);
			GameObject panel = Instantiate(m_CharaPanel) as GameObject;
			panel.transform.parent = m_GridChara.transform;
			panel.transform.localScale = Vector3.one;
			panel.SetActive(true);
			SetupPanel(panel, order.card, rune);
			m_Panels.Add(panel);
		}
		m_GridChara.Reposition();

		UIEventListener.Get(m_ButtonBack.gameObject).onClick = (obj) => OnButtonBack();
		UIEventListener.Get(m_ButtonOnceMore.gameObject).onClick = OnButtonGachaDelegate;
		RefreshCrystalNum();

		Singleton<SoundManager>.I.Play(SoundManager.BGM.Menu);
		Singleton<TransitionManager>.I.FadeIn(0, 0.3f);
		Singleton<UIManager>.I.CommonUI.FrontalCollider = false;
	}

	void SetupPanel(GameObject panel, CardModel.Param card, GachaExeModel.PresentItem rune)
	{
		int rarity = (rune != null) ? rune.rar : card.rarity;
		SetLabel(panel, "Label NickName", (rune != null) ? string.Empty : card.preName);
		SetLabel(panel, "Label Name", (rune != null) ? rune.name : card.name);
		for (int i = 0; i < 5; i++)
		{
			UISprite star = panel.transform.Find("Star" + i).GetComponent<UISprite>();
			star.gameObject.SetActive(i < rarity);
			star.spriteName = string.Format("icn_raritystar_{0:D2}", rarity);
		}
		// A rune shows its text in place of the character's parameters.
		GameObject param = panel.transform.Find("Parameter").gameObject;
		param.SetActive(rune == null);
		SetLabel(panel, "Label Text", (rune != null) ? rune.text : string.Empty);
		if (rune != null)
		{
			return;
		}
		panel.transform.Find("Sprite Weapon").GetComponent<UISprite>().spriteName = card.GetWeaponIconSpriteName();
		SetLabel(param, "Label HP", ((int)card.hp).ToString());
		SetLabel(param, "Label SP", ((int)card.sp).ToString());
		SetLabel(param, "Label ATK", ((int)card.atk).ToString());
		SetLabel(param, "Label DEF", ((int)card.def).ToString());
		SetLabel(param, "Label HIT", ((int)card.hit).ToString());
		SetLabel(param, "Label AGI", ((int)card.agi).ToString());
		SetLabel(param, "Label LeaderSkill", card.lsName);
		SetLabel(param, "Label AttackSkill", card.asName1);
	}

	static void SetLabel(GameObject root, string name, string text)
	{
		root.transform.Find(name).GetComponent<UILabel>().text = text;
	}

	public void RefreshCrystalNum()
	{
		m_LabelCrystalNum.text = string.Format(Singleton<MessageManager>.I.GetMessage(Message.Common_msg.GACHA_HOLD_CRYSTAL),
			Singleton<GlobalDataManager>.I.m_Player.status.crystal);
	}

	/// <summary>Back and again share the callback: false leaves, true draws again.</summary>
	private void OnButtonBack()
	{
		if (m_OnComplete != null) { m_OnComplete(false); }
	}

	private void OnButtonGacha()
	{
		if (m_OnComplete != null) { m_OnComplete(true); }
	}

	public void OnButtonGachaDelegate(GameObject obj)
	{
		OnButtonGacha();
	}
}
