/*
 * Panel for registering, entering or removing a parental password. Open shows the page for the
 * chosen mode, and OnButton builds a send parameter from that page's input and passes it to the
 * matching request method. Register and unregister call the server and close on success. Auth
 * closes at once with the typed password and makes no request. Close reports to m_OnClose once and
 * destroys the panel.
 */
using UnityEngine;
using System;

public class UI_ParentalLock : MonoBehaviour {


#region def.

	/// <summary>
	/// Selects which of the three pages Open shows.
	/// </summary>
	public enum Type {
		Register,
		Auth,
		Unregister
	}

#endregion
#region serialize fields.

	[SerializeField]
	private GameObject				m_PageRegister;
	[SerializeField]
	private GameObject				m_PageAuth;
	[SerializeField]
	private GameObject				m_PageUnregister;
	[SerializeField]
	private UIInput					m_InputPasswordRegister;
	[SerializeField]
	private UIInput					m_InputPasswordConfirmRegister;
	[SerializeField]
	private UIInput					m_InputPasswordAuth;
	[SerializeField]
	private UIInput					m_InputPasswordUnregister;

#endregion
#region public valiables.

	/// <summary>
	/// Receives the success flag and password; it is cleared after its first call.
	/// </summary>
	public Action<bool,string>			m_OnClose	= null;

#endregion
#region public functions.

	/// <summary>
	/// Each page is active only when type matches its value, so a valid type leaves exactly one
	/// visible.
	/// </summary>
	public void Open( Type type )
	{
		m_PageRegister.gameObject.SetActive( type == Type.Register );
		m_PageAuth.gameObject.SetActive( type == Type.Auth );
		m_PageUnregister.gameObject.SetActive( type == Type.Unregister );
	}

	public void Close( bool success, string password )
	{
		// Cleared after the call so one assignment is notified at most once.
		if ( m_OnClose != null )
		{
			m_OnClose( success, password );
			m_OnClose	= null;
		}

		Destroy( gameObject );
	}

#endregion
#region private functions.
	
	/// <summary>
	/// Sends the password and its confirmation; any comparison between them is not made here.
	/// </summary>
	private void RequestSetPassword( UserSetPasswordSendParam sendParam )
	{
		//--通信処理(success はサーバーのレスポンスの点検、fairureはパスワード変更に失敗した場合)
		Singleton<UIManager>.I.CommonUI.FrontalCollider = true;
		
		Singleton<NetworkManager>.I.Request<UserSetPasswordSendParam, UserSetPasswordModel> (
			UserSetPasswordModel.URL,
			sendParam,
			delegate(UserSetPasswordModel ret)
			{
				switch( ret.Error )
				{
					// On success the panel closes with the sent password only after the user
					// dismisses the dialog.
					case App.Network.Error.NONE:
						Singleton<UIManager>.I.CommonUI.FrontalCollider = false;
						Singleton<UIManager>.I.CommonUI.OpenDialog
						(
							Dialog.Type.OK,
							Singleton<MessageManager>.I.GetMessage( Message.Common_msg.FAMILY_SECURITY_SETTING_ON ),
							delegate( Dialog.Result c ) { Close( true, sendParam.password ); }
						);
						break;

					// Database errors show the error and leave the panel open for another attempt.
					case App.Network.Error.ERR_USER_SETPASSWORD_DB_ERROR:
					case App.Network.Error.ERR_USER_CHECKPASSWORD_DB_ERROR:
					case App.Network.Error.ERR_USER_RESETPARENTPASS_DB_ERROR:
						Singleton<UIManager>.I.CommonUI.FrontalCollider = false;
						Singleton<UIManager>.I.CommonUI.OpenDialog( Dialog.Type.OK, ret.Error );
						break;

					// Other errors: Yes resends the same parameters and anything else moves to the
					// fatal scene.
					default:
						Singleton<UIManager>.I.CommonUI.OpenDialog( Dialog.Type.YesNo, ret.Error, delegate( Dialog.Result sel ) {
							if (sel == Dialog.Result.Yes) {
								RequestSetPassword( sendParam );
							} else {
								SceneManager.ChangeOutGame (OutGameManager.Scene.Fatal);
							}
						});
						break;
				}
			}
		);
	}
	
	/// <summary>
	/// Makes no server call; the typed password is passed to m_OnClose as a success.
	/// </summary>
	private void RequestCheckPassword( UserCheckPasswordSendParam sendParam )
	{
		Close( true, sendParam.password );
	}

	/// <summary>
	/// Same result handling as RequestSetPassword, but with the security-off message on success.
	/// </summary>
	private void RequestResetParentPass( UserResetParentPassSendParam sendParam )
	{
		Singleton<NetworkManager>.I.Request<UserResetParentPassSendParam, UserResetParentPassModel> (
			UserResetParentPassModel.URL,
			sendParam,
			delegate(UserResetParentPassModel ret)
			{
				switch( ret.Error )
				{
					case App.Network.Error.NONE:
						Singleton<UIManager>.I.CommonUI.FrontalCollider = false;
						Singleton<UIManager>.I.CommonUI.OpenDialog
						(
							Dialog.Type.OK,
							Singleton<MessageManager>.I.GetMessage( Message.Common_msg.FAMILY_SECURITY_SETTING_OFF ),
							delegate( Dialog.Result c ) { Close( true, sendParam.password ); }
						);
						break;
				
					case App.Network.Error.ERR_USER_SETPASSWORD_DB_ERROR:
					case App.Network.Error.ERR_USER_CHECKPASSWORD_DB_ERROR:
					case App.Network.Error.ERR_USER_RESETPARENTPASS_DB_ERROR:
						Singleton<UIManager>.I.CommonUI.FrontalCollider = false;
						Singleton<UIManager>.I.CommonUI.OpenDialog( Dialog.Type.OK, ret.Error );
						break;
				
					default:
						Singleton<UIManager>.I.CommonUI.OpenDialog( Dialog.Type.YesNo, ret.Error, delegate( Dialog.Result sel ) {
							if( sel == Dialog.Result.Yes ){
								RequestResetParentPass( sendParam );
							}
							else{
								SceneManager.ChangeOutGame (OutGameManager.Scene.Fatal);
							}
						} );
						break;
				}
			}
		);
	}
	
#endregion
#region event functions.
	
	/// <summary>
	/// Names must match the button GameObjects exactly; "Button Back" closes with success false and
	/// an empty password.
	/// </summary>
	private void OnButton( GameObject buttonObj )
	{
		switch( buttonObj.name )
		{
			case "Button Back":
				Close( false, string.Empty );
				break;

			case "Button OK Register":
				{
					UserSetPasswordSendParam sendParam = new UserSetPasswordSendParam();
					sendParam.password			= m_InputPasswordRegister.value;
					sendParam.confirmPassword	= m_InputPasswordConfirmRegister.value;
					
					RequestSetPassword( sendParam );
				}
				break;
				
			case "Button OK Auth":
				{
					UserCheckPasswordSendParam sendParam = new UserCheckPasswordSendParam();
					sendParam.password			= m_InputPasswordAuth.value;
					
					RequestCheckPassword( sendParam );
				}
				break;

			case "Button OK Unregister":
				{
					UserResetParentPassSendParam sendParam = new UserResetParentPassSendParam ();
					sendParam.password			= m_InputPasswordUnregister.value;

					RequestResetParentPass( sendParam );
				}
				break;
		}
	}

#endregion
}
