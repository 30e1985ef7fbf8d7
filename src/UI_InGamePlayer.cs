using UnityEngine;

/// <summary>A party member's panel of the in-game screen; tapping it changes to that member when it may.</summary>
public class UI_InGamePlayer : MonoBehaviour
{
	public bool IsPlayerChangeable = true;
}
