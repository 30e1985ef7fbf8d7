/*
 * Sets up the "again" button. Setup picks one of two background sprites by button type, gives it a
 * fixed size and binds the click. It then shows the jewel count and cost through the base class's
 * digit-sprite numbers.
 */
using UnityEngine;

public class UI_GachaAgainButton : UI_GachaBaseButtons
{
    public const string UI_PATH = "UI_GachaAgainButton";

    [SerializeField]
    NumNoShadowSprite m_NumJewel;

    [SerializeField]
    UI_GachaWeaponResultMulti.NumSprite m_NumJewelCost;

    [SerializeField]
    GameObject m_TextRoot;

    [SerializeField]
    UISprite m_ButtonBg;

    public UISprite m_SpriteRenzokuEleven;

    public void Setup(ButtonType type, int jewelNum, int jewelCost, UIEventListener.VoidDelegate onClick)
    {
        // Normal uses "btn_gacha"; any other type, which is God in ButtonType, uses the other
        // sprite.
        __Setup(type == ButtonType.Normal ? "btn_gacha" : "supergacha_again_btn", jewelNum, jewelCost, onClick);
    }

    private void __Setup(string path, int jewelNum, int jewelCost, UIEventListener.VoidDelegate onClick)
    {
        m_ButtonBg.spriteName = path;
        m_ButtonBg.width = 490;
        m_ButtonBg.height = 134;

        m_ButtonBg.Update();
        UIEventListener.Get(gameObject).onClick = onClick;
        SetJewelNum(jewelNum);
        SetJewelCost(jewelCost);
    }

    public void SetJewelNum(int num)
    {
        if (m_NumJewel != null)
        {
            // A count of zero or less hides the whole text root, but the digits still receive the
            // value.
            if (num <= 0)
            {
                m_TextRoot.SetActive(false);
            }
            else
            {
                m_TextRoot.SetActive(true);
            }
            m_NumJewel.Num = num;
        }
    }
    public void SetJewelCost(int num)
    {
        if (m_NumJewelCost != null)
        {
            m_NumJewelCost.Num = num;
        }
    }
}
