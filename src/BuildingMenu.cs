/*
 * Shows the action bar that pops up over a selected town building, chooses which buttons appear
 * from the building's category and construction state, and sends each button click to the town
 * manager or to a sub-menu. Show records the building and its facing, toggles the buttons, lays
 * out the visible ones in a centred row, then animates them in over the next frames. Close sends
 * any rotation made while the menu was open to the server before hiding the menu. So the rotate
 * button only changes the building locally, and the server request waits for Close. Most click
 * handlers close the menu first and end by calling CancelSelectBuilding.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class BuildingMenu : MonoBehaviour
{
	[SerializeField]
	private UILabel buildingNameLabel;

	[SerializeField]
	private UIButton actionButton;

	[SerializeField]
	private UIButton levelUpButton;

	[SerializeField]
	private UIButton completeButton;

	[SerializeField]
	private UIButton cancelButton;

	[SerializeField]
	private UIButton infoButton;

	[SerializeField]
	private UIButton moveButton;

	[SerializeField]
	private UIButton rotateButton;

	[SerializeField]
	private UIButton destroyButton;

	private UIButton vipFuncButton;

	/// <summary>
	/// Created on the first Show and reused after that; vipFuncButton is the UIButton on the same
	/// object.
	/// </summary>
	private UI_BuildingMenuButton m_BuildingMenuButton;

	[SerializeField]
	private UIButton composeButton;

	[SerializeField]
	private UIButton changetimeButton;

	[SerializeField]
	private UIButton exploreButton;

	[SerializeField]
	private GameObject baseObject;

	[SerializeField]
	private BuildingSkipMenu skipMenu;

	public Building targetBuilding;

	/// <summary>
	/// Visible buttons in display order, rebuilt by each Show and read by ShowMenuTween.
	/// </summary>
	private List<Transform> buttonList = new List<Transform>();

	/// <summary>
	/// Facing at the time Show ran; Close compares it with the building's current facing to decide
	/// whether to send a rotate request.
	/// </summary>
	private Refer.TownDirectionType directionType;

	public void Show(Building target)
	{
		this.targetBuilding = target;
		this.directionType = target.DirectionType;
		base.gameObject.SetActive(true);
		if (null == m_BuildingMenuButton)
		{
			// The UIButtonMessage target is pointed at this object so clicks on the appended
			// button reach this component's handlers, such as OnClickVip.
			m_BuildingMenuButton = CNFeatureManager.I.AppendUI<UI_BuildingMenuButton>("town/UI_BuildingMenuButton", baseObject.transform, null);
			m_BuildingMenuButton.GetComponent<UIButtonMessage>().target = this.gameObject;
			vipFuncButton = m_BuildingMenuButton.GetComponent<UIButton>();
		}
		m_BuildingMenuButton.Init();
		// Categories 5 and 4 show the name without a level; in these two branches only the compose
		// and day-change buttons depend on data.
		if (target.Data.category == 5)
		{
			this.buildingNameLabel.text = target.Data.name;
			if (target.isStartup)
			{
				this.actionButton.gameObject.SetActive(false);
				this.levelUpButton.gameObject.SetActive(false);
				this.completeButton.gameObject.SetActive(true);
				this.cancelButton.gameObject.SetActive(true);
				this.infoButton.gameObject.SetActive(false);
				this.moveButton.gameObject.SetActive(false);
				this.rotateButton.gameObject.SetActive(false);
				this.destroyButton.gameObject.SetActive(false);
				this.composeButton.gameObject.SetActive(false);
				this.changetimeButton.gameObject.SetActive(false);
				this.exploreButton.gameObject.SetActive(false);
			}
			else
			{
				this.actionButton.gameObject.SetActive(false);
				this.levelUpButton.gameObject.SetActive(false);
				this.completeButton.gameObject.SetActive(false);
				this.cancelButton.gameObject.SetActive(false);
				this.infoButton.gameObject.SetActive(false);
				this.moveButton.gameObject.SetActive(false);
				this.rotateButton.gameObject.SetActive(false);
				this.destroyButton.gameObject.SetActive(true);
				this.composeButton.gameObject.SetActive(target.IsComposeEnable());
				// The day-change button needs bId 0 and a variation town; the same test is
				// repeated in the other branches that use it.
				this.changetimeButton.gameObject.SetActive(target.Data.bId == 0 && Singleton<TownManager>.I.Data.IsVariation);
				this.exploreButton.gameObject.SetActive(false);
			}
		}
		else if (target.Data.category == 4)
		{
			this.buildingNameLabel.text = target.Data.name;
			if (target.isStartup)
			{
				this.actionButton.gameObject.SetActive(false);
				this.levelUpButton.gameObject.SetActive(false);
				this.completeButton.gameObject.SetActive(true);
				this.cancelButton.gameObject.SetActive(true);
				this.infoButton.gameObject.SetActive(true);
				this.moveButton.gameObject.SetActive(false);
				this.rotateButton.gameObject.SetActive(false);
				this.destroyButton.gameObject.SetActive(false);
				this.composeButton.gameObject.SetActive(false);
				this.changetimeButton.gameObject.SetActive(false);
				this.exploreButton.gameObject.SetActive(false);
			}
			else
			{
				this.actionButton.gameObject.SetActive(false);
				this.levelUpButton.gameObject.SetActive(false);
				this.completeButton.gameObject.SetActive(false);
				this.cancelButton.gameObject.SetActive(false);
				this.infoButton.gameObject.SetActive(true);
				this.moveButton.gameObject.SetActive(true);
				this.rotateButton.gameObject.SetActive(true);
				this.destroyButton.gameObject.SetActive(false);
				this.composeButton.gameObject.SetActive(target.IsComposeEnable());
				this.changetimeButton.gameObject.SetActive(target.Data.bId == 0 && Singleton<TownManager>.I.Data.IsVariation);
				this.exploreButton.gameObject.SetActive(false);
			}
		}
		else if (target.IsExploreEntrance())
		{
			this.buildingNameLabel.text = target.Data.name;
			this.actionButton.gameObject.SetActive(false);
			this.levelUpButton.gameObject.SetActive(false);
			this.completeButton.gameObject.SetActive(false);
			this.cancelButton.gameObject.SetActive(false);
			this.infoButton.gameObject.SetActive(false);
			this.moveButton.gameObject.SetActive(false);
			this.rotateButton.gameObject.SetActive(false);
			this.destroyButton.gameObject.SetActive(false);
			this.composeButton.gameObject.SetActive(false);
			this.changetimeButton.gameObject.SetActive(false);
			this.exploreButton.gameObject.SetActive(true);
		}
		else if (target.Data.category == 99)
		{
			this.buildingNameLabel.text = target.Data.name;
			// exploreButton is hidden here for both construction states.
			this.exploreButton.gameObject.SetActive(false);
			if (target.isStartup)
			{
				this.actionButton.gameObject.SetActive(false);
				this.levelUpButton.gameObject.SetActive(false);
				this.completeButton.gameObject.SetActive(null != target.Info);
				this.cancelButton.gameObject.SetActive(true);
				this.infoButton.gameObject.SetActive(false);
				this.moveButton.gameObject.SetActive(false);
				this.rotateButton.gameObject.SetActive(false);
				this.destroyButton.gameObject.SetActive(false);
				this.composeButton.gameObject.SetActive(false);
				this.changetimeButton.gameObject.SetActive(false);
			}
			else
			{
				// The extra button is hidden when resourceType is 99 or 96 and shown for any other
				// value.
				bool isActive = target.Data.resourceType != 99 && 96 != target.Data.resourceType;
				this.vipFuncButton.gameObject.SetActive(isActive);
				// The extra button is opened only in this branch, for a finished category 99
				// building.
				m_BuildingMenuButton.Open(target);
				this.levelUpButton.gameObject.SetActive(false);
				this.actionButton.gameObject.SetActive(0 != target.Data.actionMode);
				this.completeButton.gameObject.SetActive(false);
				this.cancelButton.gameObject.SetActive(false);
				this.infoButton.gameObject.SetActive(null != target.Info);
				this.moveButton.gameObject.SetActive(0 != target.Data.move);
				this.rotateButton.gameObject.SetActive(false);
				this.destroyButton.gameObject.SetActive(false);
				this.composeButton.gameObject.SetActive(false);
				// Here the day-change button depends on the building info's assetCategory being 2,
				// not on the bId and variation test.
				this.changetimeButton.gameObject.SetActive(target.GetBuildingInfo().assetCategory == 2);
			}
		}
		else
		{
			// Buildings of any other category show their level after the name, for example
			// "Name(Lv3)" when the level message is "Lv".
			if (target.isStartup)
			{
				this.buildingNameLabel.text = target.Data.name + "(" + Singleton<MessageManager>.I.GetMessage(Message.Common_msg.CMN_LV) + target.Level + ")";
				this.actionButton.gameObject.SetActive(false);
				this.levelUpButton.gameObject.SetActive(false);
				this.completeButton.gameObject.SetActive(null != target.Info);
				this.cancelButton.gameObject.SetActive(true);
				this.infoButton.gameObject.SetActive(null != target.Info);
				this.moveButton.gameObject.SetActive(false);
				this.rotateButton.gameObject.SetActive(false);
				this.destroyButton.gameObject.SetActive(false);
				this.composeButton.gameObject.SetActive(false);
				this.changetimeButton.gameObject.SetActive(target.Data.bId == 0 && Singleton<TownManager>.I.Data.IsVariation);
				this.exploreButton.gameObject.SetActive(false);
			}
			else
			{
				this.buildingNameLabel.text = target.Data.name + "(" + Singleton<MessageManager>.I.GetMessage(Message.Common_msg.CMN_LV) + target.Level + ")";
				// Level-up and compose are exclusive: a building that can be composed offers
				// compose in place of level-up.
				this.levelUpButton.gameObject.SetActive(!target.IsComposeEnable());
				this.actionButton.gameObject.SetActive(0 != target.Data.actionMode);
				this.completeButton.gameObject.SetActive(false);
				this.cancelButton.gameObject.SetActive(false);
				this.infoButton.gameObject.SetActive(null != target.Info);
				this.moveButton.gameObject.SetActive(0 != target.Data.move);
				this.rotateButton.gameObject.SetActive(false);
				this.destroyButton.gameObject.SetActive(false);
				this.composeButton.gameObject.SetActive(target.IsComposeEnable());
				this.changetimeButton.gameObject.SetActive(target.Data.bId == 0 && Singleton<TownManager>.I.Data.IsVariation);
				this.exploreButton.gameObject.SetActive(false);
			}
		}
		// Only children that are active after the toggling above count; each child must carry a
		// BoxCollider whose x size is used as its width.
		this.buttonList.Clear();
		float totalWidth = 0f;
		for (int i = 0; i < this.baseObject.transform.childCount; i++)
		{
			Transform child = this.baseObject.transform.GetChild(i);
			if (!NGUITools.GetActive(child.gameObject))
			{
				continue;
			}
			this.buttonList.Add(child);
			BoxCollider collider = child.GetComponent<BoxCollider>();
			totalWidth += collider.size.x;
			// The 10 unit gap is added for each active child whose child index is not 0, so it
			// depends on index rather than on position in the row.
			if (0 != i)
			{
				totalWidth += 10f;
			}
		}
		// The row is shifted left by half its total width to centre it; for example, active
		// buttons of width 100 at child indices 0, 2 and 3 give 300 + 20 = 320 and an x of -160,
		// raised 200 units.
		this.baseObject.transform.localPosition = new Vector3(-(totalWidth * 0.5f), 200f);
		// Sorting runs after the width sum and before positioning, so the order affects only where
		// each button sits.
		this.buttonList.Sort(new Comparison<Transform>(SortByName));
		float x = 0f;
		foreach (Transform button in this.buttonList)
		{
			button.localPosition = new Vector3(x, 0f);
			// Buttons are placed edge to edge using collider widths with no gap, starting at x 0.
			x += button.GetComponent<BoxCollider>().size.x;
		}
		if (target.Data.category == 5)
		{
			// For category 5 the destroy button shows the money value from the level entry that
			// matches the current level; the building's level list must contain that entry.
			Transform valueItem = this.destroyButton.transform.FindChild("ValueItem");
			UILabel valueLabel = valueItem.FindChild("ValueLabel").GetComponent<UILabel>();
			BuildingModel.BuildingInfo buildingInfo = target.Data.cityBuildlingLevelMasterArr.Find((BuildingModel.BuildingInfo o) => o.bLevel == target.Level);
			valueLabel.text = buildingInfo.money.ToString();
		}
		foreach (Transform button in this.buttonList)
		{
			// Tweens left over from an earlier Show are stopped before the new one starts, so
			// repeated Shows do not stack movement.
			iTween.StopByName(button.transform.gameObject, "ShowMenu");
		}
		base.StartCoroutine(this.ShowMenuTween());
	}

	private IEnumerator ShowMenuTween()
	{
		// Waiting until the end of the frame lets the layout above take effect before the start
		// positions are overwritten.
		yield return new WaitForEndOfFrame();
		float delay = 0f;
		foreach (Transform button in this.buttonList)
		{
			// Each button drops to y -300 and rises to 0 over 0.05 seconds, keeping the x set by
			// Show.
			button.transform.localPosition = new Vector3(button.transform.localPosition.x, -300f);
			iTween.MoveTo(button.transform.gameObject, iTween.Hash(new object[]
			{
				"y",
				0f,
				"islocal",
				true,
				"time",
				0.05f,
				"delay",
				delay,
				"easetype",
				iTween.EaseType.linear
			}));
			// The delay grows by 0.05 for each button, so the fourth button in the list starts
			// rising 0.15 seconds after the first.
			delay += 0.05f;
		}
	}

	/// <summary>
	/// Puts any button whose name has "Action" at characters 2 to 7 first, then orders the rest by
	/// ordinal-insensitive culture string comparison of the full name. Names must be at least 8
	/// characters long, or Substring throws.
	/// </summary>
	private static int SortByName(Transform a, Transform b)
	{
		if (a.gameObject.name.Substring(2, 6) == "Action")
		{
			return -1;
		}
		if (b.gameObject.name.Substring(2, 6) == "Action")
		{
			return 1;
		}
		return string.Compare(a.gameObject.name, b.gameObject.name);
	}

	public void Close()
	{
		// When the town manager is suspended, no rotate request is sent and the rotate flag is
		// left as it is; the menu still closes.
		if (null != targetBuilding && !Singleton<TownManager>.I.IsSuspend)
		{
			if (directionType != targetBuilding.DirectionType)
			{
				Singleton<TownManager>.I.RequestServerRotateBuilding(targetBuilding, (int)targetBuilding.DirectionType);
				// Recording the new facing stops a second Close from sending the same rotation
				// again.
				directionType = targetBuilding.DirectionType;
			}
			targetBuilding.IsUpdateDirectionType = false;
		}
		skipMenu.Close();
		base.gameObject.SetActive(false);
	}

	private void OnClickVip()
	{
		m_BuildingMenuButton.OnButton();
	}

	/// <summary>
	/// The menu is closed before the building enters move mode, so a rotation made first is sent to
	/// the server before the move starts.
	/// </summary>
	private void OnClickMove()
	{
		Close();
		this.targetBuilding.OnMoving(Building.MoveMode.BuildingMove);
	}

	/// <summary>
	/// Each click turns the facing one step, Type3 to Type2 to Type1 to Type0 and then back to
	/// Type3; the server hears of it only on Close.
	/// </summary>
	private void OnClickRotate()
	{
		switch (this.targetBuilding.DirectionType)
		{
		case Refer.TownDirectionType.Type0:
			this.targetBuilding.DirectionType = Refer.TownDirectionType.Type3;
			break;
		case Refer.TownDirectionType.Type1:
			this.targetBuilding.DirectionType = Refer.TownDirectionType.Type0;
			break;
		case Refer.TownDirectionType.Type2:
			this.targetBuilding.DirectionType = Refer.TownDirectionType.Type1;
			break;
		case Refer.TownDirectionType.Type3:
			this.targetBuilding.DirectionType = Refer.TownDirectionType.Type2;
			break;
		}
		this.targetBuilding.RotateModelObject();
		this.targetBuilding.IsUpdateDirectionType = true;
	}

	private void OnClickAction()
	{
		Close();
		Singleton<TownManager>.I.OnAction(this.targetBuilding);
	}

	/// <summary>
	/// Selection is cleared when the info menu reports back, whatever its result.
	/// </summary>
	private void OnClickInfo()
	{
		Close();
		Singleton<TownManager>.I.BuildingInfoMenu.Open(this.targetBuilding, delegate(bool result)
		{
			Singleton<TownManager>.I.CancelSelectBuilding(null);
		});
	}

	/// <summary>
	/// Only buildings under construction can be cancelled; for others the click does nothing and
	/// the menu stays open.
	/// </summary>
	private void OnClickCancel()
	{
		if (!this.targetBuilding.isStartup)
		{
			return;
		}
		this.Close();
		Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.YesNo, Singleton<MessageManager>.I.GetMessage(Message.Common_msg.TOWN_CANCEL_MSG), delegate (Dialog.Result sel)
		{
			if (sel == Dialog.Result.Yes)
			{
				// The dialog answers later, so the target and its construction state are checked
				// again; an early return here skips the CancelSelectBuilding call below.
				if (null == this.targetBuilding)
				{
					return;
				}
				if (!this.targetBuilding.isStartup)
				{
					return;
				}
				BuildingStateConstruction buildingStateConstruction = this.targetBuilding.StateContext.CurrentState as BuildingStateConstruction;
				if (buildingStateConstruction == null)
				{
					return;
				}
				buildingStateConstruction.CancelConstruct();
			}
			// Reached after No, or after a cancel has been carried out.
			Singleton<TownManager>.I.CancelSelectBuilding(null);
		}, false);
	}

	private void OnClickComplete()
	{
		if (!this.targetBuilding.isStartup)
		{
			return;
		}
		this.Close();
		// The skip menu reports whether the player confirmed and a count, which is not used here.
		this.skipMenu.Open(this.targetBuilding, delegate(bool result, int count)
		{
			if (result)
			{
				if (null == this.targetBuilding)
				{
					return;
				}
				if (!this.targetBuilding.isStartup)
				{
					return;
				}
				BuildingStateConstruction buildingStateConstruction = (BuildingStateConstruction)this.targetBuilding.StateContext.CurrentState;
				if (buildingStateConstruction == null)
				{
					return;
				}
				// On success the building is finished at once and selection is not cleared here;
				// when the player declines, selection is cleared.
				buildingStateConstruction.ComplateNow();
			}
			else
			{
				Singleton<TownManager>.I.CancelSelectBuilding(null);
			}
		});
	}

	/// <summary>
	/// The carpenter and material checks run after the menu has closed; if either fails, only the
	/// selection is cleared and no destroy request is sent.
	/// </summary>
	private void OnClickDestroy()
	{
		this.Close();
		if (!Singleton<TownManager>.I.CheckCarpentersFree())
		{
			Singleton<TownManager>.I.CancelSelectBuilding(null);
			return;
		}
		if (!Singleton<TownManager>.I.CheckBuildingMaterial(this.targetBuilding.Data, this.targetBuilding.Level))
		{
			Singleton<TownManager>.I.CancelSelectBuilding(null);
			return;
		}
		Singleton<TownManager>.I.RequestServerDestroyBuilding(this.targetBuilding);
		Singleton<TownManager>.I.CancelSelectBuilding(null);
	}

	private void OnClickLevelUp()
	{
		Close();
		// A missing entry for level + 1 means the building is at its highest level, so a notice is
		// shown and nothing else happens.
		if (this.targetBuilding.Data.cityBuildlingLevelMasterArr.FindIndex((BuildingModel.BuildingInfo o) => o.bLevel == this.targetBuilding.Level + 1) == -1)
		{
			Singleton<TownManager>.I.CancelSelectBuilding(null);
			Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.OK, Singleton<MessageManager>.I.GetMessage(Message.Common_msg.TOWN_MAXLEVEL_MSG), delegate(Dialog.Result ret)
			{
			}, false);
			return;
		}
		// The confirm menu opens for the next level; after confirmation, carpenters, the level
		// entry and crystals are checked again before the server request.
		Singleton<TownManager>.I.BuildingConfirmMenu.Open(this.targetBuilding.Data.bId, this.targetBuilding.Level + 1, true, delegate(bool result)
		{
			if (result)
			{
				if (!Singleton<TownManager>.I.CheckCarpentersFree())
				{
					Singleton<TownManager>.I.CancelSelectBuilding(null);
				}
				else
				{
					BuildingModel.BuildingInfo buildingInfo = this.targetBuilding.Data.cityBuildlingLevelMasterArr.Find((BuildingModel.BuildingInfo o) => o.bLevel == this.targetBuilding.Level + 1);
					if (buildingInfo == null)
					{
						Singleton<TownManager>.I.CancelSelectBuilding(null);
					}
					else if (Singleton<GlobalDataManager>.I.m_Player.status.crystal < buildingInfo.crystal)
					{
						// With too few crystals the player can open the purchase screen; the
						// level-up is not retried after a purchase.
						Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.YesNo, Singleton<MessageManager>.I.GetMessage(Message.Common_msg.CMN_CRYSTAL_SHORTAGE_AND_BUY), delegate(Dialog.Result ret)
						{
							if (ret == Dialog.Result.Yes)
							{
								GameObject gameObject = UnityEngine.Object.Instantiate(Resources.Load("UI/Prefabs/UI_Purchase")) as GameObject;
								gameObject.transform.parent = Singleton<UIManager>.I.SystemGUICamera.transform;
								gameObject.transform.localScale = Vector3.one;
								gameObject.transform.localPosition = Vector3.zero;
								UI_Purchase purchase = gameObject.GetComponent<UI_Purchase>();
								purchase.m_OnClose = delegate(bool bPurchased)
								{
									// The purchase screen is destroyed when it closes and
									// selection is cleared whether or not anything was bought.
									UnityEngine.Object.Destroy(purchase.gameObject);
									Singleton<TownManager>.I.CancelSelectBuilding(null);
								};
							}
							else
							{
								Singleton<TownManager>.I.CancelSelectBuilding(null);
							}
						}, false);
					}
					else
					{
						// Materials are checked for the target level, level + 1, just before the
						// level-up request.
						if (!Singleton<TownManager>.I.CheckBuildingMaterial(this.targetBuilding.Data, this.targetBuilding.Level + 1))
						{
							Singleton<TownManager>.I.CancelSelectBuilding(null);
							return;
						}
						Singleton<TownManager>.I.RequestServerLevelupBuilding(this.targetBuilding);
						Singleton<TownManager>.I.CancelSelectBuilding(null);
					}
				}
			}
			else
			{
				Singleton<TownManager>.I.CancelSelectBuilding(null);
			}
		});
		// Tutorial mode is switched off after Open, so it applies to the menu that was just
		// opened.
		Singleton<TownManager>.I.BuildingConfirmMenu.SetTutorial(false);
	}

	private void OnClickCompose()
	{
		// While isOpenUnion is 0 a warning naming unionOpenLv is shown and this menu stays open.
		if (Singleton<TownManager>.I.Data.isOpenUnion == 0)
		{
			string msg = string.Format(Singleton<MessageManager>.I.GetMessage(Message.Common_msg.WARNING_COMPOSE_RANK), Singleton<TownManager>.I.Data.unionOpenLv);
			Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.OK, msg, null, false);
		}
		else
		{
			Close();
			// The compose menu gives back the building chosen to compose with, or null; selection
			// is cleared first in either case.
			Singleton<TownManager>.I.BuildingComposeMenu.Open(this.targetBuilding, delegate(Building target)
			{
				Singleton<TownManager>.I.CancelSelectBuilding(null);
				if (target != null)
				{
					Singleton<TownManager>.I.ComposeBuilding(target, null);
				}
			});
		}
	}

	private void OnClickChangeDaytime()
	{
		Close();
		// The flag is set before the town scene reloads so the reload can read it.
		Singleton<GlobalDataManager>.I.IsChangeTheme = true;
		Singleton<OutGameManager>.I.ChangeScene(OutGameManager.Scene.Town, true);
	}

	private void OnClickExploreEntrance()
	{
		Close();
		Singleton<TownManager>.I.ExploreEntrance(targetBuilding);
	}
}
