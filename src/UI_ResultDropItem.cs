/*
 * Shows one dropped item slot on the result screen. Awake hides the icon, count label and
 * time-attack background. Open shows the item's texture, prepares the "x" count label at zero
 * alpha with a colour pair chosen by the boost flag, and scales the icon down from 1.2 times; the
 * count becomes visible when that animation completes. SetTimeAttackGrade, independently, swaps
 * the normal background for a grade-specific one, and DropItemInfo carries the data that Open
 * reads.
 */
using System;
using UnityEngine;

/// <summary>
/// *<br>
/// -概要- <br>
/// リザルトでのドロップアイテム <br>
/// *
/// </summary>
public class UI_ResultDropItem : MonoBehaviour
{
	/// <summary>
	/// This pair (reddish text with a white outline) is used only for boosted items of type Item.
	/// </summary>
	private Color BoostLabelColor = new Color(1.0f, 0.27f, 0.43f, 1.0f);
	private Color BoostLabelEffectColor = new Color(255.0f / 255.0f, 255.0f / 255.0f, 255.0f / 255.0f, 255.0f / 255.0f);

	private Color NormalLabelColor = new Color(255.0f / 255.0f, 255.0f / 255.0f, 255.0f / 255.0f, 255.0f / 255.0f);
	/// <summary>
	/// The normal pair is white text with a dark brown outline.
	/// </summary>
	private Color NormalLabelEffectColor = new Color(88.0f / 255.0f, 65.0f / 255.0f, 30.0f / 255.0f, 255.0f / 255.0f);

	[SerializeField]
	private UISprite m_SpriteBG = null;

	/// <summary>
	/// アイテムテクスチャ
	/// </summary>
	[SerializeField]
	public UITexture m_Texture;

	/// <summary>
	/// アイテム個数
	/// </summary>
	[SerializeField]
	private UILabel m_LabelNum;

	/// <summary>
	/// タイムアタックランク関連
	/// </summary>
	[SerializeField]
	private UISprite m_SpriteTimeAttackBG;

	private DropItemInfo m_DropItemInfo;

	void Awake()
	{
		// All three widgets start hidden, so an unopened slot shows only its background.
		m_Texture.gameObject.SetActive(false);
		m_LabelNum.gameObject.SetActive(false);
		m_SpriteTimeAttackBG.gameObject.SetActive(false);
	}

	/// <summary>
	/// 開く
	/// </summary>
	public virtual void Open(DropItemInfo dropItemInfo)
	{
		m_DropItemInfo = dropItemInfo;

		float TIME = 0.1f;

		m_Texture.gameObject.SetActive(true);
		// The texture must already be loaded by the caller; this class never reads texturePath.
		m_Texture.mainTexture = m_DropItemInfo.texture;
		m_Texture.color = Color.white;
		if (m_DropItemInfo.type == DropItemInfo.Type.Weapon)
		{
			// Weapon icons use a 24:16 ratio. A width of 120 gives a height of 120 * 16 / 24 = 80,
			// computed with integer math.
			m_Texture.height = m_Texture.width * 16 / 24;
		}
		m_LabelNum.gameObject.SetActive(true);
		m_LabelNum.text = "x" + m_DropItemInfo.num;
		// The count stays invisible until doneAction runs at the end of the scale animation.
		m_LabelNum.alpha = 0.0f;

		// 特別カラーの場合は、専用のアウトラインに変更する
		if (m_DropItemInfo.type == DropItemInfo.Type.Item && m_DropItemInfo.isBoosted)
		{
			// 赤色アウトラインに変更する
			m_LabelNum.color = BoostLabelColor;
			// Both branches use an Outline effect; only the text and outline colours differ.
			m_LabelNum.effectStyle = UILabel.Effect.Outline;
			m_LabelNum.effectColor = BoostLabelEffectColor;
		}
		else
		{
			// 白色アウトラインに変更する
			m_LabelNum.color = NormalLabelColor;
			m_LabelNum.effectStyle = UILabel.Effect.Outline;
			m_LabelNum.effectColor = NormalLabelEffectColor;
		}

		// アニメーション終了時は、個数表示する
		System.Action doneAction = () =>
		{
			// This runs as iTween's oncomplete after the 0.1 s ScaleFrom, which shrinks the icon
			// from 1.2 times its scale back to normal.
			m_LabelNum.alpha = 1.0f;
		};

		// アニメーション
		iTween.ScaleFrom(m_Texture.gameObject, iTween.Hash(
			"scale", Vector3.one * 1.2f,
			"time", TIME,
			"islocal", true,
			"oncomplete", doneAction
		));
	}

