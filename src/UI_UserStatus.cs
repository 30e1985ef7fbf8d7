using System;
using UnityEngine;

/// <summary>
/// The player's status page from the menu: name, id, comment, level and experience, crystal,
/// money and soul, and the leader character's name.
/// </summary>
public class UI_UserStatus : MonoBehaviour
{
	[SerializeField]
	UILabel m_LabelName;

	[SerializeField]
	UILabel m_LabelId;

	[SerializeField]
	UILabel m_LabelComment;

	[SerializeField]
	UILabel m_LabelLevel;

	[SerializeField]
	UILabel m_LabelExp;

	[SerializeField]
	UILabel m_LabelCrystal;

	[SerializeField]
	UILabel m_LabelMoney;

	[SerializeField]
	UILabel m_LabelSoul;

	[SerializeField]
	UILabel m_LabelLeader;

	Action m_OnClose;

	public void Open(CardModel.Param leader, UserInfoModel.Param userInfo, UserStatusModel.Param userStatus, Action onClose)
	{
		m_OnClose = onClose;
		m_LabelName.text = userInfo.name;
		m_LabelId.text = userInfo.id.ToString();
		m_LabelComment.text = userInfo.comment;
		m_LabelLevel.text = userStatus.level.ToString();
		m_LabelExp.text = string.Format("{0}/{1}", userStatus.exp - userStatus.expPrev, userStatus.expNext - userStatus.expPrev);
		m_LabelCrystal.text = userStatus.crystal.ToString();
		m_LabelMoney.text = userStatus.money.ToString();
		m_LabelSoul.text = userStatus.soul.ToString();
		m_LabelLeader.text = leader != null ? leader.name : string.Empty;
	}

	// The name and comment buttons open their editors; any other button closes the page.
	void OnButton(GameObject buttonObj)
	{
		switch (buttonObj.name)
		{
			case "Button Name":
				OpenUpdateName();
				return;
			case "Button Comment":
				OpenUpdateComment();
				return;
		}
		if (m_OnClose != null)
		{
			m_OnClose();
		}
	}

	// The name editor over the page; once it closes the page shows the player's name as it now is.
	void OpenUpdateName()
	{
		UI_UpdateName updateName = CreateScreen<UI_UpdateName>("UI/Prefabs/UI_UpdateName");
		updateName.Open(() =>
		{
			Destroy(updateName.gameObject);
			m_LabelName.text = Singleton<GlobalDataManager>.I.m_Player.info.name;
		});
	}

	// The comment editor over the page; a comment sent is shown on the page (a cancel hands back null).
	void OpenUpdateComment()
	{
		UI_UpdateComment updateComment = CreateScreen<UI_UpdateComment>("UI/Prefabs/UI_UpdateComment");
		updateComment.Setup(m_LabelComment.text);
		updateComment.m_OnClose = result =>
		{
			Destroy(updateComment.gameObject);
			if (result != null)
			{
				m_LabelComment.text = result.comment;
			}
		};
	}

	// A screen made from its prefab over this page.
	T CreateScreen<T>(string prefab) where T : Component
	{
		GameObject go = Instantiate(Resources.Load(prefab)) as GameObject;
		go.transform.parent = transform;
		go.transform.localPosition = Vector3.zero;
		go.transform.localScale = Vector3.one;
		return go.GetComponent<T>();
	}
}
