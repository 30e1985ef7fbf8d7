/*
 * Fills the name window for one card with its prefix and name labels, rarity stars, and a weapon
 * icon. The icon fades in while shrinking from four times its size to normal over 0.3 s.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

public class UI_GachaCharaNameWindow : MonoBehaviour {
	
	// ★★★
	[SerializeField] UILabel preName;
	// Serializeによって、Prefabが扱うインスタンスを参照が変わってしまうので、リスト化
	[SerializeField] List<UISprite> stars = new List<UISprite>();
	[SerializeField] UILabel labelName;
	[SerializeField] UISprite weapon;
	[SerializeField] UISprite bg;

	/// <summary>
	/// Local x targets that UI_GachaCharaInformation slides this window to in its 3D and 2D views.
	/// </summary>
	[SerializeField]
	public float 	rightX;
	[SerializeField]
	public float	leftX;

	public void Setup (GachaMaster.CardAd card) {
		gameObject.SetActive(true);
		
		preName.text = card.preName;

		labelName.text=card.name;

		// The first card.rar stars are shown, all with the same sprite; e.g. rar 3 shows stars 0
		// to 2 using icn_raritystar_03.
		foreach( var kv in stars.Select( (v,i) => new { v = v, i = i } ) ){
			kv.v.gameObject.SetActive( kv.i < card.rar );
			kv.v.spriteName = string.Format("icn_raritystar_{0:D2}", card.rar);
		}
		
		// The weapon type is the sixth digit from the right of the card id; e.g. cId 1234567 gives
		// 1234567 / 100000 = 12, then 12 % 10 = 2.
		Refer.WeaponType weaponType = (Refer.WeaponType)((card.cId / 100000) % 10);
		// A type not listed here keeps whatever sprite the icon had before.
		switch (weaponType) {
		case Refer.WeaponType.Sword:
			weapon.spriteName = "elm_swd";
			break;
		case Refer.WeaponType.Glove:
			weapon.spriteName = "elm_glv";
			break;
		case Refer.WeaponType.Spear:
			weapon.spriteName = "elm_lnc";
			break;
		case Refer.WeaponType.Axe:
			weapon.spriteName = "elm_axe";
			break;
		case Refer.WeaponType.Bow:
			weapon.spriteName = "elm_bow";
			break;
		case Refer.WeaponType.Rod:
			weapon.spriteName = "elm_rod";
			break;

		case    Refer.WeaponType.DoubleSword:
			weapon.spriteName = "elm_wswd";
			break;
		case     Refer.WeaponType.RiderLance:
			weapon.spriteName = "elm_ride";
			break;
		}
		TweenColor  t2 = weapon.gameObject.GetComponent<TweenColor>();
		if (t2 != null) {Destroy(t2);}
		t2 = weapon.gameObject.AddComponent<TweenColor>();
		t2.from = new Color(1,1,1,0);
		t2.to = Color.white;
		t2.duration = 0.3f;
		
		weapon.transform.localScale = Vector3.one * 4;
		iTween.ScaleTo(weapon.gameObject,iTween.Hash("scale",Vector3.one,"time",0.3f,"easetype",iTween.EaseType.easeInQuad));
	}
	
	
	public UIPanel panel;
	
	public void	Close () {
		gameObject.SetActive(false);
	}
	
	// Use this for initialization
	void Start () {
		
	}
	
	// Update is called once per frame
	void Update () {
		
	}
}
