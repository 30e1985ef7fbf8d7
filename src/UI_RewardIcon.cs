/*
 * Shows one VIP reward as a text label, an atlas sprite, a loaded texture, a unit card, or a
 * weapon or character fragment, all placed under one placeholder. Awake hides the icon widgets and
 * creates the fragment prefabs once. Set then hides every part and turns on only the one that
 * matches the reward type. For most types Set calls the optional callback once the visual is
 * ready; for loaded textures that happens later, when the asset arrives. The depth setter passes a
 * draw depth down to every part, and Dimensions reports the drawn bounds of whichever part is
 * showing.
 */
using System;
using UnityEngine;

public class UI_RewardIcon : FeatureBase
{
	[SerializeField]
	public GameObject m_Icon;

	[SerializeField]
	public UILabel m_Text;

	[SerializeField]
	private GameObject m_PlaceHolder;

	public UI_UnitListItem m_Card;

	public UI_DebrisWeaponItem m_WeaponFragment;

	public UI_DebrisCharaItem m_CardFragment;

	private int _depth;

	private Action callBack;

	/// <summary>
	/// Reward shown by the last Set call; Dimensions reads it, so Set must run before Dimensions.
	/// </summary>
	private VipRewardTemplate entry;

	/// <summary>
	/// Each widget is placed one above the stored base depth, so a depth of 10 puts the icon, text
	/// and card at 11.
	/// </summary>
	public int depth
	{
		get
		{
			return this._depth;
		}
		set
		{
			this._depth = value;
			this.m_Icon.GetComponent<UITexture>().depth = this._depth + 1;
			this.m_Icon.GetComponent<UISprite>().depth = this._depth + 1;
			this.m_Text.GetComponent<UILabel>().depth = this._depth + 1;
			if (this.m_Card != null)
			{
				UI_Common.RecursivelyDepth(this.m_Card.gameObject, this._depth + 1);
			}
			// minDepth is captured by the traversal delegate, which lowers it to the smallest
			// sprite, label or texture depth found anywhere in a fragment's hierarchy.
			int minDepth = int.MaxValue;
			Action<GameObject> onTravel = delegate(GameObject o)
			{
				UISprite[] sprites = o.GetComponents<UISprite>();
				for (int i = 0; i < sprites.Length; i++)
				{
					UISprite sprite = sprites[i];
					int spriteDepth = sprite.depth;
					minDepth = ((minDepth >= spriteDepth) ? spriteDepth : minDepth);
				}
				UILabel[] labels = o.GetComponents<UILabel>();
				for (int j = 0; j < labels.Length; j++)
				{
					UILabel label = labels[j];
					int labelDepth = label.depth;
					minDepth = ((minDepth >= labelDepth) ? labelDepth : minDepth);
				}
				UITexture[] textures = o.GetComponents<UITexture>();
				for (int k = 0; k < textures.Length; k++)
				{
					UITexture texture = textures[k];
					int textureDepth = texture.depth;
					minDepth = ((minDepth >= textureDepth) ? textureDepth : minDepth);
				}
			};
			if (this.m_CardFragment != null)
			{
				UI_Common.TravelGameObject(this.m_CardFragment.gameObject, onTravel);
				// The value passed is _depth + 1 minus that smallest depth, so with _depth 10 and
				// a fragment whose lowest widget sits at 3, the call receives 8.
				UI_Common.RecursivelyDepth(this.m_CardFragment.gameObject, this._depth + 1 - minDepth);
			}
			// Reset so the weapon fragment's scan is not capped by the minimum already found in
			// the character fragment.
			minDepth = int.MaxValue;
			if (this.m_WeaponFragment != null)
			{
				UI_Common.TravelGameObject(this.m_WeaponFragment.gameObject, onTravel);
				UI_Common.RecursivelyDepth(this.m_WeaponFragment.gameObject, this._depth + 1 - minDepth);
			}
		}
	}

