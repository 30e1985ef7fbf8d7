using UnityEngine;

/// <summary>
/// The marker of a character on the battle screen: its face icon over the base of its weapon. It
/// follows the character it is attached to: once that one is down the face turns grey.
/// </summary>
public class UI_InGameCharacter : MonoBehaviour
{
	public UI_FaceIconEx2D icon;

	/// <summary>One base a weapon type, by the type's number.</summary>
	public GameObject[] iconBases;

	protected Player player;

	private bool isShownDead;

	public void AttachPlayer(Player target)
	{
		player = target;
		isShownDead = false;
	}

	public void SetIconBases(Refer.WeaponType weaponType)
	{
		for (int i = 0; i < iconBases.Length; i++)
		{
			iconBases[i].SetActive(i == (int)weaponType);
		}
	}

	protected virtual void Update()
	{
		if (player != null && !isShownDead && player.IsDead())
		{
			isShownDead = true;
			icon.SetCharaColor(Color.gray);
		}
	}
}
