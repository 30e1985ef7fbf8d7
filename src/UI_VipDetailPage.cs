/*
 * Builds one VIP level page and handles buying that level's gift pack. Open clears the icons from
 * any earlier call and lays out the level's rewards and gift pack items in four-column grids,
 * padding each grid with blank icons. It then sets the buy button to bought, locked or buyable. A
 * press on the buy button goes through OnButton and RequestBuyPackage to RequestExeBuy, which
 * reports a result code (0 success, 1 crystal shortage, 2 give up). That code decides whether the
 * pack is marked sold or the owning UI_VipDetail closes, and the owner's LockFlip stays set from
 * the confirmation until the code arrives.
 */
using System;
using System.Collections.Generic;
using App.Network;
using UnityEngine;

public class UI_VipDetailPage : FeatureBase
{
	public const string UI_PATH = "UI_VipDetailPage";

	/// <summary>
	/// Width of both icon grids; an icon's column index wraps to 0 and its row advances when it
	/// reaches this value.
	/// </summary>
	public const int COLUMN_NUM = 4;

	[SerializeField]
	private UILabel m_PowerDescLabel;

	[SerializeField]
	private GameObject m_RewardContent;

	[SerializeField]
	private GameObject m_PackageContent;

	[SerializeField]
	private GameObject m_BuyButton;

	[SerializeField]
	private UISprite m_BuyButtonSprite;

	/// <summary>
	/// Price shown on the buy button as one sprite per digit; see MoldNumLabelSprite.
	/// </summary>
	[SerializeField]
	private UI_VipDetailPage.MoldNumLabelSprite m_BuyButtonCrystalNum;

	[SerializeField]
	private UISprite m_PackageBg;

	[SerializeField]
	private UISprite m_RewardSaledIcon;

	[SerializeField]
	private UISprite m_PackageSaledIcon;

	[SerializeField]
	private UITweener m_Tweener;

	/// <summary>
	/// Rewards and package icons created by the last Open, blank padding icons included, so the
	/// next Open can destroy them.
	/// </summary>
	private List<UI_VipIcon> m_RewardIconList = new List<UI_VipIcon>();

	private List<UI_VipIcon> m_PackageIconList = new List<UI_VipIcon>();

	private int m_PackageId;

	private int m_PackagePrice;

	private UI_VipDetail m_DetailParent;

	/// <summary>
	/// Level passed to Open, handed back to the owner's ModifyPackageData after a successful
	/// purchase.
	/// </summary>
	private int m_Page;

