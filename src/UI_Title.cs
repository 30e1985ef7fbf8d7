/*
 * Runs the title screen from first display to the hand-off into the out-game startup scene. Open
 * hides every control and calls OpenProc, which spawns the title background; when its animation
 * ends, the SDK login starts and the start button and server selector fade in. A start press
 * passes the SDK-login and partition checks in OnClick, then RequestLoginUser runs. A successful
 * login goes to RequestCheckRegister and an auth failure to RequestRegisterUser, and both end in
 * GotoNext, RequestDefaultWeapon and the StartupDownload scene. The flags m_bCanStart,
 * m_IsAlreadyButtonDown and m_WaitChinaNofitication gate input while these asynchronous callbacks
 * are pending.
 */
using System;
using GAME;
using gcloud;
using UnityEngine;
using WcatSdk;
using App;
using Setting = SettingLocal.Setting;
using static PVPModel;

/// <summary>
/// Title-screen controller. Almost all of its work happens inside network, dialog, tween and SDK
/// callbacks rather than in a straight call sequence.
/// </summary>
public class UI_Title : UIController
{
	// Inner
	[SerializeField]
	private UITexture m_SpriteButtonStart;
	[SerializeField]
	private UIButton m_ButtonAdvanced;
	[SerializeField]
	private UIButton m_ButtonCacheClear;
	[SerializeField]
	private UILabel m_LabelVersion;
	[SerializeField]
	private UILabel m_LabelBuild;
	[SerializeField]
	private UILabel m_LabelServer;

	/// <summary>
	/// Created in Open after OpenProc has returned. It is first read in OpenProc's animation-end
	/// callback, which runs later, so it already exists by then.
	/// </summary>
	private UI_ServerPartitionSelector m_ServerSelector;
	/// <summary>
	/// Set true by Open, by a successful SDK login and by a maintenance or full-server response.
	/// Set false when a login request is sent, so a second press cannot start another login while
	/// one is in flight.
	/// </summary>
	private bool m_bCanStart = false;
	/// <summary>
	/// True while partitions load after the SDK reports an existing login. OnClick ignores every
	/// button, including cache clear, until the load callback resets it.
	/// </summary>
	private bool m_WaitChinaNofitication = false;
	/// <summary>
	/// Copied from OpenProc's argument. Together with the saved version name, it decides whether
	/// the title animation is skipped.
	/// </summary>
	private bool m_IsAlreadyRegister = false;
	/// <summary>
	/// Guards against double presses of the start button. Each early exit that should allow another
	/// try, such as not logged in, maintenance or a full server, clears it again.
	/// </summary>
	private bool m_IsAlreadyButtonDown = false;
	/// <summary>
	/// Resources path of the background prefab that OpenProc instantiates.
	/// </summary>
	private const string pathTitleBack = "OutGame/Titleback/Titleback";
	private UI_TitleBack m_TitleBack;
	/// <summary>
	/// Ban screen instantiated by RequestCheckRegister. It is parented to the common UI layer, not
	/// to this controller, so OnDestroy removes it explicitly.
	/// </summary>
	private UI_BAN m_BAN = null;

	/// <summary>
	/// Fade-in duration of the start graphic in seconds. The server selector uses half of it, so
	/// 1.0 gives a 0.5-second selector fade.
	/// </summary>
	public float m_TestButtonInTime = 1.0f;
	/// <summary>
	/// Duration of one leg of the looping pulse that follows the fade-in. m_TestButtonPingPongAlpha
	/// is the low end of that pulse.
	/// </summary>
	public float m_TestButtonPingPongTime = 0.5f;
	public float m_TestButtonPingPongAlpha = 0.5f;

	/// <summary>
	/// The background and the ban screen are instantiated as separate objects, so they are
	/// destroyed here and their fields are cleared before the collect runs.
	/// </summary>
	private void OnDestroy()
	{
		if(m_TitleBack != null)
		{
			GameObject.Destroy(m_TitleBack.gameObject);
			m_TitleBack = null;
		}
		if(m_BAN != null)
		{
			GameObject.Destroy(m_BAN.gameObject);
			m_BAN = null;
		}
		Util.GCCollect();
	}

	/// <summary>
	/// ビュー表示
	/// </summary>
	public override void Open(Action<bool> onComplete)
	{
		// Allows a start press. The button itself stays hidden until the background animation
		// ends.
		m_bCanStart = true;
		// Button captions are taken from the localized message table each time the view opens.
		m_ButtonAdvanced.transform.GetComponentInChildren<UILabel>().text = Singleton<MessageManager>.I.GetLocallizeMessage(Message.Localize_msg.SDK_ACCOUNT_SWITCH);
		m_ButtonCacheClear.transform.GetComponentInChildren<UILabel>().text = Singleton<MessageManager>.I.GetLocallizeMessage(Message.Localize_msg.TITLE_RIGHT);
		// Every control starts hidden. OpenProc's onStart action reveals them after the title
		// animation ends.
		m_SpriteButtonStart.gameObject.SetActive(false);
		m_ButtonCacheClear.gameObject.SetActive(false);
		m_ButtonAdvanced.gameObject.SetActive(false);
		m_LabelVersion.gameObject.SetActive(false);
		m_LabelBuild.gameObject.SetActive(false);
		m_LabelServer.gameObject.SetActive(false);

		// Top and bottom menus are closed so that only the title screen is visible.
		Singleton<OutGameManager>.I.Menu.CloseTopMenu();
		Singleton<OutGameManager>.I.Menu.CloseBottomMenu();
		m_WaitChinaNofitication = false;

		SigninToGameCenterIfNeeded();

		// Passes false, so the version-skip branch in OpenProc is not taken on this path and the
		// full title animation plays.
		OpenProc(false, onComplete);
		// The selector is appended under this transform and hidden straight away. onStart
		// activates it and onSelectorInStart fades it in.
		m_ServerSelector = CNFeatureManager.I.AppendUI<UI_ServerPartitionSelector>("UI_PartitionSelect", transform, null);
		m_ServerSelector.gameObject.SetActive(false);
	}

