using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 武器リストの一項目: a weapon's icon, name and rarity stars; a tap calls m_OnClick.
/// </summary>
public class UI_WeaponEditListItem : MonoBehaviour
{
	[SerializeField] private UITexture m_TextureIcon;
	[SerializeField] private UILabel m_LabelName;
	[SerializeField] private List<UISprite> m_Stars;
	[SerializeField] private GameObject m_ObjNew;
	[SerializeField] private GameObject m_ObjEquiped;

	public Action<UI_WeaponEditListItem> m_OnClick;

	public WeaponModel.Param Weapon { get; private set; }

	public void Open(WeaponModel.Param weapon, bool isNew)
	{
		Weapon = weapon;
		m_LabelName.text = weapon.name;
		for (int i = 0; i < m_Stars.Count; i++)
		{
			m_Stars[i].gameObject.SetActive(i < weapon.rar);
			m_Stars[i].spriteName = string.Format("icn_raritystar_{0:D2}", weapon.rar);
		}
		m_ObjNew.SetActive(isNew);
		UIEventListener.Get(gameObject).onClick = (obj) => {
			if (m_OnClick != null) { m_OnClick(this); }
		};
	}

	public void SetEquiped(bool isEquiped)
	{
		m_ObjEquiped.SetActive(isEquiped);
	}

	/// <summary>The weapon's image into the icon; with no image loaded for its path the icon stays empty.</summary>
	public void LoadWeaponObject()
	{
		string path = Weapon.GetImagePath();
		Singleton<ResourceManager>.I.LoadAsyncRequest(new List<string> { path }, this, (assets) => {
			if (m_TextureIcon != null && assets.results.ContainsKey(path)) { m_TextureIcon.mainTexture = assets.results[path].asset as Texture2D; }
		});
	}
}
