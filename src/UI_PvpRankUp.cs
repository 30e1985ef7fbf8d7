/*
 * Waits for the "Take 001" rank-up clip to stop, or for a button press, and then calls
 * m_cOnComplete.
 */
using UnityEngine;

public class UI_PvpRankUp : MonoBehaviour
{
	[SerializeField]
	private Animation m_cAnimation;

	public global::System.Action m_cOnComplete;

	private void Update()
	{
		if (m_cAnimation != null && !m_cAnimation.IsPlaying("Take 001") && m_cOnComplete != null)
		{
			m_cOnComplete();
			// Clearing the reference makes Update fire the callback only once.
			m_cAnimation = null;
		}
	}

	private void OnButton(GameObject obj)
	{
		if (m_cOnComplete != null)
		{
			m_cOnComplete();
		}
	}
}
