/*
 * Keeps a balloon over a building on screen and shows an in-progress, new or clear mission icon,
 * chosen from the same two expiry dates as the mission button. Show starts a fade of all child
 * sprites in steps of 0.2 per frame, and a fade-out ends by deactivating the object and dropping
 * the building.
 */
using UnityEngine;

using Message;

public class TownMissionBalloon : MonoBehaviour
{
	#region serialize
	[SerializeField]
	private GameObject inprogressIconObject;
	[SerializeField]
	private GameObject newIconObject;
	[SerializeField]
	private GameObject clearIconObject;
	#endregion


	private Building targetBuilding = null;
	private float alphaValue = 0.0f;
	private bool bShow = false;
	private bool bProcess = false;


	private enum IconMode
	{
		None = 0,
		Default,
		New,
		Clear,
		
		MAX
	}
	private IconMode iconMode = IconMode.None;


	void LateUpdate()
	{
		if(null != targetBuilding && null != targetBuilding.ModelObject)
		{
			Vector3 worldPos = targetBuilding.ModelObject.transform.position;
			// The point 3 units above the model goes through the 3D camera to viewport
			// coordinates, then through the 2D camera back to world space, with z flattened to 0.
			worldPos.y += 3.0f;
			Vector3 screenPos = Singleton<CameraManager>.I.root3D.camera.WorldToViewportPoint(worldPos);
			
			Vector3 guiPos = Singleton<CameraManager>.I.root2D.camera.ViewportToWorldPoint(screenPos);
			guiPos.z = 0.0f;
			
			this.transform.position = guiPos;
		}
		
		// アイコンの表示切替
		IconMode iconModeTemp = IconMode.None;
		if(System.DateTime.Now < Singleton<GlobalDataManager>.I.GetTownMissionClearExpireDate())
		{
			clearIconObject.SetActive(true);
			inprogressIconObject.SetActive(false);
			newIconObject.SetActive(false);
			iconModeTemp = IconMode.Clear;
		}
		else if(System.DateTime.Now < Singleton<GlobalDataManager>.I.GetTownMissionNewExpireDate())
		{
			newIconObject.SetActive(true);
			inprogressIconObject.SetActive(false);
			clearIconObject.SetActive(false);
			iconModeTemp = IconMode.New;
		}
		else
		{
			inprogressIconObject.SetActive(true);
			newIconObject.SetActive(false);
			clearIconObject.SetActive(false);
			iconModeTemp = IconMode.Default;
		}
		
		// モード変更時はフェードインを再度実行する
		if(iconMode != iconModeTemp)
		{
			alphaValue = 0.0f;
			bProcess = true;
			
			iconMode = iconModeTemp;
		}
		
		if( false == bProcess)
		{
			return;
		}
		UpdateSpriteAlpha();
		
		if(true == bShow)
		{
			// When fading in, alpha goes 0, 0.2, 0.4 and so on, one step per frame, and the fade
			// stops once it reaches 1.
			if( 1.0f <= alphaValue)
				bProcess = false;
			else
				alphaValue += 0.2f;
		}
		else
		{
			if( true == this.gameObject.activeInHierarchy)
			{
				// When fading out, the balloon deactivates itself and forgets its building once
				// alpha is at or below zero.
				if( 0.0f >= alphaValue)
				{
					this.gameObject.SetActive(false);
					
					targetBuilding = null;
					bProcess = false;
				}
				else
					alphaValue -= 0.2f;
			}
		}
	}
	
	private void UpdateSpriteAlpha()
	{
		UISprite[] sprites = this.GetComponentsInChildren<UISprite>();
		foreach(var sp in sprites)
		{
			sp.alpha = alphaValue;
		}
	}


	public void Show(bool show, Building target = null)
	{
		// Repeating the current state is ignored. The object is activated even when hiding so
		// LateUpdate can run the fade-out, and a null target keeps the previous building.
		if(show == bShow)
			return;
		
		this.gameObject.SetActive(true);
		
		if(null != target)
		{
			targetBuilding = target;
		}
		
		bProcess = true;
		bShow = show;
		
		if(show)
		{
			alphaValue = 0.0f;
		}
		else
		{
			alphaValue = 1.0f;
		}
	}

	private void OnButton()
	{
		if(null == targetBuilding)
		{
			return;
		}

		// 拠点遷移演出中は操作不可
		if( Singleton<TownManager>.IsValid() && Singleton<TownManager>.I.IsExploreTransition )
		{
			return;
		}
		
		// 建物点検モード中は遷移しない (選択している建物がなければ遷移する)
		Building currentTargetBuilding = Singleton<TownManager>.I.GetTargetBuilding();
		// The mission menu opens only when no building is selected or the selected one has
		// MoveStateMode None; closing the menu cancels the building selection.
		bool moveFlag = false;
		if(null == currentTargetBuilding)
		{
			moveFlag = true;
		}
		else
		{
			if(currentTargetBuilding.MoveStateMode == Building.MoveMode.None)
				moveFlag = true;
		}

		if(moveFlag == true)
		{
			Singleton<OutGameManager>.I.Menu.OpenTownMission( ()=>{ Singleton<TownManager>.I.CancelSelectBuilding(null); } );
		}
	}
	
	public bool IsShow()
	{
		return bShow;
	}
}
