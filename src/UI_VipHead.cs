/*
 * Shows the player's VIP progress bar, its text and the VIP level logo, and drives the VIP detail
 * panel that sits beside a parent UI_Purchase. Awake builds the logo and fills the bar from
 * GlobalDataManager's player status. The button opens the detail panel, first fetching VIP info
 * into m_VipInfoCache when that cache is empty. RequestViplLvCheck asks the server for a VIP
 * check, stores the returned status and redraws the bar. It then either closes the purchase screen
 * or, on a level-up, refetches VIP info and opens a fresh detail panel showing the level-up.
 * Network failures offer a retry dialog, and declining it leaves for the Fatal scene.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using SERVER;

public class UI_VipHead : FeatureBase
{
	public new const string UI_PATH = "UI_VipHead";
	[SerializeField] UILabel m_ExpProgressLabel = null;
	[SerializeField] UISprite m_ExpProgress = null;
	[SerializeField] UILabel m_ExpDescLabel = null;
	[SerializeField] GameObject m_SwitchButton = null;

// vip portrait
	private UI_VipLogo m_VipIcon = null;
	/// <summary>
	/// Shared by CreateDetail, DestroyDetail and the level-up path; CreateDetail only builds a new
	/// panel while this is null.
	/// </summary>
	private UI_VipDetail m_VipDetail = null;

	public void setVipDetail( UI_VipDetail detail)
	{
	    m_VipDetail = detail;
	}
	/// <summary>
	/// Closes the panel but keeps the reference, so a caller that wants a new panel must also set
	/// m_VipDetail to null, as RequestViplLvCheck does.
	/// </summary>
	public void DestroyDetail()
	{
		if(null != m_VipDetail)
		{
			m_VipDetail.CloseSelf();
		}
	}

/// <summary>
/// The detail panel is opened with the cached VIP info, so a missing cache is fetched before the
/// panel is created.
/// </summary>
private void OnButton(GameObject buttonObj)
	{
		if(Singleton<GlobalDataManager>.I.m_VipInfoCache == null)
		{
			RequestVipInfo(() => {
				CreateDetail(true);
			});
		}else
		{
			CreateDetail(true);
		}
	}

  	/// <summary>
  	/// Input is held behind FrontalCollider while the request is out. On error, Yes retries with
  	/// the same callback and leaves the collider on; No clears it, closes the purchase screen and
  	/// moves to the Fatal scene. On success the response is cached before onComplete runs, so the
  	/// callback can read it.
  	/// </summary>
  	void RequestVipInfo(System.Action onComplete = null)
	{
		Singleton<UIManager>.I.CommonUI.FrontalCollider = true;
		Singleton<NetworkManager>.I.Request<VipInfoModel>(VipInfoModel.URL, (ret) =>
		{
			if(ret.Error != App.Network.Error.None)
			{
				Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.YesNo, ret.Error, (sel) => {
					if(sel == Dialog.Result.Yes)
					{
						RequestVipInfo(onComplete);
					}
					else
					{
						Singleton<UIManager>.I.CommonUI.FrontalCollider = false;
						ClosePurchase();
						SceneManager.ChangeOutGame(OutGameManager.Scene.Fatal);
					}
				});
				
				return;
			}
			Singleton<UIManager>.I.CommonUI.FrontalCollider = false;

			Singleton<GlobalDataManager>.I.m_VipInfoCache = ret;
			if(null != onComplete)
			{
				onComplete();
			}

		});
	}

	public void Awake()
	{
		
		if(null == m_VipIcon)
		{
			m_VipIcon = CNFeatureManager.I.AppendUI<UI_VipLogo>("UI_VipLogo", transform);
			m_VipIcon.gameObject.transform.localPosition = new Vector3( -200f, -10f, 0f);
			m_VipIcon.gameObject.transform.localScale = new Vector3(0.7f, 0.7f, 1f);
		}
		// The switch button is hidden whenever an InGameManager exists.
		m_SwitchButton.SetActive(!Singleton<InGameManager>.IsValid());
		refreshHeadInfo();
	}

	public void refreshHeadInfo()
	{
		var status = Singleton<GlobalDataManager>.I.m_Player.status;

			// At max level the bar is forced full with a different sprite. Otherwise the fill is
			// bought gold over required gold: 300 of 1000 gives 0.3, and the text shows 1000 - 300
			// = 700 gold still needed for level vipLevel + 1.
			if(Singleton<GlobalDataManager>.I.m_Player.status.vipLevel >= Singleton<GlobalDataManager>.I.m_Player.status.maxVipLevel)
			{
				m_ExpProgressLabel.text = status.totalBoughtGold + "/" +  status.vipNextLevelRequiredGold;
			m_ExpDescLabel.text = Singleton<MessageManager>.I.GetMessage(Message.Common_msg.VIP_LV_MAX);
			m_ExpProgress.spriteName = "vip_experienceBar_inner_up";
			m_ExpProgress.fillAmount = 1f;
		}else
		{
			m_ExpProgressLabel.text = status.totalBoughtGold + "/" +  status.vipNextLevelRequiredGold;
			m_ExpDescLabel.text = string.Format(Singleton<MessageManager>.I.GetMessage(Message.Common_msg.VIP_UNTIL_LVUP), status.vipNextLevelRequiredGold - status.totalBoughtGold, status.vipLevel +1);
					m_ExpProgress.fillAmount = Mathf.Round(status.totalBoughtGold)/Mathf.Round(status.vipNextLevelRequiredGold);
		}
			
		// The logo is redrawn on every refresh because the level can change between calls.
		m_VipIcon.Open(Singleton<GlobalDataManager>.I.m_Player.status.vipLevel, true, true, "SystemGUI");
	}

	/// <summary>
	/// Applies the current status to the bar as refreshHeadInfo does, without the logo, then waits
	/// two end-of-frame points before calling onComplete.
	/// </summary>
	public void ProgressBarAnim(System.Action onComplete)
	{
		StartCoroutine(ProgressBarAnim_Impl(onComplete));
	}

	IEnumerator ProgressBarAnim_Impl(System.Action onComplete)
	{
		var status = Singleton<GlobalDataManager>.I.m_Player.status;
		float newAmount = Mathf.Round(status.totalBoughtGold)/Mathf.Round(status.vipNextLevelRequiredGold);
		if(Singleton<GlobalDataManager>.I.m_Player.status.vipLevel >= Singleton<GlobalDataManager>.I.m_Player.status.maxVipLevel)
		{
			m_ExpProgressLabel.text = status.totalBoughtGold + "/" +  status.vipNextLevelRequiredGold;
			m_ExpDescLabel.text = Singleton<MessageManager>.I.GetMessage(Message.Common_msg.VIP_LV_MAX);
			m_ExpProgress.spriteName = "vip_experienceBar_inner_up";
			m_ExpProgress.fillAmount = 1f;
		}else
		{
			m_ExpProgressLabel.text = status.totalBoughtGold + "/" +  status.vipNextLevelRequiredGold;
			m_ExpDescLabel.text = string.Format(Singleton<MessageManager>.I.GetMessage(Message.Common_msg.VIP_UNTIL_LVUP), status.vipNextLevelRequiredGold - status.totalBoughtGold, status.vipLevel +1);
			m_ExpProgress.fillAmount = newAmount;
		}
		yield return new WaitForEndOfFrame();

		yield return new WaitForEndOfFrame();

		onComplete();
	}

  void CreateDetail(bool showDetail)
		{


		// Expects the parent to hold a UI_Purchase, which is hidden while the detail panel is
		// shown.
		UI_Purchase purchase = transform.parent.GetComponent<UI_Purchase>();
			if(null == m_VipDetail)
			{
				// The panel is parented under the system GUI camera, not under this object, and
				// its close callback destroys its game object.
				m_VipDetail = CNFeatureManager.I.AppendUI<UI_VipDetail>("UI_VipDetail", Singleton<UIManager>.I.SystemGUICamera.transform);
				m_VipDetail.Open(Singleton<GlobalDataManager>.I.m_VipInfoCache, purchase, 
					(ret) => 
					{
						Destroy(m_VipDetail.gameObject);
					});
			}

			purchase.gameObject.SetActive(false);
			m_VipDetail.gameObject.SetActive(showDetail);
		}

		/// <summary>
		/// The checked status replaces the player's status before ProgressBarAnim runs, so the bar
		/// shows the post-check values.
		/// </summary>
		public void RequestViplLvCheck()
	{
		Singleton<UIManager>.I.CommonUI.FrontalCollider = true;
		CheckVipLevel((vipInfo) => {
			Singleton<GlobalDataManager>.I.m_Player.status = vipInfo.userStatus;
			System.Action act =
			() => {
					m_VipIcon.Open(Singleton<GlobalDataManager>.I.m_Player.status.vipLevel, true, true, "SystemGUI");

					UI_Purchase purchase = transform.parent.GetComponent<UI_Purchase>();
					if(!vipInfo.isVipLevelup)
					{
						Singleton<UIManager>.I.CommonUI.FrontalCollider = false;
						purchase.Close();
						
						return;
					}
					// The old panel and the cache are dropped so the refetch and CreateDetail
					// build a new panel from fresh data for the level-up display.
					if(null != m_VipDetail)
					{
						DestroyDetail();
						m_VipDetail = null;
					}

					Singleton<GlobalDataManager>.I.m_VipInfoCache = null;
					RequestVipInfo(() => 
					{
						Singleton<UIManager>.I.CommonUI.FrontalCollider = false;
						purchase.purchaseCollider.setCurrentState = false;
						CreateDetail(true);
						m_VipDetail.ShowVipLvUpFromPurchase(vipInfo);
					});
				};

				ProgressBarAnim(act);
		});
	}


  void CheckVipLevel(System.Action<CheckVipModel.Param> onComplete)
  {
  	  StartCoroutine(CheckVipLevel_Impl(onComplete));
  }

  /// <summary>
  /// Runs the request as a nested coroutine and passes whatever it delivered to onComplete once
  /// that coroutine ends.
  /// </summary>
  IEnumerator CheckVipLevel_Impl(System.Action<CheckVipModel.Param> onComplete)
  {

    CheckVipModel.Param vipInfo = null;
    yield return StartCoroutine(RequestCheckVip( (ret) =>
    {
      vipInfo = ret;
    }));
    onComplete(vipInfo);
   }

  IEnumerator RequestCheckVip(System.Action<CheckVipModel.Param> onComplete)
  {
    CheckVipModel ret = null;
    yield return StartCoroutine(Singleton<NetworkManager>.I.RequestCoroutine<CheckVipModel>(CheckVipModel.URL, (r) => { ret = r; }));
			// Same retry-or-Fatal dialog as RequestVipInfo, without touching FrontalCollider; a
			// retry runs as its own coroutine.
			if(ret.Error != App.Network.Error.None)
			{
				Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.YesNo, ret.Error, (sel) => {
					if(sel == Dialog.Result.Yes)
					{
						StartCoroutine(RequestCheckVip(onComplete));
					}
					else
					{
						ClosePurchase();
						SceneManager.ChangeOutGame(OutGameManager.Scene.Fatal);
					}
				});
				
				yield break;
			}

		// Copies the PVP rest info into the notice parameters and, when a PVP selection list
		// exists, into its user status. hasLeftPvpTimes is true only when restTime is above zero.
		Singleton<GlobalDataManager>.I.m_CommonSaveData.m_NoticeParams.hasLeftPvpTimes = ret.result.pvpRestTimeInfo.restTime > 0;
		Singleton<GlobalDataManager>.I.m_CommonSaveData.m_NoticeParams.pvpChallengeInterval = ret.result.pvpRestTimeInfo.cooldown;
   		Singleton<GlobalDataManager>.I.m_Player.status.fragment_info = ret.result.fragment_info;
		if(PVP_Select.change_list != null)
		{
			PVP_Select.change_list.selfPVPInfo.result.pvp_user_status.pvp_challenge_time = ret.result.pvpRestTimeInfo.restTime;
			PVP_Select.change_list.selfPVPInfo.result.pvp_user_status.pvp_interval = ret.result.pvpRestTimeInfo.cooldown;
			PVP_Select.change_list.selfPVPInfo.result.pvp_user_status.pvp_rest_recover_challenge_time = ret.result.pvpRestTimeInfo.rest_recover_challenge_time;
		}
		
		if(null != onComplete)
		{
			onComplete(ret.result);
		}
		yield break;
    }

    /// <summary>
    /// Does nothing when the parent has no UI_Purchase.
    /// </summary>
    public void ClosePurchase()
		{
			UI_Purchase purchase = transform.parent.GetComponent<UI_Purchase>();
			if(null != purchase)
			{
				purchase.Close();
			}
		}
}