	/// <summary>
	/// Sends the device model and OS and handles the result by error code. Success copies the
	/// returned player data into GlobalDataManager and reports true. Retryable errors re-enter this
	/// method from a dialog, and fatal choices change to the Fatal scene.
	/// </summary>
	private void RequestCheckRegister(Action<bool> onComplete)
	{
		DeviceMsg sendData = new DeviceMsg();
		sendData.devicename = SystemInfo.deviceModel;
		sendData.devicesystem = SystemInfo.operatingSystem;
		
		// Every case reports through onComplete, a recursive retry, a scene change or the ban
		// screen, and only after the matching dialog has been closed where one is shown.
		Singleton<NetworkManager>.I.Request<DeviceMsg, CheckRegisterModel>(CheckRegisterModel.URL, sendData, (CheckRegisterModel ret) =>
		{
			switch (ret.Error)
			{
				// An auth failure branches on whether an account token is already held.
				case Error.ERR_AUTH_FAILED:
					// Without a token, the caller gets false in both branches, either after the
					// update dialog closes or immediately.
					if(string.IsNullOrEmpty(Singleton<GlobalDataManager>.I.m_Account.token) == true)
					{
						//recommendUpdateフラグによってはダイアログを出す
						if(ret.result.recommendUpdate == true)
						{
							Singleton<UIManager>.I.CommonUI.OpenDialog(
								Dialog.Type.YesNo,
								Singleton<MessageManager>.I.GetMessage(Message.Common_msg.SYS_RECOMEND_VERSION_UP),
								(Dialog.Result sel) => 
								{
									if (sel == Dialog.Result.Yes)
									{
										Native.launchMyselfMarket();
									}

									onComplete.Invoke(false);
								}
								, false
							);
						}
						else
						{
							//こっちにくることは無いけど一応
							onComplete.Invoke(false);
						}
					}
					else
					{
						// With a token, an OK dialog shows the error and then retries the same
						// request.
						Singleton<UIManager>.I.CommonUI.OpenDialog(
							Dialog.Type.OK,
							ret.Error,
							(Dialog.Result sel) => 
							{
								RequestCheckRegister(onComplete);
							}
						);
					}
					break;

				// Maintenance: if a news id is set, its page is opened and the request is retried
				// when that page closes. With no news id, the Fatal scene is shown.
				case Error.ERR_MAINTENANCE:
					Singleton<UIManager>.I.CommonUI.OpenDialog(
						Dialog.Type.OK,
						ret.Error,
						(Dialog.Result sel) => 
						{
							if (GlobalDataManager.NewsId != 0)
							{
								// For example, NewsId 5 yields NotificationUrl_News followed by
								// "?id=5".
								string url = GlobalDataManager.NotificationUrl_News + "?id=" + GlobalDataManager.NewsId;
								Singleton<NotificationManager>.I.Open(url,(string v)=>{
									RequestCheckRegister(onComplete);
								}, false);
							}
							else
							{
								SceneManager.ChangeOutGame(OutGameManager.Scene.Fatal);
							}
						}
					);
					break;

				// Banned users have their info and status stored so the ban screen can read them.
				// onComplete is not called on this path.
				case Error.ERR_BAN_USER:
				{
					Singleton<GlobalDataManager>.I.m_Player.info = ret.result.userInfo;
					Singleton<GlobalDataManager>.I.m_Player.status = ret.result.userStatus;

					// 一旦クローズする
					if(m_BAN != null)
					{
						GameObject.Destroy(m_BAN.gameObject);
						m_BAN = null;
					}

					// バンユーザー画面に遷移させる
					GameObject bans = Instantiate(Resources.Load("UI/Prefabs/UI_BAN")) as GameObject;
					bans.transform.parent = Singleton<UIManager>.I.CommonUI.m_ObjectLayer[(int)UI_Common.Layer.PriorityHigh].transform;
					bans.transform.localScale = Vector3.one;
					bans.transform.localPosition = Vector3.zero;
					m_BAN = bans.GetComponent<UI_BAN>();
					m_BAN.m_UserId = ret.result.userId;
					break;
				}

				// A resigned user sees the error and the request is then retried.
				case Error.ERR_RESIGNED_USER:
					Singleton<UIManager>.I.CommonUI.OpenDialog(
						Dialog.Type.OK,
						ret.Error,
						(Dialog.Result sel) => 
						{
							RequestCheckRegister(onComplete);
						}
					);
					break;

				// Success: the returned player, inventory and deck data replace the matching
				// fields in GlobalDataManager before any flags are derived from them.
				case Error.None:
					{
						Singleton<GlobalDataManager>.I.m_Player.info = ret.result.userInfo;
						Singleton<GlobalDataManager>.I.m_Player.status = ret.result.userStatus;
						Singleton<GlobalDataManager>.I.m_Player.addParameter = ret.result.addParameter;
						Singleton<GlobalDataManager>.I.m_Player.stockCards = ret.result.cards;
						Singleton<GlobalDataManager>.I.m_Player.stockWeapons = ret.result.weapons;
						Singleton<GlobalDataManager>.I.m_Player.stockAccessories = ret.result.accessories;
						Singleton<GlobalDataManager>.I.m_Player.stockItems = ret.result.items;
						Singleton<GlobalDataManager>.I.m_Player.decks = ret.result.decks;
						// The role, zone and balance reported to the SDK come from this response
						// and from the currently selected partition.
						WcatSdkObject.ExternData subData = new WcatSdkObject.ExternData();
						subData.roleId = ret.result.userInfo.id.ToString();
						subData.roleLevel = ret.result.userStatus.level.ToString();
						subData.roleName = ret.result.userInfo.name;
						subData.zoneId = GAME_GLOBAL.I.currPartition.id.ToString();
						subData.zoneName = GAME_GLOBAL.I.currPartition.name;
						subData.balance = ret.result.userStatus.crystal.ToString();
						subData.vipLevel = ret.result.userInfo.vipLevel.ToString();
						subData.partyName = Singleton<GlobalDataManager>.I.m_Player.guildId().ToString();
						Singleton<WcatSdkObject>.I.SubmitExtendData(subData);
						Singleton<GlobalDataManager>.I.m_Player.retinues = ret.result.retinues;
						Singleton<GlobalDataManager>.I.m_IsResetUser = ret.result.IsResetUser;
						Singleton<GlobalDataManager>.I.isExploreOpen = ret.result.isExploreOpen;
						Singleton<GlobalDataManager>.I.exploreTutorial = ret.result.exploreTutorial;
						Singleton<GlobalDataManager>.I.m_Config.SE_VOICES = ret.result.SE_VOICES;
						Singleton<GlobalDataManager>.I.isEnableFollowMatch = ret.result.IsEnableFollowMatch;
						Singleton<GlobalDataManager>.I.m_CurrWholeSeq = ret.result.wholeSeq;
						Singleton<GlobalDataManager>.I.m_ChatInterval = ret.result.chatInterval;
						Singleton<GameCommunication>.I.m_GotyeStatus = ret.result.gotyeOn;
						Singleton<GameCommunication>.I.m_GotyeRooms = ret.result.gotyeRoom;
						Singleton<GlobalDataManager>.I.gameSettings = ret.result.gameSettings;
						// The flag is true when the server reports hasDoubleCharge as 0, and false
						// for any other value.
						Singleton<GlobalDataManager>.I.m_CommonSaveData.m_NoticeParams.hasChargeAllItem = (ret.result.hasDoubleCharge == 0);
						// A rest time of 0 gives false and any positive count gives true. The
						// cooldown is stored unchanged.
						Singleton<GlobalDataManager>.I.m_CommonSaveData.m_NoticeParams.hasLeftPvpTimes = (ret.result.pvpRestTimeInfo.restTime > 0);
						Singleton<GlobalDataManager>.I.m_CommonSaveData.m_NoticeParams.pvpChallengeInterval = ret.result.pvpRestTimeInfo.cooldown;
						Singleton<GlobalDataManager>.I.m_Player.status.fragment_info = ret.result.fragment_info;
						// Both gift flags are true only for the exact value 1.
						Singleton<GlobalDataManager>.I.m_CommonSaveData.m_NoticeParams.dispSevenDayGift = (ret.result.loginGift == 1);
						Singleton<GlobalDataManager>.I.m_CommonSaveData.m_NoticeParams.finishSevenDayGift = (ret.result.loginGiftFinished == 1);
						// Exceptions from the communication setup are swallowed, so a failure
						// there does not stop the login flow.
						try
						{
							Singleton<GameCommunication>.I.SetUserName(ret.result.userId, GAME_GLOBAL.I.currPartition.sequence);
							Singleton<GameCommunication>.I.Initialize();
						}
						catch(Exception)
						{
						}
						
						Singleton<GlobalDataManager>.I.m_Player.guildData.userGuildStatus = ret.result.userGuildStatus;
						Singleton<GlobalDataManager>.I.m_Player.guildData.guildCost = ret.result.guildCost;
						Singleton<GlobalDataManager>.I.m_Player.guildData.guildQuestEnable = ret.result.guildQuestEnable;
						// The current tick count is stored beside the remaining seconds, so later
						// code can measure elapsed time against both.
						Singleton<GlobalDataManager>.I.m_CommonSaveData.m_NoticeParams.getTownAlertStartTime = System.DateTime.Now.Ticks.ToString();
						Singleton<GlobalDataManager>.I.m_CommonSaveData.m_NoticeParams.getTownAlertRemainSeconds = Singleton<GlobalDataManager>.I.m_Player.status.eventRemind.city_countdown;
						// When the refresh flag is set, the remaining seconds are zeroed and the
						// start time is left as it was. Otherwise both are recomputed from the
						// next refresh time.
						if (Singleton<GlobalDataManager>.I.m_Player.status.eventRemind.blackmarket_refresh_flag)
						{
							Singleton<GlobalDataManager>.I.m_CommonSaveData.m_NoticeParams.getBlackMarketRefreshRemainSeconds = 0;
						}
						else
						{
							Singleton<GlobalDataManager>.I.m_CommonSaveData.m_NoticeParams.getBlackMarketAlertStartTime = System.DateTime.Now.Ticks.ToString();
							Singleton<GlobalDataManager>.I.m_CommonSaveData.m_NoticeParams.getBlackMarketRefreshRemainSeconds = UI_BlackMarket.GetNextRefreshTimeRemainSeconds(Singleton<GlobalDataManager>.I.m_Player.status.eventRemind.blackmarket_next_refresh_time);
						}

						// clientに保存されているデッキ番号をユーザー情報にセット
						Singleton<GlobalDataManager>.I.m_CommonSaveData.deckNo = ret.result.userStatus.deckNo;

						// 追加要素
						// PVP用デッキ情報
						Singleton<GlobalDataManager>.I.m_Player.pvp_deck = new DeckModel.Param();

						foreach (PVPModel.PVPItem.Target.Opp_Pvp_Deck m in ret.result.pvp_deck)
						{
							UnitModel.Param rr = new UnitModel.Param();
							rr.ueId = m.ueid;
							rr.ucId = m.card_id;
							rr.uwId = m.weapon_id;
							rr.odrNo = m.order_id;
							Singleton<GlobalDataManager>.I.m_Player.pvp_deck.units.Add(rr);
						}

						Singleton<GlobalDataManager>.I.m_Player.pvp_extra_info = ret.result.pvp_extra_info;

						// App argument keys are cleared first, then refilled from "key:value"
						// strings. An entry without a colon is skipped, and "a:b:c" stores key "a"
						// with value "b", dropping the rest.
						Singleton<GlobalDataManager>.I.m_AppArgKeys.Clear();
						if (ret.result.lKeys != null)
						{
							foreach(var wkArg in ret.result.lKeys)
							{
								var wkSpArg = wkArg.Split(':');
								if (wkSpArg.Length < 2)
								{
									continue;
								}
								
								Singleton<GlobalDataManager>.I.m_AppArgKeys.Add(wkSpArg[0], wkSpArg[1]);
							}
						}
						
						//recommendUpdateフラグによってはダイアログを出す
						if(ret.result.recommendUpdate == true)
						{
							Singleton<UIManager>.I.CommonUI.OpenDialog(
								Dialog.Type.YesNo,
								Singleton<MessageManager>.I.GetMessage(Message.Common_msg.SYS_RECOMEND_VERSION_UP),
								(Dialog.Result sel) => 
								{
									if (sel == Dialog.Result.Yes)
									{
										Native.launchMyselfMarket();
									}

									onComplete.Invoke(true);
								},
								false
							);
						}
						else
						{
							onComplete.Invoke(true);
						}
						// Runs as soon as the dialog is opened or onComplete returns. It does not
						// wait for the dialog to close.
						NetworkNative.unlockAchievements(ret.result.achievements);
						break;
					}
				// Any other error offers Yes to retry this request and No to go to the Fatal
				// scene.
				default:
				{
					Singleton<UIManager>.I.CommonUI.OpenDialog(
						Dialog.Type.YesNo,
						ret.Error,
						(Dialog.Result sel) => 
						{
							if (sel == Dialog.Result.Yes)
							{
								RequestCheckRegister(onComplete);
							}
							else
							{
								SceneManager.ChangeOutGame(OutGameManager.Scene.Fatal);
							}
						}
					);
					break;
				}
			}
		}, string.Empty, 0);
	}

