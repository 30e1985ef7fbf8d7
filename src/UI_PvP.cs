/*
 * Opens a PvP selection screen inside a shared UI area, creating it on first use and reusing it
 * afterward. AppendFeature must run first, because the static entry points read the area transform
 * and UI_Area it stores. The first open also shows the PvP background and hides the environment
 * effect and place map; later opens only reactivate the stored screen.
 */
using UnityEngine;
using System.Collections;

public class UI_PvP : FeatureBase
{
    public static Transform ui_area_tr;

    public static GameObject pvp_select;
    public static UI_Area ui_area;

    void OnEnable()
    {
        this.gameObject.SetActive(false);
    }

    void Start()
    {
    }

    // Update is called once per frame
    void Update()
    {
    }

    public static void GotoPvPTop()
    {
        if (pvp_select == null)
        {
            showPvPSelect();
			ui_area.ui_pvpbg.SetActive(true);
			Singleton<UIManager>.I.UIEnvironmentScreenEffect.SetActive(false);
			ui_area.m_PlaceMap.SetActive(false);
        }
        else
        {
            pvp_select.SetActive(true);
        }
    }
    void OnButton(GameObject obj)
    {
        if (pvp_select == null)
        {
            showPvPSelect();
            // Unlike GotoPvPTop, the button also hides its own object on the first open.
            this.gameObject.SetActive(false);
			ui_area.ui_pvpbg.SetActive(true);
			Singleton<UIManager>.I.UIEnvironmentScreenEffect.SetActive(false);
			ui_area.m_PlaceMap.SetActive(false);
        }
        else
        {
            pvp_select.SetActive(true);
        }
    }

    public override void  AppendFeature(Transform parent, System.Collections.Hashtable ht)
    {
        transform.parent = parent;
        transform.localPosition = new Vector3(-298, -227, 0);
        // The hashtable must hold the area's Transform under "UI_Area_Tr".
        ui_area_tr = (Transform)ht["UI_Area_Tr"];
        ui_area = ui_area_tr.GetComponent<UI_Area>();
    }

    public static void showPvPSelect()
    {
        // Without a stored area transform nothing is created.
        if (ui_area_tr != null && (pvp_select == null))
			pvp_select = CNFeatureManager.I.AppendUI<PVP_Select>("PVP_Select", ui_area_tr, new System.Collections.Hashtable{{"UI_Area", ui_area}}).gameObject;
        if (pvp_select != null)
        {
            pvp_select.SetActive(true);
        }
    }

    public void ShowPvpUI()
    {
        // OnButton ignores its argument, so null is passed.
        OnButton(null);
    }
}
