using UnityEngine;

/// <summary>
/// The weapon draw's effect (the lion door): the lion's renderer, the back lights of each rarity,
/// the locators that hold the drawn weapon models, and the effect's animation.
/// </summary>
public class WeaponGacha : MonoBehaviour
{
	[SerializeField]
	public MeshRenderer m_MeshRendererLion;

	[SerializeField]
	public GameObject m_ObjNormal;
	[SerializeField]
	public GameObject m_ObjRare;
	[SerializeField]
	public GameObject m_ObjSuperRare;

	[SerializeField]
	public GameObject m_LocatorWeapon;
	[SerializeField]
	public GameObject m_LocatorWeaponSub;

	/// <summary>
	/// Hangs a weapon model on the locator; the second blade of a double sword goes on the sub
	/// locator.
	/// </summary>
	public void AttachWeapon(GameObject weapon, Refer.WeaponType type, bool isSub = false)
	{
		if (weapon == null)
		{
			return;
		}
		GameObject locator = isSub ? m_LocatorWeaponSub : m_LocatorWeapon;
		weapon.transform.parent = locator.transform;
	}

	/// <summary>
	/// Hangs one of the weapons of a multiple draw; the type of the weapon shown after it in the
	/// same view does not change the locator.
	/// </summary>
	public void AttachWeapon(GameObject weapon, Refer.WeaponType type, Refer.WeaponType nextType)
	{
		AttachWeapon(weapon, type, false);
	}

	public void Play()
	{
		Animation anim = GetComponentInChildren<Animation>();
		if (anim != null)
		{
			anim.Play();
		}
	}

	public void Stop()
	{
		Animation anim = GetComponentInChildren<Animation>();
		if (anim != null)
		{
			anim.Stop();
		}
	}
}
