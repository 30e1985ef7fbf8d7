/*
 * A screen for taking over an existing account, with a menu and sub-panels for an email/password
 * login, a Google login and a reminder panel. The Google login has an Android variant that picks
 * from the device's accounts and an iOS variant with typed fields. Clicks arrive in OnButton by
 * GameObject name and either switch the visible panel through ChangeState or build a send
 * parameter for one of the two request methods. Those methods check input locally, raise the
 * shared frontal collider while the request runs, and lower it in every dialog callback except a
 * retry. A caller registers a completion callback with Open, and Close invokes it once before
 * destroying the screen.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

/// <summary>
/// アカウント引き継ぎ
/// </summary>
public class UI_AccountLogin : MonoBehaviour
{
	/// <summary>
	/// Chooses which panel ChangeState shows; Remind also hands control to the reminder component
	/// until its back callback returns to Menu.
	/// </summary>
	public enum State
	{
		Menu,
		Wcat,
		Google,
		Remind,
	}

	[SerializeField]
	private GameObject	m_PlaceMenu;
	[SerializeField]
	private GameObject	m_PlaceWcat;
	[SerializeField]
	private GameObject	m_PlaceGoogle_Android;
	[SerializeField]
	private GameObject  m_PlaceGoogle_iOS;
	[SerializeField]
	private GameObject	m_PlaceReminder;
	[SerializeField]
	private UIInput		m_InputWcatEmail;
	[SerializeField]
	private UIInput		m_InputWcatPassword;
    [SerializeField]
    private UIPopupList m_PopupListGoogle_AndroidEmail;
    [SerializeField]
	private UIInput		m_InputGoogle_AndroidPassword;
	[SerializeField]
	private UIInput		m_InputGoogle_iOSEmail;
	[SerializeField]
	private UIInput		m_InputGoogle_iOSPassword;

	[SerializeField]
	private UILabel		m_labelTitle;
	[SerializeField]
	private UILabel		m_labelMenuWcat;

	/// <summary>
	/// Set by Open and cleared by Close, so the caller is told the outcome at most once.
	/// </summary>
	private System.Action<bool>	m_OnClose;

	/// <summary>
	/// Both Find calls throw if the child paths are renamed. Hiding the Google menu button makes
	/// the "Button Menu Google" case unreachable while it stays hidden, and the Wcat button is
	/// moved to the centre in its place.
	/// </summary>
	private void Awake()
	{
		Transform trans = gameObject.transform.Find("Menu/Sprite BG/Button Menu Google");
		trans.gameObject.SetActive(false);

		trans = gameObject.transform.Find("Menu/Sprite BG/Button Menu Wcat");
		trans.localPosition = new Vector3(0f, 0f, 0f);

		ChangeState(State.Menu);
	}

	private void Start()
	{
	}
		
	/// <summary>
	/// 外部から、コールバック関数を指定して開く
	/// </summary>
	public void Open(System.Action<bool> onClose)
	{
		// Only stores the callback; the screen is already in the Menu state from Awake.
		m_OnClose = onClose;
	}

	public void Close(bool isSuccess = false)
	{
		if (m_OnClose != null)
			m_OnClose(isSuccess);
		// Cleared before Destroy because Unity defers destruction to the end of the frame, so a
		// second Close in the same frame must not call back again.
		m_OnClose = null;

		Destroy(gameObject);
	}

	private void ChangeState( State state )
	{
		m_PlaceMenu.SetActive( state == State.Menu );
		m_PlaceWcat.SetActive( state == State.Wcat );

		// Purchase type 1 uses the iOS Google panel and any other value the Android one. On the
		// Android branch every state change, even to Menu, queries the device accounts and resets
		// the selection. For example, accounts named "", "a" and "b" give items ["a","b"] and
		// value "a"; with no named accounts the value becomes "---".
		if (Native.GetPurchaseType() == 1)
        {
			m_PlaceGoogle_Android.SetActive(false);
			m_PlaceGoogle_iOS.SetActive(state == State.Google);
		}
		else
		{
			NetworkNative.GoogleAccountInfo info = NetworkNative.getGoogleAccounts();
			List<string> list = info.googleAccounts.Where(a => !string.IsNullOrEmpty(a.name)).Select(a => a.name).ToList();
			m_PopupListGoogle_AndroidEmail.items = list;
			m_PopupListGoogle_AndroidEmail.value = list.FirstOrDefault() ?? "---";

			m_PlaceGoogle_Android.SetActive(state == State.Google);
			m_PlaceGoogle_iOS.SetActive(false);
		}

		{
			// The reminder panel is hidden on every change and shown again only for Remind; its
			// back callback re-enters ChangeState(State.Menu).
			m_PlaceReminder.SetActive(false);

			if (state == State.Remind)
			{

				m_PlaceReminder.SetActive(state == State.Remind);
				UI_AccountReminder cont = m_PlaceReminder.GetComponent<UI_AccountReminder>();
				if (cont != null)
				{
					cont.Open(() =>
					{
						//バックボタンが押された
						ChangeState(State.Menu);
					});
				}
			}
		}

	}


	/// <summary>
	/// Login認証依頼
	/// </summary>
	/// <param name="sendParam"></param>
	private void RequestRegistAuthWcat(RegistAuthWcatSendParam sendParam)
	{
		// メール未入力
		if(string.IsNullOrEmpty(sendParam.email))
		{
			// Checks run in order: empty email, email containing a space character, then empty
			// password. The first failure shows a dialog and returns without sending anything.
			Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.OK, Singleton<MessageManager>.I.GetMessage(Message.Common_msg.ACCOUNT_LOGIN_FAIL_USERNAME));
			return;
		}
		// メールに空白が含まれている
        else if (sendParam.email.Contains(" "))
        {
            Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.OK, Singleton<MessageManager>.I.GetMessage(Message.Common_msg.REGISTER_ERR_MAIL_INVALID));
			return;
        }
		else if (string.IsNullOrEmpty(sendParam.password))
		{
			Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.OK, Singleton<MessageManager>.I.GetMessage(Message.Common_msg.ACCOUNT_LOGIN_FAIL_PASSWORD));
			return;
		}

		// Blocks input until a dialog callback lowers it; the retry path keeps it raised while the
		// same request is sent again.
		Singleton<UIManager>.I.CommonUI.FrontalCollider = true;

		Singleton<NetworkManager>.I.Request<RegistAuthWcatSendParam, RegistAuthWcatModel>
		(RegistAuthWcatModel.URL, sendParam, (ret) =>
			{
				switch (ret.Error)
				{
					// データ取得成功
					case App.Network.Error.CODE_000:
						{
							// Close(true) runs first, notifying the caller and scheduling
							// destruction. The rest of this callback still runs: it clears the
							// common save data, resets the last server id to -1 in both
							// PlayerPrefs and the global, resets the challenge caches and reloads
							// partition info.
							Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.OK, Singleton<MessageManager>.I.GetMessage(Message.Common_msg.ACCOUNT_LOGIN_SUCCESS), (sel) =>
							{
								Singleton<UIManager>.I.CommonUI.FrontalCollider = false;

								this.Close(true);

								//サーバー変更時のクリア処理
								Singleton<GlobalDataManager>.I.m_CommonSaveData.ClearCommonSaveData();

								PlayerPrefs.SetInt("last_server_id", -1);
								PlayerPrefs.Save();

								GAME_GLOBAL.I.lastServerid = -1;
								Challenge_List.cacheChallegeNum = "0";
								Challenge_List.cacheRanking = 0;
								Challenge_List.itemShowDeck = false;

								UI_ServerPartitionSelector.I.LoadPartitionsInfo(null);
							});
						}
						break;

					// 入力チェック
					case App.Network.Error.ERR_WCAT_ACCOUNT_NOT_INPUT_EMAIL:
					case App.Network.Error.ERR_WCAT_ACCOUNT_NOT_INPUT_PASSWORD:
					case App.Network.Error.ERR_WCAT_ACCOUNT_LOGIN_DIFFERENT_EMAIL_OR_PASSWORD:
						{
							// The server's validation errors show its message and leave the user
							// on the login panel to correct the input.
							Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.OK, ret.Error, (sel) =>
							{
								Singleton<UIManager>.I.CommonUI.FrontalCollider = false;
							});
						}
						break;
					// サーバーエラー
					default:
						// Yes resends the identical sendParam without checking it again; No lowers
						// the collider and leaves for the Fatal scene.
						Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.YesNo, ret.Error, (sel) =>
						{
							if (sel == Dialog.Result.Yes)
								RequestRegistAuthWcat(sendParam);
							else
							{
								Singleton<UIManager>.I.CommonUI.FrontalCollider = false;
								SceneManager.ChangeOutGame(OutGameManager.Scene.Fatal);
							}
						});
						break;
				}
			});
	}

	/// <summary>
	/// Login認証依頼（Google）
	/// </summary>
	/// <param name="sendParam"></param>
	private void RequestRegistAuthGoogle(RegistAuthGoolgeSendParam sendParam)
	{
		// "---" is the placeholder ChangeState puts in the Android popup when there are no named
		// accounts, so it is rejected like an empty account. There is no space check here.
		if (string.IsNullOrEmpty(sendParam.account) || sendParam.account == "---")
		{
			Singleton<UIManager>.I.CommonUI.OpenDialog( Dialog.Type.OK, Singleton<MessageManager>.I.GetMessage( Message.Common_msg.ACCOUNT_LOGIN_FAIL_USERNAME ) );
			return;
		}
		else if( string.IsNullOrEmpty( sendParam.password ) )
		{
			Singleton<UIManager>.I.CommonUI.OpenDialog( Dialog.Type.OK, Singleton<MessageManager>.I.GetMessage( Message.Common_msg.ACCOUNT_LOGIN_FAIL_PASSWORD ) );
			return;
		}

		Singleton<UIManager>.I.CommonUI.FrontalCollider = true;

		Singleton<NetworkManager>.I.Request<RegistAuthGoolgeSendParam, RegistAuthWcatModel>
		(RegistAuthGoolgeModel.URL, sendParam, (ret) =>
			{
				switch (ret.Error)
				{
					// パスワードチェック
					case App.Network.Error.ERR_REGISTER_GOOGLE_VALIDATION_FALSE:
						Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.OK, ret.Error, (sel) =>
						{
							Singleton<UIManager>.I.CommonUI.FrontalCollider = false;
						});
						break;

					case App.Network.Error.ERR_REGISTER_GOOGLE_STATUS_BANNED:
					case App.Network.Error.ERR_REGISTER_GOOGLE_INVALID_PASSWORD:
						{
							Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.OK, ret.Error, (sel) =>
							{
								Singleton<UIManager>.I.CommonUI.FrontalCollider = false;
							});
						}
						break;

					// 入力チェック
					case App.Network.Error.ERR_WCAT_ACCOUNT_NOT_INPUT_EMAIL:
					case App.Network.Error.ERR_WCAT_ACCOUNT_NOT_INPUT_PASSWORD:
					case App.Network.Error.ERR_WCAT_ACCOUNT_LOGIN_DIFFERENT_EMAIL_OR_PASSWORD:
						{
							Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.OK, ret.Error, (sel) =>
							{
								Singleton<UIManager>.I.CommonUI.FrontalCollider = false;
							});
						}
						break;

					// データ取得成功
					case App.Network.Error.CODE_000:
						{
							// Unlike the email login, success only closes with true and leaves the
							// save data and server id untouched.
							Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.OK, Singleton<MessageManager>.I.GetMessage(Message.Common_msg.ACCOUNT_LOGIN_SUCCESS), (sel) =>
							{
								Singleton<UIManager>.I.CommonUI.FrontalCollider = false;

								this.Close(true);
							});
						}
						break;

					default:
						// Same retry-or-fatal choice as the email login, resending the unchanged
						// parameters on Yes.
						Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.YesNo, ret.Error, (sel) =>
						{
							if (sel == Dialog.Result.Yes)
								RequestRegistAuthGoogle(sendParam);
							else
							{
								Singleton<UIManager>.I.CommonUI.FrontalCollider = false;
								SceneManager.ChangeOutGame(OutGameManager.Scene.Fatal);
							}
						});
						break;
				}
			});
	}

	private void SavePlayerCommonSave()
    {
    }

	private void OnButton(GameObject buttonObj)
	{
		// Dispatch is by GameObject name, so a renamed button silently falls into the default
		// case.
		switch (buttonObj.name)
		{
			case "Button Menu Back":
				{
					this.Close(false);
				}
				break;

			case "Button Menu Wcat":
				{
					// 専用機能アナウンス
					string strMeg = Singleton<MessageManager>.I.GetMessage(Message.Common_msg.HINT_ACCOUNT_LOGIN);
					// Only Yes on the hint dialog opens the email login panel; No leaves the menu
					// showing.
					Singleton<UIManager>.I.CommonUI.OpenDialog(
						Dialog.Type.YesNo,
						strMeg,
						Color.white,
						30,
						0,
						0,
						res =>
						{
							//Yesで次に進む
							if (res == Dialog.Result.Yes)
							{
								ChangeState(State.Wcat);
							}
						});
				}
				break;

			case "Button Menu Google":
				{
					ChangeState(State.Google);
				}
				break;

			case "Button Wcat Back":
				{
					ChangeState(State.Menu);
				}
				break;

			case "Button Menu Remind":
				{
					ChangeState(State.Remind);
				}
				break;

			case "Button Wcat OK":
				{
					RegistAuthWcatSendParam sendParam = new RegistAuthWcatSendParam();
					sendParam.email = m_InputWcatEmail.value;
					sendParam.password = m_InputWcatPassword.value;
					sendParam.uniqueId = NetworkNative.getUniqueDeviceId();

					RequestRegistAuthWcat(sendParam);
				}
				break;

			case "Button Google Android Back":
				{
					ChangeState(State.Menu);
				}
				break;

			case "Button Google Android OK":
				{
					RegistAuthGoolgeSendParam sendParam = new RegistAuthGoolgeSendParam();
					// Accounts are queried again and matched by name against the popup value, and
					// Find takes the first of any duplicate names. If nothing matches, as with
					// "---", both the name and the key are empty, and the request method rejects
					// them as a missing username.
					NetworkNative.GoogleAccount account = NetworkNative.getGoogleAccounts().googleAccounts.Find(i => i.name == m_PopupListGoogle_AndroidEmail.value);
					sendParam.account = account == null ? string.Empty : account.name;
					sendParam.accountKey = account == null ? string.Empty : account.key;

					sendParam.password = m_InputGoogle_AndroidPassword.value;
					sendParam.uniqueId = NetworkNative.getUniqueDeviceId();
					RequestRegistAuthGoogle(sendParam);
				}
				break;
			case "Button Google iOS Back":
				{
					ChangeState(State.Menu);
				}
				break;

			case "Button Google iOS OK":
				{
					RegistAuthGoolgeSendParam sendParam = new RegistAuthGoolgeSendParam();
					// The iOS path sends the typed text as the account and sets no account key.
					sendParam.account = m_InputGoogle_iOSEmail.value;
					sendParam.password = m_InputGoogle_iOSPassword.value;
					sendParam.uniqueId = NetworkNative.getUniqueDeviceId();
					RequestRegistAuthGoogle(sendParam);
				}
				break;

			default:
				break;
		}
	}
}
