/*
 * Fills one reward row. It sets the message label, then creates a present-icon prefab under the
 * icon placeholder, on the WCAT_UI layer, centered and scaled up 1.7 times. Finally it passes the
 * row's icon info to that icon.
 */
using UnityEngine;

/* 報酬ダイアログのリストに表示するアイテムの情報 */
public class UI_ResultRewardListItem : MonoBehaviour
{
    /* インスペクタ設定項目 */
    [SerializeField]    private UILabel m_LabelMessage;
    [SerializeField]    private GameObject m_PlacePresentIcon;

    private UI_PresentIcon m_PresentIcon;

    public void SetItem(UI_ResultRewardDialog.ListItemData data)
    {
        /* メッセージの設定 */
        m_LabelMessage.text = data.message;

        /* アイコンの設定 */
        GameObject iconPrefab = Instantiate(Resources.Load("UI/Prefabs/UI_PresentIcon")) as GameObject;
        // The layer is set on the whole hierarchy, not just the root, so every part of the icon is
        // on it.
        Util.SetLayerInChildren(iconPrefab.transform, "WCAT_UI");
        iconPrefab.transform.parent = m_PlacePresentIcon.transform;
        iconPrefab.transform.localPosition = Vector3.zero;
        iconPrefab.transform.localScale = Vector3.one * 1.7f;
        m_PresentIcon = iconPrefab.GetComponent<UI_PresentIcon>();
        m_PresentIcon.SetPresent(data.iconInfo);
    }
}