	/// <summary>
	/// Rebuilds the page for the given level, so calling it again on the same instance replaces the
	/// earlier icons instead of stacking them.
	/// </summary>
	public void Open(UI_VipDetail owner, int lv, VipInfoModel.VipInfo info, Action<VipRewardTemplate> onDetail)
	{
		this.m_DetailParent = owner;
		this.m_Page = lv;
		int column = 0;
		int row = 0;
		this.m_RewardSaledIcon.gameObject.SetActive(false);
		this.m_PackageSaledIcon.gameObject.SetActive(false);
		Action<GameObject> destroyObject = delegate(GameObject obj)
		{
			if (obj != null)
			{
				UnityEngine.Object.Destroy(obj);
				obj = null;
			}
		};
		using (List<UI_VipIcon>.Enumerator enumerator = this.m_RewardIconList.GetEnumerator())
		{
			while (enumerator.MoveNext())
			{
				UI_VipIcon icon = enumerator.Current;
				destroyObject(icon.gameObject);
			}
		}
		using (List<UI_VipIcon>.Enumerator enumerator = this.m_PackageIconList.GetEnumerator())
		{
			while (enumerator.MoveNext())
			{
				UI_VipIcon icon = enumerator.Current;
				destroyObject(icon.gameObject);
			}
		}
		this.m_RewardIconList.Clear();
		this.m_PackageIconList.Clear();
		this.m_PowerDescLabel.text = info.description;
		using (List<VipRewardTemplate>.Enumerator enumerator = info.rewards.GetEnumerator())
		{
			while (enumerator.MoveNext())
			{
				VipRewardTemplate reward = enumerator.Current;
				UI_VipIcon rewardIcon = CNFeatureManager.I.AppendUI<UI_VipIcon>("UI_VipIcon", this.m_RewardContent.transform, null);
				// Reward cells are 140 units apart on both axes, starting at (-210, -65); the
				// fourth column sits at x = 210.
				rewardIcon.transform.localPosition = new Vector3(-210 + column * 140, -65 - row * 140, 0f);
				Util.SetLayerInChildren(rewardIcon.gameObject.transform, "SystemGUI");
				rewardIcon.SetBg("vip_privilege_itembg");
				rewardIcon.m_UseIconNum = true;
				rewardIcon.Open(reward, true, onDetail, 1.3f);
				this.m_RewardIconList.Add(rewardIcon);
				column++;
				// True only when column reaches COLUMN_NUM, so after four icons the layout moves
				// to the next row.
				if ((float)column / COLUMN_NUM == 1f)
				{
					row++;
					column = 0;
				}
			}
		}
		// Blank count is the gap up to the next multiple of four. With 6 rewards, ceil(6/4)*4 - 6
		// = 2, so two blanks go in columns 2 and 3 of row 1. With 4 or 0 rewards the count is 0
		// and nothing is added.
		for (int i = Mathf.CeilToInt((float)this.m_RewardIconList.Count / COLUMN_NUM) * COLUMN_NUM - this.m_RewardIconList.Count; i > 0; i--)
		{
			UI_VipIcon blankRewardIcon = CNFeatureManager.I.AppendUI<UI_VipIcon>("UI_VipIcon", this.m_RewardContent.transform, null);
			// Counting i down places the blanks left to right in the last partly filled row, which
			// is the current value of row.
			blankRewardIcon.transform.localPosition = new Vector3(-210 + (COLUMN_NUM - i) * 140, -65 - row * 140, 0f);
			Util.SetLayerInChildren(blankRewardIcon.gameObject.transform, "SystemGUI");
			blankRewardIcon.SetBg("vip_privilege_itembg");
			blankRewardIcon.Open(null, false, null, 1.3f);
			this.m_RewardIconList.Add(blankRewardIcon);
		}
		// Once the player's VIP level reaches this page's level, the rewards are shown greyed out
		// and marked as already received.
		if (Singleton<GlobalDataManager>.I.m_Player.status.vipLevel >= info.level)
		{
			this.SetRewardAllGrey();
			this.m_RewardSaledIcon.gameObject.SetActive(true);
		}
		// The package grid uses its own counters, starting again from the top-left cell.
		column = 0;
		row = 0;
		using (List<VipRewardTemplate>.Enumerator enumerator = info.giftPack.rewards.GetEnumerator())
		{
			while (enumerator.MoveNext())
			{
				VipRewardTemplate reward = enumerator.Current;
				UI_VipIcon packageIcon = CNFeatureManager.I.AppendUI<UI_VipIcon>("UI_VipIcon", this.m_PackageContent.transform, null);
				// Package cells are 130 units apart horizontally and 150 vertically, starting at
				// (-197, -130), and are scaled to 0.9.
				packageIcon.transform.localPosition = new Vector3(-197 + column * 130, -130 - row * 150, 0f);
				packageIcon.transform.localScale = new Vector3(0.9f, 0.9f, 0f);
				packageIcon.SetCharaFrameScale(0.8f);
				Util.SetLayerInChildren(packageIcon.gameObject.transform, "SystemGUI");
				packageIcon.m_UseLabelNum = true;
				packageIcon.Open(reward, true, onDetail, 1f);
				this.m_PackageIconList.Add(packageIcon);
				column++;
				if ((float)column / COLUMN_NUM == 1f)
				{
					row++;
					column = 0;
				}
			}
		}
		for (int j = Mathf.CeilToInt((float)this.m_PackageIconList.Count / COLUMN_NUM) * COLUMN_NUM - this.m_PackageIconList.Count; j > 0; j--)
		{
			UI_VipIcon blankPackageIcon = CNFeatureManager.I.AppendUI<UI_VipIcon>("UI_VipIcon", this.m_PackageContent.transform, null);
			blankPackageIcon.transform.localPosition = new Vector3(-197 + (COLUMN_NUM - j) * 130, -130 - row * 150, 0f);
			blankPackageIcon.transform.localScale = new Vector3(0.9f, 0.9f, 0f);
			Util.SetLayerInChildren(blankPackageIcon.gameObject.transform, "SystemGUI");
			blankPackageIcon.Open(null, false, null, 1f);
			this.m_PackageIconList.Add(blankPackageIcon);
		}
		// After a full last row the loop has already moved row one past it, so it is stepped back.
		// With 8 items row ends at 2 and becomes 1, giving a background height of 435. With 5
		// items row stays 1, also 435. With 0 items it goes to -1 and is clamped to 0, giving 285.
		row = ((info.giftPack.rewards.Count % COLUMN_NUM == 0) ? (row - 1) : row);
		row = Mathf.Max(0, row);
		this.m_PackageBg.height = 285 + 150 * row;
		this.m_PackageId = info.giftPack.giftPackId;
		this.m_PackagePrice = info.giftPack.totlaPrice;
		// PicName must be set before Num, because setting Num is what renders the digit sprites
		// with the current prefix.
		this.m_BuyButtonCrystalNum.PicName = "vip_num_1_";
		this.m_BuyButtonCrystalNum.Num = info.giftPack.totlaPrice;
		// Bought packs take priority: an already purchased pack is greyed out without animation
		// even if the player's VIP level is now too low.
		if (info.giftPack.isPurchased == 1)
		{
			this.SetButtonDisable(false);
		}
		else if (Singleton<GlobalDataManager>.I.m_Player.status.vipLevel < info.giftPack.vipLevel)
		{
			this.SetButtonClosed();
		}
		else
		{
			this.ResetButton();
		}
	}

