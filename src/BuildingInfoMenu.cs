/*
 * Shows a pop-in info dialog for one building. Open fills the title and description, then at most
 * one of three status blocks: max-value increases, weapon stat bonuses, or resource production. It
 * reads them from the level entry matching the building's current level, sizes the frame from the
 * pieces shown, scales the dialog in and loads the building image. While statusType is Production,
 * Update redraws the production numbers every frame from the held targetBuilding. Close hides the
 * dialog, reports false to the callback given to Open and drops the building, which stops those
 * updates.
 */
using UnityEngine;
using System.Collections.Generic;

public class BuildingInfoMenu : MonoBehaviour {
	/// <summary>
	/// Which status block the dialog is in; Update only acts on Production, which both
	/// SetupMaxStatus and SetupProductionStatus set.
	/// </summary>
	private enum StatusType {
		None,
		Max,
		Weapon,
		Production
	}

	/// <summary>
	/// Rows of the max-value block; Open adds them in this order, so it is also their top-to-bottom
	/// display order.
	/// </summary>
	private enum MaxStatusType {
		None,
		Deck,
		Follow,
		Weapon,
		Love
	}

	[SerializeField] private GameObject dialogObject;
	[SerializeField] private UISprite dialogFrameSprite;

	[SerializeField] private UISprite titleSprite;
	[SerializeField] private UILabel titleLabel;

	[SerializeField] private UISprite detailSprite;
	[SerializeField] private UILabel detailLabel;

	[SerializeField] private UITexture buildingTexture;

	[SerializeField] private UIPanel statusPanel;
	[SerializeField] private MaxStatus maxStatusObject;
	[SerializeField] private WeaponStatus weaponStatusObject;
	[SerializeField] private ProductionStatus productionStatusObject;

	[SerializeField] private UIButton storageButton;
	[SerializeField] private UISprite storageSprite;

	private StatusType statusType = StatusType.None;
	/// <summary>
	/// Building shown by the open dialog; set by Open and cleared by Close, and Update polls
	/// production only while it is set.
	/// </summary>
	private Building targetBuilding = null;
	/// <summary>
	/// Given to Open and called with false by Close, then cleared so a second Close does not call
	/// it again.
	/// </summary>
	private System.Action<bool> completeCallback = null;

	/// <summary>
	/// Inspector-wired rows for the max-value block; SetupMaxStatus toggles and moves each Object
	/// vertically and writes its label.
	/// </summary>
	[System.Serializable]
	public class MaxStatus {
		public GameObject BaseObject;

		public GameObject DeckObject;
		public UILabel	DeckValueLabel;

		public GameObject FollowObject;
		public UILabel	FollowValueLabel;

		public GameObject LoveObject;
		public UILabel	LoveValueLabel;

		public GameObject WeaponObject;
		public UILabel	WeaponValueLabel;
	}
	
	/// <summary>
	/// Three alternative layouts for one, two or three stat bonuses; Param1, Param2 and Param3 are
	/// the group roots and the ParamN_M entries are their slots, chosen by SetupWeaponStatus from
	/// how many bonuses are positive.
	/// </summary>
	[System.Serializable]
	public class WeaponStatus {
		public GameObject BaseObject;

		public GameObject Param1;
		public ParamObject    Param1_1;

		public GameObject Param2;
		public ParamObject    Param2_1;
		public ParamObject    Param2_2;

		public GameObject Param3;
		public ParamObject    Param3_1;
		public ParamObject    Param3_2;
		public ParamObject    Param3_3;

		#region Inner Classes
		[System.Serializable]
		public class ParamObject {
			public UISprite NameSprite;
			public UILabel ValueLabel;
		}
		#endregion
	}

	/// <summary>
	/// UpdateProductionInfo writes ProductionValue, the slider and its text, while Open sets the
	/// icon through the capitalized ProductionIcon field.
	/// </summary>
	[System.Serializable]
	public class ProductionStatus {
		public GameObject BaseObject;
		public UISprite productionIcon;

		public UILabel ProductionValue;

		public UISlider ProductionSlider;
		public UILabel ProductionSliderValue;
		public UISprite ProductionIcon;
	}

