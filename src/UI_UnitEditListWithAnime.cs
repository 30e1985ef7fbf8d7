/*
 * Hosts a UI_UnitEditList prefab and displays its camera's output as a texture. Awake instantiates
 * the list under the placeholder, raises its draw depth above the overall panel, destroys its
 * arrow and turns off deck changes and unit menu clicks. Open must run after Awake: it hides the
 * out-game menu and redirects the edit camera into a new 1024x512 render texture on m_Character.
 * It then opens the list and shows the overall panel.
 */
using UnityEngine;
using System;
using System.Collections.Generic;


/// UnitEdit后增加Anime效果
public class UI_UnitEditListWithAnime : MonoBehaviour
{
    private const float m_BlurInTime = 0.5f;
    private const float m_BlurOutTime = 0.3f;

    [SerializeField]
    private GameObject m_PlaceHolder;

    [SerializeField]
    private GameObject m_OverAll;

    [SerializeField]
    private GameObject m_Character;
    [SerializeField]
    private RenderTexture  m_CharTexture;


    private List<UnitModel.Param> units;
    private List<UnitModel.Param> m_UnitsEditing;

    private UI_UnitEditList m_UnitEditList;

    void Awake()
    {

        GameObject go = Instantiate(Resources.Load("UI/Prefabs/UI_UnitEditList")) as GameObject;
        if (go != null)
        {
            go.transform.localScale = Vector3.one;
            go.transform.localPosition = Vector3.zero;
            go.transform.SetParent(m_PlaceHolder.transform, false);

            m_UnitEditList = go.GetComponent<UI_UnitEditList>();

            int depth = m_OverAll.GetComponent<UIPanel>().depth;
            // Children get the overall panel depth plus one so the list draws above it.
            UI_Common.RecursivelyDepth(go, depth + 1);

            GameObject editListArrow = go.transform.Find("UnitsSelect/Arrow").gameObject;
            if (editListArrow != null)
            {
                editListArrow.SetActive(false);
                editListArrow.transform.parent = null;
                Destroy(editListArrow);
            }


            // Deck switching and the per-unit click menu are turned off inside this wrapper.
            m_UnitEditList.EnableChangeDeck = false;
            m_UnitEditList.EnableClickUnitMenu = false;
        }
    }

    void OnDestroy()
    {
        // Each editor makes its own render texture in Open; it is released with the editor.
        if (m_CharTexture != null)
            m_CharTexture.Release();
    }

    public void Open(List<UnitModel.Param> unitsEditing, List<UnitModel.Param> _units, Action<UnitModel.Param, UnitModel.Param[]> onClose)
    {
        units = _units;
        m_UnitsEditing = unitsEditing;

        Singleton<OutGameManager>.I.Menu.gameObject.SetActive(false);


        // 获取UI_EDIT摄像机
        Camera eidtCamera = m_UnitEditList.GetCamera();
        // Clearing to a transparent color lets the textured view blend with the UI behind it.
        eidtCamera.clearFlags = CameraClearFlags.Color;
        eidtCamera.backgroundColor = Color.clear;

        Vector3 eidtCameraPos = eidtCamera.transform.localPosition;
        eidtCameraPos.y = 3750.178f;
        eidtCamera.transform.localPosition = eidtCameraPos;
        // Aspect 2 matches the 1024x512 texture; halving the orthographic size halves the visible
        // height, so units render twice as large.
        eidtCamera.aspect = 2;
        eidtCamera.orthographicSize = eidtCamera.orthographicSize/2;

        // 绑定RenderTexture
        m_CharTexture = new RenderTexture(1024, 512, 8, RenderTextureFormat.ARGB32);
        
        UITexture t = m_Character.GetComponent<UITexture>();
        t.mainTexture = m_CharTexture;
        //小方阵
        t.width = 1300;
        // Integer math keeps the 2:1 ratio: 1300 * 512 / 1024 = 650.
        t.height = t.width*512/1024;

        eidtCamera.targetTexture = m_CharTexture;

        m_UnitEditList.transform.localPosition = Vector3.zero;
        // onClose is passed straight to the inner list, which decides when to call it.
        m_UnitEditList.Open(unitsEditing, units, onClose);

        m_OverAll.SetActive(true);
        m_OverAll.GetComponent<UIPanel>().depth = 0;


    }



}
