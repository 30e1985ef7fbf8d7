/*
 * One card entry in a list. It shows name, HP and ATK as text, loads the icon in a coroutine and
 * reports taps through the callback given to Open.
 */
using UnityEngine;
using System;

// =============================
// カード一覧の１項目
// =============================

public class UI_CardListItem : MonoBehaviour
{
	[SerializeField] public	UILabel		m_LabelText;
	[SerializeField] UITexture		m_Texture;

	public CardModel.Param			m_Card;

	Action<UI_CardListItem>			m_OnClick;

	/// <summary>
	/// Never returns null; a null label text reads as empty.
	/// </summary>
	public string	Text { get { return m_LabelText.text ?? string.Empty; } }

	public void Open(CardModel.Param card, Action<UI_CardListItem> onClick)
	{
		m_Card		= card;
		m_OnClick	= onClick;
		// E.g. hp 120 and atk 30 give four lines: the name, "HP: 120", "ATK: 30" and "()", since
		// the last argument is empty.
		m_LabelText.text = string.Format("{0}\nHP: {1}\nATK: {2}\n({3})", card.name, card.hp, card.atk, string.Empty);

		m_Texture.gameObject.SetActive(false);

		// 画像読み込み開始 終了したらその場に設置
		StartCoroutine(Singleton<ResourceManager>.I.LoadAsync(card.GetImagePath(CardModel.Param.ImageKind.Icon), this, (AssetModel asset) => {
			// A null asset leaves the texture hidden.
			if (asset.asset == null)
			{
				return;
			}
			Texture2D tex = asset.asset as Texture2D;
			if (m_Texture != null)
			{
				m_Texture.mainTexture = tex;
				m_Texture.gameObject.SetActive(true);
			}
		}, true, false, true));
	}

	public void OnButton(GameObject buttonObj)
	{
		// Requires a prior Open with a non-null onClick; the callback receives this item.
		m_OnClick(this);
	}
}
