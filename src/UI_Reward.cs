/*
 * Shows one reward entry as an icon with either a short caption or a block of text lines, chosen
 * by the entry's Type. Awake saves the prefab's starting positions, font sizes and pivots, and
 * adds the icon. Each Set call first restores that saved state, so one instance can be filled
 * again and again. For most types the text and layout are done in a callback passed to m_Icon.Set,
 * not in Set itself. The layout helpers read the icon and text widths and centre the whole row on
 * the local origin.
 */
using UnityEngine;
using System;

public class UI_Reward : FeatureBase
{
	#region Unity Methods

	[SerializeField]
	public GameObject m_DetailPanel;

	[SerializeField]
	public GameObject m_SimplePanel;

	[SerializeField]
	public UILabel m_TextAbove;

	[SerializeField]
	public UISprite m_Line;

	[SerializeField]
	public UILabel m_TextBelow;

	[SerializeField]
	public UILabel m_Text;

	[SerializeField]
	public GameObject m_PlaceHolder;

	public GameObject[] m_Stars = new GameObject[6];

	public UI_RewardIcon m_Icon;

	private Vector4 iconVector;
	
	private int simpleTextSize;
	
	private Vector3 m_TextAboveVector;
	
	private Vector3 m_TextBelowVector;
	
	private int    m_TextBelowFontSize;

	private UIWidget.Pivot pivotAbove;
	
	private UIWidget.Pivot pivotBelow;

	/// <summary>
	/// Saves the starting layout that Set puts back on each call. The icon prefab is parented only
	/// when the placeholder has no children yet.
	/// </summary>
	private void Awake()
	{
		iconVector = m_PlaceHolder.transform.localPosition;
		simpleTextSize = m_Text.GetComponent<UILabel> ().fontSize;

		m_TextAboveVector = m_TextAbove.transform.localPosition;
		m_TextBelowVector = m_TextBelow.transform.localPosition;
		m_TextBelowFontSize = m_TextBelow.GetComponent<UILabel> ().fontSize;

		pivotAbove = m_TextAbove.pivot;
		pivotBelow = m_TextBelow.pivot;

		// Instantiate Icon
		GameObject go = UnityEngine.Object.Instantiate(Resources.Load ("UI/Prefabs/UI_RewardIcon")) as GameObject;

		if ( go != null && m_PlaceHolder.transform.childCount == 0 )
		{
			// set parent
			go.transform.parent = m_PlaceHolder.transform;
			go.transform.localPosition = Vector3.zero;
			m_Icon = go.GetComponent<UI_RewardIcon>();
		}
	}

	private int _depth;
	
	/// <summary>
	/// Draws lines, labels and stars at depth+1 and the icon at depth+2, so the icon is drawn above
	/// them; every m_Stars entry needs a UISprite.
	/// </summary>
	public int depth
	{
		get 
		{ 
			return _depth;
		}
		set
		{ 
			// cache depth we assigned
			_depth = value;

			// line
			m_Line.GetComponent<UISprite>().depth = _depth+1;
			
			// above text
			m_TextAbove.GetComponent<UILabel>().depth = _depth+1;
			
			// below text
			m_TextBelow.GetComponent<UILabel>().depth = _depth+1;

			// simple text
			m_Text.GetComponent<UILabel>().depth = _depth+1;
			
			// star
			foreach( GameObject star in m_Stars )
			{
				star.GetComponent<UISprite>().depth = _depth+1;
			}
			
			// icon
			if ( m_Icon != null )
			{
				m_Icon.depth = _depth+2;
			}

		}
	}

