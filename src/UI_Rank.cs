/*
 * Shows a rank in one of three ways. With extType set, it shows the number with a description.
 * Ranks 1 to 3 use an icon sprite, and any other rank uses a plain label.
 */
using UnityEngine;
using XeSys;

public class UI_Rank : MonoBehaviour
{
	[SerializeField]GameObject		m_LabelRankObj;
	[SerializeField]UILabel			m_RankLabel;

	[SerializeField]UILabel			m_RankLabelExt;
	[SerializeField]UILabel			m_RankDesc;
	[SerializeField]GameObject		m_LabelRankObjExt;

	[SerializeField]UISprite		m_RankIcon;
	
	public void Open( int rank, bool extType = false, string desc = "" )
	{
		// Hides all three displays first, so exactly one is active after each call.
		m_RankIcon.gameObject.SetActive( false );
		m_LabelRankObj.SetActive( false );
		m_LabelRankObjExt.SetActive( false );

		if( extType )
		{
			m_LabelRankObjExt.SetActive( true );
			
			m_RankLabelExt.text = rank.ToString();
			m_RankDesc.text = desc;
			return;
		}
		
		// Only ranks 1 to 3 get a sprite, named for example "rank_2". Zero, negative numbers and
		// ranks above 3 fall through to the label.
		if( rank > 0 && rank <= 3 )
		{
			m_RankIcon.gameObject.SetActive( true );
			m_RankIcon.spriteName = "rank_"+rank;
			return;
		}
		m_LabelRankObj.SetActive( true );
		m_RankLabel.text = rank.ToString();
	}
	
}
