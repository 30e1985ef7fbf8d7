/*
 * Holds the shared base for the gacha button panels. The nested serializable classes draw an
 * integer as a row of digit sprites. NumNoShadowSprite splits the number across
 * DigitNoShadowSprite slots and re-centres their parent when leading digits are hidden. Each digit
 * builds its sprite name from Posfix and its value. Also here are a helper that copies one atlas
 * sprite into its own texture, and the path constants that the subclasses use for bundled and
 * downloaded button images.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class UI_GachaBaseButtons : FeatureBase
{
    [Serializable]
    public class NumNoShadowSprite
    {
        [SerializeField]
        public List<DigitNoShadowSprite> digitList;
        public string Posfix;
        int num;
        bool enable;
        bool hasBasePos;
        Vector3 basePos;
        public int Num
        {
            get
            {
                return num;
            }
            set
            {
                num = value;
                if (digitList != null)
                {
                    // Example with 4 slots and 305: slot 0 shows 5, slot 1 shows 0 (n is still
                    // 30), slot 2 shows 3, and slot 3 is hidden. For 0, only slot 0 shows. Digits
                    // beyond the list's length are not drawn.
                    int n = num;
                    int digitNum = digitList.Count;
                    int offsetScale = 0;
                    int digitWidth = 0;
                    for (int i = 0; i < digitNum; i++)
                    {
                        // Slot 0 is always shown, so offsetScale never reaches digitNum when the
                        // list is non-empty.
                        if (i != 0 && n == 0)
                        {
                            digitList[i].Enable = false;
                            ++offsetScale;
                            continue;
                        }

                        int dp = n % 10;
                        digitList[i].Enable = true;
                        // Posfix is copied before Num is set, because the digit's Num setter uses
                        // it to build the sprite name.
                        digitList[i].Posfix = Posfix;
                        digitList[i].Num = dp;

                        n /= 10;
                        // The width used for re-centring comes from the last shown digit's sprite.
                        digitWidth = digitList[i].m_Sprite.width;

                    }
                    if (offsetScale > 0 && offsetScale < digitNum)
                    {
                        Transform containerTransform = digitList[0].m_Sprite.gameObject.transform.parent.transform;
                        // The container's first position is recorded once and used as the base for
                        // every later shift.
                        if (!hasBasePos) { basePos = containerTransform.localPosition; hasBasePos = true; }
                        Vector3 lPos = basePos;
                        // Shifts the digit container left by 0.7 of half a digit width per hidden
                        // digit to re-centre the shorter number; with 4 slots, 2 hidden and width
                        // 40 that is 40*2/2*0.7 = 28. Applied to the original position, so
                        // repeated sets do not add to the shift.
                        float fl_PosX = lPos.x - digitWidth * offsetScale / 2.0f * 0.7f; 
                        containerTransform.localPosition = new Vector3(fl_PosX, lPos.y, lPos.z);
                    }
                    else if (hasBasePos)
                    {
                        // With every slot shown, the container returns to the recorded base
                        // position, if one was recorded.
                        digitList[0].m_Sprite.gameObject.transform.parent.transform.localPosition = basePos;
                    }
                }
            }
        }
        public bool Enable
        {
            get
            {
                return enable;
            }
            set
            {
                enable = value;
                // Setting true shows every slot, including ones that Num had hidden; setting Num
                // again reapplies the hiding.
                foreach (var digit in digitList)
                {
                    digit.Enable = value;
                }
            }
        }
    }

    [Serializable]
    public class DigitNoShadowSprite
    {
        [SerializeField]
        public UISprite m_Sprite;
        [NonSerialized]
        public string Posfix;
        int num;
        bool enable;
        public int Num
        {
            get
            {
                return num;
            }
            set
            {
                num = value;
                if (m_Sprite != null)
                {
                    // For example, Posfix "a" and value 7 give "gachaagain_nub_a_7".
                    m_Sprite.spriteName = String.Format("gachaagain_nub_{0}_{1}", Posfix, num);
                }
            }
        }
        public bool Enable
        {
            get
            {
                return enable;
            }
            set
            {
                enable = value;
                if (m_Sprite != null)
                {
                    m_Sprite.gameObject.SetActive(enable);
                }
            }
        }
    }

    public enum ButtonType
    {
        Normal,
        God,
    }

    /// <summary>
    /// Copies the named sprite's rectangle pixel by pixel into a new RGBA32 texture. Atlas sprite
    /// rows count from the top, while GetPixel counts from the bottom, so both reads and writes are
    /// flipped. With a 1024-high atlas and a sprite at y 0 with height 64, source rows 1023 down to
    /// 960 land in rows 63 down to 0. The atlas texture must be readable for GetPixel.
    /// </summary>
    public Texture2D CutTextureFromAtlas(string path, string name)
    {
        UIAtlas atlas = Resources.Load(path, typeof(UIAtlas)) as UIAtlas;
        UISpriteData uiSprite = atlas.GetSprite(name);
        int spriteX = uiSprite.x;
        int spriteY = uiSprite.y;
        int width = uiSprite.width;
        int height= uiSprite.height; 
        Texture2D subTex = new Texture2D(width, height, TextureFormat.RGBA32, false);
        Color pixel;
        Texture2D mainTex = atlas.spriteMaterial.mainTexture as Texture2D;
        for (int y = spriteY; y < spriteY + height; ++y){
            for (int x = spriteX; x < spriteX + width; ++x){
                pixel = mainTex.GetPixel(x, mainTex.height - 1 - y);
                subTex.SetPixel(x - spriteX, height - 1 - (y - spriteY), pixel);
            }
        }
        subTex.Apply();
        return subTex;
    }

    public bool IsGodEnable()
    {
        return true;
    }

    /// <summary>
    /// Folder for Resources.Load, used when a gacha has no downloadable button image name.
    /// </summary>
    public const string BUTTON_RESOURCE_PATH = "Resources_CN/UI/Textures/Gacha/";

    /// <summary>
    /// Prefix for images fetched through ResourceManager when a button image name is given.
    /// </summary>
    public const string BUTTON_DL_PATH = "TexturesDL/Gacha/Button/";

    public static bool CNFuncSwitch = true;
}
