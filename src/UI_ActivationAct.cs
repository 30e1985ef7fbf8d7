/*
 * Manages an activation-code panel tied to a server selector and two buttons, which are passed in
 * through AppendFeature's hashtable. A static instance set in Awake lets CheckActivationState ask
 * the server whether the user must activate. If so, the panel slides in and the start button is
 * swapped for the activate button. ActivateDevice sends the typed code and maps each result code
 * to a dialog, which either restores the start button and closes or clears the input for another
 * try. AppendFeature must run before Open, Close or a state check, since these use the objects it
 * stores.
 */
using UnityEngine;
using System.Collections;
using App.Msg;
using App.Network;

public class UI_ActivationAct : FeatureBase
{
	public const string UI_PATH = "UI_ActivationAct";
	[SerializeField] GameObject m_Root;
	[SerializeField] UILabel m_EnterCodeHintLabel;
	[SerializeField] UIInput m_Input;
	GameObject m_ServerSelectorUI;
	UITexture m_StartGameBtn;
	UITexture m_ActivateGameBtn;

	/// <summary>
	/// Holds the last panel to run Awake and is cleared on destroy, so CheckActivationState does
	/// nothing while no panel exists.
	/// </summary>
	static UI_ActivationAct sInstance;
	void Awake()
	{
		sInstance = this;
	}
	void OnDestroy()
	{
		sInstance = null;
	}
	
	/// <summary>
	/// Each missing key leaves its field null, and an "as" cast of the wrong type also yields null.
	/// The panel stays hidden until Open.
	/// </summary>
	public override void AppendFeature( Transform parent, System.Collections.Hashtable ht )
	{
		this.transform.localPosition = new Vector3( 0,-300,0 );
		if ( ht != null ) { 
			if ( ht.ContainsKey("Server Selector UI") ) {
				m_ServerSelectorUI = ht["Server Selector UI"] as GameObject;
			}
			if ( ht.ContainsKey("Start Game Button" ) ) {
				m_StartGameBtn = ht["Start Game Button"] as UITexture;
			}
			if ( ht.ContainsKey("Activate Game Button" ) ) {
				m_ActivateGameBtn = ht["Activate Game Button"] as UITexture;
			}
		}
		gameObject.SetActive(false);
	}
	
	public void OnInputChange()
	{
		// A null or empty input shows the hint label with the input-hint message, acting as
		// placeholder text.
		if (m_Input.value == null || m_Input.value == string.Empty)
		{
			m_EnterCodeHintLabel.text = Singleton<MessageManager>.I.GetMessage( Message.Common_msg.ACT_ACTIVATE_CODE_INPUT_HINT );
			m_EnterCodeHintLabel.gameObject.SetActive(true);
		}else{
			m_EnterCodeHintLabel.gameObject.SetActive(false);
		}
	}
	
	public void OnClickOutSide( GameObject buttonObj )
	{
		// While the hint is hidden, a click outside wipes the typed value.
		if( ! m_EnterCodeHintLabel.gameObject.active )
		{
			m_Input.value = string.Empty;
		}
	}
	
	public void OnInput( GameObject buttonObj )
	{
		m_EnterCodeHintLabel.gameObject.SetActive(false);
	}
	
	public void Open()
	{
		gameObject.SetActive(true);
		m_Root.transform.localPosition = Vector3.zero;

		// MoveFrom places the root at local x 960 and animates it back to zero over one second,
		// while the selector moves to local y 5.
		iTween.MoveFrom(m_Root, iTween.Hash("x", 960, "islocal", true, "time", 1.0f));
				
		Vector3 pos = m_ServerSelectorUI.transform.localPosition;
		pos.y = -60;
		iTween.MoveTo(m_ServerSelectorUI, iTween.Hash("y",5, "islocal", true, "time", 1.0f));
	}
	