	private void Awake()
	{
		// Both icon components start disabled; SetIcon and SetIconName each enable exactly one of
		// them later, and Dimensions checks which one is enabled.
		UITexture iconTexture = this.m_Icon.GetComponent<UITexture>();
		iconTexture.enabled = false;
		UISprite iconSprite = this.m_Icon.GetComponent<UISprite>();
		iconSprite.enabled = false;
		GameObject cardObj = UnityEngine.Object.Instantiate(Resources.Load("Resources_CN/UI/Prefabs/UI_UnitListItem_Valet")) as GameObject;
		if (cardObj != null)
		{
			cardObj.SetActive(false);
			cardObj.transform.parent = this.m_PlaceHolder.transform;
			cardObj.transform.localPosition = Vector3.zero;
			this.m_Card = gameObject.GetComponent<UI_UnitListItem_Valet>();
		}
		GameObject weaponFragmentObj = UnityEngine.Object.Instantiate(Resources.Load("Resources_CN/UI/Prefabs/Debris/UI_DebrisWeaponItem")) as GameObject;
		if (weaponFragmentObj != null)
		{
			weaponFragmentObj.transform.parent = this.m_PlaceHolder.transform;
			weaponFragmentObj.transform.localPosition = Vector3.zero;
			this.m_WeaponFragment = weaponFragmentObj.GetComponent<UI_DebrisWeaponItem>();
		}
		GameObject cardFragmentObj = UnityEngine.Object.Instantiate(Resources.Load("Resources_CN/UI/Prefabs/Debris/UI_DebrisCharaItem")) as GameObject;
		if (cardFragmentObj != null)
		{
			cardFragmentObj.transform.parent = this.m_PlaceHolder.transform;
			// The character fragment sits 10 units below the placeholder origin, while the other
			// parts sit at its origin.
			cardFragmentObj.transform.localPosition = new Vector3(0f, -10f, 0f);
			this.m_CardFragment = cardFragmentObj.GetComponent<UI_DebrisCharaItem>();
		}
	}

	/// <summary>
	/// Returns the drawingDimensions of the visible part. Fragment rewards are handled first,
	/// because their bounds come from the fragment prefab and not from the icon. Otherwise the
	/// enabled texture or sprite of an active icon is used. The text label is checked only when the
	/// icon is missing or inactive. When no part applies, (-1, -1, -1, -1) is returned.
	/// </summary>
	public Vector4 Dimensions()
	{
		if (this.entry.Type == VipRewardTemplate.TypeIndex.Item)
		{
			if (this.entry.Group == ItemModel.Param.CategoryGroup.Debris_Weapon)
			{
				// For weapon fragments the bounds come from the child frame sprite, not from the
				// fragment's root object.
				Transform frame = this.m_WeaponFragment.transform.FindChild("Sprite (Frame)");
				return frame.gameObject.GetComponent<UISprite>().drawingDimensions;
			}
			if (this.entry.Group == ItemModel.Param.CategoryGroup.Debris_Character)
			{
				return this.m_CardFragment.gameObject.GetComponent<UISprite>().drawingDimensions;
			}
		}
		if (this.m_Icon != null && this.m_Icon.activeSelf)
		{
			UITexture iconTexture = this.m_Icon.GetComponent<UITexture>();
			if (iconTexture != null && iconTexture.enabled)
			{
				return iconTexture.drawingDimensions;
			}
			UISprite iconSprite = this.m_Icon.GetComponent<UISprite>();
			if (iconSprite != null && iconSprite.enabled)
			{
				return iconSprite.drawingDimensions;
			}
		}
		else if (this.m_Text != null && this.m_Text.enabled)
		{
			return this.m_Text.drawingDimensions;
		}
		return new Vector4(-1f, -1f, -1f, -1f);
	}

	private void callCallBack()
	{
		if (this.callBack != null)
		{
			this.callBack();
		}
	}