	/// <summary>
	/// Buyable state, which undoes both the greyed button and the sold marker.
	/// </summary>
	private void ResetButton()
	{
		this.m_BuyButton.SetActive(true);
		this.m_BuyButtonSprite.spriteName = "vip_button_buy_2";
		this.m_BuyButton.GetComponent<UIButton>().enabled = true;
		this.m_BuyButton.GetComponent<UIButtonMessage>().enabled = true;
		this.m_BuyButton.GetComponent<UIButtonScale>().enabled = true;
		this.m_BuyButton.GetComponent<UIPlaySound>().enabled = true;
		this.m_BuyButtonCrystalNum.PicName = "vip_num_1_";
		// Assigning Num to itself re-renders the digit sprites so that they use the PicName set on
		// the line before.
		this.m_BuyButtonCrystalNum.Num = this.m_BuyButtonCrystalNum.Num;
		this.m_PackageSaledIcon.gameObject.SetActive(false);
		this.m_PackageBg.alpha = 1f;
	}

	/// <summary>
	/// Sold state. The button is hidden rather than disabled, and anim plays the stamp effect only
	/// after a live purchase, not when a page opens on an already bought pack.
	/// </summary>
	private void SetButtonDisable(bool anim)
	{
		this.m_BuyButton.SetActive(false);
		this.m_PackageSaledIcon.gameObject.SetActive(true);
		if (anim)
		{
			// The marker starts at three times its size and shrinks to normal in 0.3 s with an
			// ease-in-back curve.
			this.m_PackageSaledIcon.gameObject.transform.localScale = new Vector3(3f, 3f, 1f);
			iTween.ScaleTo(this.m_PackageSaledIcon.gameObject, iTween.Hash(new object[]
			{
				"scale",
				Vector3.one,
				"time",
				0.3f,
				"islocal",
				true,
				"easetype",
				iTween.EaseType.easeInBack
			}));
		}
		this.SetPackageAllGrey();
	}

	/// <summary>
	/// Locked state: the button stays visible with grey sprites, but its click, scale and sound
	/// components are off, so presses do nothing.
	/// </summary>
	private void SetButtonClosed()
	{
		this.m_BuyButton.SetActive(true);
		this.m_PackageBg.alpha = 1f;
		this.m_BuyButtonSprite.spriteName = "vip_button_buy_2g";
		this.m_BuyButton.GetComponent<UIButton>().enabled = false;
		this.m_BuyButton.GetComponent<UIButtonMessage>().enabled = false;
		this.m_BuyButton.GetComponent<UIButtonScale>().enabled = false;
		this.m_BuyButton.GetComponent<UIPlaySound>().enabled = false;
		this.m_BuyButtonCrystalNum.PicName = "vip_num_grey_";
		// Re-renders the price with the grey digit prefix.
		this.m_BuyButtonCrystalNum.Num = this.m_BuyButtonCrystalNum.Num;
	}

