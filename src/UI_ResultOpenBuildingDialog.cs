/*
 * Shows a dialog that lists newly opened buildings, with at most four rows per page. Open creates
 * one list-item prefab per entry under the placeholder and stacks the rows 180 units apart. It
 * then grows the background to fit and scales the dialog in. A longer list is paged by putting the
 * remainder into the close callback. Close scales the dialog out, clears the collider sprite's
 * color and runs the stored callback, which for a paged list destroys the shown rows and opens the
 * next page.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

/* アイテム獲得ダイアログ */
public class UI_ResultOpenBuildingDialog : MonoBehaviour
{
	/* インスペクタ設定項目 */
	[SerializeField] UIButton m_Button;

	[SerializeField] UISprite m_SpriteBG;
	[SerializeField] UISprite m_SpriteBGColider;
	[SerializeField] GameObject m_DialogObj;
	[SerializeField] GameObject m_PlaceList;
	private Action m_OnClose;

	/// <summary>
	/// Each row sits 180 units below the previous one, and the absolute y of this margin also sizes
	/// the background.
	/// </summary>
	private Vector3 m_ListItemMargin = Vector3.down * 180.0f;
	
	public void Open( List<UI_ResultOpenBuildingListItem.OpenBuildingInfo> messageInfos, System.Action onClose)
	{
		// With null input nothing is shown and the callback runs at once; it is stored first, so
		// it still replaces m_OnClose.
		if(messageInfos ==  null)
		{
			m_OnClose = onClose;
			if(m_OnClose != null)
				m_OnClose();
			return;
		}
		// Example: 6 entries show entries 0-3 first, and closing that page clears the rows and
		// then opens entries 4-5 with the caller's onClose.
		if(messageInfos.Count > 4)
		{
			Open(messageInfos.GetRange(0,4), ()=>
			{
				foreach(Transform t in m_PlaceList.transform.GetComponentsInChildren<Transform>(true))
				{
					// GetComponentsInChildren includes the placeholder's own Transform, so it is
					// skipped to keep the container alive.
					if(m_PlaceList.transform.Equals(t)) continue;
					// Deactivating hides the row at once, since Destroy only takes effect at the
					// end of the frame.
					t.gameObject.SetActive(false);
					Destroy(t.gameObject);
				}
				Open(messageInfos.GetRange(4,messageInfos.Count - 4), onClose);
			});
			return;
		}
		m_OnClose = onClose;

		if(messageInfos.Count == 0)
		{
			if(m_OnClose != null)
				m_OnClose();
			return;
		}


		int index = 0;
		{//リスト生成
			foreach( UI_ResultOpenBuildingListItem.OpenBuildingInfo info in messageInfos )
			{
				GameObject itemObject = Instantiate(Resources.Load("UI/Prefabs/UI_ResultOpenBuildingListItem")) as GameObject;
				var item = itemObject.GetComponent<UI_ResultOpenBuildingListItem>();

				item.transform.parent = m_PlaceList.transform;
				item.transform.localPosition = m_ListItemMargin * index;
				item.transform.localScale = Vector3.one;

				item.SetItem(info);
				
				itemObject.layer = LayerMask.NameToLayer("SystemGUI");

				++index;
			}
		}

		// Example: 3 rows give 200 + |-180 * 3| = 740.
		m_SpriteBG.height = 200 + (int)Mathf.Abs(m_ListItemMargin.y * index);
	
		iTween.ScaleFrom(m_DialogObj,iTween.Hash(
			"scale", Vector3.zero,
			"isLocal", true,
			"time", 0.5f,
			"delay", 0f,
			"oncomplete", (Action)(()=>{})
		));
	}

	public void Close()
	{
		iTween.ScaleTo(m_DialogObj,iTween.Hash(
			"scale", Vector3.zero,
			"isLocal", true,
			"time", 0.25f,
			"delay", 0f,
			"oncomplete", (Action)(()=>{})
		));

		m_SpriteBGColider.color = Color.clear;

		// The callback runs right away, while the scale-out tween is still playing.
		if(m_OnClose != null)
			m_OnClose();
	}

	/* ボタンハンドラ */
	private void OnButton(GameObject buttonObj)
	{
		switch(buttonObj.name)
		{
		case "Button OK":
			Close();
			break;

		default:
			/* NOP */
			break;
		}
	}
}
