/*
 * Places the debris entrance button at a fixed local position and, on click, switches the out-game
 * scene to Debris.
 */
using UnityEngine;
using System.Collections;

public class UI_DebrisEntrance : FeatureBase
{
	public const string UI_PATH = "Debris/UI_Debris_Entrance";
	
	public override void AppendFeature (Transform parent, Hashtable ht = null)
	{
		transform.localPosition = new Vector3(290, -435, 0);
	}
	
	public void OnClick ()
	{
		SceneManager.ChangeOutGame(OutGameManager.Scene.Debris);
	}
}
