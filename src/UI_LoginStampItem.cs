/*
 * Renders one cell of the login-stamp grid and plays its stamp animation. The parent panel creates
 * each cell through OpenLoginStamp, which appends it and calls Open. Open sets the image,
 * quantity, rarity stars, day, current or checked look, VIP bonus label and fragment badge from
 * the stamp info. IsNowStamp identifies the cell for the next check-in. StampEffect animates the
 * check mark, and the iTween completion callback updates the background and reports back. A tap
 * forwards the stamp info through OnPushItem.
 */
using UnityEngine;
using System.Collections.Generic;

public class UI_LoginStampItem : FeatureBase
{
    //==========================================================================================
    //【定数宣言】.
    public const string UI_PATH = "UI_LoginStampItem";

    //==========================================================================================
    //【内部変数定義】.
    [SerializeField]
    private UITexture m_Item = null;
    [SerializeField]
    private GameObject m_DefaultItem = null;
    [SerializeField]
    private GameObject m_BG_Shadow = null;
    [SerializeField]
    private GameObject m_BG_Sweep = null;
    [SerializeField]
    private GameObject m_Checked = null;
    [SerializeField]
    private GameObject m_VIP = null;
    [SerializeField]
    private UILabel m_VIPValue = null;
    [SerializeField]
    private UILabel m_Number = null;
    [SerializeField]
    private UILabel m_Day = null;

    /// <summary>
    /// Star sprites; weapon and fragment stamps show the first rarity-many of them.
    /// </summary>
    [SerializeField]
    private UISprite[] m_rarities = null;

    [SerializeField]
    private GameObject m_FragmentObj = null;
    [SerializeField]
    private UISprite m_FragmentTypePicture = null;

    //==========================================================================================
    //【プロパティ】.
    public LoginStampModel.LoginStampInfo StampInfo
    {
        get;
        private set;
    }

    /// <summary>
    /// Stored by StampEffect and invoked from OnCompleteScaleTo, so it must be set before that
    /// callback fires.
    /// </summary>
    private System.Action m_onEffectComplete = null;
    public System.Action<LoginStampModel.LoginStampInfo> OnPushItem = null;

    //==========================================================================================
    //【内部関数定義】.

    public static UI_LoginStampItem OpenLoginStamp(LoginStampModel.Param loginStampData, LoginStampModel.LoginStampInfo stampInfo, Dictionary<string, Texture2D> textures, UI_LoginStamp parent)
    {
        UI_LoginStampItem loginStamp = CNFeatureManager.I.AppendUI<UI_LoginStampItem>(UI_PATH, parent.transform);

        loginStamp.Open(loginStampData, stampInfo, textures);

        return loginStamp;
    }

