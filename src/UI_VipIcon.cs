/*
 * Draws one VIP reward as an icon: a background, a sprite or loaded texture for the reward, an
 * element sprite, rarity stars and optional count labels. Open stores the reward and the click
 * callback, then calls SetPresent. SetPresent hides every visual and enables only those for
 * info.Type, either setting a built-in sprite or loading a texture through ResourceManager and
 * showing it when it arrives. Each requested path is recorded in m_AssetsPaths and released in
 * OnDestroy. Item rewards in a character or weapon fragment group are retyped and redrawn through
 * the fragment branches.
 */
using UnityEngine;
using System.Collections.Generic;

public class UI_VipIcon : FeatureBase
{
	public new const string UI_PATH = "UI_VipIcon";

	[SerializeField] UISprite m_ButtonBg = null;
	[SerializeField] UILabel m_LabelNum = null;
	[SerializeField] UILabel m_IconNum = null;
	[SerializeField] UISprite m_SpriteIcon = null;
	[SerializeField] UISprite m_SpriteIconSmall = null;
	[SerializeField] UITexture m_TextureCharaIcon = null;
	[SerializeField] UISprite m_SpriteElmIcon = null;
	[SerializeField] UITexture m_TextureWeaponIcon = null;
	[SerializeField] UITexture m_TextureDebrisIcon = null;

	/// <summary>
	/// Awake and SetPresent read these flags to show the count labels; the card branch sets both to
	/// false for the rest of this instance's life.
	/// </summary>
	[SerializeField] public bool m_UseIconNum = false;
	[SerializeField] public bool m_UseLabelNum = false;

// Resident
	[SerializeField] private CardStarsLabel m_Stars;
	[SerializeField] private UITexture m_SpriteCharaBg;
	[SerializeField] private Material m_FrameMaterial;
	[SerializeField] private UISprite m_DebrisIcon;

	/// <summary>
	/// Saved by Open and handed back to m_OnButton when the icon is clicked.
	/// </summary>
	private VipRewardTemplate m_VipInfo = null;
	private System.Action<VipRewardTemplate> m_OnButton = null;

	private UI_VipIconDetail m_UIVipIconDetail = null;

	/// <summary>
	/// One star sprite; each setter stores its value and pushes it onto the sprite when one is
	/// assigned.
	/// </summary>
	[System.Serializable]
	public class CardStarSprite
	{
		[SerializeField] public UISprite m_Sprite = null;

		private int rarity = 0;
		/// <summary>
		/// The sprite name uses a two-digit rarity, e.g. 3 gives icn_raritystar_03.
		/// </summary>
		public int Rarity { get { return rarity; } set { rarity = value; if(m_Sprite != null) m_Sprite.spriteName = string.Format("icn_raritystar_{0:00}", rarity); } }

		private bool enable = false;
		public bool Enable { get { return enable; } set { enable = value; if(m_Sprite != null) m_Sprite.gameObject.SetActive(enable); } }

		private Vector3 pos = new Vector3();
		public Vector3 Position { get { return pos; } set { pos = value; if(m_Sprite != null) m_Sprite.gameObject.transform.localPosition = pos; } }

		private Vector3 scale = new Vector3();
		public Vector3 Scale { get { return scale; } set { scale = value; if(m_Sprite != null) m_Sprite.gameObject.transform.localScale = scale; } }
	}

	[System.Serializable]
	public class CardStarsLabel
	{
		[SerializeField] public List<CardStarSprite> digitList = null;

		private int rarity = 0;
		public int Rarity
		{
			get { return rarity; }
			// Shows the first rarity entries and hides the rest, and every shown entry gets the
			// sprite for the whole rarity. With five entries and rarity 3, entries 0 to 2 show
			// star 03 and entries 3 and 4 are hidden; rarity 0 hides all.
			set
			{
				rarity = value;
				if(digitList != null)
				{
					for(int i=0; i<digitList.Count; ++i)
					{
						if(i >= rarity)
						{
							digitList[i].Enable = false;
						}
						else
						{
							digitList[i].Enable = true;
							digitList[i].Rarity = rarity;
						}
					}
				}
			}
		}

		private Vector3 pos = new Vector3();
		/// <summary>
		/// Only the first entry is moved or scaled.
		/// </summary>
		public Vector3 Position { get { return pos; } set { pos = value; digitList[0].Position = pos; } }