	/// <summary>
	/// Loads the image asynchronously and switches the icon to texture mode when it arrives. The
	/// callback fires only when a non-null asset comes back, so a failed load never calls it.
	/// </summary>
	private void SetIcon(string path)
	{
		Singleton<ResourceManager>.I.LoadAsyncRequest(path, this, delegate(AssetModel asset)
		{
			if (asset != null && asset.asset != null)
			{
				this.m_Icon.SetActive(true);
				UITexture iconTexture = this.m_Icon.GetComponent<UITexture>();
				iconTexture.enabled = true;
				UISprite iconSprite = this.m_Icon.GetComponent<UISprite>();
				iconSprite.enabled = false;
				Texture2D texture2D = asset.asset as Texture2D;
				// The texture widget is resized to the image's own pixel size before the texture
				// is assigned.
				iconTexture.width = texture2D.width;
				iconTexture.height = texture2D.height;
				iconTexture.mainTexture = texture2D;
				this.callCallBack();
			}
		}, true, false, false);
	}

	/// <summary>
	/// Switches the icon to sprite mode synchronously. It first sizes the sprite to its atlas
	/// entry, then overrides that size for five known sprite names, for example "item_soul_mid"
	/// becomes 106 by 104. Any other name keeps the atlas size.
	/// </summary>
	private void SetIconName(string name)
	{
		UISprite iconSprite = this.m_Icon.GetComponent<UISprite>();
		UISpriteData sprite = iconSprite.atlas.GetSprite(name);
		this.m_Icon.GetComponent<UISprite>().spriteName = name;
		this.m_Icon.SetActive(true);
		iconSprite.enabled = true;
		this.m_Icon.GetComponent<UITexture>().enabled = false;
		iconSprite.width = sprite.width;
		iconSprite.height = sprite.height;
		if (name == "item_gold_mid")
		{
			this.m_Icon.GetComponent<UISprite>().width = 91;
			this.m_Icon.GetComponent<UISprite>().height = 94;
		}
		else if (name == "item_soul_mid")
		{
			this.m_Icon.GetComponent<UISprite>().width = 106;
			this.m_Icon.GetComponent<UISprite>().height = 104;
		}
		else if (name == "item_gem_mid")
		{
			this.m_Icon.GetComponent<UISprite>().width = 106;
			this.m_Icon.GetComponent<UISprite>().height = 104;
		}
		else if (name == "GP_icon")
		{
			this.m_Icon.GetComponent<UISprite>().width = 90;
			this.m_Icon.GetComponent<UISprite>().height = 106;
		}
		else if (name == "CP_icon")
		{
			this.m_Icon.GetComponent<UISprite>().width = 106;
			this.m_Icon.GetComponent<UISprite>().height = 106;
		}
		this.callCallBack();
	}

