/*
 * A store panel that exposes its name label and currency sprite through properties and reports
 * closing through the onClose callback. Open invokes only its completion callback and does nothing
 * with the url.
 */
using UnityEngine;
using System;

public class UI_Store : MonoBehaviour
{
    public const string UI_PATH = "Resources_CN/UI/Prefabs/UI_Store";

    [SerializeField]
    UILabel m_StoreName;
    [SerializeField]
    UIScrollView m_ProductsList;
    [SerializeField]
    UILabel m_TicketTime;
    [SerializeField]
    UISprite m_CurrencyIcon;
    [SerializeField]
    UILabel m_MyMoney;

    public System.Action onClose;

    public UI_Store()
    {
    }

    public void Open(string url, System.Action onComplete = null)
    {
        if (onComplete != null)
        {
            onComplete();
        }
    }

    /// <summary>
    /// Routes clicks by the clicked object's name: Back calls Close, Refresh does nothing, and
    /// other names are ignored.
    /// </summary>
    public void OnButton(GameObject gObj)
    {
        switch (gObj.name)
        {
            case "Button (Back)":
                Close();
                break;
            case "Button (Refresh)":
                {
                  
                    break;
                }
        }
    }

    public string StoreName
    {
        get
        {
            return m_StoreName.text;
        }
        set
        {
            m_StoreName.text = value;
        }
    }

    public string CurrencyIcon
    {
        get
        {
            return m_CurrencyIcon.spriteName;
        }
        set
        {
            m_CurrencyIcon.spriteName = value;
        }
    }

    /// <summary>
    /// Does not hide or destroy the panel; it only invokes onClose when one is set.
    /// </summary>
    void Close()
    {
        if (onClose != null)
        {
            onClose();
        }
    }

}
