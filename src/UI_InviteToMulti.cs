/*
 * Presents a co-op recruitment window. Open reads the current room's lobby data from CoopManager,
 * lays out the LINE, Twitter and URL-copy buttons, fits the background to the notice text and then
 * shows the menu. LINE and Twitter posts share one tap gate, CoopManager.IsEnableButtonTap, which
 * a post clears and Close sets again, so further SNS taps are ignored until the window closes.
 * Every share sends the lobby message formatted with the invite link. Close hands control back
 * through the callback given to Open.
 */
using System;
using UnityEngine;

/// <summary>
/// 募集してマルチプレイクラス
/// </summary>
public class UI_InviteToMulti : UIController {

	[SerializeField] private GameObject m_MenuBase;		//!< メニュー追加先
	[SerializeField] private UISprite m_BgSprite;		//!< 背景
	[SerializeField] private UILabel m_DetailLabel;		//!< 詳細
	
	[SerializeField] private UIButton m_lineButton;			//!< ラインボタン
	[SerializeField] private UIButton m_twitterButton;		//!< ツイートボタン
	[SerializeField] private UIButton m_urlCopyButton;		//!< URLコピーボタン

	/// <summary>
	/// Set by each Open and invoked on each Close when not null.
	/// </summary>
	System.Action m_OnClose	= null;			//!< ウインドウを閉じたときのコールバック

	SNS.SNSPostClipboard m_SnsClip = new SNS.SNSPostClipboard();
	SNS.SNSPostLine m_SnsLine = new SNS.SNSPostLine();
	SNS.SNSPostTwitter m_SnsTwitter = new SNS.SNSPostTwitter();
	
	string		m_linkUrl;			//!< コピー＆SNS送信で使われるリンクURL
	string		m_detailInfo;		//!< 詳細表示文字列（説明で使われる文字列）
	string		m_snsMessage;		//!< SNSで表示する文字列
	bool		m_isValidTwitterButton;	//!< Twitterボタンの表示可能
	
	void Awake()
	{
	}
	
	// @ 外部からの呼び出し
	//-------------------------
	// 開く
	public void Open( System.Action onClose )
	{	
		m_OnClose = onClose;
		
		// The menu stays hidden while labels, button layout and background size change, and is
		// shown again only at the end of Open.
		m_MenuBase.SetActive( false );
		
		m_linkUrl		= Singleton<CoopManager>.I.RoomInfo.userLobby.inviteLink;
		// Lobby strings mark line breaks with <BR>, which are turned into newlines before they
		// reach labels or posts.
		m_detailInfo	= Singleton<CoopManager>.I.RoomInfo.userLobby.notice.Replace("<BR>", "\n");
		m_snsMessage	= Singleton<CoopManager>.I.RoomInfo.userLobby.message.Replace("<BR>", "\n");
		
		// Twitter is offered only when openTwitter is exactly 1; any other value gives the
		// two-button layout.
		m_isValidTwitterButton = ( 1 == Singleton<CoopManager>.I.RoomInfo.userLobby.openTwitter );
		SetupSnsButton();
		
		m_DetailLabel.text	= m_detailInfo;
		
		int backGroundHeight = m_BgSprite.height;
		// The background grows by the offset the label reports for the notice text, so a longer
		// notice makes a taller window.
		backGroundHeight += m_DetailLabel.CalculateOffsetToFit( m_detailInfo );
		m_BgSprite.height = backGroundHeight;
		
		m_MenuBase.SetActive( true );
	}
	
	//閉じる
	public void Close()
	{	
		m_MenuBase.SetActive( false );
		
		Singleton<CoopManager>.I.IsEnableButtonTap = true;
		
		if( null != m_OnClose )
		{
			m_OnClose();
		}
	}
	
	// SNSボタンの位置や表示を決める
	void SetupSnsButton()
	{
		// Buttons are spaced evenly around x = 0: three at -190, 0 and 190, or two at -128 and 128
		// with Twitter hidden. Only x changes; y and z keep their scene values.
		if( m_isValidTwitterButton )
		{
			//Twitterも使用する
			m_twitterButton.gameObject.SetActive( true );
			m_lineButton.gameObject.SetActive( true );
			m_urlCopyButton.gameObject.SetActive( true );
			
			{
				Vector3 p = m_twitterButton.transform.localPosition;
				p.x = 0;
				m_twitterButton.transform.localPosition = p;
			}
			{
				Vector3 p = m_lineButton.transform.localPosition;
				p.x = -190;
				m_lineButton.transform.localPosition = p;
			}
			{
				Vector3 p = m_urlCopyButton.transform.localPosition;
				p.x = 190;
				m_urlCopyButton.transform.localPosition = p;
			}
		}
		else
		{
			//Twitterを使用しない
			m_twitterButton.gameObject.SetActive( false );
			m_lineButton.gameObject.SetActive( true );
			m_urlCopyButton.gameObject.SetActive( true );
			
			{
				Vector3 p = m_lineButton.transform.localPosition;
				p.x = -128;
				m_lineButton.transform.localPosition = p;
			}
			{
				Vector3 p = m_urlCopyButton.transform.localPosition;
				p.x = 128;
				m_urlCopyButton.transform.localPosition = p;
			}
		}
	}
	
