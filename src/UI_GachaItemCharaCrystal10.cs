/*
 * Handles a crystal gacha item with a one-play button and a ten-play button. OnButton turns the
 * pressed object's name into a Type and passes it, with this item, to m_OnButton. The handler can
 * read the master data for each play count from the two properties, and Height reports the
 * background sprite's height for layout.
 */
using System;
using UnityEngine;

/// <summary>
/// ガチャ項目.水晶ポット10回
/// </summary>
public class UI_GachaItemCharaCrystal10 : MonoBehaviour
{
	/// <summary>
	/// 種類
	/// </summary>
	public enum Type
	{
		Play1,		// 1回
		Play10,		// 10回
	}

	// ボタン押下
	public Action< Type, UI_GachaItemCharaCrystal10>	m_OnButton;
	
	// ガチャマスターデータ.1回
	public GachaMaster									m_GachaMaster1
	{
		get; set;
	}
	
	// ガチャマスターデータ.10回
	public GachaMaster									m_GachaMaster10
	{
		get; set;
	}

	//------------------------------------------------------------------------------.
	/// <summary>
	/// ボタン押下
	/// </summary>
	private void OnButton( GameObject buttonObj)
	{
		// The match is on exact object names. A press from any other object is ignored, and so is
		// a press when no handler is set.
		switch( buttonObj.name)
		{
			case "Button Play 1":
				if( m_OnButton != null)
					m_OnButton( Type.Play1, this);
				break;

			case "Button Play 10":
				if( m_OnButton != null)
					m_OnButton( Type.Play10, this);
				break;
		}
	}
	
	//------------------------------------------------------------------------------.
	/// <summary>
	/// 高さ
	/// </summary>
	public int Height
	{
		get	{ return m_SpriteBG.height; }
	}
	
	// 背景
	[SerializeField]
	private UISprite		m_SpriteBG;
}
