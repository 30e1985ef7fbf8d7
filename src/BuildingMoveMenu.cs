/*
 * Keeps the confirm and cancel buttons for a building being moved or placed pinned over that
 * building on screen. Each LateUpdate enables the decide button only where placement is allowed,
 * shrinks the buttons when the camera is far away, and projects a point above the building into
 * the 2D UI camera. Open picks the move or construction button set, and Close clears the target so
 * the per-frame work stops. The outcome is written to selectType just before OnMovingEnd runs;
 * LateUpdate resets it to Cancel on each frame while a target is set.
 */
using System;
using UnityEngine;

public class BuildingMoveMenu : MonoBehaviour
{
	[SerializeField]
	private GameObject buttons;

	[SerializeField]
	private GameObject constructButtons;

	[SerializeField]
	private GameObject moveButtons;

	[SerializeField]
	private UIButton decisionButton;

	public BuildingMoveMenu.SelectType selectType = BuildingMoveMenu.SelectType.Cancel;

	private Building targetBuilding;

	public enum SelectType
	{
		Decide,
		Cancel
	}

	private void LateUpdate()
	{
		if (null == this.targetBuilding)
		{
			return;
		}
		this.selectType = BuildingMoveMenu.SelectType.Cancel;
		// Placement is queried again inside the branch, and the collider is switched along with
		// the button so a disabled button cannot be clicked.
		if (this.decisionButton.isEnabled != Singleton<TownManager>.I.IsEnablePlacement(this.targetBuilding))
		{
			bool isEnablePlacement = Singleton<TownManager>.I.IsEnablePlacement(this.targetBuilding);
			this.decisionButton.collider.enabled = isEnablePlacement;
			this.decisionButton.isEnabled = isEnablePlacement;
		}
		TownCamera townCamera = Singleton<CameraManager>.I.root3D.GetComponent<TownCamera>();
		Polar currentModePolar = townCamera.GetCurrentModePolar();
		if (TownCamera.kMaxDistance / 2f < currentModePolar.d)
		{
			// Beyond half the maximum camera distance the buttons shrink in proportion; for
			// example, a maximum of 40 and a distance of 40 give a scale of 20 / 40 = 0.5.
			float scale = TownCamera.kMaxDistance / 2f / currentModePolar.d;
			this.buttons.transform.localScale = new Vector3(scale, scale);
		}
		else
		{
			this.buttons.transform.localScale = Vector3.one;
		}
		Vector3 position = this.targetBuilding.transform.position;
		// Both offsets equal GridX, so with GridX 3 the anchor sits 3 units along x and z and 4
		// units above the building's position.
		float offsetX = (float)(this.targetBuilding.GridX * 2) * 0.5f;
		float offsetZ = (float)(this.targetBuilding.GridX * 2) * 0.5f;
		Vector3 anchor = position;
		anchor.x += offsetX;
		anchor.y += 4f;
		anchor.z += offsetZ;
		// The anchor is taken to viewport space by the 3D camera and back to world space by the 2D
		// camera, with z set to 0 for the UI plane.
		Vector3 uiPosition = Singleton<CameraManager>.I.root3D.camera.WorldToViewportPoint(anchor);
		uiPosition = Singleton<CameraManager>.I.root2D.camera.ViewportToWorldPoint(uiPosition);
		uiPosition.z = 0f;
		this.buttons.transform.position = uiPosition;
	}

	public void Open(Building build)
	{
		this.targetBuilding = build;
		base.gameObject.SetActive(true);
		this.buttons.SetActive(true);
		if (build.MoveStateMode == Building.MoveMode.BuildingMove)
		{
			this.constructButtons.SetActive(false);
			this.moveButtons.SetActive(true);
		}
		else
		{
			this.constructButtons.SetActive(true);
			this.moveButtons.SetActive(false);
		}
	}

	public void Close()
	{
		this.targetBuilding = null;
		base.gameObject.SetActive(false);
	}

	private void OnClickCancel()
	{
		// For a building placed from storage, cancelling asks first and then removes the building;
		// other modes end the move at once with Cancel recorded.
		if (this.targetBuilding.MoveStateMode == Building.MoveMode.StorageMove)
		{
			Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.YesNo, Singleton<MessageManager>.I.GetMessage(Message.Common_msg.TOWN_CANCEL_BUILDING), delegate(Dialog.Result result)
			{
				if (result == Dialog.Result.Yes)
				{
					this.selectType = BuildingMoveMenu.SelectType.Cancel;
					Singleton<TownManager>.I.DestroyBuilding(this.targetBuilding);
					this.Close();
				}
			}, false);
		}
		else
		{
			this.selectType = BuildingMoveMenu.SelectType.Cancel;
			this.targetBuilding.OnMovingEnd();
			this.Close();
		}
	}

	private void OnClickDecide()
	{
		// The crystal cost comes from the level entry that matches the current level; that entry
		// must exist.
		BuildingModel.BuildingInfo buildingInfo = this.targetBuilding.Data.cityBuildlingLevelMasterArr.Find((BuildingModel.BuildingInfo o) => o.bLevel == this.targetBuilding.Level);
		if (buildingInfo.crystal > Singleton<GlobalDataManager>.I.m_Player.status.crystal)
		{
			Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.YesNo, Singleton<MessageManager>.I.GetMessage(Message.Common_msg.CMN_CRYSTAL_SHORTAGE_AND_BUY), delegate(Dialog.Result result)
			{
				if (result == Dialog.Result.Yes)
				{
					GameObject gameObject = UnityEngine.Object.Instantiate(Resources.Load("UI/Prefabs/UI_Purchase")) as GameObject;
					gameObject.transform.parent = Singleton<UIManager>.I.SystemGUICamera.transform;
					gameObject.transform.localScale = Vector3.one;
					gameObject.transform.localPosition = Vector3.zero;
					UI_Purchase purchase = gameObject.GetComponent<UI_Purchase>();
					purchase.m_OnClose = delegate(bool bPurchased)
					{
						UnityEngine.Object.Destroy(purchase.gameObject);
					};
				}
			}, false);
		}
		else
		{
			// Buildings placed from storage skip the carpenter and material checks; for other
			// modes a failed check returns without ending the move and leaves the menu open.
			if (this.targetBuilding.MoveStateMode != Building.MoveMode.StorageMove && !Singleton<TownManager>.I.CheckCarpentersFree())
			{
				return;
			}
			if (this.targetBuilding.MoveStateMode != Building.MoveMode.StorageMove && !Singleton<TownManager>.I.CheckBuildingMaterial(this.targetBuilding.Data, this.targetBuilding.Level))
			{
				return;
			}
			this.selectType = BuildingMoveMenu.SelectType.Decide;
			this.targetBuilding.OnMovingEnd();
			this.Close();
		}
	}
}
