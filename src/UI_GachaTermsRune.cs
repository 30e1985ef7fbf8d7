/*
 * Shows gacha terms text and grows its label and background to fit the number of lines. SetTerms
 * sets the text and sizes both widgets, and Height then returns the stored background height for
 * layout.
 */
using UnityEngine;
using System;

/// <summary>
/// ガチャ文言のルーン表記メニュー
/// </summary>
public class UI_GachaTermsRune : MonoBehaviour
{
	[SerializeField]
	private float m_height;

	[SerializeField] 
	private UISprite spriteBG;

	[SerializeField]
	private UILabel labelTerms;

	/// <summary>
	/// 高さ
	/// </summary>
	public float Height
	{
		get{ return m_height;}
	}

	/// <summary>
	/// 文字列の●行分か
	/// </summary>
	private int getStringLineCount( string str)
	{
		if( string.IsNullOrEmpty( str))
			return 1;

		// The line count is the number of newline characters plus one. For example, "a\nb\nc" has
		// length 5, or 3 without newlines, which gives 2 + 1 = 3 lines.
		return str.Length - str.Replace("\n", string.Empty).Length + 1;
	}
	

	/// <summary>
	/// 文言のテキスト情報をセットする
	/// </summary>
	/// <param name="term">Term.</param>
	public void SetTerms( string term)
	{
		if( null != labelTerms && null != spriteBG)
		{
			labelTerms.text = term;
			var lines = getStringLineCount( term);
			// Two extra lines of height are reserved for the title. For example, font size 20 with
			// 3 lines gives a label height of 100, a background of 144 and a Height of 144.
			labelTerms.height = labelTerms.fontSize * (lines+2); // タイトル含
			spriteBG.height = labelTerms.height + 44;
			m_height = spriteBG.height;
		}
	}
}
