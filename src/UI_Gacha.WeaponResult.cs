/*
 * Steps through weapon gacha results, tears down draw effects to open the result pages, and runs
 * the fragment and god gacha requests for the UI_Gacha controller. UpdateRarityLogo and
 * UpdateWeaponModel each take the next item from prepared lists through their own running index,
 * so repeated calls walk the draws in order. The three page coroutines share one sequence: block
 * input, fade out, stop a named coroutine, destroy every effect, player and weapon model, then
 * instantiate a page prefab whose callbacks either draw again or refresh weapon info and return to
 * the top page. The fragment path first loads god gacha info; RequestFragmentGacha checks crystals
 * and asks for confirmation, then RequestExeGodGacha adjusts the local crystal count from the
 * result type.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using JsonFx.Json;

using UIGuideManagerData;

/// <summary>
/// ガチャUI.
/// </summary>
public partial class UI_Gacha : UIController
{
    // UI_GachaWeaponResultMultiに渡す前に、Rarityロゴをアタッチ.
    void UpdateRarityLogo(WeaponGachaMultiple weaponGacha, GachaWeaponEvent eventItem)
	{
		// When the list is missing or every logo is used, nothing happens and the index stays put.
		// For example, with 3 logos and m_IndexLogoList at 3, every later call returns here.
		if (m_ObjGachaWeaponEffectRarities == null) return;
		if (m_ObjGachaWeaponEffectRarities.Count <= m_IndexLogoList) return;

		// The event item keeps a reference to the logo. The logo is then parented under the
		// result's rarity locator, reset to that locator's origin, and placed on the layer named
		// WCAT_UI.
		var obj = m_ObjGachaWeaponEffectRarities[m_IndexLogoList];
		eventItem.ObjLogo = obj;
		obj.transform.parent = weaponGacha.m_LocatorLogoRarity.transform;
		obj.transform.localPosition = Vector3.zero;
		obj.transform.localScale = Vector3.one;
		obj.transform.localRotation = Quaternion.identity;
		obj.layer = LayerMask.NameToLayer("WCAT_UI");

		// The index advances only after a logo is attached, so each logo is handed out once, in
		// list order.
		++m_IndexLogoList;
	}


	/// <summary>
	/// 武具モデルを取り出す.
	/// </summary>
	/// <param name="weaponGacha">Weapon gacha.</param>
	void UpdateWeaponModel(WeaponGacha weaponGacha)
	{
		// The weapon type comes from the result entry at the same index as the model, so the
		// result list and m_Weapons must be in the same order.
		if (m_GachaWeaponResult.weapons == null) return;
		if (m_GachaWeaponResult.weapons.Count <= m_IndexWeaponModel) return;

		Refer.WeaponType weaponType = m_GachaWeaponResult.weapons[m_IndexWeaponModel].WeaponType;

		// The model list is bounds-checked separately, and only after the type has been read from
		// the result list.
		if (m_Weapons == null) return;
		if (m_Weapons.Count <= m_IndexWeaponModel) return;

		// Every main and sub model is hidden first, so only the current draw shows. Sub-model
		// entries may be null, hence the null check there.
		m_Weapons.ForEach(x => x.SetActive(false));
		m_SubWeapons.ForEach(x => { if (x != null) { x.SetActive(false); } });

		var weaponModel = m_Weapons[m_IndexWeaponModel];
		weaponModel.SetActive(true);
		// When weaponGacha is null, the model is shown but not attached, and the reset below
		// applies to its current parent.
		if (weaponGacha != null) weaponGacha.AttachWeapon(weaponModel, weaponType, false);
		// The local transform is reset after AttachWeapon, so it is relative to the new parent.
		weaponModel.transform.localPosition = Vector3.zero;
		weaponModel.transform.localScale = Vector3.one;
		weaponModel.transform.localRotation = Quaternion.identity;

		// 二刀流武器
		if (weaponType == Refer.WeaponType.DoubleSword)
		{
			// m_SubWeapons is read at the same index without a bounds check. The sub model is
			// attached with true as the last argument, where the main model passes false.
			var subWeaponModel = m_SubWeapons[m_IndexWeaponModel];
			if (subWeaponModel != null)
			{
				subWeaponModel.SetActive(true);
				if (weaponGacha != null) weaponGacha.AttachWeapon(subWeaponModel, weaponType, true);
				subWeaponModel.transform.localPosition = Vector3.zero;
				subWeaponModel.transform.localScale = Vector3.one;
				subWeaponModel.transform.localRotation = Quaternion.identity;
			}
		}

		// The index advances once per shown draw, for single- and double-blade weapons alike.
		++m_IndexWeaponModel;
	}

	/// <summary>
	/// ガチャ武具複数結果ページを開く.
	/// </summary>
	void OpenGachaWeaponResultMultiPage()
	{
		// The flag is cleared as soon as the coroutine starts, so further calls do nothing until
		// the multi effect sets it again.
		if( m_bInPlayGachaWeaponMultiEffect )
		{
			StartCoroutine( OpenWeaponResultMultiPage_Imp() );
		}
	}

	IEnumerator OpenWeaponResultMultiPage_Imp()
	{
		// Input is blocked before the fade. This coroutine never clears the blocker itself.
		Singleton<UIManager>.I.CommonUI.FrontalCollider = true;
		m_bInPlayGachaWeaponMultiEffect = false;

		m_PageActing.SetActive(false);
		// The wait equals the fade time, so teardown happens once the screen is covered. This path
		// fades in 0.1s; the single-result and fragment paths use 0.3s.
		float fTime = 0.1f;
		Singleton<TransitionManager>.I.FadeOut(0, fTime, null, null);
		yield return new WaitForSeconds(fTime);

		// 不要コルーチンをストップ
		StopCoroutine("InitializeWeaponGachaResult");

		// エフェクト破棄
		if (m_ObjGachaEffectCut01 != null)
		{
			// Each effect is destroyed and its field set to null, so later null checks treat it as
			// gone.
			Destroy(m_ObjGachaEffectCut01);
			m_ObjGachaEffectCut01 = null;
		}

		if (m_ObjGachaEffectCut02 != null)
		{
			Destroy(m_ObjGachaEffectCut02);
			m_ObjGachaEffectCut02 = null;
		}

		if (m_ObjGachaEffectCut03 != null)
		{
			Destroy(m_ObjGachaEffectCut03);
			m_ObjGachaEffectCut03 = null;
		}

		if (m_ObjGachaEffectRarity != null)
		{
			Destroy(m_ObjGachaEffectRarity);
			m_ObjGachaEffectRarity = null;
		}

		if (m_ObjGachaWeaponEffect != null)
		{
			Destroy(m_ObjGachaWeaponEffect);
			m_ObjGachaWeaponEffect = null;
		}

		if (m_ObjGachaWeaponEffectRarity != null)
		{
			Destroy(m_ObjGachaWeaponEffectRarity);
			m_ObjGachaWeaponEffectRarity = null;
		}

		if(m_ObjGachaWeaponEffectRarities != null)
		{
			// Logo entries may be null. The list is then cleared and set to null, so
			// UpdateRarityLogo returns early until a new list is built.
			foreach (var effect in m_ObjGachaWeaponEffectRarities)
			{
				if (effect != null)
				{
					Destroy(effect);
				}
			}
			m_ObjGachaWeaponEffectRarities.Clear();
			m_ObjGachaWeaponEffectRarities = null;
		}

		// Players and main weapons are destroyed without null checks, unlike sub weapons.
		foreach (Player player in m_Players)
		{
			Destroy(player.gameObject);
		}

		m_Players.Clear();

		foreach (GameObject weapon in m_Weapons)
		{
			Destroy(weapon.gameObject);
		}

		// The lists are emptied but kept, so UpdateWeaponModel's count check returns early
		// afterwards.
		m_Weapons.Clear();

		foreach (GameObject weapon in m_SubWeapons)
		{
			if (weapon != null)
			{
				Destroy(weapon);
			}
		}

		m_SubWeapons.Clear();
		m_ObjGachaWeaponBG.SetActive(true);

		// 武具ガチャ結果画面を開く
		Singleton<OutGameManager>.I.Menu.CloseBottomMenu();

		// The multi-result prefab is loaded from Resources and placed at this controller's origin.
		string prefabName = "UI/Prefabs/Gacha/UI_GachaWeaponResultMulti" ;
		GameObject resultObj = (GameObject)Instantiate( Resources.Load(prefabName)) ;
		resultObj.transform.parent = this.transform ;
		resultObj.transform.localPosition = Vector3.zero ;
		resultObj.transform.localScale = Vector3.one ;
		resultObj.transform.localRotation = Quaternion.identity ;

		UI_GachaWeaponResultMulti weaponResultMulti = resultObj.GetComponent<UI_GachaWeaponResultMulti>() ;
		// Owner is set before Open, so the page is linked to this controller before it opens.
		weaponResultMulti.Owner = this;

		// 所持数が残っていればもう一度引ける
		weaponResultMulti.Open( m_GachaWeaponResult.weapons, m_GachaWeaponResult.presentCnt > 0, true, (bool isDecide) => 
		{
			// Drawing again reuses lastWeaponGachaInfo. On success the page is destroyed and the
			// multi effect reopens. The crystal count refreshes both right away and again when the
			// request returns.
			if (isDecide)
			{
				RequestWeaponGacha(lastWeaponGachaInfo, (bool b) => 
				{
					if (b)
					{
						if (resultObj != null)
						{
							Destroy(resultObj) ;
						}
						OpenGachaWeaponMultiEffectPage();
					}
					weaponResultMulti.RefreshCrystalNum();
				});
				weaponResultMulti.RefreshCrystalNum();
			}
			else
			{
				// Declining refreshes weapon gacha info first, then destroys the page and opens
				// the top page.
				RequestGachaWeaponInfo(() => 
				{
					if (resultObj != null)
					{
						Destroy(resultObj) ;
					}

					OpenGachaWeaponTopPage();
				}) ;
			}
		});
	}

	/// <summary>
	/// ガチャ武具結果ページを開く.
	/// </summary>
	void OpenGachaWeaponResultPage()
	{
		StartCoroutine(OpenGachaWeaponResultPage_Imp()) ;
	}

	IEnumerator OpenGachaWeaponResultPage_Imp()
	{
		Singleton<UIManager>.I.CommonUI.FrontalCollider = true;

		m_PageActing.SetActive(false);
		// Same teardown as the multi path, but it stops OpenGachaWeaponEffectPage_Impl instead of
		// InitializeWeaponGachaResult.
		float fTime = 0.3f;
		Singleton<TransitionManager>.I.FadeOut(0, fTime, null, null);
		yield return new WaitForSeconds(fTime);

		// 不要コルーチンをストップ
		StopCoroutine("OpenGachaWeaponEffectPage_Impl");

		// エフェクト破棄
		if (m_ObjGachaEffectCut01 != null)
		{
			Destroy(m_ObjGachaEffectCut01);
			m_ObjGachaEffectCut01 = null;
		}

		if (m_ObjGachaEffectCut02 != null)
		{
			Destroy(m_ObjGachaEffectCut02);
			m_ObjGachaEffectCut02 = null;
		}

		if (m_ObjGachaEffectCut03 != null)
		{
			Destroy(m_ObjGachaEffectCut03);
			m_ObjGachaEffectCut03 = null;
		}

		if (m_ObjGachaEffectRarity != null)
		{
			Destroy(m_ObjGachaEffectRarity);
			m_ObjGachaEffectRarity = null;
		}

		if (m_ObjGachaWeaponEffect != null)
		{
			Destroy(m_ObjGachaWeaponEffect);
			m_ObjGachaWeaponEffect = null;
		}

		if (m_ObjGachaWeaponEffectRarity != null)
		{
			Destroy(m_ObjGachaWeaponEffectRarity);
			m_ObjGachaWeaponEffectRarity = null;
		}

		if(m_ObjGachaWeaponEffectRarities != null)
		{
			foreach (var effect in m_ObjGachaWeaponEffectRarities)
			{
				if (effect != null)
				{
					Destroy(effect);
				}
			}
			m_ObjGachaWeaponEffectRarities.Clear();
			m_ObjGachaWeaponEffectRarities = null;
		}

		foreach (Player player in m_Players)
		{
			Destroy(player.gameObject);
		}

		m_Players.Clear();

		foreach (GameObject weapon in m_Weapons)
		{
			Destroy(weapon.gameObject);
		}

		m_Weapons.Clear();

		foreach (GameObject weapon in m_SubWeapons)
		{
			if (weapon != null)
			{
				Destroy(weapon);
			}
		}

		m_SubWeapons.Clear();
		m_ObjGachaWeaponBG.SetActive(true);

		// 武具ガチャ結果画面を開く
		Singleton<OutGameManager>.I.Menu.CloseBottomMenu();

		// スキル導入有無で切分け
		string prefabName =
			Singleton<GlobalDataManager>.I.m_Player.IsEnableWeaponSkill ?
			"UI/Prefabs/Gacha/UI_GachaWeaponResult_v2" :
			"UI/Prefabs/Gacha/UI_GachaWeaponResult"
			;

		// Both prefab variants, chosen by IsEnableWeaponSkill, must carry a UI_GachaWeaponResult
		// component. Only weapons[0] is shown, so the result needs at least one weapon.
		GameObject resultObject = (GameObject)Instantiate( Resources.Load(prefabName)) ;
		resultObject.transform.parent = this.transform ;
		resultObject.transform.localPosition = Vector3.zero ;
		resultObject.transform.localScale = Vector3.one ;
		resultObject.transform.localRotation = Quaternion.identity ;

		UI_GachaWeaponResult weaponResult = resultObject.GetComponent<UI_GachaWeaponResult>() ;
		weaponResult.Owner = this;

		// 所持数が残っていればもう一度引ける
		weaponResult.Open( m_GachaWeaponResult.weapons[0], m_GachaWeaponResult.presentCnt > 0, true, (bool ret) => 
		{
			// パラメータ指定でもう一度実行
			if (ret)
			{
				RequestWeaponGacha(lastWeaponGachaInfo, (bool b) => 
				{
					if (b)
					{
						// Here the page is destroyed without a null check, unlike the multi path.
						Destroy(resultObject) ;
						OpenGachaWeaponEffectPage();
					}
					// クリスタル再取得
					weaponResult.RefreshCrystalNum();
				});
			}
			else
			{
				RequestGachaWeaponInfo(() => 
				{
					Destroy(resultObject) ;

					OpenGachaWeaponTopPage();
				}) ;
			}
		});
	}

	/// <summary>
	/// 神ガチャ情報取得リクエスト.
	/// </summary>
	/// <param name="onComplete">On complete.</param>
	void RequestGodGachaInfo(System.Action onComplete)
	{
		// Input stays blocked until a response arrives. It is cleared on success, or when the
		// player declines a retry.
		Singleton<UIManager>.I.CommonUI.FrontalCollider = true;

		Singleton<NetworkManager>.I.Request<GodGachaInfoModel>(GodGachaInfoModel.URL,
			ret => 
			{
				if(ret.Error == App.Network.Error.Success)
				{
					Singleton<UIManager>.I.CommonUI.FrontalCollider = false;

					// The response is stored before any branch. The fragment page's Open reads
					// m_GodGachaInfo.result once onComplete runs.
					m_GodGachaInfo = ret;

					// With status SHOW_DARK, the condition message is built from the first result
					// entry, so the result must not be empty. onComplete is never called on this
					// path. Yes opens the purchase UI, and the dialog is destroyed either way.
					if(Singleton<GlobalDataManager>.I.m_Player.status.GodGachaEnable == UserStatusModel.VIP_SHOW_TYPE.SHOW_DARK) 
					{
						//神ガチャを引けない場合
						string godgachaSubDescStr = string.Format(Singleton<MessageManager>.I.GetMessage(Message.Common_msg.GOD_GACHA_CONDITION), 
															m_GodGachaInfo.result[0].userInfo.viplevel,
															m_GodGachaInfo.result[0].userInfo.userlevel,
															m_GodGachaInfo.result[0].userInfo.crystalNeed,
															m_GodGachaInfo.result[0].userInfo.viplevel);

						var dialog = CNFeatureManager.I.AppendUI<UI_CoffeeBarDialog>("UI_GachaFragmentDialog", Singleton<UIManager>.I.SystemGUIParent.transform, null);

						dialog.Open(Dialog.Type.YesNo,string.Empty,godgachaSubDescStr,(Dialog.Result s) =>
							{
								if(s == Dialog.Result.Yes) {
									OpenPurchaseUI();
								}

								// object根こそぎ消して終了
								GameObject.Destroy(dialog.gameObject);
							}
						);
					}
					else
					{
						//召喚対象キャラクター情報取得
						Singleton<CharacterManager>.I.RequestLoadGodGachaAllChara(m_GodGachaInfo.result, (AssetsModel assets) => {
							// onComplete runs only after the character assets for all result
							// entries have loaded.
							onComplete();
						});
					}
				}
				else
				{
					// Yes retries the whole request with the same callback. No clears the blocker
					// and switches the out-game scene to Fatal.
					Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.YesNo, ret.Error, (Dialog.Result sel)=>{
						if(sel == Dialog.Result.Yes)
						{
							// リトライ
							RequestGodGachaInfo(onComplete);
						}
						else
						{
							Singleton<UIManager>.I.CommonUI.FrontalCollider = false;
							SceneManager.ChangeOutGame(OutGameManager.Scene.Fatal);
						}
					});
				}
			}, string.Empty, 0, false);
	}

	/// <summary>
	/// ガチャフラグメントページを開く.
	/// </summary>
	void OpenFragmentGachaPage()
	{
		StartCoroutine(OpenFragmentGachaPageProc());
	}

	/// <summary>
	/// ガチャフラグメントページを開く.
	/// </summary>
	IEnumerator OpenFragmentGachaPageProc()
	{
		// Same teardown as the single-result page, including the 0.3s fade and the stopped
		// coroutine.
		Singleton<UIManager>.I.CommonUI.FrontalCollider = true;

		m_PageActing.SetActive(false);
		float fTime = 0.3f;
		Singleton<TransitionManager>.I.FadeOut(0, fTime, null, null);
		yield return new WaitForSeconds(fTime);

		// 不要コルーチンをストップ
		StopCoroutine("OpenGachaWeaponEffectPage_Impl");

		// エフェクト破棄
		if (m_ObjGachaEffectCut01 != null)
		{
			Destroy(m_ObjGachaEffectCut01);
			m_ObjGachaEffectCut01 = null;
		}

		if (m_ObjGachaEffectCut02 != null)
		{
			Destroy(m_ObjGachaEffectCut02);
			m_ObjGachaEffectCut02 = null;
		}

		if (m_ObjGachaEffectCut03 != null)
		{
			Destroy(m_ObjGachaEffectCut03);
			m_ObjGachaEffectCut03 = null;
		}

		if (m_ObjGachaEffectRarity != null)
		{
			Destroy(m_ObjGachaEffectRarity);
			m_ObjGachaEffectRarity = null;
		}

		if (m_ObjGachaWeaponEffect != null)
		{
			Destroy(m_ObjGachaWeaponEffect);
			m_ObjGachaWeaponEffect = null;
		}

		if (m_ObjGachaWeaponEffectRarity != null)
		{
			Destroy(m_ObjGachaWeaponEffectRarity);
			m_ObjGachaWeaponEffectRarity = null;
		}

		if(m_ObjGachaWeaponEffectRarities != null)
		{
			foreach (var effect in m_ObjGachaWeaponEffectRarities)
			{
				if (effect != null)
				{
					Destroy(effect);
				}
			}
			m_ObjGachaWeaponEffectRarities.Clear();
			m_ObjGachaWeaponEffectRarities = null;
		}

		foreach (Player player in m_Players)
		{
			Destroy(player.gameObject);
		}

		m_Players.Clear();

		foreach (GameObject weapon in m_Weapons)
		{
			Destroy(weapon.gameObject);
		}

		m_Weapons.Clear();

		foreach (GameObject weapon in m_SubWeapons)
		{
			if (weapon != null)
			{
				Destroy(weapon);
			}
		}

		m_SubWeapons.Clear();
		m_ObjGachaWeaponBG.SetActive(true);

		Singleton<OutGameManager>.I.Menu.CloseBottomMenu();

		// The fragment page prefab is placed at this controller's origin, like the result pages.
		string prefabName = "UI/Prefabs/Gacha/UI_GachaFragmentPage";
		GameObject resultObject = (GameObject)Instantiate(Resources.Load(prefabName)) ;
		resultObject.transform.parent = this.transform ;
		resultObject.transform.localPosition = Vector3.zero ;
		resultObject.transform.localScale = Vector3.one ;
		resultObject.transform.localRotation = Quaternion.identity ;

		// フラグメントガチャ画面取得
		var weaponFragment = resultObject.GetComponent<UI_GachaFragment>() ;

		// ページアタッチ
		weaponFragment.Owner = this;

		// 画面遷移まち
		while(!weaponFragment.IsDonePageChange)
		{
			// This waits one frame at a time, with no timeout, until the page reports that its
			// page change is done.
			yield return null;
		}

		// フラグメントガチャのプリセット一覧情報取得リクエスト
		RequestGodGachaInfo(
			() => 
			{
				// プリセット情報を渡して開く
				weaponFragment.Open(m_GodGachaInfo.result,returnToTopPage:() => 
				{
					// Returning to the top page asks the weapon draws first, as every other way to
					// that page does (the fragment page may be reached from the character page,
					// before any weapon draws are known), then destroys the fragment page.
					RequestGachaWeaponInfo(() =>
					{
						Destroy(resultObject) ;

						OpenGachaWeaponTopPage();
					});
				});
			});
	}

	/// <summary>
	/// フラグメントガチャ実行リクエスト.
	/// </summary>
	/// <param name="gachaMaster">Gacha master.</param>
	/// <param name="onComplete">On complete.</param>
	public void RequestFragmentGacha(GodGachaMaster gachaMaster,Action<bool> onComplete = null)
	{
		// Only a cost strictly above the balance is a shortage. For example, a cost of 100 with
		// 100 crystals goes on to the confirmation.
		if(gachaMaster.cost.costNum > Singleton<GlobalDataManager>.I.m_Player.status.crystal)
		{

			// 足りなければ
			Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.YesNo, Singleton<MessageManager>.I.GetMessage(Message.Common_msg.CMN_CRYSTAL_SHORTAGE_AND_BUY), (Dialog.Result s) =>
				{
					if (s == Dialog.Result.Yes)
					{

						// 購入画面を開く
						GameObject ret = (GameObject)Instantiate(Resources.Load("UI/Prefabs/UI_Purchase"));
						// The purchase page is parented under the system GUI camera. Closing it
						// reports false whether or not anything was bought.
						ret.transform.parent = Singleton<UIManager>.I.SystemGUICamera.transform;
						ret.transform.localScale = Vector3.one;
						ret.transform.localPosition = Vector3.zero;

						var purchase = ret.GetComponent<UI_Purchase>();

						// 購入画面閉じる時に、回した判定をリセットする
						purchase.m_OnClose = (bool bPurchased)=>{
							Destroy(purchase.gameObject);

							if(onComplete != null)  onComplete(false);
						};
					}

					// キャンセル判定
					else if(onComplete != null)  onComplete(false);

				}, false);
		}
		else
		{
			// かぶったときのために情報を保持しておく
			GodGachaExeSendParam sendParam = new GodGachaExeSendParam();
			// nowCrystal is taken before the confirmation dialog, from the balance at that moment.
			sendParam.gachaId = gachaMaster.gachaId;
			sendParam.nowCrystal = Singleton<GlobalDataManager>.I.m_Player.status.crystal;

			// 結果表示に必要な情報を用意しておく
			CurrentGodGachaMaster = gachaMaster;

			// 確認画面を開く
			string message = string.Format(Singleton<MessageManager>.I.GetMessage(Message.Common_msg.VIPCARDGACHA_CONFIRM),gachaMaster.cost.costNum, gachaMaster.cost.entityNum, Singleton<GlobalDataManager>.I.m_Player.status.crystal);
			// The message is filled with the cost, the entity count and the current crystal
			// balance, in that order.
			Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.YesNo, message, (Dialog.Result sel) =>
				{
					if(sel == Dialog.Result.Yes)
					{
						// 実行リクエスト
						RequestExeGodGacha(sendParam, (bool ret) => 
						{
							// カットイン演出を開く
							if(ret)
							{
								// The effect page opens before onComplete(true) is reported.
								OpenGodGachaEffectPage();

								// クリスタル消費時はtrue
								if(onComplete != null) onComplete(true);
							}
							// かぶった時はfalse
							else
							{
								if(onComplete != null) onComplete(false);
							}
							
						});
					}
					else
					{
						// Declining the confirmation reports false, as a shortage does.
						if(onComplete != null) onComplete(false);
					}
				}, false);
		}
	}

	/// <summary>
	/// 神ガチャ実行リクエスト.
	/// </summary>
	/// <param name="sendParam">Send param.</param>
	/// <param name="onComplete">On complete.</param>
	void RequestExeGodGacha(GodGachaExeSendParam sendParam, System.Action<bool> onComplete)
	{
		// On failure the blocker is cleared and a retry is offered. Choosing No ends the flow
		// without calling onComplete.
		Singleton<UIManager>.I.CommonUI.FrontalCollider = true;

		Singleton<NetworkManager>.I.Request<GodGachaExeSendParam, GodGachaExeModel>(GodGachaExeModel.URL, sendParam, 
			ret => 
			{
				// 通信失敗時はリクエストリトライ
				if(ret.Error != App.Network.Error.Success)
				{
					Singleton<UIManager>.I.CommonUI.FrontalCollider = false;
					Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.YesNo, ret.Error, (Dialog.Result sel)=>
						{
							if(sel == Dialog.Result.Yes)
								RequestExeGodGacha(sendParam, onComplete);
						});
					// Returning here skips result handling for the failed response.
					return;
				}

				// 取得したデータをグローバルに渡す
				m_GodGachaResult = ret.result;

				Singleton<UIManager>.I.CommonUI.FrontalCollider = false;

				if(onComplete != null)
				{
					// The crystal change happens only when onComplete is non-null. It relies on
					// CurrentGodGachaMaster being set by RequestFragmentGacha. Type 5 deducts the
					// full cost and reports true. Any other type deducts the cost minus entityNum;
					// for example, a cost of 300 with an entityNum of 50 lowers crystals by 250.
					if(ret.result.type == 5)
					{
						// クリスタル消費を確定させる
						Singleton<GlobalDataManager>.I.m_Player.status.crystal -= CurrentGodGachaMaster.cost.costNum;

						onComplete(true);
					}
					else
					{
						// クリスタル補充を確定させる
						Singleton<GlobalDataManager>.I.m_Player.status.crystal -= CurrentGodGachaMaster.cost.costNum - CurrentGodGachaMaster.cost.entityNum;

						onComplete(false);
					}
				}
			}, string.Empty, 0);
	}

	/// <summary>
	/// 神ガチャエフェクトページを開く.
	/// </summary>
	void OpenGodGachaEffectPage()
	{
        // Started by name, so a StopCoroutine call that uses the same name can stop it.
        StartCoroutine("OpenGodGachaEffectPage_Impl");
    }
}