	/// <summary>
	/// Payload for the register check. The field names are the keys of the request.
	/// </summary>
	private class DeviceMsg
	{
		public string devicename;
		public string devicesystem;
	}

	/// <summary>
	/// ユーザー初期武器取得のサーバー通信
	/// </summary>
	private void RequestDefaultWeapon(Action onComplete)
	{
		// On success, the default weapons are stored before RefreshDecks runs, then onComplete is
		// called. Errors offer a retry or the Fatal scene, as the other requests do.
		Singleton<NetworkManager>.I.Request<DefaultWeaponModel>(DefaultWeaponModel.URL, (DefaultWeaponModel ret) =>
		{
			switch (ret.Error)
			{
			case Error.None:
				Singleton<GlobalDataManager>.I.m_Environment.defaultWeapons = ret.result;
				Singleton<GlobalDataManager>.I.m_Player.RefreshDecks();
				onComplete.Invoke();
				break;
			default:
				Singleton<UIManager>.I.CommonUI.OpenDialog(
					Dialog.Type.YesNo,
					ret.Error,
					(Dialog.Result sel) => 
					{
						if (sel == Dialog.Result.Yes)
						{
							RequestDefaultWeapon(onComplete);
						}
						else
						{
							SceneManager.ChangeOutGame(OutGameManager.Scene.Fatal);
						}
					}
				);
				break;
			}
		}, string.Empty, 0, false);
	}
	