	/// <summary>
	/// タイムアタックランクによる背景の描画
	/// </summary>
	/// <param name="grade">描画するランク.</param>
	public void SetTimeAttackGrade(int grade)
	{
		// Grades 0 through 9 each select their own sprite and hide the default background. Any
		// other value, such as -1, restores the default background and hides the graded one.
		switch (grade)
		{
			case 0:
				m_SpriteBG.gameObject.SetActive(false);
				m_SpriteTimeAttackBG.gameObject.SetActive(true);
				m_SpriteTimeAttackBG.spriteName = "bg_item_g";
				break;

			case 1:
				m_SpriteBG.gameObject.SetActive(false);
				m_SpriteTimeAttackBG.gameObject.SetActive(true);
				m_SpriteTimeAttackBG.spriteName = "bg_item_f";
				break;

			case 2:
				m_SpriteBG.gameObject.SetActive(false);
				m_SpriteTimeAttackBG.gameObject.SetActive(true);
				m_SpriteTimeAttackBG.spriteName = "bg_item_e";
				break;

			case 3:
				m_SpriteBG.gameObject.SetActive(false);
				m_SpriteTimeAttackBG.gameObject.SetActive(true);
				m_SpriteTimeAttackBG.spriteName = "bg_item_d";
				break;

			case 4:
				m_SpriteBG.gameObject.SetActive(false);
				m_SpriteTimeAttackBG.gameObject.SetActive(true);
				m_SpriteTimeAttackBG.spriteName = "bg_item_c";
				break;

			case 5:
				m_SpriteBG.gameObject.SetActive(false);
				m_SpriteTimeAttackBG.gameObject.SetActive(true);
				m_SpriteTimeAttackBG.spriteName = "bg_item_b";
				break;

			case 6:
				m_SpriteBG.gameObject.SetActive(false);
				m_SpriteTimeAttackBG.gameObject.SetActive(true);
				m_SpriteTimeAttackBG.spriteName = "bg_item_a";
				break;

			case 7:
				m_SpriteBG.gameObject.SetActive(false);
				m_SpriteTimeAttackBG.gameObject.SetActive(true);
				m_SpriteTimeAttackBG.spriteName = "bg_item_s";
				break;

			case 8:
				m_SpriteBG.gameObject.SetActive(false);
				m_SpriteTimeAttackBG.gameObject.SetActive(true);
				m_SpriteTimeAttackBG.spriteName = "bg_item_ss";
				break;

			case 9:
				m_SpriteBG.gameObject.SetActive(false);
				m_SpriteTimeAttackBG.gameObject.SetActive(true);
				m_SpriteTimeAttackBG.spriteName = "bg_item_sss";
				break;

			default:
				m_SpriteBG.gameObject.SetActive(true);
				m_SpriteTimeAttackBG.gameObject.SetActive(false);
				break;
		}
	}

	/// <summary>
	/// The caller fills these fields before passing the object to Open.
	/// </summary>
	public class DropItemInfo
	{
		public enum Type
		{
			/// <summary>
			/// The values are explicit and not contiguous; Open tests only Weapon and Item.
			/// </summary>
			Card = 1,
			Weapon = 6,
			Building = 7,
			Item = 8,
			Accessory = 10,	//!< アクセサリ
			Item_Debris_Chara = 109,
			Item_Debris_Weapon = 110,
		}

		public Type type;

		public int num;

		public string texturePath;
		public Texture2D texture;

		/// <summary>
		/// ブーストされていているか（混沌の扉/将軍の試練）
		/// </summary>
		public bool isBoosted = false;

		public int iId;
	}
}
