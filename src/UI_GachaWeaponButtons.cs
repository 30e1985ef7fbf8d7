/*
 * Runs the weapon gacha panel, which has a normal button and a god button. It follows the
 * character panel's load, size and reset sequence, and the same three god states apply to the
 * JUWEL_GOD gacha. The differences are the weapon sprite names chosen by gacha id, no draw-count
 * digits on the normal button, and a tutorial rule that turns off the normal button's collider for
 * multi-draws. HideGodGacha only deactivates the god button, so the normal button stays at the x
 * of -170 set by ResetButtons.
 */
using System;
using UnityEngine;

public class UI_GachaWeaponButtons : UI_GachaBaseButtons
{
    public const string UI_PATH = "UI_GachaWeaponButtons";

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

    public void Setup(ButtonType type, GachaWeaponInfoModel.Param.Info gacha, UIEventListener.VoidDelegate onClick)
    {
        __Setup((type == ButtonType.Normal) ? m_NorBtn : m_GodBtn, getBtnPath(type, gacha), gacha, onClick);
    }

    private void __Setup(GameObject btn, string path, GachaWeaponInfoModel.Param.Info gacha, UIEventListener.VoidDelegate onClick)
    {
        var tex = btn.GetComponent<UITexture>();
        // Cleared first, so a button waiting on a download shows nothing until the callback sets
        // the texture and collider size.
        tex.mainTexture = null;
        if (!string.IsNullOrEmpty(gacha.buttonImg))
        {
            Singleton<ResourceManager>.I.LoadAsyncRequest(BUTTON_DL_PATH + gacha.buttonImg, this, (asset) =>
            {
                tex.mainTexture = asset.asset as Texture2D;
                tex.MakePixelPerfect();
                btn.GetComponent<BoxCollider>().size = new Vector3(tex.width, tex.height, 0f);
            });
        }
        else
        {
            tex.mainTexture = Resources.Load(BUTTON_RESOURCE_PATH + path, typeof(Texture2D)) as Texture2D;
            tex.MakePixelPerfect();
            btn.GetComponent<BoxCollider>().size = new Vector3(tex.width, tex.height, 0f);
        }

        tex.depth = 15;
        ResetButtons(btn);
        // Dark state: the god button's components stay disabled, no click is bound, and the hint
        // shows the next VIP level, for example 4 for a level 3 player.
        if (gacha.Id == GachaWeaponInfoModel.Param.Info.GACHA_INDEX.JUWEL_GOD && Singleton<GlobalDataManager>.I.m_Player.status.GodGachaEnable == UserStatusModel.VIP_SHOW_TYPE.SHOW_DARK)
        {
            m_GodBtn.GetComponent<UIButtonScale>().enabled = false;
            m_GodBtn.GetComponent<UIPlaySound>().enabled = false;
            m_GodBtn.GetComponent<UIButton>().enabled = false;
            m_OpenHint.gameObject.SetActive(true);
            m_OpenHint.text = String.Format(Singleton<MessageManager>.I.GetMessage(Message.Common_msg.VIP_LV_OPEN), Singleton<GlobalDataManager>.I.m_Player.status.vipLevel + 1);
        }
        else if (gacha.Id == GachaWeaponInfoModel.Param.Info.GACHA_INDEX.JUWEL_GOD && Singleton<GlobalDataManager>.I.m_Player.status.GodGachaEnable == UserStatusModel.VIP_SHOW_TYPE.NOT_SHOW)
        {
            HideGodGacha();
        }
        else
        {
            UIEventListener.Get(btn.gameObject).onClick = onClick;
            btn.GetComponent<UIButtonScale>().tweenTarget = tex.transform;
        }
        // The god open counter is always given 0, which hides it.
        if (gacha.Id == GachaWeaponInfoModel.Param.Info.GACHA_INDEX.JUWEL_GOD)
        {
            SetGodOpenJewelNum(0);
        }

        // During the weapon gacha tutorial, any gacha with num above 1 turns off the normal
        // button's collider, whichever button this Setup handles.
        if (Singleton<GlobalDataManager>.I.m_Tutorial.IsGachaWeaponTutorial() && gacha.num > 1)
        {
            m_NorBtn.GetComponent<BoxCollider>().enabled = false;
        }
    }

    private string getBtnPath(ButtonType type, GachaWeaponInfoModel.Param.Info gacha)
    {
        if (type == ButtonType.Normal)
        {
            // Only the tutorial, five-draw and ten-draw ids have their own sprites; every other id
            // uses the last name.
            if (gacha.Id == GachaWeaponInfoModel.Param.Info.GACHA_INDEX.TUTORIAL)
            {
                return "Gacha_weapon_btn_x0";
            }
            else if (gacha.Id == GachaWeaponInfoModel.Param.Info.GACHA_INDEX.JUWEL_WEAPON_5)
            {
                return "Gacha_weapon_btn_x750";
            }
            else if (gacha.Id == GachaWeaponInfoModel.Param.Info.GACHA_INDEX.JUWEL_WEAPON_10)
            {
                return "Gacha_weapon_btn_x1500";
            }
            return "Gacha_weapon_btn_x150";
        }
        if (Singleton<GlobalDataManager>.I.m_Player.status.GodGachaEnable == UserStatusModel.VIP_SHOW_TYPE.SHOW_DARK)
        {
            return "Gacha_weapon_dark_btn_x300";
        }
        return "Gacha_weapon_btn_x300";
    }

    private bool isJewelEnough(GachaWeaponInfoModel.Param.Info gacha)
    {
        return gacha.crystalNum <= Singleton<GlobalDataManager>.I.m_Player.status.crystal;
    }

    public void HideGodGacha()
    {
        m_GodBtn.SetActive(false);
        var lPos = m_NorBtn.transform.localPosition;
    }

    public void ResetButtons(GameObject button)
    {
        // Runs at the start of every Setup, so the hint, the god button's components and its
        // active state are restored before the current gacha's state is applied.
        m_OpenHint.gameObject.SetActive(false);
        var lPos = m_NorBtn.transform.localPosition;
        m_NorBtn.transform.localPosition = new Vector3(-170, lPos.y, lPos.z);
        m_GodBtn.SetActive(true);
        m_GodBtn.GetComponent<UIButtonScale>().enabled = true;
        m_GodBtn.GetComponent<UIPlaySound>().enabled = true;
        m_GodBtn.GetComponent<UIButton>().enabled = true;
        UIEventListener.Get(button.gameObject).onClick = null;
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