	/// <summary>
	/// Stores the building and callback, builds the whole layout synchronously, then starts the
	/// scale-in animation; the image loads only after the animation ends. The level entry looked up
	/// here has bLevel equal to the building's current Level, and every section below reads from
	/// it.
	/// </summary>
	public void Open(Building target, System.Action<bool> onComplete) {
		targetBuilding = target;
		completeCallback = onComplete;
		BuildingModel.BuildingInfo nextLevelInfo = target.Data.cityBuildlingLevelMasterArr.Find(o => o.bLevel == target.Level);

		System.Action setupInfo = () => {
			// Running frame height; each shown section adds its own height plus a gap. Example: a
			// title sprite of 40 and a detail sprite of 100 give 60 + 50 + 110 = 220 before any
			// status block.
			int statusHeight = 60;

			titleLabel.text = target.Data.name;
			// The level suffix, with the under-construction text added while isStartup is true, is
			// appended only for categories other than 4 and 99.
			if (target.Data.category != 4 &&
				target.Data.category != 99) {
				if (targetBuilding.isStartup == false) {
					titleLabel.text += "(" + Singleton<MessageManager>.I.GetMessage(Message.Common_msg.CMN_LV) + target.Level + ")";
				} else {
					titleLabel.text += "(" + Singleton<MessageManager>.I.GetMessage(Message.Common_msg.CMN_LV) + target.Level + " " + Singleton<MessageManager>.I.GetMessage(Message.Common_msg.TOWN_BUILD_CONSTRUCTING) + ")";
				}
			}
			detailLabel.text = target.Data.description;

			statusHeight += 10 + titleSprite.height;
			statusHeight += 10 + detailSprite.height;

			// All three blocks are hidden first, so a block from a previous Open does not stay
			// visible when this building uses a different one.
			this.maxStatusObject.BaseObject.SetActive(false);
			this.weaponStatusObject.BaseObject.SetActive(false);
			this.productionStatusObject.BaseObject.SetActive(false);

			// Icon chosen by resource type: type 99 uses entry 98 of the icon table, any other
			// type uses entry 0.
			if (this.productionStatusObject.ProductionIcon != null) {
				if (target.Data.resourceType == 99) {
					this.productionStatusObject.ProductionIcon.spriteName = ProductionValueIcon.RESOURCE_ICON_NAME[98];
				} else {
					this.productionStatusObject.ProductionIcon.spriteName = ProductionValueIcon.RESOURCE_ICON_NAME[0];
				}
			}

			{
				List<MaxStatusType> maxStatusTypes = new List<MaxStatusType>();

				maxStatusTypes.Clear();

				// Max-value increases take priority: if any of these four is positive, the weapon
				// and production blocks are not considered.
				if (0 < nextLevelInfo.costUp) {
					maxStatusTypes.Add(MaxStatusType.Deck);
				}
				if (0 < nextLevelInfo.followUp) {
					maxStatusTypes.Add(MaxStatusType.Follow);
				}
				if (0 < nextLevelInfo.weaponUp) {
					maxStatusTypes.Add(MaxStatusType.Weapon);
				}
				if (0 < nextLevelInfo.loveUp) {
					maxStatusTypes.Add(MaxStatusType.Love);
				}

				// With no max-value increase, any positive stat bonus selects the weapon block.
				// Otherwise a positive money or soul rate with a positive cap selects production.
				// If neither holds, no status block is shown and no height is added.
				if (maxStatusTypes.Count <= 0) {
					if (0f < nextLevelInfo.atkUp ||
						0f < nextLevelInfo.agiUp ||
						0f < nextLevelInfo.defUp ||
						0f < nextLevelInfo.hitUp ||
						0f < nextLevelInfo.hpUp ||
						0f < nextLevelInfo.spUp) {
						SetupWeaponStatus(nextLevelInfo);
						statusHeight += 10 + (int)statusPanel.height;
					} else if (0f < nextLevelInfo.addMoney && 0 < nextLevelInfo.addMoneyMax ||
							   0f < nextLevelInfo.addSoul && 0 < nextLevelInfo.addSoulMax) {
						SetupProductionStatus(nextLevelInfo);
						statusHeight += 10 + (int)statusPanel.height;
					}
				} else {
					SetupMaxStatus(maxStatusTypes, nextLevelInfo);
					// Two or more max rows get a 17-pixel gap instead of 10.
					if (1 < maxStatusTypes.Count) {
						statusHeight += 17 + (int)statusPanel.height;
					} else {
						statusHeight += 10 + (int)statusPanel.height;
					}
				}
			}

			// Storage is offered only for buildings with a nonzero keep value that are not under
			// construction. The button stays visible but disabled while IsCoffeeBarUsing is true,
			// with collider and isEnabled switched together.
			if (targetBuilding.Data.keep != 0 && targetBuilding.isStartup == false) {
				storageButton.gameObject.SetActive(true);
				this.storageButton.collider.enabled = this.storageButton.isEnabled = !targetBuilding.Info.IsCoffeeBarUsing();
				{
					Vector3 pos = this.storageButton.transform.localPosition;
					// Placed 20 below everything counted so far, before its own height is added.
					// Continuing the example with a single-row status panel of 150: 220 + 160 =
					// 380, so the button sits at y = -400, and a storage sprite of 60 brings the
					// total to 450.
					pos.y = -(statusHeight + 20);
					this.storageButton.transform.localPosition = pos;
				}
				statusHeight += 10 + storageSprite.height;
			} else {
				storageButton.gameObject.SetActive(false);
				this.storageButton.collider.enabled = this.storageButton.isEnabled = false;
			}

			dialogFrameSprite.height = statusHeight;
			{
				Vector3 pos = dialogObject.transform.localPosition;
				// The dialog is shifted up by half its height using integer division, e.g. 450
				// gives 225, so content laid out at negative y stays centred.
				pos.y = statusHeight / 2;
				dialogObject.transform.localPosition = pos;
			}
		};

		setupInfo();

		{
			base.gameObject.SetActive(true);
			// The image is hidden and cleared so the previous building's texture does not show
			// while the new one loads.
			buildingTexture.gameObject.SetActive(false);
			buildingTexture.mainTexture = null;

			// Starts from zero scale so the 0.1-second linear tween pops the dialog in; Close
			// restores scale to one.
			dialogObject.transform.localScale = Vector3.zero;
			iTween.ScaleTo(dialogObject, iTween.Hash(
				"scale", Vector3.one,
				"islocal", true,
				"time", 0.1f,
				"easetype", iTween.EaseType.linear,
				"oncomplete", (System.Action)(() => {
					// After the tween, each child panel is refreshed, and a load of image 0 of the
					// level entry is started inside the same loop.
					foreach (UIPanel panel in dialogObject.GetComponentsInChildren<UIPanel>()) {
						panel.Refresh();

						buildingTexture.mainTexture = null;
						StartCoroutine(
							Singleton<ResourceManager>.I.LoadAsync(
								nextLevelInfo.GetImagePath(0),
								this,
								(AssetModel asset) => {
									// A failed load leaves the image hidden; the texture is shown
									// only when the asset arrived and buildingTexture is still
									// non-null.
									if (asset == null) {
										return;
									}
									Texture2D texture = asset.asset as Texture2D;
									if (buildingTexture != null) {
										buildingTexture.mainTexture = texture;
										buildingTexture.gameObject.SetActive(true);
									}
								},
								true,
								false,
								true));
					}
				}))
			);
		}
	}

