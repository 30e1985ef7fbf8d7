/*
 * PvP in-game character widget: clicking the character makes the PvP manager point the camera at
 * this widget's player.
 */
using UnityEngine;

public class UI_PvpInGamePlayer : UI_InGameCharacter
{
	public exSprite charaChangeButton;

	private float colorChangeCounter;

	private void Awake()
	{
	}

	protected override void Update()
	{
		base.Update();
	}

	private void OnClickCharacter(GameObject buttonObj)
	{
		Singleton<PvpManager>.I.UpdateCameraTarget(player);
	}
}
