using System;
using UnityEngine;

/// <summary>
/// An area of the world map whose opening is not known yet (closed, or open only after an update):
/// a blank mark that tells so when tapped.
/// </summary>
public class UI_WorldAreaUnknown : MonoBehaviour
{
	private Action<UI_WorldAreaUnknown> m_OnClick;

	public void OpenImmediate(Action<UI_WorldAreaUnknown> onClick)
	{
		m_OnClick = onClick;
		gameObject.SetActive(true);
	}

	private void OnClick()
	{
		if (m_OnClick != null)
			m_OnClick(this);
	}
}
