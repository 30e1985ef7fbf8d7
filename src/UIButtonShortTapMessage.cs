using UnityEngine;

/// <summary>
/// When its object is released within shortTapTime seconds of being pressed, sends functionName,
/// with itself, to the target object (its own object when none is set).
/// </summary>
public class UIButtonShortTapMessage : MonoBehaviour
{
	public GameObject target;
	public string functionName;
	public float shortTapTime = 0.3f;

	private float m_PressTime;

	void OnPress(bool isPressed)
	{
		if (isPressed)
		{
			m_PressTime = Time.realtimeSinceStartup;
			return;
		}
		if (!enabled || string.IsNullOrEmpty(functionName) || Time.realtimeSinceStartup - m_PressTime > shortTapTime) return;
		GameObject go = target != null ? target : gameObject;
		go.SendMessage(functionName, this, SendMessageOptions.DontRequireReceiver);
	}
}
