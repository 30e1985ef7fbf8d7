using UnityEngine;

/// <summary>
/// Asks a co-op player whether to retire: its button calls onButton, closing calls onComplete.
/// </summary>
public class UI_CoopRetireDialog : MonoBehaviour
{
	private System.Action m_OnButton;
	private System.Action m_OnComplete;

	public void Init()
	{
		gameObject.SetActive(false);
	}

	public bool IsEnable()
	{
		return gameObject.activeInHierarchy;
	}

	public void Open(System.Action onButton, System.Action onComplete)
	{
		m_OnButton = onButton;
		m_OnComplete = onComplete;
		gameObject.SetActive(true);
	}

	public void OnButton(GameObject buttonObj)
	{
		if (m_OnButton != null) m_OnButton();
		Close();
	}

	public void Close()
	{
		gameObject.SetActive(false);
		System.Action onComplete = m_OnComplete;
		m_OnComplete = null;
		m_OnButton = null;
		if (onComplete != null) onComplete();
	}
}
