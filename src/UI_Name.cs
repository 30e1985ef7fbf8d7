using UnityEngine;

/// <summary>The name shown over a player, following it.</summary>
public class UI_Name : MonoBehaviour
{
	[System.NonSerialized]
	public Player parent;
	public UILabel nameLabel;

	void Update()
	{
		if (parent != null)
		{
			transform.position = parent.transform.position;
		}
	}
}
