/*
 * Town mission button that, on every frame, shows the clear icon while the clear expiry date from
 * GlobalDataManager is still ahead, otherwise the new icon while the new expiry date is ahead, and
 * otherwise neither, so clear takes priority. An icon's pop animation starts only on the frame it
 * turns on, and clicking opens the town mission menu.
 */
using UnityEngine;

public class TownMissionAreaButton : MonoBehaviour
{
	#region serialize
	[SerializeField]
	private GameObject newIconObject;
	[SerializeField]
	private UISpriteAnimation newShineIconObject;
	[SerializeField]
	private GameObject clearIconObject;
	#endregion


	private float alphaValue = 0.0f;
	private bool bShow = false;
	private bool bProcess = false;


	void LateUpdate()
	{
		// アイコンの表示切替
		if(System.DateTime.Now < Singleton<GlobalDataManager>.I.GetTownMissionClearExpireDate())
		{
			if(clearIconObject.activeSelf == false)
			{
				clearIconObject.SetActive(true);
				Vector3 start = new Vector3(0.85f, 0.85f, 1.0f);
				Vector3 end = new Vector3(0.7f, 0.7f, 1.0f);
				NewAnimation(start, end, clearIconObject, null);
			}
			newIconObject.SetActive(false);
		}
		else if(System.DateTime.Now < Singleton<GlobalDataManager>.I.GetTownMissionNewExpireDate())
		{
			clearIconObject.SetActive(false);
			if(newIconObject.activeSelf == false)
			{
				newIconObject.SetActive(true);
				Vector3 start = new Vector3(1.25f, 0.5f, 1.0f);
				NewAnimation(start, Vector3.one, newIconObject, newShineIconObject);
			}
		}
		else
		{
			newIconObject.SetActive(false);
			clearIconObject.SetActive(false);
		}
	}


	private void OnButton()
	{
		Singleton<OutGameManager>.I.Menu.OpenTownMission(null);
	}

	/// <summary>
	/// Repeats a cycle: a 0.75 s elastic scale from startScale to endScale, then, after a 2.75 s
	/// delay, a near-instant snap back to startScale that calls this method again and restarts the
	/// sprite animation. Stopping the named tween first keeps repeated starts from stacking.
	/// </summary>
	public void NewAnimation(Vector3 startScale, Vector3 endScale, GameObject obj, UISpriteAnimation spriteAnimation)
	{
		iTween.StopByName(obj, "NewAnimation");
		System.Action callback = delegate ()
		{
			if(spriteAnimation != null)
			{
				spriteAnimation.Reset();
			}

			System.Action callback2 = ()=>{
				NewAnimation(startScale, endScale, obj, spriteAnimation);
			};

			iTween.ScaleTo(obj, iTween.Hash( "name", "NewAnimation", "scale", startScale, "islocal", true, "time", 0.01f, "delay", 2.75f
			, "oncomplete", callback2));
		};
		
		obj.transform.localScale = startScale;
		iTween.ScaleTo(obj, iTween.Hash( "name", "NewAnimation", "scale", endScale, "islocal", true, "time", 0.75f, "easetype", iTween.EaseType.easeOutElastic, "oncomplete", callback));
	}
}