	/// <summary>
	/// 開始
	/// </summary>
	private void OpenProc(bool isAlreadyRegister, Action<bool> onComplete)
	{
		// Stored in a field because the animation-end callback reads the flag later.
		m_IsAlreadyRegister = isAlreadyRegister;
		
		// バージョン画面スキップ
		if (m_IsAlreadyRegister
			&& Singleton<GlobalDataManager>.I.m_CommonSaveData.read.titleSkipVersionName == NetworkNative.getNativeVersionName())
		{
			// BGMのみ再生
			Singleton<SoundManager>.I.Play(Singleton<OutGameManager>.I.getSoundMngIdxMapBGM(), true, null, false);

			// インアウト処理
			GotoArea(false, false);
			return;
		}
		// Saved so a later OpenProc call with isAlreadyRegister true can match it and skip the
		// animation. The logout callback clears it to force the full title again.
		Singleton<GlobalDataManager>.I.m_CommonSaveData.read.titleSkipVersionName = NetworkNative.getNativeVersionName();

		Singleton<SoundManager>.I.Play(SoundManager.BGM.Title, true, null, false);

		// 背景生成
		GameObject back = Instantiate(Resources.Load(pathTitleBack)) as GameObject;
		m_TitleBack = back.GetComponent<UI_TitleBack>();
		// Everything from the SDK login to the control fade-ins is deferred until the background
		// reports that its animation has ended.
		m_TitleBack.m_OnAnimationEnd = () => 
		{
			// SDKログイン
			loginSDK();

			Action onStart = () =>
			{
				m_SpriteButtonStart.gameObject.SetActive(true);
				m_ButtonCacheClear.gameObject.SetActive(true);
				// The account switch button appears only when the user is neither already
				// registered nor flagged as a reset user.
				m_ButtonAdvanced.gameObject.SetActive(!isAlreadyRegister && !Singleton<GlobalDataManager>.I.m_IsResetUser);
				// The label shows the native version name and version code in the pattern "Version
				// {0} Build {1}".
				m_LabelVersion.text = string.Format("Version {0} Build {1}", NetworkNative.getNativeVersionName(), NetworkNative.getNativeVersionCode());
				m_LabelVersion.gameObject.SetActive(true);
				m_ServerSelector.gameObject.SetActive(true);
			};

			// The start graphic fades from 0 to 1 over m_TestButtonInTime, and its completion
			// starts an endless ping-pong between 1 and m_TestButtonPingPongAlpha.
			Action onTestButtonInStart = () =>
			{
				Action<float> onupdate = (float v) =>
				{
					m_SpriteButtonStart.alpha = v;
				};

				Action onTestButtionInComplete = () =>
				{
					iTween.ValueTo(gameObject,
						iTween.Hash(
							"from", 1,
							"to", m_TestButtonPingPongAlpha,
							"time", m_TestButtonPingPongTime,
							"looptype", iTween.LoopType.pingPong,
							"onupdate", onupdate
							));
				};

				iTween.ValueTo(gameObject,
					iTween.Hash(
						"from", 0,
						"to", 1,
						"time", m_TestButtonInTime,
						"onupdate", onupdate,
						"oncomplete", onTestButtionInComplete
						));

				// Sets alpha 0 immediately, so the graphic does not show at full alpha before the
				// tween's first update.
				onupdate(0);
			};

			// The selector fades in over half the button time, and its completion pins the alpha
			// at exactly 1.
			Action onSelectorInStart = () =>
			{
				Action<float> onupdate = (float v) =>
				{
					m_ServerSelector.SetAlpha(v);
				};

				Action onSelectorInComplete = () =>
				{
					m_ServerSelector.SetAlpha(1.0f);
				};

				iTween.ValueTo(gameObject,
					iTween.Hash(
						"from", 0,
						"to", 1,
						"time", m_TestButtonInTime / 2,
						"onupdate", onupdate,
						"oncomplete", onSelectorInComplete
						));

				// Same immediate zero as for the button, applied to the selector.
				onupdate(0);
			};

			onStart();
			onTestButtonInStart();
			onSelectorInStart();
		};

		// Called synchronously, before the background animation finishes, so the caller continues
		// while the title is still animating.
		if (onComplete != null)
		{
			onComplete.Invoke(true);
		}
	}

