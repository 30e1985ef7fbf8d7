/*
 * Drives an account login panel that shows a menu, a credential entry section or a reminder
 * section by toggling three child objects. Button clicks arrive in OnButton by object name.
 * Depending on the button, it changes the section, spawns a register prefab, opens a
 * recommendation child, or checks and sends the entered email and password. Open stores the close
 * callback. Close invokes that callback once, clears it and destroys the panel. A successful login
 * request closes the panel with success, then clears common save data and the stored server
 * choice.
 */
using UnityEngine;
using ResourceLoad;
using System;

public class UI_AccountLoginCN : FeatureBase
{
	/// <summary>
	/// Selects which section ChangeState shows; Remind also opens the reminder component, which
	/// returns the panel to Menu when it closes.
	/// </summary>
	public enum State
	{
		Menu,
		Wcat,
		Google,
		Remind,
	}

	public const string UI_PATH = "UI_AccountLoginCN";

	[SerializeField]
	private GameObject	m_PlaceMenu;
	[SerializeField]
	private GameObject	m_PlaceWcat;
	[SerializeField]
	private GameObject	m_PlaceReminder;

	[SerializeField]
	private UIInput m_InputWcatEmail;
	[SerializeField]
	private UIInput	m_InputWcatPassword;

	[SerializeField] UI_AdvancedRecommend	m_AdcancedRecommend;

	/// <summary>
	/// Set by Open and invoked by Close with whether login succeeded, then cleared.
	/// </summary>
	private Action<bool> m_OnClose;

	// Use this for initialization
	void Awake()
	{
		// Starting in Menu means only the menu section is visible before anything else runs.
		ChangeState( State.Menu );
	}

	void Start()
	{
	}

	public void Open( Action<bool> onClose )
	{
		m_OnClose = onClose;
	}

	public void Close( bool isSuccess=false )
	{
		if ( m_OnClose != null ) {
			m_OnClose.Invoke( isSuccess );
			// Destroy takes effect later, so clearing the callback keeps a second Close call
			// before then from invoking it again.
			m_OnClose = null;
		}
		Destroy( gameObject );
	}

	private void ChangeState( State state )
	{
		m_PlaceMenu.SetActive( state == State.Menu );
		m_PlaceWcat.SetActive( state == State.Wcat );
		// The reminder is hidden first and only re-shown for Remind, so switching to any other
		// state hides it.
		m_PlaceReminder.SetActive( false );

		if (state == State.Remind) {
			m_PlaceReminder.SetActive( state == State.Remind );
			UI_AccountReminder accountReminder = m_PlaceReminder.GetComponent<UI_AccountReminder>();
			if( accountReminder != null ) {
				// When the reminder closes, its callback brings the panel back to the Menu
				// section.
				accountReminder.Open( () => {
					ChangeState( State.Menu );
				} );
			}
		}

	}

	
	/// <summary>
	/// Checks run in order: empty email, an email containing a space, then empty password. The
	/// first failure shows an OK dialog and no request is sent. For example, email "a b" with an
	/// empty password reports only the invalid mail message.
	/// </summary>
	private void RequestRegistAuthWcat( RegistAuthWcatSendParam sendParam )
	{
		if ( string.IsNullOrEmpty( sendParam.email ) ) {
			Singleton<UIManager>.I.CommonUI.OpenDialog( Dialog.Type.OK, Singleton<MessageManager>.I.GetMessage( Message.Common_msg.ACCOUNT_LOGIN_FAIL_USERNAME ) );
			return;
		}
		
		if ( sendParam.email.Contains( " " ) ) {
			Singleton<UIManager>.I.CommonUI.OpenDialog( Dialog.Type.OK, Singleton<MessageManager>.I.GetMessage( Message.Common_msg.REGISTER_ERR_MAIL_INVALID ) );
			return;
		}
		
		if ( string.IsNullOrEmpty( sendParam.password ) ) {
			Singleton<UIManager>.I.CommonUI.OpenDialog( Dialog.Type.OK, Singleton<MessageManager>.I.GetMessage( Message.Common_msg.ACCOUNT_LOGIN_FAIL_PASSWORD ) );
			return;
		}
		
		
		// Stays on for the whole request; each reply path turns it off, except the retry path,
		// which sets it again for the repeated request.
		Singleton<UIManager>.I.CommonUI.FrontalCollider = true;
		Singleton<NetworkManager>.I.Request<RegistAuthWcatSendParam, RegistAuthWcatModel>( RegistAuthWcatModel.URL, sendParam, ( RegistAuthWcatModel ret ) => {
			var errCode = ret.Error;
			// The three credential errors have their own cases. Every other code, including
			// ERR_NONE, goes to default, where ERR_NONE means success and other codes offer a
			// retry.
			switch( errCode ) {
			default:
				if ( errCode == App.Network.Error.ERR_NONE ) {
					Singleton<UIManager>.I.CommonUI.OpenDialog( Dialog.Type.OK, Singleton<MessageManager>.I.GetMessage( Message.Common_msg.ACCOUNT_LOGIN_SUCCESS ),( Dialog.Result sel) => {
						Singleton<UIManager>.I.CommonUI.FrontalCollider = false;
						Close( true );
						// Close(true) runs the onClose callback before the save data and server
						// choice below are reset.
						Singleton<GlobalDataManager>.I.m_CommonSaveData.ClearCommonSaveData();

						
						//Login条件変更対応S：お気に入りサーバを戻す
						PlayerPrefs.SetInt("last_server_id", -1);
						PlayerPrefs.Save();
						// The in-memory value matches the -1 just saved to PlayerPrefs, so both
						// hold no chosen server.
						GAME_GLOBAL.I.lastServerid = -1;

						Challenge_List.cacheChallegeNum = "0";
						//チャレンジ　タブ切り替え共通処理S
						Challenge_List.cacheRanking = 0;//各サーバ戻すときに、サーバでのランキングキャッシュも戻す。
						Challenge_List.itemShowDeck=false;
						//チャレンジ　タブ切り替え共通処理E
						UI_ServerPartitionSelector.I.LoadPartitionsInfo( null ); // サーバ情報をリセット
						//Login条件変更対応E
					}, false );
				} else {
					// Yes resends the same sendParam; No turns off the collider and moves to the
					// Fatal scene.
					Singleton<UIManager>.I.CommonUI.OpenDialog( Dialog.Type.YesNo, ret.Error,( Dialog.Result sel) => {
						if ( sel == Dialog.Result.Yes ) {
							RequestRegistAuthWcat( sendParam );
						} else {
							Singleton<UIManager>.I.CommonUI.FrontalCollider = false;
							SceneManager.ChangeOutGame( OutGameManager.Scene.Fatal );
						}
					} );
				}
				break;
			case App.Network.Error.ERR_WCAT_ACCOUNT_NOT_INPUT_EMAIL:
			case App.Network.Error.ERR_WCAT_ACCOUNT_NOT_INPUT_PASSWORD:
			case App.Network.Error.ERR_WCAT_ACCOUNT_LOGIN_DIFFERENT_EMAIL_OR_PASSWORD:
				Singleton<UIManager>.I.CommonUI.OpenDialog( Dialog.Type.OK, ret.Error, ( Dialog.Result sel) => {
					Singleton<UIManager>.I.CommonUI.FrontalCollider = false;
				} );
				break;
			}
		} );
	}

