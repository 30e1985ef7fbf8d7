/*
 * List item for a coop mission: it stores the mission, shows its name, and makes a click send
 * OnClickMissionItem to the given target object.
 */
using UnityEngine;

using Message = MessageBase;

public class UI_PortalMissionListItem : UI_PortalLocationListItemBase
{
	[SerializeField]
	private UILabel titleLabel;

	[SerializeField]
	private UIButtonMessage buttonMessage;

	public CoopQuestModel.Mission MissionData{ get; private set; }

	public void Setup(CoopQuestModel.Mission mission, GameObject target = null)
	{
		MissionData=mission;

		titleLabel.text = mission.name;

		buttonMessage.target = target;
		buttonMessage.functionName = "OnClickMissionItem";

	}

}
