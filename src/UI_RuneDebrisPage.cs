/*
 * Slides a rune debris page in and routes its button presses by GameObject name. Each rune button
 * opens the synthesis view with the cached card debris of one rarity, and the cancel button calls
 * m_OnClose.
 */
using System;
using UnityEngine;

public class UI_RuneDebrisPage : MonoBehaviour
{
    [SerializeField] private UI_RuneDebrisSynthesis m_RuneSynthesis = null;
    [SerializeField] private UITexture[] m_RuneIcons = null;

    [SerializeField] private GameObject m_RootOutter = null;

    public Action m_OnClose = null;

    public void Open()
    {
        this.gameObject.SetActive(true);

        // Moves from local y -960 to the current position over 0.5 seconds, then pins y to 0 once
        // the tween completes.
        iTween.MoveFrom(m_RootOutter, iTween.Hash("y", -960f, "isLocal", true, "time", 0.5f, "oncomplete", new Action(() =>
        {
            Vector3 pos   = m_RootOutter.transform.localPosition;
            pos.y         = 0;
            m_RootOutter.transform.localPosition = pos;
        })));
    }


    public virtual void OnButton(GameObject buttonObj)
    {
        var colObject = buttonObj;

        // パネルボタンが押された
        switch (colObject.name)
        {
            // Rune 1 to 3 map to rarities 2 to 4 and to icon slots 0 to 2; names not listed here
            // are ignored.
            case "Rune 1":
                ShowRuneSynthesisDetail(2, m_RuneIcons[0]);
                break;


            case "Rune 2":
                ShowRuneSynthesisDetail(3, m_RuneIcons[1]);
                break;


            case "Rune 3":
                ShowRuneSynthesisDetail(4, m_RuneIcons[2]);
                break;


            // Button Cancel
            case "Button Cancel":
                ClosePage();
                break;
        }
    }


    private void ShowRuneSynthesisDetail(int rarity, UITexture runeIcon)
    {
        // FindAll gives an empty list when no debris has this rarity, and the view is opened with
        // that empty list anyway.
        var list = GAME_GLOBAL.I.CachedDebrisData.m_CardDebris.FindAll(item => item.rarity == rarity);

        m_RuneSynthesis.Open(list, rarity, runeIcon.mainTexture);
    }

    private void ClosePage()
    {
        // Only raises the callback; the page itself is not deactivated here.
        if (m_OnClose != null)
        {
            m_OnClose();
        }
    }
}