	private void SetRewardAllGrey()
	{
		// Walks the container's children, so blank padding icons are dimmed to 0.4 alpha along
		// with the real ones.
		foreach (Transform child in this.m_RewardContent.transform)
		{
			UI_VipIcon icon = child.gameObject.GetComponent<UI_VipIcon>();
			icon.gameObject.GetComponent<UIButton>().enabled = false;
			icon.gameObject.GetComponent<UIButtonMessage>().enabled = false;
			icon.gameObject.GetComponent<UIButtonScale>().enabled = false;
			icon.gameObject.GetComponent<UIPlaySound>().enabled = false;
			icon.gameObject.GetComponent<UISprite>().alpha = 0.4f;
		}
	}

	private void SetPackageAllGrey()
	{
		foreach (Transform child in this.m_PackageContent.transform)
		{
			UI_VipIcon icon = child.gameObject.GetComponent<UI_VipIcon>();
			icon.gameObject.GetComponent<UIButton>().enabled = false;
			icon.gameObject.GetComponent<UIButtonMessage>().enabled = false;
			icon.gameObject.GetComponent<UIButtonScale>().enabled = false;
			icon.gameObject.GetComponent<UIPlaySound>().enabled = false;
			icon.gameObject.GetComponent<UISprite>().alpha = 0.4f;
		}
		this.m_PackageBg.alpha = 0.4f;
	}

	/// <summary>
	/// Joins one line for each VIP power this level grants, in a fixed order. The counts must be
	/// above 0, and the market and gacha flags must be above 1. The final newline is trimmed, and
	/// the result is empty when no power applies.
	/// </summary>
	private string GetPowerDescByInfo(VipInfoModel.VipInfo info)
	{
		string result = string.Empty;
		if (info.extraPvpTimes > 0)
		{
			result += UI_VipLvUpItem.GetPowerNameByType(UI_VipLvUpItem.VIP_POWER_TYPE.PVP, info.extraPvpTimes);
			result += "\n";
		}
		if (info.extraVipQuestTimes > 0)
		{
			result += UI_VipLvUpItem.GetPowerNameByType(UI_VipLvUpItem.VIP_POWER_TYPE.QUEST, info.extraVipQuestTimes);
			result += "\n";
		}
		if (info.extraAutoBattleTimes > 0)
		{
			result += UI_VipLvUpItem.GetPowerNameByType(UI_VipLvUpItem.VIP_POWER_TYPE.AUTOBATTLE, info.extraAutoBattleTimes);
			result += "\n";
		}
		if (info.advancedBlackMarketEnable > 1)
		{
			result += UI_VipLvUpItem.GetPowerNameByType(UI_VipLvUpItem.VIP_POWER_TYPE.ADVANCEDBM, info.advancedBlackMarketEnable);
			result += "\n";
		}
		if (info.secretBlackMarketEnable > 1)
		{
			result += UI_VipLvUpItem.GetPowerNameByType(UI_VipLvUpItem.VIP_POWER_TYPE.SECRETBM, info.secretBlackMarketEnable);
			result += "\n";
		}
		if (info.extraCost > 0)
		{
			result += UI_VipLvUpItem.GetPowerNameByType(UI_VipLvUpItem.VIP_POWER_TYPE.COST, info.extraCost);
			result += "\n";
		}
		if (info.extraTownWorker > 0)
		{
			result += UI_VipLvUpItem.GetPowerNameByType(UI_VipLvUpItem.VIP_POWER_TYPE.CARPENTER, info.extraTownWorker);
			result += "\n";
		}
		if (info.godGachaEnable > 1)
		{
			result += UI_VipLvUpItem.GetPowerNameByType(UI_VipLvUpItem.VIP_POWER_TYPE.GODGACHA, info.godGachaEnable);
			result += "\n";
		}
		if (!string.IsNullOrEmpty(result))
		{
			result = result.Substring(0, result.Length - 1);
		}
		return result;
	}

	/// <summary>
	/// Button message handler; only an object named "BuyButton" starts a purchase, and other names
	/// are ignored.
	/// </summary>
	public void OnButton(GameObject obj)
	{
		string name;
		if ((name = obj.name) != null)
		{
			if (!(name == "BuyButton"))
			{
				return;
			}
			this.RequestBuyPackage();
		}
	}

