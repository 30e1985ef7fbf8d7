/*
 * Fills a reward dialog with a title, a success or full message and a UI_Reward. Awake creates the
 * UI_Reward inside the placeholder at 0.8 scale, and Set passes the task's reward on to it.
 */
using UnityEngine;
using System;

public class UI_RewardDialogContent : FeatureBase
{
	#region UNITY_METHODS

	[SerializeField]
	public UILabel m_Title;
	
	[SerializeField]
	public UILabel m_Text;

	[SerializeField]
	public GameObject m_PlaceHolder;

	private UI_Reward m_Reward;

	/// <summary>
	/// The reward prefab is added only when the placeholder is empty; otherwise m_Reward stays
	/// null.
	/// </summary>
	void Awake()
	{
		// Instantiate Reward
		GameObject go = UnityEngine.Object.Instantiate(Resources.Load ("UI/Prefabs/UI_Reward")) as GameObject;
		
		if ( go != null && m_PlaceHolder.transform.childCount == 0 )
		{
			// set parent
			go.transform.parent = m_PlaceHolder.transform;
			go.transform.localPosition = Vector3.zero;
			go.transform.localScale = Vector3.one;
			m_Reward = go.GetComponent<UI_Reward>();

			m_Reward.gameObject.transform.localScale = Vector3.one * 0.8f;
		}
		
	}

	#endregion
	
	public int depth
	{
		set
		{ 
			int depth = value;
			m_Title.depth = depth;
			m_Text.depth = depth;
			
			// The reward's own children then sit at depth+2 and its icon at depth+3, above the
			// title and text.
			m_Reward.depth = depth + 1;
		}
	}

	public void Set( UI_Task.TaskModel task, bool full )
	{
		m_Title.text = string.Format( Singleton<MessageManager>.I.GetMessage( Message.Common_msg.TASK_REWARD_DIALOG_TITLE ) );
		// The full flag picks which message is shown, with the reward name placed into it.
		m_Text.text  = string.Format( Singleton<MessageManager>.I.GetMessage( full? Message.Common_msg.TASK_REWARD_FULL : Message.Common_msg.TASK_REWARD_SUCCESS ), task.reward.name );
		// Set skips the reward when Awake did not create one.
		if ( m_Reward != null )
		{
			m_Reward.Set( task.reward );
		}
	}

}