		private Vector3 scale = new Vector3();
		public Vector3 Scale { get { return scale; } set { scale = value; digitList[0].Scale = scale; } }
	}


/// <summary>
/// Reapplied to the stars on every SetPresent call.
/// </summary>
private Vector3 RARITY_START_POS = new Vector3(-15.0f, -55.0f, 0);


// Common
	public void Awake()
	{
		// The count labels start out following the inspector flags.
		m_IconNum.gameObject.SetActive(m_UseIconNum);
		m_LabelNum.gameObject.SetActive(m_UseLabelNum);
	}

	public void OnDestroy()
	{
		CleanAsset();
	}

	/// <summary>
	/// Unloads each recorded path, with this icon as owner, only while ResourceManager still
	/// exists; the list is cleared either way, so nothing is unloaded twice.
	/// </summary>
	void CleanAsset()
	{
		if(m_AssetsPaths.Count > 0)
		{
			if(Singleton<ResourceManager>.IsValid())
			{
				foreach(var path in m_AssetsPaths)
				{
					Singleton<ResourceManager>.I.Unload(path, this);
				}
			}
		}

		m_AssetsPaths.Clear();
	}

	public void SetIconNumPos(Vector3 pos)
	{
		m_IconNum.gameObject.transform.localPosition = pos;
	}

	public void SetBg(string name)
	{
		m_ButtonBg.spriteName = name;
	}

	public void SetCharaFrameScale(float scale)
	{
		m_SpriteCharaBg.transform.localScale = Vector3.one * scale;
	}

	/// <summary>
	/// When enableButton is false, the button, scale, sound and message components are switched
	/// off, so clicks do nothing; true leaves them as they are.
	/// </summary>
	public void Open(VipRewardTemplate info, bool enableButton, System.Action<VipRewardTemplate> onButton, float scale = 1f)
	{
		m_VipInfo = info;
		m_OnButton = onButton;

		SetPresent(info, scale);

		if(!enableButton)
		{
			GetComponent<UIButton>().enabled = false;
			GetComponent<UIButtonScale>().enabled = false;
			GetComponent<UIPlaySound>().enabled = false;
			GetComponent<UIButtonMessage>().enabled = false;
		}
	}

	/// <summary>
	/// Hides every descendant but keeps this object active; GetComponentsInChildren also returns
	/// the root transform, hence the skip.
	/// </summary>
	public void OpenEmpty()
	{
		var childrens = this.transform.GetComponentsInChildren<Transform>(true);
		foreach(var children in childrens)
		{
			if(children == this.transform) continue;
			children.gameObject.SetActive(false);
		}
	}

	public void OnButton(GameObject buttonObj)
	{
		if(m_OnButton != null)
		{
			m_OnButton(m_VipInfo);
		}
	}