	/// <summary>
	/// Centres the icon, a 10-unit gap and the caption as one row; with iconWd 100 and txtWd 200,
	/// totalWd is 310, the icon centre goes to -105 and the caption to -45, just right of the
	/// icon's edge at -55 plus the gap.
	/// </summary>
	private void SetPositionForSimplePanel()
	{
		var iconDim = m_Icon.Dimensions();
		var iconWd = iconDim.z - m_Icon.Dimensions ().x;
		var txtDim = m_Text.GetComponent<UILabel>().drawingDimensions;
		var txtWd = txtDim.z - txtDim.x;
		var totalWd = txtWd + iconWd + 10;

		m_PlaceHolder.gameObject.transform.localPosition = new Vector3(-totalWd/2 + iconWd/2, 0f, 0f);
		
		m_Text.gameObject.transform.localPosition = new Vector3( totalWd/2 - txtWd, 0f, 0f);
	}

	/// <summary>
	/// Puts the icon and the detail panel side by side with no gap; with lineWd 300 and iconWd 100,
	/// total is 400, the icon centre goes to -150 and the panel centre to 50.
	/// </summary>
	private void SetPositionForDetailPanel()
	{
		var lineDim = m_Line.GetComponent<UISprite>().drawingDimensions;
		var lineWd  = lineDim.z - lineDim.x;
		
		var iconDim = m_Icon.Dimensions();
		var iconWd  = iconDim.z - iconDim.x; 

		float total = lineWd + iconWd;

		m_PlaceHolder.gameObject.transform.localPosition  = new Vector3(-total/2 + iconWd/2, 0f, 0f);
		m_DetailPanel.gameObject.transform.localPosition  = new Vector3( total/2 - lineWd/2, 0f, 0f);
	}

	/// <summary>
	/// Sizes the text column by the wider of the two labels and centres each label in it after the
	/// icon and a 10-unit gap; with top 120, bottom 80 and icon 100, total is 230, the icon goes to
	/// -65, the top label to 55 and the bottom label to 35.
	/// </summary>
	private void SetPositionForNoLineMode()
	{
		var topDim = m_TextAbove.drawingDimensions;
		var bottomDim = m_TextBelow.drawingDimensions;
		var topWd = topDim.z - topDim.x;
		var bottomWd = bottomDim.z - bottomDim.x;
		var larger = topWd > bottomWd ? topWd : bottomWd;
		
		var iconDim = m_Icon.Dimensions();
		var iconWd  = iconDim.z - iconDim.x; 
		
		float total = larger + iconWd + 10;
		
		m_PlaceHolder.gameObject.transform.localPosition  = new Vector3(-total/2 + iconWd/2, 0f, 0f);
		
		// The ±15 y shifts are applied to the current position, so they don't build up only
		// because Set restores the saved positions first.
		m_TextAbove.gameObject.transform.localPosition = new Vector3(total/2 - larger + topWd/2, 
		                                                             m_TextAbove.gameObject.transform.localPosition.y - 15f, 
		                                                             0f);
		m_TextBelow.gameObject.transform.localPosition = new Vector3(total/2 - larger + bottomWd/2, 
		                                                             m_TextBelow.gameObject.transform.localPosition.y + 15f, 
		                                                             0f);
	}

	#endregion
	
