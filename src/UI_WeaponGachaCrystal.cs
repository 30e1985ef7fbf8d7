/*
 * Exposes a serialized crystal number sprite through getNumSprite, alongside the UI_PATH constant.
 */
using UnityEngine;


public class UI_WeaponGachaCrystal : FeatureBase
{
	public const string UI_PATH = "UI_WeaponGachaCrystal";


	[SerializeField]
	private UI_GachaWeaponResultMulti.NumSprite m_CrystalNum;

	public UI_GachaWeaponResultMulti.NumSprite getNumSprite()
	{
		return m_CrystalNum;
	}

}