	/// <summary>
	/// Paths from every SetPresent call build up here until CleanAsset releases them.
	/// </summary>
	private List<string> m_AssetsPaths = new List<string>();
	public void SetPresent(VipRewardTemplate info, float scale)
	{
		// Every visual is reset so a previous reward cannot show through; a null info leaves the
		// icon blank and returns before the count labels are touched.
		m_SpriteIcon.gameObject.SetActive(false);
		m_SpriteIconSmall.gameObject.SetActive(false);
		m_TextureCharaIcon.gameObject.SetActive(false);
		m_TextureWeaponIcon.gameObject.SetActive(false);
		m_TextureDebrisIcon.gameObject.SetActive(false);

		m_SpriteCharaBg.material = null;
		m_SpriteCharaBg.gameObject.SetActive(false);
		m_DebrisIcon.gameObject.SetActive(false);
		m_SpriteElmIcon.gameObject.SetActive(false);
		m_Stars.Rarity = 0;
		m_Stars.Position = RARITY_START_POS;

		if(info == null)
		{
			return;
		}

		// The scale reaches the sprites and the character and weapon textures; the debris texture
		// keeps its own fixed size.
		m_SpriteIcon.transform.localScale = Vector3.one * scale;
		m_SpriteIconSmall.transform.localScale = Vector3.one * scale;
		m_TextureCharaIcon.transform.localScale = Vector3.one * scale;
		m_TextureWeaponIcon.transform.localScale = Vector3.one * scale;

		switch(info.Type)
		{
		case VipRewardTemplate.TypeIndex.Card:
			m_SpriteElmIcon.gameObject.SetActive(true);
			m_SpriteElmIcon.spriteName = CardModel.Param.GetWeaponIconSpriteName(info.cId);

			m_Stars.Rarity = info.Rarity;
			m_Stars.Position = RARITY_START_POS;
			m_UseIconNum = m_UseLabelNum = false;


			// The character image and the frame mask go in one request, and the results are looked
			// up by the same path strings.
			var loadPaths = new List<string>();
			string chara = CardModel.Param.GetImagePath(CardModel.Param.ImageKind.Icon, info.cId);
			string frame = CardModel.Param.GetIconMaskPath(info.cId);
			loadPaths.Add(chara);
			loadPaths.Add(frame);
			m_TextureCharaIcon.gameObject.SetActive(false);
			m_SpriteCharaBg.gameObject.SetActive(false);
			m_AssetsPaths.AddRange(loadPaths);

			Singleton<ResourceManager>.I.LoadAsyncRequest(loadPaths, this, (assets) => {
				// A destroyed Unity object compares equal to null, so the update is skipped if the
				// icon is gone before loading ends.
				if(m_TextureCharaIcon != null && assets != null)
				{
					Texture2D tex1 = assets.results[chara].asset as Texture2D;
					Texture2D tex2 = assets.results[frame].asset as Texture2D;
					if(tex1 != null)
					{
						m_TextureCharaIcon.gameObject.SetActive(true);
						m_TextureCharaIcon.mainTexture = tex1;
					}
					if(tex2 != null && m_FrameMaterial != null)
					{
						// The frame material is copied so that setting _MaskTex does not change
						// the shared m_FrameMaterial.
						m_SpriteCharaBg.material = Instantiate(m_FrameMaterial) as Material;
						m_SpriteCharaBg.material.SetTexture("_MaskTex", tex2);
						m_SpriteCharaBg.gameObject.SetActive(true);
					}
				}
			});
			break;
		case VipRewardTemplate.TypeIndex.CardFragment:
			// The fragment is resolved to a card id and rarity through the cached debris data,
			// using the id from entityValue and the count.
			var debrisData = GAME_GLOBAL.I.CachedDebrisData.GetCharaDebrisSimple(info.TryValueToId(info.entityValue), info.Num);
			m_SpriteElmIcon.gameObject.SetActive(true);
			m_SpriteElmIcon.spriteName = CardModel.Param.GetWeaponIconSpriteName(debrisData.cardId);

			m_Stars.Rarity = debrisData.rarity;

			m_DebrisIcon.gameObject.SetActive(true);
			string debris = CardModel.Param.GetImagePath(CardModel.Param.ImageKind.Icon, debrisData.cardId);
			m_TextureDebrisIcon.gameObject.SetActive(false);
			m_AssetsPaths.Add(debris);
			Singleton<ResourceManager>.I.LoadAsyncRequest(debris, this, (asset) => {
				if(m_TextureDebrisIcon != null && asset != null && asset.asset != null)
				{
					m_TextureDebrisIcon.gameObject.SetActive(true);
					m_TextureDebrisIcon.mainTexture = asset.asset as Texture2D;
					const float RATE = 0.75f;
					// Draws a part of the texture 0.75 wide and 0.75 high, starting at (0.1,
					// 0.15), at 110 by 110.
					m_TextureDebrisIcon.uvRect = new Rect(0.1f, 0.15f, RATE, RATE);
					m_TextureDebrisIcon.width = 110;
					m_TextureDebrisIcon.height = 110;
				}
			});
			break;
		case VipRewardTemplate.TypeIndex.Item:
			switch(info.Group)
			{
			case ItemModel.Param.CategoryGroup.Debris_Character:
				// The caller's template stays retyped afterwards. The recursive call resets and
				// draws everything, count labels included, so this call returns at once.
				info.Type = VipRewardTemplate.TypeIndex.CardFragment;
				SetPresent(info, scale);
				return;
			case ItemModel.Param.CategoryGroup.Debris_Weapon:
				info.Type = VipRewardTemplate.TypeIndex.WeaponFragment;
				SetPresent(info, scale); // DEBRIS
				return;
			default:
				string item = ItemModel.GetImagePath(info.iId);
				m_TextureCharaIcon.gameObject.SetActive(false);
				m_AssetsPaths.Add(item);
				Singleton<ResourceManager>.I.LoadAsyncRequest(item, this, (asset) => {
					if(m_TextureCharaIcon != null && asset != null && asset.asset != null)
					{
						m_TextureCharaIcon.gameObject.SetActive(true);
						m_TextureCharaIcon.mainTexture = asset.asset as Texture2D;
					}
				});
				break;
			}
			break;
		case VipRewardTemplate.TypeIndex.Weapon:
			m_SpriteElmIcon.gameObject.SetActive(true);
			// The weapon type is the ten-thousands digit of wId: 1230045 / 10000 = 123, and 123 %
			// 10 = 3.
			m_SpriteElmIcon.spriteName = WeaponModel.Param.GetSpriteElmName((Refer.WeaponType)((info.wId/10000)%10));

			m_Stars.Rarity = info.Rarity;

			string weapon = WeaponModel.GetImagePath(info.wId);
			m_TextureWeaponIcon.gameObject.SetActive(false);
			m_AssetsPaths.Add(weapon);
			Singleton<ResourceManager>.I.LoadAsyncRequest(weapon, this, (asset) => {
				if(m_TextureWeaponIcon != null && asset != null && asset.asset != null)
				{
					m_TextureWeaponIcon.gameObject.SetActive(true);
					m_TextureWeaponIcon.mainTexture = asset.asset as Texture2D;
				}
			});
			break;
		case VipRewardTemplate.TypeIndex.WeaponFragment:
			var weaponDebrisData = GAME_GLOBAL.I.CachedDebrisData.GetWeaponDebrisSimple(info.TryValueToId(info.entityValue), info.Num);

			// Weapon fragments show the debris marker and the weapon texture but no element
			// sprite.
			m_DebrisIcon.gameObject.SetActive(true);
			m_Stars.Rarity = weaponDebrisData.rarity;

			string Wdebris = WeaponModel.GetImagePath(weaponDebrisData.weaponId);
			m_TextureWeaponIcon.gameObject.SetActive(false);
			m_AssetsPaths.Add(Wdebris);
			Singleton<ResourceManager>.I.LoadAsyncRequest(Wdebris, this, (asset) => {
				if(m_TextureWeaponIcon != null && asset != null && asset.asset != null)
				{
					m_TextureWeaponIcon.gameObject.SetActive(true);
					m_TextureWeaponIcon.mainTexture = asset.asset as Texture2D;
				}
			});
			break;
		case VipRewardTemplate.TypeIndex.Building:
			string building = BuildingModel.BuildingInfo.GetImagePath(info.buildingModelId);
			m_TextureCharaIcon.gameObject.SetActive(false);
			m_AssetsPaths.Add(building);
			Singleton<ResourceManager>.I.LoadAsyncRequest(building, this, (asset) => {
				if(m_TextureCharaIcon != null && asset != null && asset.asset != null)
				{
					m_TextureCharaIcon.gameObject.SetActive(true);
					m_TextureCharaIcon.mainTexture = asset.asset as Texture2D;
				}
			});
			break;
		case VipRewardTemplate.TypeIndex.Package:
			string bg = info.pImagePath;
			m_TextureCharaIcon.gameObject.SetActive(false);
			m_AssetsPaths.Add(bg);
			Singleton<ResourceManager>.I.LoadAsyncRequest(bg, this, (asset) => {
				if(m_TextureCharaIcon != null && asset != null && asset.asset != null)
				{
					m_TextureCharaIcon.gameObject.SetActive(true);
					m_TextureCharaIcon.mainTexture = asset.asset as Texture2D;
				}
			});
			break;
		case VipRewardTemplate.TypeIndex.Crystal:
			// Crystal, soul and gold use built-in sprites and load nothing.
			m_SpriteIcon.gameObject.SetActive(true);
			m_SpriteIcon.spriteName = "item_gem_mid";
			break;
		case VipRewardTemplate.TypeIndex.Soul:
			m_SpriteIcon.gameObject.SetActive(true);
			m_SpriteIcon.spriteName = "item_soul_mid";
			break;
		case VipRewardTemplate.TypeIndex.Gold:
			m_SpriteIcon.gameObject.SetActive(true);
			m_SpriteIcon.spriteName = "item_gold_mid";
			break;
		case VipRewardTemplate.TypeIndex.Point:
		// Both point kinds load their image from pImagePath.
		case VipRewardTemplate.TypeIndex.ArenaPoint:
			string pathP = info.pImagePath;

			m_TextureCharaIcon.gameObject.SetActive(false);
			m_AssetsPaths.Add(pathP);
			Singleton<ResourceManager>.I.LoadAsyncRequest(pathP, this, (asset) => {
				if(m_TextureCharaIcon != null && asset != null && asset.asset != null)
				{
					m_TextureCharaIcon.gameObject.SetActive(true);
					m_TextureCharaIcon.mainTexture = asset.asset as Texture2D;
				}
			});
			break;
		}
		
		// Both labels read "x" followed by the count, e.g. Num 5 gives "x5".
		m_IconNum.gameObject.SetActive(m_UseIconNum);
		m_IconNum.text = "x" + info.Num;

		m_LabelNum.gameObject.SetActive(m_UseLabelNum);
		m_LabelNum.text = "x" + info.Num;
	}
}