	public void Close()
	{
		gameObject.SetActive(false);
		
		// Reverses Open: the root moves toward x -960 and the selector back to y -60, each over
		// one second.
		iTween.MoveTo(m_Root, iTween.Hash("x", -960, "islocal", true, "time", 1.0f));
		
		Vector3 pos = m_ServerSelectorUI.transform.localPosition;
		pos.y = 5;
		iTween.MoveTo(m_ServerSelectorUI, iTween.Hash("y",-60, "islocal", true, "time", 1.0f));
	}

	public static void CheckActivationState()
	{
		if (sInstance != null){
			sInstance.QueryActivationState();
		}
	}
	
	void QueryActivationState()
	{
		// Both colliders stay off until the reply arrives, so neither button can be pressed while
		// the state is unknown.
		m_StartGameBtn.collider.enabled = false;
		m_ActivateGameBtn.collider.enabled = false;
		
		System.Action<ActivationCheckModel> cb = ( ActivationCheckModel ret ) => {
			GAME_GLOBAL.I.m_UserNeedActive = ret.result.NeedActivate;
			
			m_StartGameBtn.collider.enabled = true;
			m_ActivateGameBtn.collider.enabled = true;
			
			// Only a needed activation changes the buttons; otherwise their visibility is left as
			// it was.
			if ( GAME_GLOBAL.I.m_UserNeedActive ) {
				Open();
				
				m_StartGameBtn.gameObject.SetActive( false );
				m_ActivateGameBtn.gameObject.SetActive( true );
			}
		};
		
		ActivationCheckModel.SenderParam param = new ActivationCheckModel.SenderParam();
		var deviceId = NetworkNative.getUniqueDeviceId();
		// Without an SDK login, TMP_DEVICE is sent as the user id; otherwise the login's mtUserID
		// is used.
		param.platformUserId = !Singleton<WcatSdkObject>.I.IsLogin() ? GAME_DEFINE.TMP_DEVICE : Singleton<WcatSdkObject>.I.loginParam.mtUserID;
		param.platformId = GAME_DEFINE.PLATFORM_ID;
		
		Singleton<NetworkManager>.I.Request( "ajax/activation/check",param, cb);
	}
	
