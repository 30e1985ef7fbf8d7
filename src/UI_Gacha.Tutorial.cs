/*
 * Drives part of the gacha screen. It sends weapon-gacha execution and gacha-info requests, copies
 * their results into the global player data, and guides the player with tutorial hints: finger
 * pointers and talk bubbles that show once per save. Each network request first raises the frontal
 * collider to block input, and lowers it again on the paths that end the flow here. Only one talk
 * bubble and one finger are kept in fields, so creating either one destroys the previous one
 * first. OnButton maps button names to page switches, and each switch fetches fresh data from the
 * server before it opens the page.
 */
using System;
using System.Linq;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UI;
using MasterData;
using App.Network;

public partial class UI_Gacha : UIController {

	/// <summary>
	/// Sends a weapon-gacha execution and reports through onComplete. It passes true only after the
	/// result has been applied to the player data, and false after a crystal shortage, whether or
	/// not the player went to the purchase screen. On out-of-date and other errors it does not call
	/// onComplete at this level; it reloads the gacha scene, retries, or moves to the fatal scene.
	/// </summary>
	private void RequestExeGachaWeapon(GachaWeaponExeSendParam sendParam, Action<bool> onComplete)
	{
		Singleton<UIManager>.I.CommonUI.FrontalCollider = true;
		Singleton<NetworkManager>.I.Request<GachaWeaponExeSendParam,GachaWeaponExeModel>(
			url:		GachaWeaponExeModel.URL,
			sendParams:	sendParam,
			onResponse:	delegate(GachaWeaponExeModel ret) {
				switch(ret.Error) {
				// On a crystal shortage the player is offered the purchase screen. Either answer
				// ends with onComplete(false), so the caller shows no result.
				case Error.ERR_CRYSTAL_NOT_ENOUGH:
					Singleton<UIManager>.I.CommonUI.OpenDialog(
						Dialog.Type.YesNo,
						Singleton<MessageManager>.I.GetMessage(Message.Common_msg.CMN_CRYSTAL_SHORTAGE_AND_BUY),
						delegate(Dialog.Result s) {
							if(s == Dialog.Result.Yes) {
								GameObject purchaseUI = Instantiate(Resources.Load("UI/Prefabs/UI_Purchase")) as GameObject;
								purchaseUI.transform.parent = Singleton<UIManager>.I.SystemGUICamera.transform;
								purchaseUI.transform.localScale = Vector3.one;
								purchaseUI.transform.localPosition = Vector3.zero;

								UI_Purchase purchase = purchaseUI.GetComponent<UI_Purchase>();
								// The purchase screen reports whether something was bought, but
								// that flag is not read here. Closing the screen destroys it,
								// unblocks input and reports false.
								purchase.m_OnClose = (bool bPurchased) => {
									Destroy(purchase.gameObject);
									Singleton<UIManager>.I.CommonUI.FrontalCollider = false;
									onComplete(false);
								};
							} else {
								Singleton<UIManager>.I.CommonUI.FrontalCollider = false;
								onComplete(false);
							}
						},
						false
					);
					break;
				// The gacha being executed is no longer valid, so the whole gacha scene is
				// reloaded instead of calling onComplete.
				case Error.ERR_GACHA_EXE_OUT_OF_DATE:
					Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.OK, ret.Error, (sel)=>{
						Singleton<UIManager>.I.CommonUI.FrontalCollider = false;
						SceneManager.ChangeOutGame(OutGameManager.Scene.Gacha);
					});
					break;
				// ERR_CRYSTAL_USED_ERR falls through to the success path, so its result is applied
				// exactly as when there is no error.
				case Error.ERR_CRYSTAL_USED_ERR:
				case Error.None:
					m_GachaWeaponResult = ret.result;

					Singleton<GlobalDataManager>.I.m_Player.status.crystal		= (int)m_GachaWeaponResult.crystal;
					Singleton<GlobalDataManager>.I.m_Player.status.presentNum	= m_GachaWeaponResult.presentNum;

					// The last presentCnt weapons in the list are not added to stock. For example,
					// 10 weapons with presentCnt 2 give finalIndex 8, so indices 0 to 7 go to
					// stockWeapons and 8 and 9 are skipped.
					int finalIndex = m_GachaWeaponResult.weapons.Count() - m_GachaWeaponResult.presentCnt;
					foreach(var element in m_GachaWeaponResult.weapons.Select((v, i) => new {v, i})) {
						if(element.i < finalIndex) {
							Singleton<GlobalDataManager>.I.m_Player.stockWeapons.Add(element.v);
						}
					}

					// extraType decides which currency currentNum overwrites. Any other type
					// leaves gold and soul unchanged.
					switch((UI_PresentIcon.IconInfo.Type)m_GachaWeaponResult.extraType) {
					case UI_PresentIcon.IconInfo.Type.Gold:		Singleton<GlobalDataManager>.I.m_Player.status.gold = (int)m_GachaWeaponResult.currentNum;		break;
					case UI_PresentIcon.IconInfo.Type.Soul:		Singleton<GlobalDataManager>.I.m_Player.status.soul = (int)m_GachaWeaponResult.currentNum;		break;
					}

					// These refreshes run after the stock and currency changes, so the decks and
					// the top menu show the updated values.
					Singleton<GlobalDataManager>.I.m_Player.RefreshDecks();
					Singleton<OutGameManager>.I.Menu.RefreshTopMenu();

					onComplete(true);
					break;
				default:
					// Yes retries with the same parameters and callback, so onComplete fires from
					// whichever attempt ends the flow. No unblocks input and moves to the fatal
					// scene.
					Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.YesNo, ret.Error, (sel)=>{
						if(sel == Dialog.Result.Yes) {
							this.RequestExeGachaWeapon(sendParam, onComplete);
						} else {
							Singleton<UIManager>.I.CommonUI.FrontalCollider = false;
							SceneManager.ChangeOutGame(OutGameManager.Scene.Fatal);
						}
					});
					break;
				}
			}
		);
	}

	/// <summary>
	/// Only one bubble exists at a time: the previous one is destroyed before the prefab is
	/// instantiated under parent and stored in m_SimpleTalk.
	/// </summary>
	private UI_SimpleTalk CreateSimpleTalk(GameObject parent)
	{
		this.DestroySimpleTalk();

		GameObject talkObject = Instantiate(Resources.Load("UI/Prefabs/UI_SimpleTalk")) as GameObject;
		talkObject.transform.parent = parent.transform;
		talkObject.transform.localScale = Vector3.one;

		this.m_SimpleTalk = talkObject.GetComponent<UI_SimpleTalk>();

		return this.m_SimpleTalk;
	}
	/// <summary>
	/// Does nothing when no bubble exists. It clears the field so a later create starts fresh.
	/// </summary>
	private void DestroySimpleTalk()
	{
		if(this.m_SimpleTalk != null) {
			Destroy(this.m_SimpleTalk.gameObject);
			this.m_SimpleTalk = null;
		}
	}

	/// <summary>
	/// Same single-instance rule as the talk bubble. The finger is reset to the parent's origin so
	/// it sits on the target button.
	/// </summary>
	private GameObject CreateFinger(GameObject parent)
	{
		this.DestroyFinger();

		this.m_Finger = Instantiate(Resources.Load("UI/Prefabs/UI_Finger")) as GameObject;
		this.m_Finger.transform.parent = parent.transform;
		this.m_Finger.transform.localScale = Vector3.one;
		this.m_Finger.transform.localPosition = Vector3.zero;

		return this.m_Finger;
	}
	private void DestroyFinger()
	{
		if(this.m_Finger != null) {
			Destroy(this.m_Finger);
			this.m_Finger = null;
		}
	}

	/// <summary>
	/// Tutorial hints for the character gacha top page. While the character-exec tutorial is
	/// active, it points at the first list item and shows a talk once per save. It then points at
	/// the weapon gacha button if that tutorial applies, otherwise it removes the finger. Last, it
	/// shows the deck-edit talk once.
	/// </summary>
	private void TutorialGachaCharaTop()
	{
		if(Singleton<GlobalDataManager>.I.m_Tutorial.IsGachaCharaExecTutorial()) {
			if(0 < this.m_ObjectListItems.Count) {
				UI_GachaCharaCrystal crystal = this.m_ObjectListItems[0].GetComponent<UI_GachaCharaCrystal>();
				if(crystal != null) {
					crystal.CreateFinger();
				}
			}

			// The save flag is written only when the talk closes, so leaving the page before
			// closing it shows the talk again next time.
			if(!Singleton<GlobalDataManager>.I.m_CommonSaveData.read.IsTutorial("gacha_chara_top")) {
				UI_SimpleTalk simpleTalk = this.CreateSimpleTalk(Singleton<UIManager>.I.SystemGUIParent);

				UI_SimpleTalk.OpenInfo openInfo = new UI_SimpleTalk.OpenInfo();
				UI_SimpleTalk.PageInfo pageInfo = new UI_SimpleTalk.PageInfo();

				pageInfo.m_Body = Singleton<MessageManager>.I.GetMessage(Message.Common_msg.TUTO_TALK_GACHA_CHARA_GACHA_EXEC);
				pageInfo.SetCharacter(10400010);

				openInfo.m_PageInfos.Add(pageInfo);
				simpleTalk.Open(openInfo,
					() => {
						Singleton<GlobalDataManager>.I.m_CommonSaveData.read.SetTutorial("gacha_chara_top");
						this.DestroySimpleTalk();
					}
				);
			}
		}

		if(Singleton<GlobalDataManager>.I.m_Tutorial.IsGachaWeaponTutorial()) {
			this.CreateFinger(this.m_ButtonGachaWeapon.gameObject);
		} else {
			this.DestroyFinger();
		}

		// Opening this bubble replaces any bubble opened above, because only one is kept.
		if(Singleton<GlobalDataManager>.I.m_Tutorial.IsDeckEditTutorial()) {
			if(!Singleton<GlobalDataManager>.I.m_CommonSaveData.read.IsTutorial("gacha_weapon_deck")) {
				UI_SimpleTalk simpleTalk = this.CreateSimpleTalk(Singleton<UIManager>.I.SystemGUIParent);

				UI_SimpleTalk.OpenInfo openInfo = new UI_SimpleTalk.OpenInfo();
				UI_SimpleTalk.PageInfo pageInfo = new UI_SimpleTalk.PageInfo();

				pageInfo.m_Body = Singleton<MessageManager>.I.GetMessage(Message.Common_msg.TUTO_TALK_DECK_GOTO_DECK_1);
				pageInfo.SetCharacter(10400010);

				openInfo.m_PageInfos.Add(pageInfo);
				simpleTalk.Open(openInfo,
					() => {
						Singleton<GlobalDataManager>.I.m_CommonSaveData.read.SetTutorial("gacha_weapon_deck");
						this.DestroySimpleTalk();
					}
				);
			}
		}
	}
	/// <summary>
	/// Mirror of TutorialGachaCharaTop for the weapon page. The list-item finger and the once-only
	/// talk depend on the weapon tutorial, and the button finger now points at the character gacha
	/// button.
	/// </summary>
	private void TutorialGachaWeaponTop()
	{
		if(Singleton<GlobalDataManager>.I.m_Tutorial.IsGachaWeaponTutorial()) {
			if(0 < this.m_ObjectListItems.Count) {
				UI_GachaWeaponCrystal crystal = this.m_ObjectListItems[0].GetComponent<UI_GachaWeaponCrystal>();
				if(crystal != null) {
					crystal.CreateFinger();
				}
			}

			if(!Singleton<GlobalDataManager>.I.m_CommonSaveData.read.IsTutorial("gacha_weapon_top")) {
				UI_SimpleTalk simpleTalk = this.CreateSimpleTalk(Singleton<UIManager>.I.SystemGUIParent);

				UI_SimpleTalk.OpenInfo openInfo = new UI_SimpleTalk.OpenInfo();
				UI_SimpleTalk.PageInfo pageInfo = new UI_SimpleTalk.PageInfo();

				pageInfo.m_Body = Singleton<MessageManager>.I.GetMessage(Message.Common_msg.TUTO_TALK_GACHA_WEAPON_GACHA_EXEC);
				pageInfo.SetCharacter(CardModel.Param.NPCIndex.Baron);

				openInfo.m_PageInfos.Add(pageInfo);
				simpleTalk.Open(openInfo,
					() => {
						Singleton<GlobalDataManager>.I.m_CommonSaveData.read.SetTutorial("gacha_weapon_top");
						this.DestroySimpleTalk();
					}
				);
			}
		}

		if(Singleton<GlobalDataManager>.I.m_Tutorial.IsGachaCharaExecTutorial()) {
			this.CreateFinger(this.m_ButtonGachaChara.gameObject);
		} else {
			this.DestroyFinger();
		}
	}
	/// <summary>
	/// When both tutorials are active, the weapon tutorial takes precedence over the character one.
	/// </summary>
	private void TutorialGachaFragmentTop()
	{
		if(Singleton<GlobalDataManager>.I.m_Tutorial.IsGachaWeaponTutorial()) {
			this.CreateFinger(this.m_ButtonGachaWeapon.gameObject);
		} else if(Singleton<GlobalDataManager>.I.m_Tutorial.IsGachaCharaExecTutorial()) {
			this.CreateFinger(this.m_ButtonGachaChara.gameObject);
		} else {
			this.DestroyFinger();
		}
	}

	/// <summary>
	/// Instantiates the item shop under the system GUI camera and wires its black-market callback.
	/// The shop object is not kept in a field here.
	/// </summary>
	private void OpenItemShop()
	{
		GameObject obj = Instantiate(Resources.Load("UI/Prefabs/UI_ItemShop")) as GameObject;
		obj.transform.parent = Singleton<UIManager>.I.SystemGUICamera.transform;
		obj.transform.localScale = Vector3.one;
		obj.transform.localPosition = Vector3.zero;
		UI_ItemShop itemShop = obj.GetComponent<UI_ItemShop>();
		itemShop.m_OnOpenBlackMarket = OpenBlackMarketTab;
	}
	/// <summary>
	/// isOpen is not read. The menu stays hidden while the black market is open and is shown again
	/// in OnClose, before the object is destroyed.
	/// </summary>
	private void OpenBlackMarketTab(bool isOpen) {
		GameObject serviceMarketObj = Instantiate(Resources.Load("Resources_CN/UI/Prefabs/UI_BlackMarket")) as GameObject;
		serviceMarketObj.transform.parent = Singleton<UIManager>.I.SystemGUIParent.transform;
		serviceMarketObj.transform.localScale = Vector3.one;
		serviceMarketObj.transform.localPosition = Vector3.zero;
		UI_BlackMarket blackMarketTab = serviceMarketObj.GetComponent<UI_BlackMarket>();
		blackMarketTab.Open();

		//非表示
		blackMarketTab.setIsHideMenu(true, true);
		blackMarketTab.OnClose = (_blackMarketTab) => {
			//表示
			blackMarketTab.setIsHideMenu(false, false);
			Destroy(blackMarketTab.gameObject);
		};

	}
	/// <summary>
	/// Both entry points fetch fresh info first and open the page only from the completion
	/// callback.
	/// </summary>
	public void GotoCharacterGacha()
	{
		this.RequestGachaInfo(()=> {
			this.OpenCharaGachaPage();
		});
	}

	public void GotoWeaponGacha()
	{
		this.RequestGachaWeaponInfo(()=> {
			this.OpenGachaWeaponTopPage();
		});
	}
	//クリスタル購入画面を開く
	private void OpenPurchaseUI()
	{
		// Unlike the shortage path in RequestExeGachaWeapon, no close handler is attached here and
		// input is not blocked.
		GameObject purchaseUI = Instantiate(Resources.Load("UI/Prefabs/UI_Purchase")) as GameObject;
		purchaseUI.transform.parent = Singleton<UIManager>.I.SystemGUICamera.transform;
		purchaseUI.transform.localScale = Vector3.one;
		purchaseUI.transform.localPosition = Vector3.zero;
	}

	/// <summary>
	/// Dispatches on the GameObject name, so renaming a button in the scene disables its case.
	/// Unknown names do nothing.
	/// </summary>
	public void OnButton(GameObject buttonObj)
	{
		switch(buttonObj.name) {
			case "Button Top Back":	SceneManager.ChangeOutGame(OutGameManager.Scene.Area);								break;
			// Returning from a result re-requests info for whichever gacha m_state says was run.
			case "Button Chara Result Back": {
				switch(this.m_state) {
					case State.CharacterGacha:
						this.RequestGachaInfo(() => {
							this.OpenCharaGachaPage();
						});
						break;
					case State.WeaponGacha:
						this.RequestGachaWeaponInfo(() => {
							this.OpenGachaWeaponTopPage();
						});
						break;
					case State.FragmentGacha:
						this.RequestGodGachaInfo(() => {
							this.OpenFragmentGachaPage();
						});
						break;
				}
			} break;
			case "Button Items":	OpenItemShop();																break;
			case "Button Purchase":	this.OpenPurchaseUI();														break;
			case "Button Switch Chara Gacha":	this.RequestGachaInfo(()=> {
				this.OpenCharaGachaPage();
			});												break;
			case "Button Switch Weapon Gacha":	this.RequestGachaWeaponInfo(()=> {
				this.OpenGachaWeaponTopPage();
			});									break;

			// A tap on the acting page. For a character multi-draw (num greater than 1), the tap
			// only sets skip. For a single draw, it opens the result once the effect has ended or
			// last-skip is set, and otherwise sets skip. The weapon gacha goes straight to the
			// multi or single result page, chosen by lastWeaponGachaInfo.num.
			case "Page Acting": {
				Singleton<SoundManager>.I.StopSELoop();
				switch(this.m_state) {
					case State.CharacterGacha:
						if(1 < CurrentGachaMaster.num) {
							this.m_bSkipChara = true;
						} else {
							if(this.m_bEndCharaGachaEffect || this.m_bSkipCharaLast) {
								this.OpenGachaResultPage();
							} else {
								this.m_bSkipChara = true;
							}
						}
						break;
					case State.WeaponGacha:
						if(1 < lastWeaponGachaInfo.num) {
							this.OpenGachaWeaponResultMultiPage();
						} else {
							this.OpenGachaWeaponResultPage();
						}
						break;
					case State.FragmentGacha:
						if(this.m_bEndCharaGachaEffect) {
							this.OpenGodGachaResultPage();
						} else {
							this.m_bSkipChara = true;
						}
						break;
				}
			} break;
			case "Button Switch Fragment Gacha":	this.RequestGodGachaInfo(()=> {
				this.OpenFragmentGachaPage();
			});								break;
		}
	}

	/// <summary>
	/// Returns early when GodGachaEnable is NOT_SHOW. Otherwise it hides Button Items and, on the
	/// first call only, adds UI_GachaTop. It hides the original chara and weapon buttons and points
	/// their fields at UI_GachaTop's copies, so later calls such as CreateFinger target the new
	/// buttons.
	/// </summary>
	public void ChangeCNGachaUI()
	{
		if(UserStatusModel.VIP_SHOW_TYPE.NOT_SHOW == Singleton<GlobalDataManager>.I.m_Player.status.GodGachaEnable) {
			return;
		}
		topButtonRoot.transform.FindChild("Button Items").gameObject.SetActive(false);
		if(null == m_GachaTop) {
			m_GachaTop = CNFeatureManager.I.AppendUI<UI_GachaTop>("UI_GachaTop", topButtonRoot.transform);
			m_GachaTop.transform.localPosition = new Vector3(33.0f, 11.0f, 0.0f);
			m_GachaTop.Setup(this);


			m_ButtonGachaChara.gameObject.SetActive(false);
			m_ButtonGachaChara = m_GachaTop.m_ButtonGachaChara;
			m_SpriteGachaChara = m_GachaTop.m_SpriteGachaChara;
			m_ButtonGachaWeapon.gameObject.SetActive(false);
			m_ButtonGachaWeapon = m_GachaTop.m_ButtonGachaWeapon;
			m_SpriteGachaWeapon = m_GachaTop.m_SpriteGachaWeapon;
		}
	}

	/// <summary>
	/// Coroutine that does anything only when asset bundles are used. It preloads every ef_Gacha
	/// effect and waits frame by frame until the load callback clears bExec. It then waits three
	/// more end-of-frames and runs Util.GCCollect.
	/// </summary>
	private IEnumerator PreLoadEffectForSD() {
		if(!NetworkManager.UseAssetBundle) { yield break; }

		List<int> effectIds = new List<int>();
		EffectManager.PriorEffectTable effectTable = new EffectManager.PriorEffectTable();

		// ガチャ演出はパーティクルがかなり重いのでloadします。
		for(int i = 0; i < effectTable.ef_Gacha.Length; i++) {
			effectIds.Add(effectTable.ef_Gacha[i]);
		}

		bool bExec = true;
		Singleton<EffectManager>.I.PreLoadEffectForNeed(effectIds, () => { bExec = false; });
		while(bExec) { yield return new WaitForEndOfFrame(); }

		yield return new WaitForEndOfFrame();
		yield return new WaitForEndOfFrame();
		yield return new WaitForEndOfFrame();

		Util.GCCollect();
	}

	/// <summary>
	/// Blocks input and fetches gacha info. It then loads the character assets, then the banner and
	/// button images, and only after that runs onComplete, unblocks input and collects garbage.
	/// </summary>
	private void RequestGachaInfo(Action onComplete)
	{
		Singleton<UIManager>.I.CommonUI.FrontalCollider = true;
		Singleton<NetworkManager>.I.Request<GachaInfoModel>(
			url:				GachaInfoModel.URL,
			onResponse:		delegate(GachaInfoModel ret) {
				// On retry this wrapper is itself passed in, so each retry wraps it again and the
				// unblock and GC steps run once per attempt.
				Action oncomplete = () => {
					onComplete();
					Singleton<UIManager>.I.CommonUI.FrontalCollider = false;
					Util.GCCollect();
				};
				switch(ret.Error) {
			case Error.None:
				this.m_GachaInfo = ret.result;

				// アラートを見た後、もう一度TOPの方に行っただけでアラートが表示されなくなるので
				// ここでセットする
				if((Singleton<GlobalDataManager>.I.m_CommonSaveData.m_NoticeParams.getLatestGachaEventId < Singleton<GlobalDataManager>.I.m_Player.status.eventRemind.shopEvent)
				 || (Singleton<GlobalDataManager>.I.m_Player.status.eventRemind.shopEvent == 0)) {
					// Stores the shop event id when it is newer than the saved id, or when it is
					// 0, which resets the saved id to 0. For example, saved 5 and current 7 stores
					// 7, while saved 7 and current 5 keeps 7.
					Singleton<GlobalDataManager>.I.m_CommonSaveData.m_NoticeParams.getLatestGachaEventId = Singleton<GlobalDataManager>.I.m_Player.status.eventRemind.shopEvent;
				}

				// Image loading starts only from this callback. The AssetsModel passed to it is
				// not used.
				Singleton<CharacterManager>.I.RequestLoadGachaAllChara(this.m_GachaInfo, (AssetsModel assets) => {
					this.LoadAllGachaCharaImg(this.m_GachaInfo, oncomplete);
				});
				break;

			default:
				Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.YesNo, ret.Error, (sel) => {
					if(sel == Dialog.Result.Yes) {
						this.RequestGachaInfo(oncomplete);
					} else {
						Singleton<UIManager>.I.CommonUI.FrontalCollider = false;
						SceneManager.ChangeOutGame(OutGameManager.Scene.Fatal);
					}
				});
				break;
				}
			},
			isLoadingView		: false
		);
	}

	/// <summary>
	/// Releases each image key that LoadAllGachaCharaImg stored, with this as the owner. Nothing
	/// happens when ResourceManager is not valid.
	/// </summary>
	private void UnloadAssetsGachaCharaImg()
	{
		if(!Singleton<ResourceManager>.IsValid()) { return; }

		if(this.m_AssetsGachaCharaImg != null) {
			foreach(string key in this.m_AssetsGachaCharaImg.results.Keys) {
				Singleton<ResourceManager>.I.Unload(key, this);
			}
			this.m_AssetsGachaCharaImg.results.Clear();
			this.m_AssetsGachaCharaImg = null;
		}
	}

	/// <summary>
	/// Unloads the previous images first, so repeated visits do not hold old ones. Masters with an
	/// empty bannerImg or buttonImg add no path, so the requested list may be empty.
	/// </summary>
	private void LoadAllGachaCharaImg(GachaInfoModel.Param gachaInfo, Action onComplete)
	{
		this.UnloadAssetsGachaCharaImg();

		List<string> assetPathList = new List<string>();
		foreach(GachaMaster gachaMaster in gachaInfo.gachaMasterList) {
			if(!String.IsNullOrEmpty(gachaMaster.bannerImg)) {
				assetPathList.Add(gachaMaster.PathBannerImg);
			}
			if(!String.IsNullOrEmpty(gachaMaster.buttonImg)) {
				assetPathList.Add(gachaMaster.PathButtonImg);
			}
		}

		Singleton<ResourceManager>.I.LoadAsyncRequest(
			assetPathList,
			this,
			onComplete			: (AssetsModel assetsModel) => {
				// The model is kept so that its result keys can be unloaded later.
				this.m_AssetsGachaCharaImg = assetsModel;

				onComplete();
			}
		);
	}
}