	/// <summary>
	/// 次へ
	/// </summary>
	private void GotoNext()
	{
		// Both later paths into the game come through here: login followed by the register check,
		// and first registration.
		GotoArea(false, true);
	}

	/// <summary>
	/// The screen is touch-locked until the default weapon request succeeds. The lock is then
	/// released, the unit and inn UIs are refreshed, the login bonus clock is reset and the
	/// StartupDownload scene starts.
	/// </summary>
	private void GotoArea(bool isSkipUpdate = false, bool isShowNews = true)
	{
		// タッチロック
		Singleton<UIManager>.I.CommonUI.FrontalCollider = true;
		Singleton<UIManager>.I.CommonUI.FrontalColliderSpriteVisible = true;
		// リクエスト完了時の処理
		Action onComplete = () =>
		{
			Singleton<UIManager>.I.CommonUI.FrontalCollider = false;
			Singleton<UIManager>.I.CommonUI.FrontalColliderSpriteVisible = false;

			Action onEnd = () =>
			{
				// 武器詳細の初期化
				Singleton<OutGameManager>.I.Menu.InitUnitDetail();

				Singleton<OutGameManager>.I.RefreshInnWeaponUI();
				Singleton<OutGameManager>.I.RefreshInnAccessoryUI();
				
				//ログインボーナス用の時刻を更新する
				Singleton<GlobalDataManager>.I.m_CommonSaveData.ResetLoginBonusClock();

				// アウトゲーム BOOT 開始
				Singleton<OutGameManager>.I.ChangeScene(OutGameManager.Scene.StartupDownload, true);
			};

			onEnd();
		};
		
		// 初期化が完了していない場合はリトライ処理
		Action onCheck = () =>
		{
			RequestDefaultWeapon(onComplete);
		};

		onCheck();
	}

	/// <summary>
	/// ボタン入力
	/// </summary>
	public void OnClick(GameObject buttonObj)
	{
		// Every button is ignored while partitions are still loading after an existing SDK login.
		if(m_WaitChinaNofitication == true)
		{
			return;
		}
		
		// Buttons are dispatched by GameObject name, so renaming a button in the prefab breaks the
		// match. The two named buttons return before the double-press guard and can be pressed
		// repeatedly.
		string name = buttonObj.name;
		switch (name)
		{
			case "Button (btn_advanced)":
				Singleton<WcatSdkObject>.I.SwitchAccount();
				return;
			case "Button Cache Clear":
				Singleton<UIManager>.I.CommonUI.OpenDialog(
					Dialog.Type.YesNo,
					Singleton<MessageManager>.I.GetMessage(Message.Common_msg.CACHE_CLEAR_QUESTION),
					(Dialog.Result sel) => 
					{
						if (sel != Dialog.Result.Yes)
						{
							return;
						}

						// cacheクリア
						Singleton<GlobalDataManager>.I.ClearCache(false);
					}, false
				);
				return;
			default:
				break;
		}
		
		// ２重押し防止
		if (m_IsAlreadyButtonDown)
		{
			return;
		}
		
		m_IsAlreadyButtonDown = true;
		
		// Without an SDK login, the flag is released and a login is started instead of a game
		// login.
		if(Singleton<WcatSdkObject>.I.IsLogin() == false)
		{
			m_IsAlreadyButtonDown = false;
			
			// 念の為ログアウト状態でタイトルバッチを押したらもう一回ログインする
			DoSDKLogin();
			return;
		}
		
		// A start needs m_bCanStart and a selected partition. If either is missing, the press does
		// nothing, and m_IsAlreadyButtonDown stays true.
		if ((m_bCanStart == true) && (GAME_GLOBAL.I.currPartition != null) )
		{
			// 維持管理中チェック
			if (GAME_GLOBAL.I.currPartition.status == 3)
			{
				m_IsAlreadyButtonDown = false;
				string addis = "[443005]您选择的[-]" + "[dc2d00]" + GAME_GLOBAL.I.currPartition.name + "[-]" + "\n" +
					"[443005]正在维护中！[-]" + "\n" +
					"[443005]亲爱的冒险家，建议您选择[-]" + "[1c8400]" + "\n<推荐>" + "[-]" + "[443005]服务器进行游戏哦~[-]";

				Singleton<UIManager>.I.CommonUI.OpenDialog(
					Dialog.Type.OK,
					addis,
					Color.white,
					30,
					0,
					0,
					null
					);
			}
			else
			{
				// The chosen partition id is persisted before the login request is sent.
				PlayerPrefs.SetInt("last_server_id",GAME_GLOBAL.I.currPartition.id);
				PlayerPrefs.Save();
				
				m_bCanStart = false;
				RequestLoginUser();
			}
		}
	}

