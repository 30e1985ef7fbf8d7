/*
 * Runs the character gacha panel, which has a normal button and a god button. Setup picks the
 * button by type and loads its texture, either the downloaded image named by the gacha or a
 * bundled one named by getBtnPath, then sizes the collider to the texture. Next it resets the
 * layout and sets the god state from the player status: dark with a VIP hint, hidden with the
 * normal button centred, or clickable. Each Setup runs ResetButtons, which shows the god button
 * again and moves the normal one back, so the god button's Setup must come last for a dark or
 * hidden state to stick.
 */
using System;
using UnityEngine;
public class UI_GachaCharaButtons : UI_GachaBaseButtons
{
    public const string UI_PATH = "UI_GachaCharaButtons";
    [SerializeField]
    NumNoShadowSprite m_NumJewel;

    [SerializeField]
    GameObject m_TextRoot;

    [SerializeField]
    NumNoShadowSprite m_GodOpenJewel;

    [SerializeField]
    GameObject m_GodOpenRoot;

    [SerializeField]
    GameObject m_NorBtn;

    [SerializeField]
    GameObject m_GodBtn;

    [SerializeField]
    UILabel m_OpenHint;

    [SerializeField]
    UISprite m_SpriteRenzokuEleven;

    public void Setup(ButtonType type, GachaMaster gacha, UIEventListener.VoidDelegate onClick)
    {
        __Setup((type == ButtonType.Normal) ? m_NorBtn : m_GodBtn, getBtnPath(type,gacha), gacha, onClick);
    }

    private void __Setup(GameObject btn, string path, GachaMaster gacha, UIEventListener.VoidDelegate onClick)
    {
        var tex = btn.GetComponent<UITexture>();
        // Cleared first, so a button waiting on a download shows no stale texture; the collider is
        // resized only when the load callback runs.
        tex.mainTexture = null;
        if (!string.IsNullOrEmpty(gacha.buttonImg))
        {
            Singleton<ResourceManager>.I.LoadAsyncRequest(BUTTON_DL_PATH + gacha.buttonImg,this, (asset) => {
                tex.mainTexture = asset.asset as Texture2D;
                tex.MakePixelPerfect();
                btn.GetComponent<BoxCollider>().size = new Vector3(tex.width, tex.height, 0f);
            });
        }
        else
        {
            tex.mainTexture = Resources.Load(BUTTON_RESOURCE_PATH + path, typeof(Texture2D))as Texture2D;
            tex.MakePixelPerfect();
            btn.GetComponent<BoxCollider>().size = new Vector3(tex.width, tex.height, 0f);
        }
        tex.depth = 15;
        // This also clears the click handler of the button being set up, so it only gets a handler
        // in the final else branch.
        ResetButtons(btn);
        // Dark state: the button components stay disabled and no click is bound. The hint is
        // filled with the next VIP level; for example, level 3 shows 4.
        if (gacha.Id == GachaMaster.GACHA_INDEX.JUWEL_GOD && Singleton<GlobalDataManager>.I.m_Player.status.GodGachaEnable == UserStatusModel.VIP_SHOW_TYPE.SHOW_DARK) {
            m_GodBtn.GetComponent<UIButtonScale>().enabled = false;
            m_GodBtn.GetComponent<UIPlaySound>().enabled = false;
            m_GodBtn.GetComponent<UIButton>().enabled = false;
            m_OpenHint.gameObject.SetActive(true);
            m_OpenHint.text = String.Format(Singleton<MessageManager>.I.GetMessage(Message.Common_msg.VIP_LV_OPEN), Singleton<GlobalDataManager>.I.m_Player.status.vipLevel + 1);
        }
        else if (gacha.Id == GachaMaster.GACHA_INDEX.JUWEL_GOD && Singleton<GlobalDataManager>.I.m_Player.status.GodGachaEnable == UserStatusModel.VIP_SHOW_TYPE.NOT_SHOW)
        {
            HideGodGacha();
        }
        else
        {
            UIEventListener.Get(btn.gameObject).onClick = onClick;
            btn.GetComponent<UIButtonScale>().tweenTarget = tex.transform;
        }

        // For non-god gachas, a single draw shows the timesTo4Stars count in digits. A multi-draw
        // instead shows the fixed "gacha_first" sprite, only when timesTo4Stars is above 0, and
        // hides the digits.
        if (gacha.Id != GachaMaster.GACHA_INDEX.JUWEL_GOD)
        {
            if (gacha.num == 1)
            {
                SetJewelNum(gacha.timesTo4Stars);
            }
            else
            {
                m_TextRoot.SetActive(gacha.timesTo4Stars > 0);
                var textSp = m_TextRoot.GetComponent<UISprite>();
                textSp.spriteName = "gacha_first";
                textSp.width = 241;
                textSp.height = 50;
                if (m_NumJewel != null)
                {
                    m_NumJewel.Enable = false;
                }
            }
        }
        else
        {
            // The god path always passes 0, which hides the god open counter.
            SetGodOpenJewelNum(0);
        }
    }

    private string getBtnPath(ButtonType type,GachaMaster gacha)
    {
        if (type == ButtonType.Normal)
        {
            // The tutorial id is checked before num; a num of 0 or less falls through to the same
            // sprite as a single draw.
            if(gacha.Id== GachaMaster.GACHA_INDEX.TUTORIAL)
            {
                return "Gacha_role_btn_x0";
            }
            else if(gacha.num == 1)
            {
                return "Gacha_role_btn_x248";
            }
            else if(gacha.num >1)
            {
                return "Gacha_role_btn_x2480";
            }
            return "Gacha_role_btn_x248";
        }
        // Only the God type reaches here; the sprite depends on whether the god button is shown
        // dark.
        if (Singleton<GlobalDataManager>.I.m_Player.status.GodGachaEnable == UserStatusModel.VIP_SHOW_TYPE.SHOW_DARK)
        {
            return "Gacha_weapon_dark_btn_x500";
        }
        return "Gacha_role_btn_x500";
    }

    private bool isJewelEnough(GachaMaster gacha)
    {
        return gacha.crystalNum <= Singleton<GlobalDataManager>.I.m_Player.status.crystal;
    }

    public void HideGodGacha()
    {
        m_GodBtn.SetActive(false);
        var lPos = m_NorBtn.transform.localPosition;
        // x 0 centres the normal button once the god button is gone; ResetButtons moves it back to
        // -170.
        m_NorBtn.transform.localPosition = new Vector3(0, lPos.y, lPos.z);
    }

    public void ResetButtons(GameObject button)
    {
        m_OpenHint.gameObject.SetActive(false);
        var lPos = m_NorBtn.transform.localPosition;
        m_NorBtn.transform.localPosition = new Vector3(-170, lPos.y, lPos.z);
        m_GodBtn.SetActive(true);
        m_GodBtn.GetComponent<UIButtonScale>().enabled = true;
        m_GodBtn.GetComponent<UIPlaySound>().enabled = true;
        m_GodBtn.GetComponent<UIButton>().enabled = true;
        UIEventListener.Get(button.gameObject).onClick = null;
    }
    public void SetJewelNum(int num)
    {
        if (m_NumJewel != null)
        {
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
    public void SetGodOpenJewelNum(int num)
    {
        if (m_GodOpenJewel != null)
        {
            if (num <= 0)
            {
                m_GodOpenRoot.SetActive(false);
            }
            else
            {
                m_GodOpenRoot.SetActive(true);
            }
            m_GodOpenJewel.Num = num;
        }
    }
}