	/// <summary>
	/// Copies the player's current deck number into the common save data.
	/// </summary>
	private void SavePlayerCommonSave()
	{
		GlobalDataManager GDM = Singleton<GlobalDataManager>.I;
		
		GDM.m_CommonSaveData.deckNo = GDM.m_Player.status.deckNo;
	}

	/// <summary>
	/// Dispatch is by the clicked GameObject's name, so renaming a button in the scene changes
	/// which case runs.
	/// </summary>
	private void OnButton( GameObject buttonObj )
	{
		switch( buttonObj.name ) {
		case "Button Menu Close":
			m_AdcancedRecommend.gameObject.SetActive( true );
			m_AdcancedRecommend.Open(( bool force) => {
				m_AdcancedRecommend.gameObject.SetActive( false );
				// The panel closes only if the player is already advanced or the recommend child
				// reports force; otherwise it stays open.
				if ( Singleton<GlobalDataManager>.I.m_Player.info.IsAdvanced || force ) {
					Close( false );
				}
			});

		break;
		case "Button Menu Login":
			String message = Singleton<MessageManager>.I.GetMessage(Message.Common_msg.HINT_ACCOUNT_LOGIN);
			// A confirmation dialog comes first; only Yes moves to the credential entry section.
			Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.YesNo, message, Color.white, 30, 0, 0, (Dialog.Result res) =>{
				if (res == Dialog.Result.Yes){
					ChangeState(State.Wcat);
				}
			});
		break;
		case "Button Menu Register":
			// The register prefab is made a child of this panel. When it closes it is destroyed,
			// and this panel closes only if the player info now reports advanced.
			GameObject accountRegisterObj = Instantiate(Resources.Load("UI/Prefabs/UI_AccountRegister")) as GameObject;
			accountRegisterObj.transform.parent = this.transform;
			accountRegisterObj.transform.localScale = Vector3.one;
			accountRegisterObj.transform.position = Vector3.zero;
			UI_AccountRegister accountRegister = accountRegisterObj.GetComponent<UI_AccountRegister>();
			accountRegister.Open(() => {
				Destroy(accountRegisterObj);
				accountRegisterObj = null;
				if (Singleton<GlobalDataManager>.I.m_Player.info.IsAdvanced){
					this.Close(false);
				}
			});

		break;
		case "Button Wcat Back":
			ChangeState( State.Menu );
			break;
		case "Button Menu Remind":
			ChangeState (State.Remind);
			break;

		case "Button Wcat OK":
			RegistAuthWcatSendParam sendParam = new RegistAuthWcatSendParam();
			sendParam.email = m_InputWcatEmail.value;
			sendParam.password = m_InputWcatPassword.value;
			// The device id is sent with the typed values; RequestRegistAuthWcat checks them
			// before any request.
			sendParam.uniqueId = NetworkNative.getUniqueDeviceId();
			RequestRegistAuthWcat( sendParam );

			break;
		}
	}

	
}