    public void Open(LoginStampModel.Param loginStampData, LoginStampModel.LoginStampInfo stampInfo, Dictionary<string, Texture2D> textures)
    {
        StampInfo = stampInfo;

        // Stars are hidden before any branch, so a stamp that is neither a weapon nor a fragment
        // shows none.
        for (int i = 0; i < m_rarities.Length; i++)
        {
            m_rarities[i].gameObject.SetActive(false);
        }

        //アイテム画像.
        if (textures.ContainsKey(stampInfo.GetImagePath()))
        {
            // Used when the stamp's image was loaded. Otherwise the default sprite below is chosen
            // by product type, and types not listed keep the prefab's sprite.
            m_Item.gameObject.SetActive(true);
            m_Item.mainTexture = textures[stampInfo.GetImagePath()];
        }
        else
        {
            m_DefaultItem.SetActive(true);

            UISprite item = m_DefaultItem.GetComponent<UISprite>();

            switch (stampInfo.ProductType_)
            {
                case CNMarketModel.Param.MarketInfo.ProductInfo.ProductType.Money:
                {
                    item.spriteName = "item_gold_mid";
                }
                break;
                case CNMarketModel.Param.MarketInfo.ProductInfo.ProductType.Crystal:
                {
                    item.spriteName = "item_gem_mid";
                }
                break;
                case CNMarketModel.Param.MarketInfo.ProductInfo.ProductType.Soul:
                {
                    item.spriteName = "item_soul_mid";
                }
                break;
                case CNMarketModel.Param.MarketInfo.ProductInfo.ProductType.CP:
                {
                    item.spriteName = "CP_icon";
                }
                break;
                case CNMarketModel.Param.MarketInfo.ProductInfo.ProductType.GP:
                {
                    item.spriteName = "GP_icon";
                }
                break;
            }
        }

		//数量.
		m_Number.text = string.Format( "{0}", stampInfo.entityNum );

        //武器ならレアリティを設定.
        if (stampInfo.ProductType_ == CNMarketModel.Param.MarketInfo.ProductInfo.ProductType.Weapon)
        {
            // Rarity is parsed with int.Parse from field 2 of the product info, which throws on
            // non-numeric text. With rarity 3, stars 0 to 2 show icn_raritystar_03 and the rest
            // are hidden.
            int rarity = int.Parse(stampInfo.GetProductInfoAtIndex(2));

            for (int i = 0; i < m_rarities.Length; i++)
            {
                if (i < rarity)
                {
                    m_rarities[i].gameObject.SetActive(true);
                    m_rarities[i].spriteName = string.Format("icn_raritystar_{0:00}", rarity);
                }
                else
                {
                    m_rarities[i].gameObject.SetActive(false);
                }
            }
            // Weapons show stars in place of the quantity label.
            m_Number.gameObject.SetActive(false);
        }

        //Day.
		m_Day.text = stampInfo.day.ToString();

        m_BG_Sweep.SetActive(false);
		// Only the cell for the next check-in gets the sweep highlight.
		if (IsNowStamp(loginStampData))
		{
            m_BG_Sweep.SetActive(true);
        }

        m_BG_Shadow.SetActive(false);
        m_Checked.SetActive(false);
		// Days up to the collected count get the shadow and check mark. With totalStampCount 4,
		// days 1 to 4 are checked, and day 5 is current if check-in is allowed.
		if (stampInfo.day <= loginStampData.totalStampCount)
		{
            m_BG_Shadow.SetActive(true);
            m_Checked.SetActive(true);
        }

        m_VIP.SetActive(false);
		// A vipLevel of -1 means the stamp has no VIP bonus, so the label stays hidden.
		if (stampInfo.vipLevel != -1)
		{
			m_VIP.SetActive (true);

			// Multiples other than 2 get the colour-tagged text, and 2 is shown plain.
			string multipleValue = string.Format ("[fffc00]{0}倍[-]", stampInfo.multiple);

			switch (stampInfo.multiple)
			{
				case 2:
				{
					multipleValue = string.Format ("{0}倍", stampInfo.multiple);
				}
				break;
				case 3:
				{
					multipleValue = string.Format ("[fffc00]{0}倍[-]", stampInfo.multiple);
				}
				break;
			}

			m_VIPValue.text = string.Format ("[ffcebd]VIP{0}[-]  {1}", stampInfo.vipLevel, multipleValue);
		}

        // Fragmentなら.
        m_FragmentObj.SetActive(false);
        // Character and weapon debris stamps show the fragment badge and stars from
        // GetFragmentRarity. The type picture gets a sprite but is then hidden.
        bool isFragment = stampInfo.GetItemCategoryGroup() == ItemModel.Param.CategoryGroup.Debris_Character ||
            stampInfo.GetItemCategoryGroup() == ItemModel.Param.CategoryGroup.Debris_Weapon;
        if (isFragment)
        {
            m_FragmentObj.SetActive(true);

            if (!string.IsNullOrEmpty(stampInfo.getProductTypeSprite()))
            {
                m_FragmentTypePicture.spriteName = stampInfo.getProductTypeSprite();
            }

            m_FragmentTypePicture.gameObject.SetActive(false);

            int rarity = stampInfo.GetFragmentRarity();

            for (int i = 0; i < m_rarities.Length; i++)
            {
                if (i < rarity)
                {
                    m_rarities[i].gameObject.SetActive(true);
                    m_rarities[i].spriteName = string.Format("icn_raritystar_{0:00}", rarity);
                }
                else
                {
                    m_rarities[i].gameObject.SetActive(false);
                }
            }
        }
    }

    /// <summary>
    /// True only while check-in is allowed and only for the day right after the collected count.
    /// With 4 collected, day 5 matches.
    /// </summary>
    public bool IsNowStamp(LoginStampModel.Param loginStampData)
    {
        return (loginStampData.canCheckin && StampInfo.day == loginStampData.totalStampCount + 1);
    }

    /// <summary>
    /// Enlarges the check mark to 5x and shows it. After a 0.3 s delay, it scales back to its
    /// previous local scale over 0.2 s, and iTween then calls OnCompleteScaleTo by name on this
    /// object.
    /// </summary>
    public void StampEffect(System.Action onComplete)
    {
        m_onEffectComplete = onComplete;

        // チェックマークのアニメーション
        Vector3 originalSize = this.m_Checked.transform.localScale;
        this.m_Checked.transform.localScale = new Vector3(5.0f, 5.0f, 5.0f); 
        this.m_Checked.SetActive(true);
        
        iTween.ScaleTo(this.m_Checked, iTween.Hash(
            "delay" ,   0.3f,
            "scale" ,   originalSize,
            "islocal" , true,
            "easetype", iTween.EaseType.easeInOutQuad,
            "time" ,    0.2f,
            "oncomplete" , "OnCompleteScaleTo" ,
            "oncompletetarget", gameObject 
            ));

    }


    //==========================================================================================
    //【コールバック】.
    private void OnCompleteScaleTo()
    {
        // Swaps the sweep for the checked shadow, plays the item-get jingle and hands control back
        // to the panel's waiting coroutine.
        m_BG_Sweep.SetActive(false);
        m_BG_Shadow.SetActive(true);

        Singleton<SoundManager>.I.Play(SoundManager.JINGLE.Result_itemget, false);
        m_onEffectComplete();
    }

    /// <summary>
    /// Any button under this item forwards the stamp info, and nothing happens when no handler is
    /// assigned.
    /// </summary>
    private void OnButton(GameObject buttonObj)
    {
        if (OnPushItem != null)
        {
            OnPushItem(StampInfo);
        }
    }
}
