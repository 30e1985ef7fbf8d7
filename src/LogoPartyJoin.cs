/*
 * Plays the rank-up jingle and spawns the card's character, with the default rod weapon, under
 * charaRoot on the SystemGUI layer, turned 180 degrees at three-quarter scale. When the legacy
 * animation stops, it calls onComplete and destroys itself.
 */
using UnityEngine;

public class LogoPartyJoin : MonoBehaviour
{
	public CardModel.Param card;

	public System.Action onComplete;

	public GameObject charaRoot;

	public int charaId;

	void Start()
	{
		Singleton<SoundManager>.I.Play( SoundManager.JINGLE.Rankup, false );

		UnitModel.Param unit = new UnitModel.Param();
		unit.Card = card;
		unit.Weapon = WeaponModel.GetDefaultWeapon( Refer.WeaponType.Rod );
		Player chara = Singleton<CharacterManager>.I.PopJoinCharacter(unit, Vector3.zero, Quaternion.identity, LayerMask.NameToLayer("SystemGUI"));
		chara.transform.parent = charaRoot.transform;
		chara.transform.localPosition = new Vector3(0f, -0.1f, -0.5f);
		chara.transform.localRotation = chara.TargetRotate = Quaternion.Euler(0f, 180f, 0f);
		chara.transform.localScale = Vector3.one * 0.75f;
		// Unlit shader setup waits until the character's OnStart callback runs.
		chara.OnStart = delegate() {
			chara.SetupUnlitShader();
		};
	}

	void Update()
	{
		if( animation.isPlaying == false )
		{
			if( onComplete != null )
			{
				onComplete();
			}

			Destroy( gameObject );
		}
	}
}
