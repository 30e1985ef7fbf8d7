// Stand-in for NGUI's UIPopupList: a drop-down choice among its items; value is the chosen one.
using System.Collections.Generic;
using UnityEngine;

public class UIPopupList : MonoBehaviour
{
	public List<string> items = new List<string>();

	[SerializeField] string mSelectedItem;

	public string value
	{
		get { return mSelectedItem; }
		set { mSelectedItem = value; }
	}
}
