using System;
using UnityEngine;

/// <summary>
/// Asks the player to sign in to the achievement service before the achievements can be shown:
/// one button signs in, the other closes.
/// </summary>
public class UI_GoogleAchievementDialog : MonoBehaviour
{
	Action m_OnSignIn;
	Action m_OnCancel;

	public void Open(Action onSignIn, Action onCancel)
	{
		m_OnSignIn = onSignIn;
		m_OnCancel = onCancel;
	}

	void OnButton(GameObject buttonObj)
	{
		Action action = buttonObj.name == "Button SignIn" ? m_OnSignIn : m_OnCancel;
		if (action != null)
		{
			action();
		}
	}
}
