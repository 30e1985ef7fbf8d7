/*
 * Shows the hint object every frame the input's text is empty.
 */
using UnityEngine;

public class UI_HintInput : MonoBehaviour
{
	[SerializeField]
	GameObject m_Hint;

	[SerializeField]
	UIInput m_Input;

	void Update()
	{
		m_Hint.SetActive(string.IsNullOrEmpty(m_Input.value));
	}
}