	/// <summary>
	/// Stores the reward and callback, then hides every part so that earlier content cannot stay
	/// visible.
	/// </summary>
	public void Set(VipRewardTemplate _entry, Action _callBack = null)
	{
		this.entry = _entry;
		this.callBack = _callBack;
		this.m_Text.gameObject.SetActive(false);
		this.m_Icon.SetActive(false);
		this.m_Card.gameObject.SetActive(false);
		this.m_WeaponFragment.gameObject.SetActive(false);
		this.m_CardFragment.gameObject.SetActive(false);
		if (this.entry.Type == VipRewardTemplate.TypeIndex.Exp)
		{
			this.m_Text.gameObject.SetActive(true);
			this.m_Text.text = string.Format(Singleton<MessageManager>.I.GetMessage(Message.Common_msg.TASK_REWARD_EXP), new object[0]);
			this.callCallBack();
			return;
		}
		// These two types display nothing but still call the callback, so callers waiting on it
		// are not left hanging.
		if (this.entry.Type == VipRewardTemplate.TypeIndex.Eather || this.entry.Type == VipRewardTemplate.TypeIndex.Mate)
		{
			this.callCallBack();
			return;
		}
		string path = null;
		UITexture iconTexture = this.m_Icon.GetComponent<UITexture>();
		UISprite iconSprite = this.m_Icon.GetComponent<UISprite>();
		switch (this.entry.Type)
		{
		case VipRewardTemplate.TypeIndex.Card:
		{
			// The card is opened from a minimal parameter object that carries only the card id.
			CardModel.Param card = new CardModel.Param();
			card.cId = this.entry.cId;
			this.m_Card.Open(card, UI_UnitListItem.ParamShowType.None, false);
			this.m_Card.gameObject.SetActive(true);
			this.callCallBack();
			return;
		}
		case VipRewardTemplate.TypeIndex.Gold:
			this.SetIconName("item_gold_mid");
			return;
		case VipRewardTemplate.TypeIndex.Soul:
			this.SetIconName("item_soul_mid");
			return;
		case VipRewardTemplate.TypeIndex.Weapon:
			path = WeaponModel.GetImagePath(this.entry.wId);
			// When a callback exists, it is wrapped so that the texture width is multiplied by 1.5
			// after the load finishes and before the caller's callback runs; with width 100 the
			// icon ends up 150 wide.
			if (this.callBack != null)
			{
				Action oldCallBack = this.callBack;
				this.callBack = delegate
				{
					UITexture texture = this.m_Icon.GetComponent<UITexture>();
					texture.width = (int)(texture.width * 1.5f);
					oldCallBack();
				};
			}
			this.SetIcon(path);
			if (this.callBack == null)
			{
				iconTexture.width = (int)(iconTexture.width * 1.5f);
				return;
			}
			return;
		case VipRewardTemplate.TypeIndex.Crystal:
			this.SetIconName("item_gem_mid");
			return;
		case VipRewardTemplate.TypeIndex.Point:
			this.SetIconName("CP_icon");
			return;
		case VipRewardTemplate.TypeIndex.ArenaPoint:
			this.SetIconName("GP_icon");
			return;
		case VipRewardTemplate.TypeIndex.Item:
		{
			if (this.entry.Group == ItemModel.Param.CategoryGroup.Debris_Weapon)
			{
				// A lookup parameter is built from the item id with fixed num and obtainAt values,
				// and the cached debris data resolves it into the fragment model.
				ItemModel.Param weaponDebrisItem = new ItemModel.Param();
				weaponDebrisItem.iId = this.entry.iId;
				weaponDebrisItem.num = -1;
				weaponDebrisItem.obtainAt = 0;
				DebrisWeaponModel weaponDebris = GAME_GLOBAL.I.CachedDebrisData.GetWeaponDebris(weaponDebrisItem);
				this.m_WeaponFragment.Open(weaponDebris, delegate(UI_DebrisWeaponItem ret)
				{
				});
				this.m_WeaponFragment.gameObject.SetActive(true);
				UI_Common.RecursivelyDepth(this.m_WeaponFragment.gameObject, this.depth + 1);
				// Fragment icons are display-only here: touch is turned off and the state is reset
				// to NONE.
				this.m_WeaponFragment.TouchEnable(false);
				this.m_WeaponFragment.SetDebrisState(UI_DebrisWeaponItem.State.NONE);
				this.callCallBack();
				return;
			}
			if (this.entry.Group == ItemModel.Param.CategoryGroup.Debris_Character)
			{
				ItemModel.Param charaDebrisItem = new ItemModel.Param();
				charaDebrisItem.iId = this.entry.iId;
				charaDebrisItem.num = -1;
				charaDebrisItem.obtainAt = 0;
				DebrisCardModel charaDebris = GAME_GLOBAL.I.CachedDebrisData.GetCharaDebris(charaDebrisItem);
				this.m_CardFragment.Open(charaDebris, delegate(UI_DebrisCharaItem ret)
				{
				});
				this.m_CardFragment.gameObject.SetActive(true);
				this.m_CardFragment.TouchEnable(false);
				this.m_CardFragment.SetDebrisState(UI_DebrisCharaItem.State.NONE);
				UI_Common.RecursivelyDepth(this.m_CardFragment.gameObject, this.depth + 1);
				this.callCallBack();
				return;
			}
			// Other items fall back to a loaded texture, so for them the callback is delayed until
			// SetIcon's load completes.
			path = ItemModel.GetImagePath(this.entry.iId);
			this.SetIcon(path);
			return;
		}
		case VipRewardTemplate.TypeIndex.Building:
			path = BuildingModel.BuildingInfo.GetImagePath(this.entry.buildingModelId);
			this.SetIcon(path);
			return;
		// Unhandled types leave everything hidden and never call the callback.
		default:
			return;
		}
	}
}
