/*
 * Renders one server-partition entry in a selection list. Assigning PartitionInfo fills in the
 * labels, the state badge and the colors, and a click passes the assigned info to onChoose.
 */
using UnityEngine;
using XeSys;
using TownCommon;
using System;
using XeApp.Game.Common;

public class UI_ServerPartitionItem : MonoBehaviour {

	/// <summary>
	/// Resource path of the prefab for this item.
	/// </summary>
	public const string PATH = "Resources_CN/UI/Prefabs/UI_PartitionSelectItem";

	public Action<ServerPartitionInfo> onChoose;

	private ServerPartitionInfo m_PartitionInfo;

    public UILabel partitionName;
    public UILabel serverName;
    public UILabel partitionState;
	public UISprite state;
	public UILabel noPartitionHint;
	public GameObject recommendIcon;

	public Color COLOR_CROWDED = new Color32(0xff,0xff,0x00,0xff);
	public Color COLOR_FULLED = new Color32(0xdc,0x2d,0x00,0xff);
	public Color COLOR_MAINTAIN = new Color32(0x7d,0x7d,0x7d,0xff);
	public Color COLOR_RECOMMD = new Color32(0x1c,0x84,0x00,0xff);
	public Color COLOR_INFO = new Color32(0x44,0x30,0x05,0xff);

	/// <summary>
	/// Assigning null only toggles the "Info" child off; the labels keep whatever they showed
	/// before.
	/// </summary>
	public ServerPartitionInfo PartitionInfo
	{
		get
		{
			return m_PartitionInfo;
		}
		set
		{
			m_PartitionInfo = value;
			ShowNotPartitionHint( m_PartitionInfo == null );
	        if (m_PartitionInfo != null)
	        {
				// The sequence number is padded to two digits, so 5 becomes "05", and then the
				// unit message is appended.
				partitionName.text = m_PartitionInfo.sequence.ToString ().PadLeft (2,'0') + Singleton<MessageManager>.I.GetMessage( Message.Common_msg.SERVER_PARTITION_UNIT );
	            serverName.text = m_PartitionInfo.name;

				if ( m_PartitionInfo.hasCharacter )
					recommendIcon.SetActive(true);
				else
					recommendIcon.SetActive(false);
				state.gameObject.SetActive(true);
				Color stateFontColor = Color.white;
				Color fontColor = COLOR_INFO;
				// CROWDED and FULLED pick a badge sprite and a state color. MAINTAIN hides the
				// badge, shows the maintenance text and grays the name labels too. RECOMMEND
				// changes only the sprite. Any other status keeps the previous sprite name.
				switch( m_PartitionInfo.status )
				{
				case( PartitionStatus.CROWDED ):
					state.spriteName = "service_crowd_label";
					stateFontColor = COLOR_CROWDED;
					break;
				case( PartitionStatus.FULLED ):
					state.spriteName = "service_full_label";
					stateFontColor = COLOR_FULLED;
					break;
				case( PartitionStatus.MAINTAIN ):
					state.spriteName = "service_full_label";
					state.gameObject.SetActive(false);
					// partitionState is switched on only in this branch; the other branches leave
					// its active state unchanged.
					partitionState.gameObject.SetActive(true);
					partitionState.text = Singleton<MessageManager>.I.GetMessage( Message.Common_msg.STATE_SERVER_PARTITION_MAINTAIN );
					fontColor = stateFontColor = COLOR_MAINTAIN;
					break;
				case( PartitionStatus.RECOMMEND ):
					state.spriteName = "service_recommend_label";
					break;
				default:
					break;
				}

				partitionState.color = stateFontColor;
				partitionName.color = serverName.color = fontColor;
            }
		}
	}
    void OnClick()
    {
		// Passes the currently assigned info, which may be null.
		if ( onChoose != null )
			onChoose( m_PartitionInfo );
    }
	void ShowNotPartitionHint(bool active)
	{
		// The "Info" child is shown when info is present and hidden when it is null. When no such
		// child exists, nothing happens.
		Transform t = transform.FindChild( "Info" );
		if ( t != null )
			t.gameObject.SetActive(!active);
	}

}