	/// <summary>
	/// Shows one row per type in list order, stepping 50 down per row: one row sits at y 0, two at
	/// 25 and -25, three at 25, -25 and -75. Every row is first hidden and reset to the origin, so
	/// rows not in the list stay hidden.
	/// </summary>
	private void SetupMaxStatus(List<MaxStatusType> types, BuildingModel.BuildingInfo info) {
		this.statusType = StatusType.Production;

		this.maxStatusObject.BaseObject.SetActive(true);
		this.maxStatusObject.DeckObject.SetActive(false);
		this.maxStatusObject.FollowObject.SetActive(false);
		this.maxStatusObject.LoveObject.SetActive(false);
		this.maxStatusObject.WeaponObject.SetActive(false);
		this.maxStatusObject.DeckObject.transform.localPosition = Vector3.zero;
		this.maxStatusObject.FollowObject.transform.localPosition = Vector3.zero;
		this.maxStatusObject.LoveObject.transform.localPosition = Vector3.zero;
		this.maxStatusObject.WeaponObject.transform.localPosition = Vector3.zero;

		float maxStatusY = ((1 != types.Count) ? 25f : 0f);
		for (int i = 0; i < types.Count; ++i, maxStatusY -= 50f) {
			MaxStatusType type = types[i];

			// For a finished building, each label shows the player's current maximum and this
			// level's increase in brackets, e.g. "100(+5)"; Love shows only its increase.
			if (targetBuilding.isStartup == false) {
				switch (type) {
				case MaxStatusType.Deck:
						this.maxStatusObject.DeckObject.SetActive(true);
						this.maxStatusObject.DeckValueLabel.text = Singleton<GlobalDataManager>.I.m_Player.status.maxCost.ToString() + "(+" + info.costUp.ToString() + ")";

						Vector3 deckPos = this.maxStatusObject.DeckObject.transform.localPosition;
						deckPos.y = maxStatusY;
						this.maxStatusObject.DeckObject.transform.localPosition = deckPos;
					break;
				case MaxStatusType.Follow:
						this.maxStatusObject.FollowObject.SetActive(true);
						this.maxStatusObject.FollowValueLabel.text = Singleton<GlobalDataManager>.I.m_Player.status.maxFollow.ToString() + "(+" + info.followUp.ToString() + ")";

						Vector3 followPos = this.maxStatusObject.FollowObject.transform.localPosition;
						followPos.y = maxStatusY;
						this.maxStatusObject.FollowObject.transform.localPosition = followPos;
					break;
				case MaxStatusType.Weapon:
						this.maxStatusObject.WeaponObject.SetActive(true);
						this.maxStatusObject.WeaponValueLabel.text = Singleton<GlobalDataManager>.I.m_Player.status.maxWeapon.ToString() + "(+" + info.weaponUp.ToString() + ")";

						Vector3 weaponPos = this.maxStatusObject.WeaponObject.transform.localPosition;
						weaponPos.y = maxStatusY;
						this.maxStatusObject.WeaponObject.transform.localPosition = weaponPos;
					break;
				case MaxStatusType.Love:
						this.maxStatusObject.LoveObject.SetActive(true);
						this.maxStatusObject.LoveValueLabel.text = info.loveUp.ToString();

						Vector3 lovePos = this.maxStatusObject.LoveObject.transform.localPosition;
						lovePos.y = maxStatusY;
						this.maxStatusObject.LoveObject.transform.localPosition = lovePos;
					break;
				}
			} else {
				// Under construction, the shown value adds to the player's current maximum only
				// the difference between this level's increase and the previous level's. Example:
				// maxCost 100, with costUp 5 at level 3 and 3 at level 2, gives "102(+5)". At
				// level 1, or without a previous entry, the full increase is added.
				BuildingModel.BuildingInfo prevLevelInfo = null;
				if (1 < targetBuilding.Level) {
					prevLevelInfo = targetBuilding.Data.cityBuildlingLevelMasterArr.Find(o => o.bLevel == (targetBuilding.Level - 1));
				}

				switch (type) {
				case MaxStatusType.Deck: {
						int upValue = info.costUp;
						if (1 < targetBuilding.Level && prevLevelInfo != null) {
							upValue -= prevLevelInfo.costUp;
						}
							this.maxStatusObject.DeckObject.SetActive(true);
							this.maxStatusObject.DeckValueLabel.text = (Singleton<GlobalDataManager>.I.m_Player.status.maxCost + upValue).ToString() + "(+" + info.costUp.ToString() + ")";
							
							Vector3 deckPos = this.maxStatusObject.DeckObject.transform.localPosition;
							deckPos.y = maxStatusY;
							this.maxStatusObject.DeckObject.transform.localPosition = deckPos;
					}
					break;
				case MaxStatusType.Follow: {
						int upValue = info.followUp;
						if (1 < targetBuilding.Level && prevLevelInfo != null) {
							upValue -= prevLevelInfo.followUp;
						}
							this.maxStatusObject.FollowObject.SetActive(true);
							this.maxStatusObject.FollowValueLabel.text = (Singleton<GlobalDataManager>.I.m_Player.status.maxFollow + upValue).ToString() + "(+" + info.followUp.ToString() + ")";
							
							Vector3 followPos = this.maxStatusObject.FollowObject.transform.localPosition;
							followPos.y = maxStatusY;
							this.maxStatusObject.FollowObject.transform.localPosition = followPos;
					}
					break;
				case MaxStatusType.Weapon: {
						int upValue = info.weaponUp;
						if (1 < targetBuilding.Level && prevLevelInfo != null) {
							upValue -= prevLevelInfo.weaponUp;
						}
							this.maxStatusObject.WeaponObject.SetActive(true);
							this.maxStatusObject.WeaponValueLabel.text = (Singleton<GlobalDataManager>.I.m_Player.status.maxWeapon + upValue).ToString() + "(+" + info.weaponUp.ToString() + ")";
							
							Vector3 weaponPos = this.maxStatusObject.WeaponObject.transform.localPosition;
							weaponPos.y = maxStatusY;
							this.maxStatusObject.WeaponObject.transform.localPosition = weaponPos;
					}
					break;
				case MaxStatusType.Love: {
						int upValue = info.loveUp;
						if (1 < targetBuilding.Level && prevLevelInfo != null) {
							upValue -= prevLevelInfo.loveUp;
						}
							this.maxStatusObject.LoveObject.SetActive(true);
							this.maxStatusObject.LoveValueLabel.text = info.loveUp.ToString();
							
							Vector3 lovePos = this.maxStatusObject.LoveObject.transform.localPosition;
							lovePos.y = maxStatusY;
							this.maxStatusObject.LoveObject.transform.localPosition = lovePos;
					}
					break;
				}
			}
		}
	}
	
