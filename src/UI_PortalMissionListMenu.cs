/*
 * Builds the portal's coop mission list from Portal.CoopQuest: one banner per regular mission,
 * then one per event mission, each badged from the coop quests of its location. Banners are
 * stacked 180 units apart, and with six or more a dummy label's height and centre are set to span
 * them. Choosing a regular banner (through the OnClickMissionItem message) or an event banner
 * (through its open callback) sets GlobalDataManager's current location, hands the banners near
 * screen centre to the top info for a forward animation, then plays the portal counter animation
 * and finally calls the Portal's select method. Close and OnDestroy destroy all banners.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

using Message = MessageBase;

public class UI_PortalMissionListMenu : MonoBehaviour
{
	[SerializeField]
	GameObject m_CoopDisable;

	[SerializeField]
	UILabel m_dummyLabel;

	public GameObject Owner
	{ get; set; }
		
	public UI_Portal Portal
	{ get; set; }

	/// <summary>
	/// Holds both banner kinds in creation order; positioning, the hand-over for animation, and
	/// teardown all iterate it.
	/// </summary>
	private List<GameObject> itemList=new List<GameObject>();

	public void Open()
	{
		CreateListItem();
	}

	public void Close()
	{
		DestroyListItem();
	}

	void OnDestroy()
	{
		Close();
	}

	void CreateListItem()
	{
		// The disabled overlay is shown only when both mission lists are empty.
		bool isEnabled = (Portal.CoopQuest.coopLists.Count + Portal.CoopQuest.coopEventLists.Count) > 0;
		m_CoopDisable.SetActive(!isEnabled);

		foreach (CoopQuestModel.Mission mission in Portal.CoopQuest.coopLists)
		{
			GameObject go = GenerateMissionBanner (mission);
            itemList.Add(go);
		}

		foreach (CoopQuestModel.EventMission mission in Portal.CoopQuest.coopEventLists)
		{
			GameObject go = GenerateMissionEventBanner (mission);
            itemList.Add(go);
		}

        // Spacing between banners is 180 units for any count.
        int offset = (itemList.Count > 5) ? 180 : 180;
        float lastY;
        // Top y is -180 for up to 2 banners, otherwise (count - 3) * 180 capped at 386; 4 banners
        // give rows at 180, 0, -180, -360, and 7 banners give 720, capped to 386.
        if (2 >= itemList.Count)
        {
            lastY = -180.0f;
        }
        else
        {
            lastY = (itemList.Count - 3) * offset;
        }
        float clipY = 386.0f;
		if(lastY>=clipY)
        {
			lastY = clipY;
		}
        for (int index = 0; index < itemList.Count; index++)
        {
            itemList[index].transform.localPosition = Vector3.up * (lastY - (offset * index));
        }
        // With six or more banners the label height is the first-to-last span plus 320 and its
        // centre sits 19 above their midpoint; 6 banners from 386 to -514 give height 1220 and
        // centre y -45.
        if (6 <= itemList.Count)
        {
            m_dummyLabel.height = (int)(itemList.First().transform.localPosition.y - itemList.Last().transform.localPosition.y) + 320;
            m_dummyLabel.gameObject.transform.localPosition
                = new Vector3(m_dummyLabel.gameObject.transform.localPosition.x,
                              (itemList.First().transform.localPosition.y + itemList.Last().transform.localPosition.y) / 2 + 19,
                              m_dummyLabel.gameObject.transform.localPosition.z);
        }
	}

	GameObject GenerateMissionBanner( CoopQuestModel.Mission mission )
	{
		// Passing this object as target makes the banner's click arrive at OnClickMissionItem
		// here.
		GameObject go = Instantiate (Resources.Load ("UI/Prefabs/Portal/UI_PortalMissionListItem")) as GameObject;
		go.transform.parent = gameObject.transform;
		go.transform.localPosition = Vector3.zero;
		go.transform.localScale = Vector3.one;

		UI_PortalMissionListItem item = go.GetComponent<UI_PortalMissionListItem>();
		item.Setup( mission, gameObject );
		item.SetQuestStatus ( GetQuestStatus( mission.locationId ) );

		return go;
	}

	GameObject GenerateMissionEventBanner( CoopQuestModel.EventMission eventMission )
	{
		GameObject go = Instantiate (Resources.Load ("UI/Prefabs/Portal/UI_PortalEventLocationListItem")) as GameObject;
		go.transform.parent = gameObject.transform;
		go.transform.localPosition = Vector3.zero;
		go.transform.localScale = Vector3.one;

		// The event mission is copied into a location param holding only location id, name, banner
		// image and time limit info.
		LocationEventModel.Param tmpLocationEventparam=new LocationEventModel.Param();
		tmpLocationEventparam.locationId=eventMission.locationId;
		tmpLocationEventparam.name=eventMission.name;
		tmpLocationEventparam.bannerImg=eventMission.bannerImg;
		tmpLocationEventparam.limitTimeInfo=eventMission.limitTimeInfo;
		LocationEventModel.Param webViewParam = tmpLocationEventparam;

		UI_PortalEventLocationListItem item=go.GetComponent<UI_PortalEventLocationListItem>();
		// The callback makes the returned param the current location, then runs the event
		// transition that ends in OnSelectCoopEventMission for the captured mission.
		item.Open (webViewParam, (LocationEventModel.Param ret) =>
		{
			GlobalDataManager.I.m_CurrentLocation=ret;
			this.MoveToPortalQuestView (UI_PortalCounter.Anim.Event_In, () => {
				Portal.OnSelectCoopEventMission (eventMission);
			});
		}
		);
		item.SetQuestStatus ( GetQuestStatus( eventMission.locationId ) );

		return go;
	}

	/// <summary>
	/// Quests are matched by listId; the result is New if any is New, ClearedComplete if there is
	/// at least one and all are ClearedComplete or ClearedHalfway, else Normal; quests
	/// [ClearedHalfway, ClearedComplete] give ClearedComplete.
	/// </summary>
	private QuestModel.Param.Status GetQuestStatus(int locationid)
	{
		QuestModel.Param.Status fromQuestStatus=QuestModel.Param.Status.Normal;

		List<CoopQuestModel.Quest> coopQuestList = Portal.CoopQuest.coopQuests.FindAll(q => q.listId == locationid);

		List<CoopQuestModel.Quest> newQestList = coopQuestList.FindAll ( q => q.QuestStatus==QuestModel.Param.Status.New );
		List<CoopQuestModel.Quest> clearedQestList = coopQuestList.FindAll ( q => q.QuestStatus==QuestModel.Param.Status.ClearedComplete || q.QuestStatus==QuestModel.Param.Status.ClearedHalfway);

		if(newQestList.Count > 0)
		{
			fromQuestStatus=QuestModel.Param.Status.New;
		}
		else if(clearedQestList.Count()==coopQuestList.Count() && coopQuestList.Count()!=0)
		{
			fromQuestStatus=QuestModel.Param.Status.ClearedComplete;
		}
		return fromQuestStatus;
	}

    void DestroyListItem()
    {
        foreach (GameObject obj in itemList)
        {
            Destroy(obj);
        }
        // The list is emptied after destroying, so a later Open starts from no banners.
        itemList.Clear();
    }

    //公式ミッション選択
	private void OnClickMissionItem(GameObject obj)
    {
		// The message sender's parent must carry UI_PortalMissionListItem; the current location is
		// built from the mission's id and name only.
		var item = obj.transform.parent.GetComponent<UI_PortalMissionListItem>();
		var mission = item.MissionData;

		GlobalDataManager.I.m_CurrentLocation = new LocationModel.Param()
		{
			locationId = mission.locationId,
			name = mission.name,
		};
			
		this.MoveToPortalQuestView (UI_PortalCounter.Anim.Normal_In, () => {
			Portal.OnSelectCoopMission (mission);
		});
    }

	private void MoveToPortalQuestView(UI_PortalCounter.Anim animMode, System.Action OnAnimationComplete)
	{
		List<GameObject> itemShowList=new List<GameObject>();

		foreach(GameObject obj in itemList)
		{
			// Only banners whose world y lies in [-1.03, 0.95) are passed on for the forward
			// animation.
			if(-1.03 <= obj.transform.position.y)
			{
				if(obj.transform.position.y < 0.95)
				{
					itemShowList.Add (obj);
				}
			}
		}
		Portal.m_TopInfo.m_ListItems = itemShowList.ToList ();

		Portal.m_TopInfo.AnimateToForward( () =>
		{
			// The handed-over list is emptied once the forward animation ends, then the counter
			// animation runs with the caller's completion action.
			Portal.m_TopInfo.m_ListItems.Clear ();
			Portal.PortalCount.Play(animMode, Portal.OnFadeInBlackBG, OnAnimationComplete);

		});
	}
}
