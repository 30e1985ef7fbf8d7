using UnityEngine;

/// <summary>
/// The number picker of the birthday screen (its year and month selectors): its buttons step the
/// number within its bounds (past one bound it comes round to the other) and show it on its label,
/// where UI_InputBirthday reads the chosen number.
/// </summary>
public class UI_NumSelector : MonoBehaviour
{
	[SerializeField]
	private UILabel m_Label;
	[SerializeField]
	private int m_Min;
	[SerializeField]
	private int m_Max;
	[SerializeField]
	private int m_Num;

	void Start()
	{
		m_Label.text = m_Num.ToString();
	}

	private void OnButton(GameObject buttonObj)
	{
		switch (buttonObj.name)
		{
			case "Button Up": m_Num = m_Num < m_Max ? m_Num + 1 : m_Min; break;
			case "Button Down": m_Num = m_Num > m_Min ? m_Num - 1 : m_Max; break;
		}
		m_Label.text = m_Num.ToString();
	}
}