	private void RequestBuyPackage()
	{
		// A local check against the cached crystal count; when it falls short, no request is sent
		// and the player is offered the purchase screen instead.
		if (this.m_PackagePrice > Singleton<GlobalDataManager>.I.m_Player.status.crystal)
		{
			Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.YesNo, Singleton<MessageManager>.I.GetMessage(Message.Common_msg.CMN_CRYSTAL_SHORTAGE_AND_BUY), delegate(Dialog.Result s)
			{
				if (s == Dialog.Result.Yes)
				{
					this.m_DetailParent.ToPurchase(null);
				}
			}, false);
			return;
		}
		// Page flipping is locked until the confirmation is declined or RequestExeBuy reports a
		// result code.
		this.m_DetailParent.LockFlip = true;
		BuyPackageSendParam sendParam = new BuyPackageSendParam();
		sendParam.pid = this.m_PackageId;
		sendParam.nowCrystal = Singleton<GlobalDataManager>.I.m_Player.status.crystal;
		// The confirmation text is filled with the pack price and the player's current crystals.
		string message = string.Format(Singleton<MessageManager>.I.GetMessage(Message.Common_msg.GACHA_CONFIRM), this.m_PackagePrice, Singleton<GlobalDataManager>.I.m_Player.status.crystal);
		Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.YesNo, message, delegate(Dialog.Result sel)
		{
			if (sel == Dialog.Result.Yes)
			{
				this.RequestExeBuy(sendParam, delegate(int ret)
				{
					this.m_DetailParent.LockFlip = false;
					// Only code 0 marks the pack sold and tells the owner which level changed.
					// Code 2 closes the owner, and code 1 just unlocks flipping.
					if (ret == 0)
					{
						this.SetButtonDisable(true);
						this.m_DetailParent.ModifyPackageData(this.m_Page);
					}
					else if (ret == 2)
					{
						this.m_DetailParent.Close();
					}
				});
			}
			else
			{
				this.m_DetailParent.LockFlip = false;
			}
		}, false);
	}

	/// <summary>
	/// Sends the purchase request with input blocked by FrontalCollider, and reports 0, 1 or 2
	/// through onComplete. Each path that ends clears the block, but a retry keeps it set and keeps
	/// the caller's flip lock too.
	/// </summary>
	private void RequestExeBuy(BuyPackageSendParam sendParam, Action<int> onComplete)
	{
		Singleton<UIManager>.I.CommonUI.FrontalCollider = true;
		Singleton<NetworkManager>.I.Request<BuyPackageSendParam, BuyPackageModel>(BuyPackageModel.URL, sendParam, delegate(BuyPackageModel ret)
		{
			switch (ret.Error)
			{
			case Error.None:
				// On success, the cached crystals, money and present count are replaced with the
				// server's values, and the top menu is refreshed only when OutGameManager exists.
				Singleton<GlobalDataManager>.I.m_Player.status.crystal = ret.result.crystal;
				Singleton<GlobalDataManager>.I.m_Player.status.money = ret.result.money;
				Singleton<GlobalDataManager>.I.m_Player.status.presentNum = ret.result.presentNum;
				if (Singleton<OutGameManager>.IsValid())
				{
					Singleton<OutGameManager>.I.Menu.RefreshTopMenu();
				}
				Singleton<UIManager>.I.CommonUI.FrontalCollider = false;
				onComplete(0);
				break;
			case Error.ERR_CRYSTAL_NOT_ENOUGH:
				// Server-side shortage: both answers report 1, and Yes also opens the purchase
				// screen.
				Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.YesNo, Singleton<MessageManager>.I.GetMessage(Message.Common_msg.CMN_CRYSTAL_SHORTAGE_AND_BUY), delegate(Dialog.Result s)
				{
					if (s == Dialog.Result.Yes)
					{
						Singleton<UIManager>.I.CommonUI.FrontalCollider = false;
						onComplete(1);
						this.m_DetailParent.ToPurchase(null);
					}
					else
					{
						Singleton<UIManager>.I.CommonUI.FrontalCollider = false;
						onComplete(1);
					}
				}, false);
				break;
			default:
				Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.YesNo, ret.Error, delegate(Dialog.Result sel)
				{
					if (sel == Dialog.Result.Yes)
					{
						// Retry resends the same parameters with the same callback, so the caller
						// still gets exactly one result once a path ends.
						this.RequestExeBuy(sendParam, onComplete);
					}
					else
					{
						onComplete(2);
						Singleton<UIManager>.I.CommonUI.FrontalCollider = false;
						// Declining the retry reports 2 and then switches to the fatal out-game
						// scene.
						SceneManager.ChangeOutGame(OutGameManager.Scene.Fatal);
					}
				});
				break;
			}
		}, string.Empty, 0);
	}

	/// <summary>
	/// Slides the page from its current local position to pos. It assumes m_Tweener is a
	/// TweenPosition.
	/// </summary>
	public void TweenMove(Vector3 pos, EventDelegate onComplete = null)
	{
		this.m_Tweener.enabled = true;
		(this.m_Tweener as TweenPosition).from = base.gameObject.transform.localPosition;
		(this.m_Tweener as TweenPosition).to = pos;
		this.m_Tweener.ResetToBeginning();
		this.m_Tweener.PlayForward();
		// The Contains check stops repeated moves from registering the same completion callback
		// more than once.
		if (onComplete != null && !this.m_Tweener.onFinished.Contains(onComplete))
		{
			this.m_Tweener.onFinished.Add(onComplete);
		}
	}

	/// <summary>
	/// Turns the tweener off once the move finishes.
	/// </summary>
	public void OnTweenComplete()
	{
		this.m_Tweener.enabled = false;
	}

	/// <summary>
	/// One digit sprite; its sprite name is picName followed by the digit.
	/// </summary>
	[Serializable]
	public class MoldDigitNum
	{
		[SerializeField]
		public UISprite m_Sprite;

		private int num;

		/// <summary>
		/// Set by MoldNumLabelSprite before each Num assignment, never loaded from serialized data.
		/// </summary>
		[NonSerialized]
		public string picName;

		private bool enable;

		public int Num
		{
			get
			{
				return this.num;
			}
			set
			{
				this.num = value;
				if (this.m_Sprite != null)
				{
					// With picName "vip_num_1_" and Num 5, the sprite becomes "vip_num_1_5".
					this.m_Sprite.spriteName = string.Format("{0}{1}", this.picName, this.num);
				}
			}
		}

		public bool Enable
		{
			get
			{
				return this.enable;
			}
			set
			{
				this.enable = value;
				if (this.m_Sprite != null)
				{
					this.m_Sprite.gameObject.SetActive(this.enable);
				}
			}
		}
	}

	/// <summary>
	/// Shows a whole number across a list of digit sprites and moves the row so it lines up with
	/// the number of digits shown.
	/// </summary>
	[Serializable]
	public class MoldNumLabelSprite
	{
		[SerializeField]
		public List<UI_VipDetailPage.MoldDigitNum> digitList;

		private int num;

		public string PicName;

		public int Num
		{
			get
			{
				return this.num;
			}
			set
			{
				this.num = value;
				if (this.digitList != null)
				{
					// Digits are filled least significant first. Element 0 always shows, so a
					// price of 0 still shows one "0"; later elements are hidden once the remaining
					// value is 0. With four digit sprites, 250 shows 0, 5, 2 and hides one,
					// leaving hiddenCount = 1.
					int remaining = this.num;
					int hiddenCount = 0;
					for (int i = 0; i < this.digitList.Count; i++)
					{
						if (i != 0 && remaining == 0)
						{
							this.digitList[i].Enable = false;
							hiddenCount++;
						}
						else
						{
							int digit = remaining % 10;
							this.digitList[i].Enable = true;
							this.digitList[i].picName = this.PicName;
							this.digitList[i].Num = digit;
							remaining /= 10;
						}
					}
					// The shared parent of the digit sprites is moved as a unit.
					Transform digitsParent = this.digitList[0].m_Sprite.gameObject.transform.parent.transform;
					if (null == digitsParent)
					{
						return;
					}
					Vector3 localPosition = digitsParent.localPosition;
					// Each hidden digit shifts the row further left: -107, -115, -124 and -133 for
					// 0 to 3 hidden digits, and -107 for any larger count.
					switch (hiddenCount)
					{
					case 0:
						localPosition.x = -107f;
						digitsParent.localPosition = localPosition;
						return;
					case 1:
						localPosition.x = -115f;
						digitsParent.localPosition = localPosition;
						return;
					case 2:
						localPosition.x = -124f;
						digitsParent.localPosition = localPosition;
						return;
					case 3:
						localPosition.x = -133f;
						digitsParent.localPosition = localPosition;
						return;
					default:
						localPosition.x = -107f;
						digitsParent.localPosition = localPosition;
						return;
					}
				}
			}
		}
	}
}
