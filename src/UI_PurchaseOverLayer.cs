/*
 * Singleton overlay exposing its label's text and a write-only switch that shows or hides the
 * object.
 */
using UnityEngine;

public class UI_PurchaseOverLayer : Singleton<UI_PurchaseOverLayer>
{
	public UILabel content;
	public string currentTxt {
		get {return content.text;}
		set {content.text = value;}
	}
	
	public bool setCurrentState
	{
		set{
			gameObject.SetActive(value);
		}
	}
}
