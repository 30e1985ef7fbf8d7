/*
 * Counts a shown number up toward a target a step per frame and draws it with per-place digit
 * sprites and comma sprites. SetEndValue sets the target and step, and Update advances the count
 * and redraws on change.
 */
using UnityEngine;
using System.Collections.Generic;

public class UI_ItemIcon : MonoBehaviour
{

protected  int oldNum = -1;
protected int nowNum = 0;
protected int endNum = 0;
protected int addNum = 0;

[SerializeField]
protected GameObject icon;

[SerializeField]
protected List<exSprite> m_Numbers;

[SerializeField]
protected List<exSprite> m_Commas;

[SerializeField]
protected Color color;

public void SetEndValue( int value )
{
	// Caps at 99999 when there are five digit sprites.
	int maxValue = (int)Mathf.Pow(10, m_Numbers.Count)-1;
	value = Mathf.Min(value, maxValue);
	if( endNum != value )
	{
		endNum = value;
		int rest = endNum - nowNum;
		if( rest > 0 )
		{
			// Step is a thirtieth of the gap, at least 1: a gap of 300 climbs 10 per frame, about
			// 30 frames.
			addNum = Mathf.Max( 1, rest/30);
		}

        if (Singleton<GlobalDataManager>.I.m_Config.graphicsMode == ConfigModel.Param.GraphicsModeType.Quality)
        {
		    icon.transform.localScale = Vector3.one*1.5f;
		    iTween.ScaleTo( icon.gameObject, iTween.Hash("scale", Vector3.one, "time", 0.5f));
        }
	}
}

	void Update ()
	{
		if( endNum > nowNum )
		{
			nowNum += addNum;
			if( nowNum > endNum ) nowNum = endNum;
		}
		
		if( oldNum != nowNum )
		{
			{
				int remaining = nowNum;
				for( int i = 0; i < m_Numbers.Count; i++ )
				{
					exSprite ex = m_Numbers[i];
					int digit = remaining%10;
					// m_Numbers[0] is the ones place and leading zeros are hidden, so 1205 shows
					// four sprites.
					if( i == 0 || remaining > 0 )
					{
						ex.gameObject.SetActive( true );
						ex.SetSprite(ex.atlas, ex.atlas.GetIndexByName("battle_font_"+digit), false);
						ex.Commit();
					}
					else
					{
						ex.gameObject.SetActive( false );
					}
					remaining /= 10;
				}
			}
			{
				int remaining = nowNum;
				for( int i = 0; i < m_Commas.Count; i++ )
				{
					exSprite ex = m_Commas[i];
					// Comma i shows from 1000^(i+1) up.
					ex.gameObject.SetActive( remaining >= 1000 );
					remaining /= 1000;
				}
			}
			oldNum = nowNum;
		}
	}
}