	/// <summary>
	/// Hides every panel and star and restores the saved layout before choosing a branch, so
	/// nothing left over from an earlier entry stays on screen.
	/// </summary>
	public void Set( VipRewardTemplate entry )
	{
		// deactivate panels
		m_DetailPanel.SetActive( false );
		m_SimplePanel.SetActive( false );
		// All stars are hidden here; a weapon reward shows the ones it needs.
		foreach( GameObject star in m_Stars )
		{
			star.SetActive ( false );
		}

		// reset
		m_PlaceHolder.transform.localPosition = iconVector;
		m_Text.GetComponent<UILabel> ().fontSize = simpleTextSize;

		m_TextAbove.transform.localPosition = m_TextAboveVector;
		m_TextBelow.transform.localPosition = m_TextBelowVector;
		m_TextBelow.GetComponent<UILabel> ().fontSize = m_TextBelowFontSize;
		m_Line.gameObject.SetActive( true );
		m_TextAbove.gameObject.SetActive( true );
		m_TextAbove.pivot = pivotAbove;
		m_TextBelow.pivot = pivotBelow;

		// Exp lays out right away and does not wait for the icon callback.
		if ( entry.Type == VipRewardTemplate.TypeIndex.Exp )
		{
			m_DetailPanel.SetActive( false );
			m_SimplePanel.SetActive( true );

			m_Text.text = string.Format( Singleton<MessageManager>.I.GetMessage( Message.Common_msg.TASK_REWARD_EXP_NUMBER ), entry.Num );
			m_Text.GetComponent<UILabel>().fontSize = 28;
			m_Icon.Set( entry, null );

			SetPositionForSimplePanel();
		}

		else if ( entry.Type == VipRewardTemplate.TypeIndex.Eather || entry.Type == VipRewardTemplate.TypeIndex.Mate )
		{
			m_DetailPanel.SetActive( false );
			m_SimplePanel.SetActive( false );
			m_Icon.Set( entry, null );
		}

		else if ( entry.Type == VipRewardTemplate.TypeIndex.Gold || 
		          entry.Type == VipRewardTemplate.TypeIndex.Soul || 
		          entry.Type == VipRewardTemplate.TypeIndex.Crystal || 
		          entry.Type == VipRewardTemplate.TypeIndex.Point ||
		          entry.Type == VipRewardTemplate.TypeIndex.ArenaPoint)
		{
			// "#,###" adds thousands separators and turns 0 into an empty string; Point and
			// ArenaPoint fall to default, which formats entityNum with the same message as
			// Crystal.
			switch ( entry.Type )
			{
			case VipRewardTemplate.TypeIndex.Gold:
				m_Text.text = string.Format(Singleton<MessageManager>.I.GetMessage(Message.Common_msg.TASK_REWARD_GOLD),entry.Num.ToString("#,###"));
				break;
			case VipRewardTemplate.TypeIndex.Soul:
				m_Text.text = string.Format(Singleton<MessageManager>.I.GetMessage(Message.Common_msg.TASK_REWARD_SOUL), entry.Num.ToString("#,###"));
				break;
			case VipRewardTemplate.TypeIndex.Crystal:
				m_Text.text = string.Format(Singleton<MessageManager>.I.GetMessage(Message.Common_msg.TASK_REWARD_CRYSTAL), entry.entityNum.ToString("#,###"));
				break;
			default:
				m_Text.text = string.Format(Singleton<MessageManager>.I.GetMessage(Message.Common_msg.TASK_REWARD_CRYSTAL), entry.entityNum.ToString("#,###"));
				break;
			}
			// Layout and showing the simple panel wait for the icon's callback, so the caption is
			// placed using the icon's finished size.
			m_Icon.Set( entry, delegate() 
	            {		
					SetPositionForSimplePanel();
				
					m_DetailPanel.SetActive( false );
					m_SimplePanel.SetActive( true );
				} 
			);
		}
		
		else
		{
			// Every other type does all its text, layout and panel showing inside the icon
			// callback, so none of it happens unless the icon calls it.
			m_Icon.Set( entry, delegate() 
			            {
							switch( entry.Type )
							{
							case VipRewardTemplate.TypeIndex.Weapon:

								m_TextBelow.text = string.Format(Singleton<MessageManager>.I.GetMessage(Message.Common_msg.TASK_REWARD_WEAPON_NAME), entry.name );
							
								SetPositionForDetailPanel();

								Vector3 vec = m_DetailPanel.gameObject.transform.localPosition;
								// Moves the detail panel 60 units left of the position
								// SetPositionForDetailPanel gave it.
								m_DetailPanel.gameObject.transform.localPosition = new Vector3( vec.x-60, vec.y, vec.z );

								string[] paramArray = entry.value.Split(',');
						
								// A three-part value replaces the description line with stars; the
								// third part is the star count and int.Parse throws if it is not a
								// number.
								if ( paramArray.Length == 3 )
								{
									m_TextAbove.gameObject.SetActive( false );

									int stars = int.Parse( paramArray[2] );
									int count = 0;
									foreach( GameObject go in m_Stars )
									{
										UISprite sprite = go.GetComponent<UISprite>();
										// Every star gets the sprite for the total count, and only
										// the first stars count are shown; with 6 or more, all six
										// show.
										sprite.spriteName = string.Format("icn_raritystar_{0:00}", stars);
										go.SetActive( count < stars );
										count++;
									}

									float max = 43;
									Vector3 starVec = m_Stars[0].transform.localPosition;
									// Only the first star is moved; for 3 stars, starWd is 65 and
									// its x becomes 43 + 32.5 - 12.5 = 63.
									float starWd = 25 + 20 * (float)(stars-1);
									max += starWd/2 -12.5f;
									starVec.x = max;
									m_Stars[0].transform.localPosition = starVec;
								}
								else
								{
									m_TextAbove.gameObject.SetActive( true );
									m_Stars[0].SetActive ( false );
									m_TextAbove.text = string.Format(Singleton<MessageManager>.I.GetMessage(Message.Common_msg.TASK_REWARD_WEAPON_DESC), entry.desc );
								}
								break;
							// Building sets no text, but it still reaches the code below that
							// shows the detail panel.
							case VipRewardTemplate.TypeIndex.Building:
								break;
							case VipRewardTemplate.TypeIndex.Card:
								m_TextAbove.text = string.Format(Singleton<MessageManager>.I.GetMessage(Message.Common_msg.TASK_REWARD_CARD_NAME), entry.name );
								m_TextBelow.text = string.Format(Singleton<MessageManager>.I.GetMessage(Message.Common_msg.TASK_REWARD_CARD_DESC), entry.desc );
								
								SetPositionForDetailPanel();
								break;
							case VipRewardTemplate.TypeIndex.Item:
								// The item branches hide the line and use the larger 28-size
								// bottom text, then lay out without a line.
								if ( entry.Group == ItemModel.Param.CategoryGroup.Debris_Weapon )
								{
									m_TextAbove.text = string.Format(Singleton<MessageManager>.I.GetMessage(Message.Common_msg.TASK_REWARD_WEAPON_FRAGMENT_NAME), entry.name );
									m_TextBelow.text = string.Format(Singleton<MessageManager>.I.GetMessage(Message.Common_msg.TASK_REWARD_WEAPON_FRAGMENT_DESC), entry.entityNum );
									m_TextBelow.GetComponent<UILabel>().fontSize = 28;
									m_Line.gameObject.SetActive( false );
									
									SetPositionForNoLineMode();
								}
								else if ( entry.Group == ItemModel.Param.CategoryGroup.Debris_Character )
								{
									m_TextAbove.text = string.Format(Singleton<MessageManager>.I.GetMessage(Message.Common_msg.TASK_REWARD_CARD_FRAGMENT_NAME), entry.name );
									m_TextBelow.text = string.Format(Singleton<MessageManager>.I.GetMessage(Message.Common_msg.TASK_REWARD_CARD_FRAGMENT_DESC), entry.entityNum );
									m_TextBelow.GetComponent<UILabel>().fontSize = 28;
									m_Line.gameObject.SetActive( false );
									
									SetPositionForNoLineMode();
								}
								else
								{
									m_Line.gameObject.SetActive( false );
									m_TextBelow.GetComponent<UILabel>().fontSize = 28;
									m_TextAbove.text = string.Format(Singleton<MessageManager>.I.GetMessage(Message.Common_msg.TASK_REWARD_ITEM_NAME), entry.name );
									m_TextBelow.text = string.Format(Singleton<MessageManager>.I.GetMessage(Message.Common_msg.TASK_REWARD_ITEM_NUMBER), entry.Num );
									m_Line.gameObject.SetActive( false );
									
									SetPositionForNoLineMode();
								}
								break;
							}



							// Shown for every type that reaches this callback, Building and types
							// with no case included.
							m_DetailPanel.SetActive( true );
							m_SimplePanel.SetActive( false );

						}
			            );
		}
	}

}
