using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The part of UI_GachaFragmentResult that fills the screen: the drawn characters' panels (their
/// details asked from the server), the drawn items' models, the draw again button, then the notice
/// of the items.
/// </summary>
public partial class UI_GachaFragmentResult
{
	private IEnumerator OpenImp(GodGachaExeModel.Param param, Action<bool> onComplete)
	{
		// Input stays blocked through the card requests and model loading below. It is released
		// only in the innermost callback, after both the item notice and the rune notice have
		// closed.
		Singleton<UIManager>.I.CommonUI.FrontalCollider = true;
		m_GodGachaResult = param;
		m_OnComplete = onComplete;

		m_GachaAgainButton = CNFeatureManager.I.AppendUI<UI_GachaAgainButton>(UI_GachaAgainButton.UI_PATH, transform);
		m_GachaAgainButton.Setup(UI_GachaBaseButtons.ButtonType.God, 0, Owner.CurrentGodGachaMaster.cost.costNum, OnButtonGachaDelegate);
		UIEventListener.Get(m_ButtonBack.gameObject).onClick = (obj) => OnButtonBack();
		RefreshCrystalNum();

		// キャラクター
		for (int i = 0; i < charaPanelList.Count; i++)
		{
			CharaInfo info = charaPanelList[i];
			// Panels past the number of drawn cards are hidden. Cards past the number of panels
			// are not shown.
			if (i >= param.cards.Count)
			{
				info.obj.SetActive(false);
				continue;
			}
			UnitModel.Param unit = param.cards[i].unit;
			unit.Card = param.cards[i].userCard;
			// Each card's details are requested one at a time, and its panel is filled only after
			// that reply.
			yield return StartCoroutine(RequestDeckCardDetailCoroutine(unit));
			SetupCharaInfo(info, unit.Card);
		}

		// アイテム: models for one to three items, spinning in Update.
		DestroyItems();
		// This is worked out from every drawn item, even when there are more than three and no
		// models are built.
		popRainbowRune = param.items.Exists(o => o.itemType == (int)ItemModel.Param.ItemType.Rune);
		// With zero or more than three items, no model is made and the three item roots keep their
		// earlier active state.
		if (param.items.Count > 0 && param.items.Count <= 3)
		{
			foreach (GodGachaExeModel.Param.GachaExeItem item in param.items)
			{
				GetItem getItem = new GetItem();
				getItem.id = item.iId;
				getItem.path = ItemModel.GetModelPath(item.iId);
				getItem.num = item.num;
				m_Items.Add(getItem);
			}
			List<string> paths = m_Items.ConvertAll(o => o.path);
			AssetsModel assets = null;
			yield return StartCoroutine(Singleton<ResourceManager>.I.LoadAsync(paths, this, (a) => assets = a));
			for (int i = 0; i < m_Items.Count; i++)
			{
				GameObject root;
				UILabel label;
				// The count picks the layout, e.g. two items go to item2Roots[0] and
				// item2Roots[1].
				switch (m_Items.Count)
				{
				case 1:	root = item1Root;		label = item1Label;		break;
				case 2:	root = item2Roots[i];	label = item2Labels[i];	break;
				default:	root = item3Roots[i];	label = item3Labels[i];	break;
				}
				// Items of the same id share one path, so they share one loaded asset.
				m_Items[i].obj = Instantiate(assets.results[m_Items[i].path].asset) as GameObject;
				m_Items[i].obj.transform.parent = root.transform;
				m_Items[i].obj.transform.localPosition = Vector3.zero;
				m_Items[i].obj.transform.localScale = Vector3.one;
				label.text = "x" + m_Items[i].num;
			}
			item1Root.SetActive(m_Items.Count == 1);
			item2Root.SetActive(m_Items.Count == 2);
			item3Root.SetActive(m_Items.Count == 3);
		}
		// Only the first item's text is shown. It is empty when there are no items.
		itemDescLabel.text = (param.items.Count > 0) ? param.items[0].text : string.Empty;

		Singleton<SoundManager>.I.Play(SoundManager.BGM.Menu);
		Singleton<TransitionManager>.I.FadeIn(0, 0.3f);

		OpenDialogItems((Dialog.Result r) => {
			OpenDialogDescriptRaibowRune(() => {
				Singleton<UIManager>.I.CommonUI.FrontalCollider = false;
			});
		});
	}

	/// <summary>A character's panel: rarity stars, weapon type, names, parameters and skills.</summary>
	private static void SetupCharaInfo(CharaInfo info, CardModel.Param card)
	{
		info.obj.SetActive(true);
		for (int i = 0; i < info.rarity.Count; i++)
		{
			info.rarity[i].gameObject.SetActive(i < card.rarity);
			info.rarity[i].spriteName = card.GetRaritySpriteName();
		}
		info.weaponSprite.spriteName = card.GetWeaponIconSpriteName();
		info.nickName.text = card.preName;
		info.name.text = card.name;
		info.hp.text = ((int)card.hp).ToString();
		info.sp.text = ((int)card.sp).ToString();
		info.hit.text = ((int)card.hit).ToString();
		info.atk.text = ((int)card.atk).ToString();
		info.def.text = ((int)card.def).ToString();
		info.agi.text = ((int)card.agi).ToString();
		info.leaderSkill.text = card.lsName;
		info.attackSkill.text = card.asName1;
	}
}