	/// <summary>
	/// Logs in with the SDK user id, or with TMP_DEVICE when the SDK is not logged in, for the
	/// selected zone. The outcome decides between the register check, registration, a retry and an
	/// error dialog.
	/// </summary>
	private void RequestLoginUser()
	{
		AccountLoginSend sendData = new AccountLoginSend();
		string uniqueDeviceId = NetworkNative.getUniqueDeviceId();
		sendData.platformUserId = (Singleton<WcatSdkObject>.I.IsLogin() == true ? Singleton<WcatSdkObject>.I.loginParam.mtUserID : GAME_DEFINE.TMP_DEVICE);
		sendData.platformId = GAME_DEFINE.PLATFORM_ID;
		sendData.gamezoneSeq = GAME_GLOBAL.I.currPartition.sequence;
		// When the user or zone differs from the last saved login, the common save data is cleared
		// and the new pair is saved first.
		if ((sendData.platformUserId != Singleton<GlobalDataManager>.I.m_CommonSaveData.lastPlatformUserId) || (sendData.gamezoneSeq != Singleton<GlobalDataManager>.I.m_CommonSaveData.lastGamezoneSeq))
		{
			Singleton<GlobalDataManager>.I.m_CommonSaveData.ClearCommonSaveData();
			Singleton<GlobalDataManager>.I.m_CommonSaveData.lastPlatformUserId = sendData.platformUserId;
			Singleton<GlobalDataManager>.I.m_CommonSaveData.lastGamezoneSeq = sendData.gamezoneSeq;
			Singleton<GlobalDataManager>.I.SaveApplicationData();
		}
		
		// Each call appends both HTTP hooks to the list.
		Singleton<NetworkManager>.I.hooks.Add((string msg) => {UI_Task.TaskHttpHook(msg);});
		Singleton<NetworkManager>.I.hooks.Add((string msg) => {QuestListModel.ExploreHttpHook(msg);});

		// Token fields are cleared so that m_TokenTemp holds the token delivered with this
		// response. On success it is copied into the account.
		Singleton<NetworkManager>.I.m_TokenTemp = null;
		Singleton<GlobalDataManager>.I.m_Account.token = null;
		Singleton<GlobalDataManager>.I.m_Account.userHash = null;

		// タッチロック
		Singleton<UIManager>.I.CommonUI.FrontalCollider = true;
		Singleton<UIManager>.I.CommonUI.FrontalColliderSpriteVisible = true;
		Singleton<NetworkManager>.I.Request<AccountLoginSend, AccountLogin>(AccountLogin.URL, sendData, (AccountLogin ack) =>
		{
			switch (ack.Error)
			{
				case Error.ERR_MAINTENANCE:
				{
					// Re-enables the start button so the player can choose another server.
					m_bCanStart = true;
					m_IsAlreadyButtonDown = false;
					
					// サーバーが[メンテナンス中]の場合
					string msg = "[443005]您选择的[-]" + "[dc2d00]" + GAME_GLOBAL.I.currPartition.name + "[-]" + "\n" +
						"[443005]正在维护中！[-]" + "\n" +
						"[443005]亲爱的冒险家，建议您选择[-]" + "[1c8400]" + "\n<推荐>" + "[-]" + "[443005]服务器进行游戏哦~[-]";
					Singleton<UIManager>.I.CommonUI.OpenDialog(
						Dialog.Type.OK,
						msg,
						Color.white,
						30,
						0,
						0,
						null
					);
					Singleton<UIManager>.I.CommonUI.FrontalCollider = false;
					Singleton<UIManager>.I.CommonUI.FrontalColliderSpriteVisible = false;
					break;
				}

				// Status 2 with no character on that partition is treated as a full server. Any
				// other auth failure goes on to register a new user.
				case Error.ERR_AUTH_FAILED:
					// メンテナンス中以外で認証エラーが発生した場合は、遊べない可能性が高いのでチェックする。
					if ((GAME_GLOBAL.I.currPartition.status == 2) && (GAME_GLOBAL.I.currPartition.hasCharacter == false))
					{
						// サーバーが[満員]の場合
						m_bCanStart = true;
						m_IsAlreadyButtonDown = false;
						string msg = "[443005]您选择的[-]" + "[dc2d00]" + GAME_GLOBAL.I.currPartition.name + "[-]" + "\n" +
							"[443005]已经人满为患啦！[-]" + "\n" +
							"[443005]亲爱的冒险家，建议您选择[-]" + "\n" +
							"[1c8400]" + "<推荐>" + "[-]" + "[443005]服务器进行游戏哦~[-]";
						Singleton<UIManager>.I.CommonUI.OpenDialog(
							Dialog.Type.OK,
							msg,
							Color.white,
							30,
							0,
							0,
							null
						);
					}
					else
					{
						RequestRegisterUser(() =>
						{
							// 正常終了
							GotoNext();
						});
					}

					// The lock is released here, right after registration is started, without
					// waiting for its response.
					Singleton<UIManager>.I.CommonUI.FrontalCollider = false;
					Singleton<UIManager>.I.CommonUI.FrontalColliderSpriteVisible = false;

					break;

				// The token captured during the request and the returned user hash are stored
				// before the register check runs. GotoNext is called whether that check reports
				// true or false.
				case Error.None:
					Singleton<GlobalDataManager>.I.m_Account.token = Singleton<NetworkManager>.I.m_TokenTemp;
					Singleton<GlobalDataManager>.I.m_Account.userHash = ack.result.uh;
					RequestCheckRegister((bool ret) =>
					{
						Singleton<UIManager>.I.CommonUI.FrontalCollider = false;
						Singleton<UIManager>.I.CommonUI.FrontalColliderSpriteVisible = false;

						GotoNext();
					});
					break;

				// Yes repeats the whole login, and No goes to the Fatal scene.
				default:
					Singleton<UIManager>.I.CommonUI.OpenDialog(
						Dialog.Type.YesNo,
						ack.Error,
						(Dialog.Result sel) => 
						{
							if (sel == Dialog.Result.Yes)
							{
								RequestLoginUser();
							}
							else
							{
								SceneManager.ChangeOutGame(OutGameManager.Scene.Fatal);
							}
						}
					);
					Singleton<UIManager>.I.CommonUI.FrontalCollider = false;
					Singleton<UIManager>.I.CommonUI.FrontalColliderSpriteVisible = false;
					break;
			}
		},string.Empty,0);
	}

