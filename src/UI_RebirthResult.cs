/*
 * Builds a grid of drop-item slots under m_PlaceCard when opened. Each instantiated
 * UI_ResultDropItem is kept in m_ResultDropItems.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using XeSys;
using XeApp.Game.Common;

public class UI_RebirthResult : MonoBehaviour
{
#region SerializeField
	[SerializeField] GameObject m_PlaceCard;
#endregion SerializeField

#region ExValiables

	private List<UI_ResultDropItem> m_ResultDropItems = new List<UI_ResultDropItem>();

	private int m_DropItemColNum = 8;
	private int m_DropItemRowNum = 3;
	private Vector3 m_DropItemMarginH = Vector3.right*80;
	private Vector3 m_DropItemMarginV = Vector3.down*80;

#endregion ExValiables

#region MonoBehaviour methods.

#endregion MonoBehaviour methods.

#region Event Handler.

	/// <summary>
	/// onComplete is neither stored nor invoked; the method only builds the grid.
	/// </summary>
	public void Open( Action<Dialog.Result> onComplete = null )
	{
		//--------------
		//アイコンの生成。
		//--------------
		InitUI();
	}


	private void InitUI()
	{
		// Creates 3 rows of 8 items. Row and column offsets add up, so row 1, column 2 lands at
		// (160, -80, 0). Each call adds another 24 items.
		for( int row = 0; row < m_DropItemRowNum; ++row )
		{
			for( int col = 0; col < m_DropItemColNum; ++col )
			{
				var go = Instantiate( Resources.Load( "Resources_CN/UI/Prefabs/Debris/UI_ResultDropItem_MD" ) ) as GameObject;
				go.transform.parent = m_PlaceCard.transform;
				go.transform.localScale = Vector3.one;
				go.transform.localPosition = m_DropItemMarginV*row+m_DropItemMarginH*col;

				var dropItem = go.GetComponent<UI_ResultDropItem>();
				m_ResultDropItems.Add( dropItem );

				//演出のため、深度を変更する
				foreach( UIWidget widget in go.transform.GetComponentsInChildren<UIWidget>() )
				{
					// Every widget inside each item is set to depth 62.
					widget.depth = 62;
				}
			}
		}
	}
#endregion Event Handler.

#region private methodes

#endregion privte methodes
}
