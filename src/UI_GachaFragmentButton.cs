/*
 * Sets up the single god button of a fragment gacha. The texture is downloaded when
 * gacha.cost.image is set; otherwise the bundled image from getBtnPath is used, and the collider
 * is sized to the texture. After ResetButtons, the player's god-gacha status alone decides the
 * state: dark with input disabled, hidden, or clickable with the click bound. Unlike the character
 * panel, there is no gacha id check, no hint text and no normal button to move.
 */
using UnityEngine;

public class UI_GachaFragmentButton : UI_GachaBaseButtons
{

    public const string UI_PATH = "UI_GachaFragmentButton";

    public GameObject m_GodBtn;

    public void Setup(GodGachaMaster gacha, UIEventListener.VoidDelegate onClick)
    {
        __Setup(m_GodBtn, getBtnPath(gacha), gacha, onClick);
    }

    private void __Setup(GameObject btn, string path, GodGachaMaster gacha, UIEventListener.VoidDelegate onClick)
    {
        var tex = btn.GetComponent<UITexture>();
        // Cleared first; on the download path the texture and collider size are filled in only
        // when the load callback runs.
        tex.mainTexture = null;
        if (!string.IsNullOrEmpty(gacha.cost.image))
        {
            Singleton<ResourceManager>.I.LoadAsyncRequest(BUTTON_DL_PATH + gacha.cost.image, this, (asset) => {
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
        // This re-enables the button components and clears the click, so only the final else
        // branch leaves the button clickable.
        ResetButtons();
        if (Singleton<GlobalDataManager>.I.m_Player.status.GodGachaEnable == UserStatusModel.VIP_SHOW_TYPE.SHOW_DARK)
        {
            m_GodBtn.GetComponent<UIButtonScale>().enabled = false;
            m_GodBtn.GetComponent<UIPlaySound>().enabled = false;
            m_GodBtn.GetComponent<UIButton>().enabled = false;
        }
        else if (Singleton<GlobalDataManager>.I.m_Player.status.GodGachaEnable == UserStatusModel.VIP_SHOW_TYPE.NOT_SHOW)
        {
            HideGodGacha();
        }
        else
        {
            UIEventListener.Get(btn.gameObject).onClick = onClick;
            btn.GetComponent<UIButtonScale>().tweenTarget = tex.transform;
        }
    }

    private string getBtnPath(GodGachaMaster gacha)
    {
        // Only the dark state changes the sprite name; the hidden state still loads the regular
        // sprite before the button is deactivated.
        if (Singleton<GlobalDataManager>.I.m_Player.status.GodGachaEnable == UserStatusModel.VIP_SHOW_TYPE.SHOW_DARK)
        {
            return "Gacha_weapon_dark_btn_x500";
        }
        return "Gacha_role_btn_x500";
    }

    public void HideGodGacha()
    {
        m_GodBtn.SetActive(false);
    }

    public void ResetButtons()
    {
        m_GodBtn.SetActive(true);
        m_GodBtn.GetComponent<UIButtonScale>().enabled = true;
        m_GodBtn.GetComponent<UIPlaySound>().enabled = true;
        m_GodBtn.GetComponent<UIButton>().enabled = true;
        UIEventListener.Get(m_GodBtn.gameObject).onClick = null;

    }
}