	public void ActivateDevice()
	{
		// An empty code shows the hint text in a dialog and sends nothing.
		if (m_Input.value == string.Empty)
		{
			Singleton<UIManager>.I.CommonUI.OpenDialog( Dialog.Type.OK, Singleton<MessageManager>.I.GetMessage( Message.Common_msg.ACT_ACTIVATE_CODE_INPUT_HINT ) );
			return;
		}
		
		ActivateMode.SenderParam param = new ActivateMode.SenderParam();
		var deviceId = NetworkNative.getUniqueDeviceId();
		param.platformUserId = !Singleton<WcatSdkObject>.I.IsLogin() ? GAME_DEFINE.TMP_DEVICE : Singleton<WcatSdkObject>.I.loginParam.mtUserID;
		param.platformId = GAME_DEFINE.PLATFORM_ID;
		param.code = m_Input.value;
		
		System.Action<ActivateMode> cb = ( ActivateMode ret ) => {
			// Listed activation errors have their own cases. ERR_NONE and any other code go to
			// default, where only ERR_NONE with result.Success counts as activated, and a non-zero
			// code there shows no dialog.
			switch( (Error)ret.error)
			{
			default:
				if( (Error)ret.error == Error.ERR_NONE ){
					if( ret.result.Success )
					{
						// Clearing the shared flag records that this user no longer needs
						// activation.
						GAME_GLOBAL.I.m_UserNeedActive = false;
						m_StartGameBtn.gameObject.SetActive( true );
						m_ActivateGameBtn.gameObject.SetActive( false );
						Singleton<UIManager>.I.CommonUI.OpenDialog( Dialog.Type.OK, Singleton<MessageManager>.I.GetMessage( Message.Common_msg.ACT_ACTIVATE_SUCCESSFULLY ),( Dialog.Result obj ) => {
							Close();
						}, false );
						
					}else{
						Singleton<UIManager>.I.CommonUI.OpenDialog( Dialog.Type.OK, Singleton<MessageManager>.I.GetMessage( Message.Common_msg.ACT_ACTIVATE_FAILED ),( Dialog.Result obj ) => {
							m_Input.value = string.Empty;
						}, false  );
					}
				}
				break;
			// Restores the start button and closes, but unlike ERR_ACTIVATION_NOT_NEED_ACTIVATION
			// it leaves m_UserNeedActive unchanged.
			case Error.ERR_ACTIVATION_ALREADY_ACTIVATED:
				m_StartGameBtn.gameObject.SetActive( true );
				m_ActivateGameBtn.gameObject.SetActive( false );
				Singleton<UIManager>.I.CommonUI.OpenDialog( Dialog.Type.OK, Singleton<MessageManager>.I.GetMessage( Message.Common_msg.ACT_ACTIVATE_ALREADY_ACTIVATED ),( Dialog.Result obj ) => {
					Close();
				}, false  );
				break;
			case Error.ERR_ACTIVATION_CODE_NOT_EXIST:
				// Code problems clear the input and switch the hint text to the re-enter message.
				Singleton<UIManager>.I.CommonUI.OpenDialog( Dialog.Type.OK, Singleton<MessageManager>.I.GetMessage( Message.Common_msg.ACT_ACTIVATE_CODE_ERROR ),( Dialog.Result obj ) => {
					m_Input.value = string.Empty;
					m_EnterCodeHintLabel.text = Singleton<MessageManager>.I.GetMessage( Message.Common_msg.ACT_ACTIVATE_CODE_REENTER );
				}, false  );
				break;
			case Error.ERR_ACTIVATION_CODE_USED:
				Singleton<UIManager>.I.CommonUI.OpenDialog( Dialog.Type.OK, Singleton<MessageManager>.I.GetMessage( Message.Common_msg.ACT_ACTIVATE_CODE_USED ),( Dialog.Result obj ) => {
					m_Input.value = string.Empty;
					m_EnterCodeHintLabel.text = Singleton<MessageManager>.I.GetMessage( Message.Common_msg.ACT_ACTIVATE_CODE_REENTER );
				}, false  );
				break;
			case Error.ERR_ACTIVATION_NOT_NEED_ACTIVATION:
				GAME_GLOBAL.I.m_UserNeedActive = false;
				m_StartGameBtn.gameObject.SetActive( true );
				m_ActivateGameBtn.gameObject.SetActive( false );
				Singleton<UIManager>.I.CommonUI.OpenDialog( Dialog.Type.OK, Singleton<MessageManager>.I.GetMessage( Message.Common_msg.ACT_ACTIVATE_NO_NEED ),( Dialog.Result obj ) => {
					Close();
				}, false  );
				break;
			case Error.ERR_ACTIVATION_PLATFORMID_ERROR:
				Singleton<UIManager>.I.CommonUI.OpenDialog( Dialog.Type.OK, Singleton<MessageManager>.I.GetMessage( Message.Common_msg.ACT_ACTIVATE_PLATFORM_ERROR ),( Dialog.Result obj ) => {
					m_Input.value = string.Empty;
					m_EnterCodeHintLabel.text = Singleton<MessageManager>.I.GetMessage( Message.Common_msg.ACT_ACTIVATE_CODE_REENTER );
				}, false  );
				break;
			case Error.ERR_ACTIVATION_ACTIVATION_FAILED:{
					Singleton<UIManager>.I.CommonUI.OpenDialog( Dialog.Type.OK, Singleton<MessageManager>.I.GetMessage( Message.Common_msg.ACT_ACTIVATE_FAILED ),( Dialog.Result obj ) => {
						m_Input.value = string.Empty;
						m_EnterCodeHintLabel.text = Singleton<MessageManager>.I.GetMessage( Message.Common_msg.ACT_ACTIVATE_CODE_REENTER );
					}, false  );
				}break;
			}
		};
		
		// cb handles the reply to this request using the code captured in param.
		Singleton<NetworkManager>.I.Request("ajax/activation/activate", param ,cb);
		}
	
}