	/// <summary>
	/// Counts positive bonuses among attack, defense, hit, HP and SP to pick the one-, two- or
	/// three-slot group, then fills slots in that fixed order, each as "+value%". A count of zero
	/// or one uses the one-slot group, and with more than three positive bonuses only the first
	/// three in that order appear. Example: defense 5 and HP 10 select Param2, with defense in the
	/// first slot and HP in the second.
	/// </summary>
	private void SetupWeaponStatus(BuildingModel.BuildingInfo info) {
		this.weaponStatusObject.BaseObject.SetActive(true);

		int statusCount = 0;
		if (0f < info.atkUp) ++statusCount;
		if (0f < info.defUp) ++statusCount;
		if (0f < info.hitUp) ++statusCount;
		if (0f < info.hpUp) ++statusCount;
		if (0f < info.spUp) ++statusCount;

		// Unused slots stay null; the null and length checks below stop filling once the chosen
		// group is full.
		WeaponStatus.ParamObject[] paramObjects = new WeaponStatus.ParamObject[3];

		if (3 <= statusCount) {
			this.weaponStatusObject.Param1.SetActive(false);
			this.weaponStatusObject.Param2.SetActive(false);
			this.weaponStatusObject.Param3.SetActive(true);

			paramObjects[0] = this.weaponStatusObject.Param3_1;
			paramObjects[1] = this.weaponStatusObject.Param3_2;
			paramObjects[2] = this.weaponStatusObject.Param3_3;
		} else if (2 == statusCount) {
			this.weaponStatusObject.Param1.SetActive(false);
			this.weaponStatusObject.Param2.SetActive(true);
			this.weaponStatusObject.Param3.SetActive(false);
			
			paramObjects[0] = this.weaponStatusObject.Param2_1;
			paramObjects[1] = this.weaponStatusObject.Param2_2;
			paramObjects[2] = null;
		} else {
			this.weaponStatusObject.Param1.SetActive(true);
			this.weaponStatusObject.Param2.SetActive(false);
			this.weaponStatusObject.Param3.SetActive(false);

			paramObjects[0] = this.weaponStatusObject.Param1_1;
			paramObjects[1] = null;
			paramObjects[2] = null;
		}

		int index = 0;
		if (index < paramObjects.Length && 0f < info.atkUp && paramObjects[index] != null) {
			paramObjects[index].NameSprite.spriteName = "txt_st_atk";
			paramObjects[index].ValueLabel.text = "+" + info.atkUp.ToString() + "%";
			++index;
		}
		if (index < paramObjects.Length && 0f < info.defUp && paramObjects[index] != null) {
			paramObjects[index].NameSprite.spriteName = "txt_st_def";
			paramObjects[index].ValueLabel.text = "+" + info.defUp.ToString() + "%";
			++index;
		}
		if (index < paramObjects.Length && 0f < info.hitUp && paramObjects[index] != null) {
			paramObjects[index].NameSprite.spriteName = "txt_st_hit";
			paramObjects[index].ValueLabel.text = "+" + info.hitUp.ToString() + "%";
			++index;
		}
		if (index < paramObjects.Length && 0f < info.hpUp && paramObjects[index] != null) {
			paramObjects[index].NameSprite.spriteName = "text_building_HP";
			paramObjects[index].ValueLabel.text = "+" + info.hpUp.ToString() + "%";
			++index;
		}
		if (index < paramObjects.Length && 0f < info.spUp && paramObjects[index] != null) {
			paramObjects[index].NameSprite.spriteName = "text_building_SP";
			paramObjects[index].ValueLabel.text = "+" + info.spUp.ToString() + "%";
			++index;
		}
	}

