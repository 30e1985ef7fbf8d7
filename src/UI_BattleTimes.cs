/*
 * Shows the remaining daily battle count in a label and keeps this object at a fixed offset from a
 * followed object.
 */
using UnityEngine;

public class UI_BattleTimes : FeatureBase {

	public const string UI_PATH = "UI_BattleTimes";

	[SerializeField]
	public UILabel m_Text;
	private Vector3 delta;
	private GameObject follow;

	public GameObject Follow{
		get{
			return follow;
		}
		set{
			follow = value;
			// The offset is captured at assignment, so the follow target must be non-null when
			// set.
			delta = follow.transform.localPosition - this.transform.localPosition;
		}
	}

	public void Times(int dailyBattleTimes,int  userUsedBattleTimes){
		// Example: 5 daily battles with 2 used shows 3 remaining of 5.
		int margin = dailyBattleTimes - userUsedBattleTimes;
		string str = string.Format(Singleton<MessageManager>.I.GetMessage(Message.Common_msg.EVENT_BATTLE_TIMES_REMAINS2),
		                           margin,
		                           dailyBattleTimes
		                           );
		m_Text.text = str;

	}

	public void Update(){
		if(follow){
			if(follow.transform.localPosition - delta != this.transform.localPosition){
				this.transform.localPosition = follow.transform.localPosition - delta;
			}
		}

	}
}
