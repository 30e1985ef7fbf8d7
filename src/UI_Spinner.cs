/*
 * Steps an NGUI input through either a string list or an integer range, wrapping at both ends.
 * Left and right arrow clicks route through OnButton to PreValue and NextValue, which read the
 * current index or input text and write the new value back into the input. In numeric mode,
 * OnInputChange clamps typed text and stores accepted text in m_CurrValue, and SetValue lets code
 * set the value directly.
 */
using UnityEngine;
using System.Collections.Generic;

public class UI_Spinner : MonoBehaviour
{
	//	===============================
	//	定数
	//	===============================
	public enum Type
	{
		StringList,
		Numeric,
	}
	
	//	===============================
	//	むき出しパラメータ
	//	===============================
	[HideInInspector][SerializeField] public Type m_Type;
	
	[SerializeField][HideInInspector] UIInput m_Input;
	[SerializeField][HideInInspector] int mMinValue;
	[HideInInspector][SerializeField] int mMaxValue;
	
	public List<string> m_StringList;
    public int m_CurrIndex;
	
	public string m_CurrValue;
	
	//	===============================
	//	メソッド
	//	===============================
	void Start()
	{
		if( m_Type == Type.StringList )
		{
			//	箱型コライダー無効化
			m_Input.GetComponent<BoxCollider>().enabled = false;
			
			//	デフォルト値の代入
			m_CurrIndex = 0;
			// Requires a non-empty list; an empty one throws here.
			m_Input.value = m_StringList[m_CurrIndex];
		}
		else if( m_Type == Type.Numeric )
		{
			//	デフォルト値の代入
			m_Input.value = mMinValue.ToString();
			m_Input.validation = UIInput.Validation.Integer;
		}
	}
	
	public void OnButton( GameObject gObj )
	{
		// Matches the clicked object's exact name, so the arrow objects must keep these names for
		// the buttons to work.
		switch( gObj.name )
		{
			case "Left Arror":
				PreValue();
				
				break;
			
			case "Right Arror":
				NextValue();
				
				break;
		}
	}
	
	void NextValue()
	{
		if( m_Type == Type.StringList )
		{
			m_CurrIndex++;
			
			//	配列越え処理
			if( m_CurrIndex >= m_StringList.Count )
			{
				m_CurrIndex = 0;
			}
			
			m_Input.value = m_StringList[m_CurrIndex];
		}
		else if( m_Type == Type.Numeric )
		{
			// Parses the input text, so text that is not an integer throws; e.g. with range 1 to
			// 5, a value of 5 becomes 6 and wraps to 1.
			int num = int.Parse( m_Input.value );
			num ++;
			
			//	配列越え処理
			if( num > mMaxValue )
			{
				num = mMinValue;
			}
			
			m_Input.value = num.ToString();
		}
	}
	
	void PreValue()
	{
		if( m_Type == Type.StringList )
		{
			m_CurrIndex--;
			
			//	配列越え処理
			if( m_CurrIndex < 0 )
			{
				m_CurrIndex = m_StringList.Count - 1;
			}
			
			m_Input.value = m_StringList[m_CurrIndex];
		}
		else if( m_Type == Type.Numeric )
		{
			int num = int.Parse( m_Input.value );
			num --;
			
			//	配列越え処理
			if( num < mMinValue )
			{
				num = mMaxValue;
			}
			
			m_Input.value = num.ToString();
		}
	}
	
	/// <summary>
	/// 数値入力時の処理
	/// </summary>
	public void OnInputChange()
	{
		int tryValue = 0;
		// Unparsable text counts as 0 before clamping: with range 1 to 10, "abc" becomes 0 and the
		// input is reset to "1".
		if(int.TryParse(m_Input.value,out tryValue) == false)
		{
			tryValue = 0;
		}
		
		//	最小値未満が入力
		if(tryValue < mMinValue)
		{
			// Out-of-range text is rewritten and m_CurrValue keeps its old value; only in-range
			// text is stored.
			m_Input.value = mMinValue.ToString();
			return;
		}
		
		//	最大値超過が入力
		if(tryValue > mMaxValue)
		{
			m_Input.value = mMaxValue.ToString();
			return;
		}
		
		//	数値保存
		m_CurrValue = m_Input.value;
	}
	
	/// <summary>
	/// 値を代入
	/// </summary>
	public void SetValue(int value)
	{
		if( m_Type == Type.StringList )
		{
			// Only negative indexes are wrapped, to the last entry; other indexes are used as
			// given.
			m_CurrIndex = value;
			
			//	配列越え処理
			if( m_CurrIndex < 0 )
			{
				m_CurrIndex = m_StringList.Count - 1;
			}
			
			m_Input.value = m_StringList[m_CurrIndex];
		}
		else if( m_Type == Type.Numeric )
		{
			m_CurrValue = value.ToString();
			int num = int.Parse( m_CurrValue );
			
			//	配列越え処理
			if( num < mMinValue )
			{
				// Below the minimum wraps to the maximum, e.g. range 1 to 10 and SetValue(0) gives
				// 10; larger values are not checked here.
				num = mMaxValue;
			}
			
			m_Input.value = num.ToString();
			
			m_CurrValue = num.ToString();
		}
	}
}