	/// <summary>
	/// Registers a new user for the selected zone with device and attribution data. On success it
	/// fills GlobalDataManager much as the register check does, then calls onComplete.
	/// </summary>
	private void RequestRegisterUser(Action onComplete)
	{
		UserRegisterSendParam sendData = new UserRegisterSendParam();
		string uniqueDeviceId = NetworkNative.getUniqueDeviceId();
		sendData.platformUserId = (Singleton<WcatSdkObject>.I.IsLogin() == true ? Singleton<WcatSdkObject>.I.loginParam.mtUserID : GAME_DEFINE.TMP_DEVICE);
		sendData.platformId = GAME_DEFINE.PLATFORM_ID;
		sendData.gamezoneSeq = GAME_GLOBAL.I.currPartition.sequence;
		// A null device id is sent as an empty string.
		sendData.d = (uniqueDeviceId != null ? uniqueDeviceId : string.Empty);
		// アトリビューション情報
		UserFromAttributeData attributeData = Native.GetInstallReferrer();
		if (attributeData != null)
		{
			sendData.fromCode = attributeData.fromCode;
			sendData.fromParam = attributeData.fromParam;
			sendData.fromAffiliate = attributeData.fromAffiliate;
		}
		sendData.devicename = SystemInfo.deviceModel;
		sendData.devicesystem = SystemInfo.operatingSystem;
		sendData.idfa = NetworkNative.getNativeIDFA();
		// Only the last dot-separated segment of the package name is sent, so "a.b.c" yields "c".
		string[] tmp = Native.getAndroidPackageName().Split('.');
		sendData.packageName = (tmp == null || tmp.Length <= 0) ? string.Empty : tmp[tmp.Length-1];
		
		Singleton<NetworkManager>.I.Request<UserRegisterSendParam, UserRegisterModel>(UserRegisterModel.URL, sendData, (UserRegisterModel ret) =>
		{
			switch (ret.Error)
			{
				case Error.None:
				{
					Singleton<GlobalDataManager>.I.m_Account.token = Singleton<NetworkManager>.I.m_TokenTemp;
					Singleton<GlobalDataManager>.I.m_Account.userHash = ret.result.uh;
					Singleton<GlobalDataManager>.I.m_Player.info = ret.result.userInfo;
					Singleton<GlobalDataManager>.I.m_Player.status = ret.result.userStatus;
					Singleton<GlobalDataManager>.I.m_Player.addParameter = ret.result.addParameter;
					Singleton<GlobalDataManager>.I.m_Player.stockCards = ret.result.cards;
					Singleton<GlobalDataManager>.I.m_Player.stockWeapons = ret.result.weapons;
					Singleton<GlobalDataManager>.I.m_Player.stockAccessories = ret.result.accessories;
					Singleton<GlobalDataManager>.I.m_Player.stockItems = ret.result.items;
					Singleton<GlobalDataManager>.I.m_Player.decks = ret.result.decks;
					WcatSdkObject.ExternData subData = new WcatSdkObject.ExternData();
					subData.roleId = ret.result.userInfo.id.ToString();
					subData.roleLevel = ret.result.userStatus.level.ToString();
					subData.roleName = ret.result.userInfo.name;
					subData.zoneId = GAME_GLOBAL.I.currPartition.id.ToString();
					subData.zoneName = GAME_GLOBAL.I.currPartition.name;
					subData.balance = ret.result.userStatus.crystal.ToString();
					subData.vipLevel = ret.result.userInfo.vipLevel.ToString();
					subData.partyName = Singleton<GlobalDataManager>.I.m_Player.guildId().ToString();
					Singleton<WcatSdkObject>.I.SubmitExtendData(subData);
					Singleton<GlobalDataManager>.I.m_Player.retinues = ret.result.retinues;
					Singleton<GlobalDataManager>.I.m_Player.guildData.userGuildStatus = ret.result.userGuildStatus;
					Singleton<GlobalDataManager>.I.m_Player.guildData.guildCost = ret.result.guildCost;
					Singleton<GlobalDataManager>.I.m_Player.guildData.guildQuestEnable = ret.result.guildQuestEnable;
					Singleton<GlobalDataManager>.I.m_CurrWholeSeq = ret.result.wholeSeq;
					Singleton<GlobalDataManager>.I.m_ChatInterval = ret.result.chatInterval;
					Singleton<GameCommunication>.I.m_GotyeStatus = ret.result.gotyeOn;
					Singleton<GameCommunication>.I.m_GotyeRooms = ret.result.gotyeRoom;
					Singleton<GlobalDataManager>.I.gameSettings = ret.result.gameSettings;
					// As in the register check, communication setup failures are swallowed.
					try
					{
						Singleton<GameCommunication>.I.SetUserName(ret.result.userId, GAME_GLOBAL.I.currPartition.sequence);
						Singleton<GameCommunication>.I.Initialize();
					}
					catch(Exception)
					{
					}

					// ユーザーアクティビティsdk登録
					if(Singleton<UserActivitySdk>.IsValid() == true)
					{
						Singleton<UserActivitySdk>.I.ActivityRegister(ret.result.userInfo.id.ToString());
					}

					// onComplete runs before the save data is cleared, so the clear happens after
					// GotoNext has started the default weapon request.
					onComplete.Invoke();

					// 武器強化フラグ初期化
					Singleton<GlobalDataManager>.I.m_CommonSaveData.ClearCommonSaveData();
					break;
				}

				// Yes resends the registration, and No goes to the Fatal scene.
				default:
					Singleton<UIManager>.I.CommonUI.OpenDialog(
						Dialog.Type.YesNo,
						ret.Error,
						(Dialog.Result sel) => 
						{
							if (sel == Dialog.Result.Yes)
							{
								RequestRegisterUser(onComplete);
							}
							else
							{
								SceneManager.ChangeOutGame(OutGameManager.Scene.Fatal);
							}
						}
					);
					break;
			}

		},string.Empty,0);
	}

