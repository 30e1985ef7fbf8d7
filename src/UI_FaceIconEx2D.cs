/*
 * Draws the same face icon with exSprite and mesh renderers instead of the base widgets,
 * overriding each setter. Awake hands the renderers to CharaIconManager for shared materials and
 * caches mesh filters, and Setup passes the textures and those filters to the manager. Awake must
 * therefore run before Setup or SetCharaColor, which rely on the cached filters and color buffer.
 */
using UnityEngine;

public class UI_FaceIconEx2D : UI_FaceIcon {

    [SerializeField] protected exSprite exBg;
    [SerializeField] protected exSprite exKiraBG;
    [SerializeField] protected MeshRenderer exFrame;
    [SerializeField] protected MeshRenderer exFrame2;
    [SerializeField] protected MeshRenderer exChara;
    [SerializeField] protected exSprite exWingObj;
    [SerializeField] protected exSprite exWingObj2;
	private MeshFilter exCharaMeshFilter;
	private MeshFilter exFrameMeshFilter1;
	private MeshFilter exFrameMeshFilter2;
	private Color[] meshColors;

	void Awake()
	{
		Singleton<CharaIconManager>.I.SetSharedMaterial(exChara, exFrame, exFrame2);

		exCharaMeshFilter = exChara.gameObject.GetComponent<MeshFilter>();
		exFrameMeshFilter1 = exFrame.gameObject.GetComponent<MeshFilter>();
		if(exFrame2 != null)
		{
			exFrameMeshFilter2 = exFrame2.gameObject.GetComponent<MeshFilter>();
		}
		// The buffer matches the portrait mesh's vertex count, as Mesh.colors requires; reading
		// MeshFilter.mesh also gives this icon its own mesh instance.
		meshColors = new Color[exCharaMeshFilter.mesh.vertices.Length];
	}

    public override void Setup(Texture2D chara, Texture2D mask, int charaId = -1)
	{
        // Missing textures leave the icon and the stored textures as they were.
        if (chara == null || mask == null)
        {
            return;
        }

		Singleton<CharaIconManager>.I.SetCharaTexture(charaId, chara, mask, exCharaMeshFilter, exFrameMeshFilter1, exFrameMeshFilter2);
		charaTex = chara;
        maskTex = mask;
	}

    /// <summary>
    /// The later assignment decides the first wing, so it shows only at evolution 1; the second
    /// wing is always hidden here, while the frames switch at evolution 2 as in the base.
    /// </summary>
    public override void SetEvol(int evolNum)
	{
		if(exWingObj != null)
		{
    		exWingObj.gameObject.SetActive(evolNum > 0);
		}
		if(exFrame != null)
		{
        	exFrame.gameObject.SetActive(evolNum < 2);
		}
		if(exFrame2 != null)
		{
        	exFrame2.gameObject.SetActive(evolNum >= 2);
		}
		if(exWingObj != null)
		{
        	exWingObj.gameObject.SetActive(evolNum == 1);
		}
		if(exWingObj2 != null)
		{
        	exWingObj2.gameObject.SetActive(false);
		}
	}

	/// <summary>レアリティ設定</summary>
	/// <param name='rare'>Rare.</param>
    public override void SetRare(int rare)
    {
		bool is5Star = (rare >= 5);
		if(exKiraBG != null)
		{
			exKiraBG.gameObject.SetActive(is5Star);
			// The name check keeps repeated calls from starting a second alpha loop on the same
			// object.
			if (is5Star && !iTween.IsRunningByName(this.gameObject, "charaIconRareKiraAnimation"))
			{
				// iTween supplies the ping-pong value between 0 and 0.5, written only to the
				// sparkle sprite's alpha.
				var updateEvent = (System.Action<float>)((v) => {
						var color = exKiraBG.color;
						color.a = v;
						exKiraBG.color = color;
				});

				iTween.ValueTo(this.gameObject, iTween.Hash("name", "charaIconRareKiraAnimation",
															"from", 0,
															"to", 0.5f,
															"time", 0.5f,
															"looptype", iTween.LoopType.pingPong,
															"onupdate", updateEvent
				));
			}
		}
	}

	/// <summary>Sets the BG.</summary>
	/// <param name="weapon">Weapon.</param>
    public override void SetBG(Refer.WeaponType weapon)
	{
		
        switch (weapon)
		{
			default:
				break;
		    case Refer.WeaponType.Axe:
		        // The sprite is looked up by name in its current atlas, and Commit applies the
		        // change.
		        exBg.SetSprite(exBg.atlas, exBg.atlas.GetIndexByName("icn_bg_axe"));
				exBg.Commit();
		        break;
		    case Refer.WeaponType.Bow:
		        exBg.SetSprite(exBg.atlas, exBg.atlas.GetIndexByName("icn_bg_bow"));
				exBg.Commit();
		        break;
		    case Refer.WeaponType.Glove:
		        exBg.SetSprite(exBg.atlas, exBg.atlas.GetIndexByName("icn_bg_glv"));
				exBg.Commit();
		        break;
		    case Refer.WeaponType.Rod:
		        exBg.SetSprite(exBg.atlas, exBg.atlas.GetIndexByName("icn_bg_rod"));
				exBg.Commit();
		        break;
		    case Refer.WeaponType.Spear:
		        exBg.SetSprite(exBg.atlas, exBg.atlas.GetIndexByName("icn_bg_lnc"));
				exBg.Commit();
		        break;
		    case Refer.WeaponType.Sword:
		        exBg.SetSprite(exBg.atlas, exBg.atlas.GetIndexByName("icn_bg_swd"));
				exBg.Commit();
		        break;
		    case Refer.WeaponType.DoubleSword:
		        exBg.SetSprite(exBg.atlas, exBg.atlas.GetIndexByName("icn_bg_wswd"));
				exBg.Commit();
		        break;
		    case Refer.WeaponType.RiderLance:
		        exBg.SetSprite(exBg.atlas, exBg.atlas.GetIndexByName("icn_bg_ride"));
				exBg.Commit();
		        break;
		}
	}

	public override void SetCharaColor(Color color)
	{
		if(this.exChara != null)
		{
			// Every vertex gets the same color, tinting the whole portrait uniformly.
			for(int i = 0; i < meshColors.Length; ++i)
			{
				meshColors[i] = color;
			}
			exCharaMeshFilter.mesh.colors = meshColors;
		}
	}
}
