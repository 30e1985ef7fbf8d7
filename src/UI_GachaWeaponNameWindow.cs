/*
 * Shows a featured weapon's name, rarity stars and weapon type icon, with short intro animations.
 * Setup sets the content, then scales the name up from a flat height and shrinks the icon from
 * five times its size, both over half a second. Close flattens the name again and leaves the icon
 * as it is.
 */
using System.Linq;
using System.Collections.Generic;
using UnityEngine;

//------------------------------------------------------------------------------.
/// <summary>
/// ガチャ.武器の名前表示
/// </summary>
public class UI_GachaWeaponNameWindow : MonoBehaviour
{
	[SerializeField]
	private UILabel labelName;
	[SerializeField]
	private List<UISprite>	stars = new List<UISprite>();

	[SerializeField]
	private UISprite	weapon;

	//------------------------------------------------------------------------------.
	/// <summary>
	/// セットアップ
	/// </summary>
	public void Setup(GachaWeaponInfoModel.Param.Info.WeaponAd weapon)
	{
		labelName.text = weapon.name;
		// Only the first rar stars are shown, and every star uses the sprite for that rarity. For
		// example, rar 3 with five stars shows stars 0 to 2, all named "icn_raritystar_03".
		foreach (var s in stars.Select((v, i) => new { v, i }))
		{
			s.v.gameObject.SetActive(s.i < weapon.rar);
			s.v.spriteName = string.Format("icn_raritystar_{0:D2}", weapon.rar);
		}
		{
			// The weapon type is the fifth digit from the right of wId, the same rule
			// UI_GachaWeaponCrystal uses to place the model.
			var wt = (Refer.WeaponType)((weapon.wId / 10000) % 10);
			this.weapon.spriteName = WeaponModel.Param.GetSpriteElmName(wt);
			// The name starts with zero y scale and grows to full size.
			labelName.transform.localScale = new Vector3(1.0f,0.0f,1.0f);
			iTween.ScaleTo(labelName.gameObject, iTween.Hash("scale",Vector3.one,"time",0.5f));

			this.weapon.transform.localScale = Vector3.one*5.0f;
			iTween.ScaleTo(this.weapon.gameObject, iTween.Hash("scale",Vector3.one,"time",0.5f));
		}
	}

	//------------------------------------------------------------------------------.
	/// <summary>
	/// 初期化
	/// </summary>
	void Start()
	{
	}

	//------------------------------------------------------------------------------.
	/// <summary>
	/// 更新
	/// </summary>
	void Update()
	{
	}

	//------------------------------------------------------------------------------.
	/// <summary>
	/// 閉じる
	/// </summary>
	public void Close()
	{
		// Only the name is animated closed; the stars and icon keep their state.
		iTween.ScaleTo(labelName.gameObject, iTween.Hash("scale",new Vector3(1.0f,0.0f,1.0f),"time",0.5f));
	}
}
