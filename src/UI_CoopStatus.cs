using UnityEngine;

/// <summary>The co-op players' status panel shown during a co-op quest.</summary>
public class UI_CoopStatus : MonoBehaviour
{
	public void Open()
	{
		gameObject.SetActive(true);
	}

	public void Close()
	{
		gameObject.SetActive(false);
	}

	public bool IsEnable()
	{
		return gameObject.activeInHierarchy;
	}
}