	/// <summary>
	/// Shows the block and draws it once immediately; setting statusType to Production makes Update
	/// keep it current afterwards.
	/// </summary>
	private void SetupProductionStatus(BuildingModel.BuildingInfo info) {
		this.statusType = StatusType.Production;

		this.productionStatusObject.BaseObject.SetActive(true);

		this.UpdateProductionInfo();
	}

	/// <summary>
	/// Restores full scale, hides the menu and reports false to the Open callback. It then clears
	/// the building and the callback, so Update stops polling and a repeated Close calls nothing.
	/// </summary>
	public void Close() {
		this.dialogObject.transform.localScale = Vector3.one;
		base.gameObject.SetActive(false);
		if (completeCallback != null) {
			completeCallback(false);
		}

		targetBuilding = null;
		completeCallback = null;
	}

	/// <summary>
	/// Repolls every frame while a building is held and the block is Production, so the rate and
	/// the current/cap display follow the building live.
	/// </summary>
	void Update() {
		if ((bool)targetBuilding && this.statusType == StatusType.Production) {
			this.UpdateProductionInfo();
		}
	}

	/// <summary>
	/// Returns early and leaves the previous display in place when the resource type is None, no
	/// entry matches the current level, the type is neither Money nor Soul, or addMoney or
	/// addMoneyMax is not positive. Money and Soul both read their rate from addMoney.
	/// </summary>
	private void UpdateProductionInfo() {
		if (this.targetBuilding.Data.resourceType == (int)Refer.BuildingResourceType.None) {
			return;
		}

		BuildingModel.BuildingInfo nowLevelInfo = this.targetBuilding.Data.cityBuildlingLevelMasterArr.Find(o => o.bLevel == this.targetBuilding.Level);
		if (nowLevelInfo == null) {
			return;
		}

		float addValue = 0f;
		switch ((Refer.BuildingResourceType)this.targetBuilding.Data.resourceType) {
		case Refer.BuildingResourceType.Money:
		case Refer.BuildingResourceType.Soul:
			if (nowLevelInfo.addMoney <= 0f) {
				return;
			}
			if (0 >= nowLevelInfo.addMoneyMax) {
				return;
			}
			addValue = nowLevelInfo.addMoney;
			break;
		default:
			return;
		}

		{
			// The label sprite is found by child name on each call; if no child has that name, the
			// icon switch is skipped without error.
			Transform textProduction = this.productionStatusObject.BaseObject.transform.FindChild("Sprite (txt_production)");
			if (textProduction != null) {
				switch ((Refer.BuildingResourceType)this.targetBuilding.Data.resourceType) {
				case Refer.BuildingResourceType.Money:
					textProduction.GetComponent<UISprite>().spriteName = "icn_money";
					break;
				case Refer.BuildingResourceType.Soul:
					textProduction.GetComponent<UISprite>().spriteName = "icn_soul";
					break;
				}
			}
		}

		// The rate is shown with two decimals, e.g. 1.5 becomes "1.50".
		this.productionStatusObject.ProductionValue.text = addValue.ToString("F2");
		
		int current;
		int cap;
		// When the building reports no production value, the rate text is already updated but the
		// slider keeps its last state.
		if (!this.targetBuilding.GetProductionValue(out current, out cap)) {
			return;
		}
		
		// A cap of zero or less blanks the slider instead of dividing by it; otherwise 30 of 120,
		// for example, gives 0.25 and "30/120".
		if (cap <= 0) {
			this.productionStatusObject.ProductionSlider.value = 0f;
			this.productionStatusObject.ProductionSliderValue.text = string.Empty;
		} else {
			this.productionStatusObject.ProductionSlider.value = (float)current / (float)(cap);
			this.productionStatusObject.ProductionSliderValue.text = current.ToString() + "/" + cap.ToString();
		}
	}

	/// <summary>
	/// The confirmation text is formatted with the title label as shown, level suffix included. On
	/// Yes, the storage request uses the building held when the answer arrives, then Close runs,
	/// which also reports false to the Open callback.
	/// </summary>
	private void OnClickStorage() {
		string messageFormat = Singleton<MessageManager>.I.GetMessage(Message.Common_msg.TOWN_STORAGE_CONFIRM);

		string message = string.Format(messageFormat, this.titleLabel.text);

		Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.YesNo,
												   message,
												   (r) => {
			if (r == Dialog.Result.Yes) {
				Singleton<TownManager>.I.RequestServerStorageBuilding(targetBuilding);
				this.Close();
			}
		},
												   false);
	}

	private void OnClickClose() {
		this.Close();
	}
}