	/// <summary>
	/// GameCenterにログインしていない場合は、ログイン画面を出す
	/// </summary>
	private void SigninToGameCenterIfNeeded()
	{
	}

	/// <summary>
	/// ボタン入力通知
	/// </summary>
	private void OnButton(GameObject buttonObj)
	{
		// Only the back button is handled here. Any other name falls through without effect.
		var name = buttonObj.name;

		switch (name)
		{
			case "Button Back":
				// The back button quits the application.
				Native.applicationQuit();
				break;
		}
	}

	/// <summary>
	/// SDKログイン開始
	/// </summary>
	private void loginSDK()
	{
		// SdkManager
		// シーンオブジェクトを検索
		GameObject[] sceneObj = GameObject.FindGameObjectsWithTag("SceneObject");
		
		// Common階層取得
		GameObject common = null;
		// SDK setup needs a tagged SceneObject named Common. Without one, the method returns
		// before creating the SDK or registering callbacks.
		foreach(GameObject obj in sceneObj)
		{
			if(obj.name == "Common")
			{
				common = obj;
				break;
			}
		}
		if(common == null)
		{
			return;
		}

		// ルートオブジェクトにSDKを生成
		string findName = "SdkManager";
		// An existing SdkManager object is reused. Otherwise one is created with a new SDK
		// component.
		GameObject sdkObj = GameObject.Find(findName);
		WcatSdkObject sdk = null;
		if(sdkObj != null)
		{
			sdk = sdkObj.GetComponent<WcatSdkObject>();
		}
		else
		{
			// 生成
			GameObject newSdkObj = new GameObject(findName);
			sdk = newSdkObj.AddComponent<WcatSdkObject>();
			// Init runs in both branches. Without network, a dialog also loops until the network
			// is back and then calls Init again.
			if (!WcatSdkObject.IsActiveNetwork)
			{
				sdk.Init();
				SdkInitFailDialog(sdk);
			}
			else
			{
				sdk.Init();
			}
		}
		
		// ログイン・ログアウトコールバック
		if(WcatSdkObject.loginCallback == null)
		{
			// The static callbacks are set only while they are still null. The closure keeps
			// referring to the UI_Title instance that first set it.
			WcatSdkObject.loginCallback = delegate(WcatSdkObject.LoginParam param)
			{
				// On a successful login, a user change resets the saved server id to -1. The start
				// button is re-enabled, and partitions are loaded before the bind dialog is shown.
				if(param.errorCode == 0)
				{
					if (Singleton<WcatSdkObject>.I.loginParam.mtUserID != Singleton<GlobalDataManager>.I.m_CommonSaveData.lastPlatformUserId)
					{
						PlayerPrefs.SetInt("last_server_id",-1);
						PlayerPrefs.Save();
						GAME_GLOBAL.I.lastServerid = -1;
					}
					m_bCanStart = true;
					m_IsAlreadyButtonDown = false;
					UI_ServerPartitionSelector.I.LoadPartitionsInfo(() =>
					{
						// ログインコールバック終了後にSDKバインドダイアログを出す
						ShowFENNOTORBindDialog();
					});
				}
			};
		}
		
		if(WcatSdkObject.logoutCallback == null)
		{
			// Logout during play goes to the out-game scene with Fatal as the default scene.
			// Outside play, the saved version is cleared, so the next title plays in full, and the
			// out-game resets.
			WcatSdkObject.logoutCallback = delegate(WcatSdkObject.LogoutParam param)
			{
				if(SceneManager.CurrentScene == SceneManager.Scene.InGame)
				{
					Singleton<TimeManager>.I.ResetTimeScaleFromStop ();
					OutGameManager.m_DefaultScene = OutGameManager.Scene.Fatal;
					SceneManager.ChangeScene (SceneManager.Scene.OutGame);
				}
				else
				{
					Singleton<GlobalDataManager>.I.m_CommonSaveData.read.titleSkipVersionName = string.Empty;
					Singleton<OutGameManager>.I.ChangeScene(OutGameManager.Scene.Reset, true);
				}
			};
		}
		
		// When the SDK is already logged in right after Init, the touch lock is released and
		// clicks are blocked until partitions load.
		if(sdk.IsLogin())
		{
			// 初期化直後に前回ログイン呼ばれたらOK
			Singleton<UIManager>.I.CommonUI.FrontalCollider = false;
			Singleton<UIManager>.I.CommonUI.FrontalColliderSpriteVisible = false;
			m_WaitChinaNofitication = true;
			UI_ServerPartitionSelector.I.LoadPartitionsInfo(() =>
			{
				m_WaitChinaNofitication = false;
				ShowFENNOTORBindDialog();
			});
		}
		else
		{
			// 未ログインならログインに行くよ
			DoSDKLogin();
		}
	}

	// ログインコールバック終了後にSDKバインドダイアログを出す
	private void ShowFENNOTORBindDialog()
	{
	}

	private void OnLoginSDK()
	{
	}

	/// <summary>
	/// The dialog reappears after every OK press until the network is active, then Init is called
	/// once.
	/// </summary>
	private void SdkInitFailDialog(WcatSdkObject sdk)
	{
		Singleton<UIManager>.I.CommonUI.OpenDialog(
			Dialog.Type.OK,
			Singleton<MessageManager>.I.GetMessage(Message.Common_msg.ERR_TIMEOUT),
			(Dialog.Result r) => 
			{
				if (WcatSdkObject.IsActiveNetwork)
				{
					sdk.Init();
				}
				else
				{
					SdkInitFailDialog(sdk);
				}
			}
			, false);
	}

	private void DoSDKLogin()
	{
		// Starts the SDK login. The result arrives through the loginCallback that loginSDK
		// installs.
		Singleton<WcatSdkObject>.I.Login();
	}
}
