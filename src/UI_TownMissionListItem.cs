/*
 * Fills one town mission row. It picks one of three widget sets by the mission's state and writes
 * the mission's name, time and status into that set. It then places a newly instantiated reward
 * icon under that set's placeholder. Open must run before a press on the cleared background can
 * reach the callback it stores.
 */
using UnityEngine;
using System;

public class UI_TownMissionListItem : MonoBehaviour {
	[SerializeField] MissionNote m_mnNormal;
	[SerializeField] MissionNote m_mnCleared;
	[SerializeField] MissionNote m_mnAchieved;
	[SerializeField] GameObject m_SpriteNew;
	[SerializeField] public UISlider m_SliderProgless;
	public TownMissionModel.Param m_TownMission;
	Action<UI_TownMissionListItem> m_OnButton;
	UI_TownMissionIcon m_TownMissionIcon;
	
	public void Open(TownMissionModel.Param mission, Action<UI_TownMissionListItem> onButton = null)
	{
		m_TownMission = mission;
		m_OnButton = onButton;
		
		// The icon is created before the state is known and parented below once a widget set is
		// chosen; every call to Open creates another instance.
		var obj = Instantiate(Resources.Load("UI/Prefabs/UI_TownMissionIcon")) as GameObject;
		
		if(m_mnNormal.m_SpriteBG != null){
			m_mnNormal.m_SpriteBG.SetActive(false);
		}
		if(m_mnCleared.m_SpriteBG != null){
			m_mnCleared.m_SpriteBG.SetActive(false);
		}
		if(m_mnAchieved.m_SpriteBG != null){
			m_mnAchieved.m_SpriteBG.SetActive(false);
		}
		m_SpriteNew.SetActive(false);
		
		// Achieved takes precedence over Cleared, and Cleared over normal, when flags overlap.
		// Only the normal state sets the progress slider and the New marker, so in the other
		// states the slider keeps the value it already had.
		if(m_TownMission.IsAchieved){
			if(m_mnAchieved.m_SpriteBG != null){
				m_mnAchieved.m_SpriteBG.SetActive(true);
			}
			if(m_mnAchieved.m_LabelTitle != null){
				m_mnAchieved.m_LabelTitle.text = m_TownMission.name;
			}
			if(m_mnAchieved.m_LabelTimeInfo != null){
				m_mnAchieved.m_LabelTimeInfo.text = m_TownMission.timeInfo;
			}
			if(m_mnAchieved.m_LabelStatus != null){
				m_mnAchieved.m_LabelStatus.text = m_TownMission.status;
			}
			obj.transform.parent = m_mnAchieved.m_PlaceTownMissionIcon.transform;
		}
		else if(m_TownMission.IsCleared){
			if(m_mnCleared.m_SpriteBG != null){
				m_mnCleared.m_SpriteBG.SetActive(true);
			}
			if(m_mnCleared.m_LabelTitle != null){
				m_mnCleared.m_LabelTitle.text = m_TownMission.name;
			}
			if(m_mnCleared.m_LabelTimeInfo != null){
				m_mnCleared.m_LabelTimeInfo.text = m_TownMission.timeInfo;
			}
			if(m_mnCleared.m_LabelStatus != null){
				m_mnCleared.m_LabelStatus.text = m_TownMission.status;
			}
			obj.transform.parent = m_mnCleared.m_PlaceTownMissionIcon.transform;		
		}
		else{
			if(m_mnNormal.m_SpriteBG != null){
				m_mnNormal.m_SpriteBG.SetActive(true);
			}
			if(m_mnNormal.m_LabelTitle != null){
				m_mnNormal.m_LabelTitle.text = m_TownMission.name;
			}
			if(m_mnNormal.m_LabelTimeInfo != null){
				m_mnNormal.m_LabelTimeInfo.text = m_TownMission.timeInfo;
			}
			if(m_mnNormal.m_LabelStatus != null){
				m_mnNormal.m_LabelStatus.text = m_TownMission.status;
			}
			obj.transform.parent = m_mnNormal.m_PlaceTownMissionIcon.transform;
			m_SliderProgless.value = m_TownMission.Progression;
			if(m_TownMission.IsNew){
				m_SpriteNew.SetActive(true);
			}
		}
		
		// Reparenting through transform.parent keeps the world transform, so local position and
		// scale are reset to seat the icon on the placeholder.
		obj.transform.localPosition = Vector3.zero;
		obj.transform.localScale = Vector3.one;
		
		m_TownMissionIcon = obj.GetComponent<UI_TownMissionIcon>();
		m_TownMissionIcon.SetTownMission(m_TownMission);
	}

	void OnButton(GameObject buttonObj)
	{
		// Dispatch is by the pressed object's name, so renaming the cleared background in the
		// prefab stops the callback; a null callback is ignored.
		switch(buttonObj.name){
		case "Sprite BG (Clear)":
			if(m_OnButton != null){
				m_OnButton(this);
			}
			break;
		}
	}
	
	[Serializable]
	class MissionNote{
		public GameObject m_SpriteBG;
		public UILabel m_LabelTitle;
		public UILabel m_LabelStatus;
		public UILabel m_LabelTimeInfo;
		public GameObject m_PlaceTownMissionIcon;
	}
	
}
