/*
 * Shows an input's character count against its limit; with no positive limit the counter hides
 * itself, otherwise the count updates on each input change.
 */
using UnityEngine;

public class UI_InputCounter : MonoBehaviour
{
	[SerializeField]
	UIInput m_Input;
	
	[SerializeField]
	UILabel m_CountInput;
	
	[SerializeField]
	UILabel m_CountMax;
	
	void Start() 
	{
		if( m_Input.characterLimit <= 0 )
		{
			gameObject.SetActive(false);
		}
		else
		{
			m_CountMax.text = m_Input.characterLimit.ToString();
			m_CountInput.text = "0";
			
			m_Input.onChange.Add(new EventDelegate(OnInputChange));
		}
	}
	
	void OnInputChange() 
	{
		m_CountInput.text = !string.IsNullOrEmpty(m_Input.value) ? m_Input.value.Length.ToString() : "0";
	}
}