	// SNSで送るメッセージの取得
	string GetMessage()
	{
		// The lobby message is a format string whose {0} takes the link URL.
		return string.Format( m_snsMessage, m_linkUrl );
	}
	
	//ボタン関連
	/// <summary>
	/// LINEボタンの処理
	/// </summary>
	/// <param name="buttonObj">押されたボタンオブジェクト</param>
	private void OnButtonLine( GameObject buttonObj )
	{
		//ボタンオブジェクトは使わない

		if( CheckSNSButtonEnable() == false ) return ;


		if ( m_SnsLine.IsEnabled() )
		{
			// Clearing the tap flag before posting blocks repeat LINE or Twitter taps; in this
			// class only Close sets it back.
			Singleton<CoopManager>.I.IsEnableButtonTap = false;
			
			m_SnsLine.Post( 
				GetMessage(),
				null,
				delegate( string retMsg)
				{
					// Runs when the post fails and shows the same dialog as an unavailable app.
					Singleton<UIManager>.I.CommonUI.OpenDialog( Dialog.Type.OK, Singleton<MessageManager>.I.GetMessage(Message.Common_msg.SYS_NOT_OPEN_APP), null );
				} );
		}
		else
		{
			Singleton<UIManager>.I.CommonUI.OpenDialog( Dialog.Type.OK, Singleton<MessageManager>.I.GetMessage(Message.Common_msg.SYS_NOT_OPEN_APP), null );
		}
	}
	
	/// <summary>
	/// Twitterボタンの処理
	/// </summary>
	/// <param name="buttonObj">押されたボタンオブジェクト</param>
	private void OnButtonTwitter( GameObject buttonObj )
	{
		//ボタンオブジェクトは使わない

		if( CheckSNSButtonEnable() == false ) return ;
		
		if ( m_SnsTwitter.IsEnabled() )
		{
			Singleton<CoopManager>.I.IsEnableButtonTap = false;
			
			m_SnsTwitter.Post(
				GetMessage(),
				null,
				delegate( string retMsg)
				{
					Singleton<UIManager>.I.CommonUI.OpenDialog( Dialog.Type.OK, Singleton<MessageManager>.I.GetMessage(Message.Common_msg.SYS_NOT_OPEN_APP), null );
				} );
		}
		else
		{
			Singleton<UIManager>.I.CommonUI.OpenDialog( Dialog.Type.OK, Singleton<MessageManager>.I.GetMessage(Message.Common_msg.SYS_NOT_OPEN_APP), null );
		}
	}
	
	/// <summary>
	/// コピーボタンの処理
	/// </summary>
	/// <param name="buttonObj">押されたボタンオブジェクト</param>
	private void OnButtonCopy( GameObject buttonObj )
	{
		//ボタンオブジェクトは使わない

		//コピー可能であるかの判別
		if ( m_SnsClip.IsEnabled() )
		{
			//コピーを行う
			m_SnsClip.Post(
				GetMessage(),
				delegate{
					//成功時の処理
					Singleton<UIManager>.I.CommonUI.OpenDialog( Dialog.Type.OK, Singleton<MessageManager>.I.GetMessage(Message.Common_msg.SYS_COMPLETE_COPY), null );
				},
				delegate( string retMsg){
					//失敗時の処理
					Singleton<UIManager>.I.CommonUI.OpenDialog( Dialog.Type.OK, Singleton<MessageManager>.I.GetMessage(Message.Common_msg.SYS_NOT_COPY), null );
				} );
		}
		else
		{
			//コピー不可能であるなら、失敗したモーダル出す
			Singleton<UIManager>.I.CommonUI.OpenDialog( Dialog.Type.OK, Singleton<MessageManager>.I.GetMessage(Message.Common_msg.SYS_NOT_COPY), null );
		}
	}

	/// <summary>
	/// 戻る
	/// </summary>
	/// <param name="buttonObj">押されたボタンオブジェクト</param>
	private void OnButtonBack( GameObject buttonObj )
	{
		// Back goes through Close, so it also re-enables SNS taps and runs the close callback.
		this.Close();
	}
	
	/// <summary>
	/// SNSボタンが反応できるかのチェック
	/// </summary>
	private bool CheckSNSButtonEnable()
	{
		// Without a live CoopManager the SNS buttons are treated as disabled.
		if( Singleton<CoopManager>.IsValid() == false ) return false;
		
		return Singleton<CoopManager>.I.IsEnableButtonTap;
	}
	
}
