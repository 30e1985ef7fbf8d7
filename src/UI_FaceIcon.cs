/*
 * Builds a character face icon from a portrait texture, a mask and frame materials, plus optional
 * evolution, rarity, weapon-background and limit-break decorations. The first Setup call copies
 * the frame materials before the mask is applied to them; the other setters are independent, each
 * toggling or restyling its own parts. Members are virtual so a subclass can draw the same icon
 * another way.
 */
using UnityEngine;

public class UI_FaceIcon : MonoBehaviour 
{
	[SerializeField] protected UISprite bg;
	[SerializeField] protected UITexture kiraBG;
	[SerializeField] protected UITexture frame;
	[SerializeField] protected UITexture frame2;
	[SerializeField] protected UITexture chara;
	[SerializeField] protected UISprite wingObj;
	[SerializeField] protected UISprite wingObj2;
	[SerializeField] protected Material frameMaterial;
	[SerializeField] protected Material frameMaterial2;
	[SerializeField] protected GameObject limitBreak;
	[SerializeField] protected UIButton btn;
	[SerializeField] protected UIButtonMessage btnMsg;
	[SerializeField] protected UIButtonScale btnScale;
	[HideInInspector]public Texture2D charaTex;
	[HideInInspector]public Texture2D maskTex;

	private	bool	isFirstSetup = true;

	public virtual void Setup(Texture2D chara, Texture2D mask,int charaId = -1)
	{
		this.charaTex = chara;
		this.maskTex = mask;

		// Copying the materials once gives this icon its own instances, so setting the mask below
		// leaves the shared material assets of other icons untouched; an empty material field
		// keeps the frame's existing material.
		if(isFirstSetup == true)
		{
			if(frameMaterial != null)
			{
				this.frame.material = (Material)Instantiate(frameMaterial);
			}
			if(frameMaterial2 != null)
			{
				this.frame2.material = (Material)Instantiate(frameMaterial2);
			}
		    isFirstSetup = false;
		}

	    // chara
	    this.chara.mainTexture = chara;
	    
	    // マスク画像
		if(this.frame != null)
		{
		    this.frame.material.SetTexture("_MaskTex", mask);
		}
		if(this.frame2 != null)
		{
		    this.frame2.material.SetTexture("_MaskTex", mask);
		}
}

	/// <summary>
	/// Evolution 0 shows the first frame without wings, 1 adds the first wing, and 2 or more swaps
	/// to the second frame with the second wing.
	/// </summary>
	public virtual void SetEvol(int evolNum)
	{
        // 暫定
        if (frame != null)
        {
            frame.gameObject.SetActive(evolNum < 2);
        }
		if(this.frame2 != null)
		{
	        this.frame2.gameObject.SetActive(evolNum >= 2);
		}
		if(this.wingObj != null)
		{
        	this.wingObj.gameObject.SetActive(evolNum == 1);
		}
		if(this.wingObj2 != null)
		{
        	this.wingObj2.gameObject.SetActive(evolNum >= 2);
		}
	}

	/// <summary>レアリティ設定</summary>
	/// <param name='rare'>Rare.</param>
	public virtual void SetRare(int rare)
    {
		// Five stars or more shows the sparkle background with an alpha ping-pong between 0 and
		// 0.5 every 0.5 seconds; an existing TweenAlpha is reused so repeated calls add no
		// components.
		bool is5Star = (rare >= 5);
		if(kiraBG != null)
		{
	        kiraBG.gameObject.SetActive(is5Star);
	        if (is5Star)
	        {
	            var tweenAlpha = kiraBG.GetComponent<TweenAlpha>();
	            if (tweenAlpha == null)
	            {
	                tweenAlpha = kiraBG.gameObject.AddComponent<TweenAlpha>();
	            }
	            tweenAlpha.from = 0.0f;
	            tweenAlpha.to = 0.5f;
	            tweenAlpha.duration = 0.5f;
	            tweenAlpha.style = UITweener.Style.PingPong;
	        }
		}
	}

	/// <summary>Sets the BG.</summary>
	/// <param name="weapon">Weapon.</param>
	public virtual void SetBG(Refer.WeaponType weapon)
	{
		
        // Unlisted weapon types leave the current sprite unchanged.
        switch (weapon)
		{
			default:
				break;
		    case Refer.WeaponType.Axe:
		        bg.spriteName= "icn_bg_axe";
		        break;
		    case Refer.WeaponType.Bow:
		        bg.spriteName = "icn_bg_bow";
		        break;
		    case Refer.WeaponType.Glove:
		        bg.spriteName = "icn_bg_glv";
		        break;
		    case Refer.WeaponType.Rod:
		        bg.spriteName = "icn_bg_rod";
		        break;
		    case Refer.WeaponType.Spear:
		        bg.spriteName = "icn_bg_lnc";
		        break;
		    case Refer.WeaponType.Sword:
		        bg.spriteName = "icn_bg_swd";
		        break;
		    case Refer.WeaponType.DoubleSword:
		        bg.spriteName = "icn_bg_wswd";
		        break;
		    case Refer.WeaponType.RiderLance:
		        bg.spriteName = "icn_bg_ride";
		        break;
		}
	}
    public virtual void SetCharaColor(Color color)
    {
        if(this.chara != null)
        {
            this.chara.color = color;
        }
    }
    /// <summary>
    /// Turns the button, its message sender and its press scaling on or off together.
    /// </summary>
    public void SetButtonEnable(bool enable)
    {
        if (btn != null)
        {
            btn.enabled = enable;
        }
        if (btnMsg != null)
        {
            btnMsg.enabled = enable;
        }
        if (btnScale != null)
        {
            btnScale.enabled = enable;
        }
    }

    public void SetLimitBreakBar(int exceedCnt)
    {
        // For 3 breaks, SetupRainbow runs for indices 0, 1 and 2; zero or fewer leaves the bar as
        // it was.
        if (exceedCnt > 0)
        {
            limitBreak.gameObject.SetActive(true);
            var lb = limitBreak.GetComponent<UI_UnitEnhanceTreeMenuLimitBreakButton>();
            for (int i = 0; i < exceedCnt; i++)
            {
                lb.SetupRainbow(i);
            }
        }
    }
    void Start () {
	}
	
	void Update () 
	{
	}
}
