/*
 * Shows the player's invite code and remaining invite count in a window that animates open in
 * Start. It lets the player share the code by mail, LINE or Twitter, or copy it. It animates
 * closed before it is destroyed. Awake must run first, because Start and Close both use the open
 * and close tweens it picks out of the background sprite's tweeners.
 */
using System;
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// 招待コードを送るウインドウ
/// </summary>
public class UI_InvitationBox : MonoBehaviour {

	[SerializeField] private UISprite m_SpriteBG;				//!< 背景
	[SerializeField] private UILabel m_LabelRestNum;			//!< 残り招待数
	[SerializeField] private UILabel m_LabelInviteCode;			//!< 招待コード
	[SerializeField] private UIButton m_ButtonMail;				//!< メールボタン
	[SerializeField] private UIButton m_ButtonLine;				//!< ラインボタン
	[SerializeField] private UIButton m_ButtonTwitter;			//!< ツイートボタン
	[SerializeField] private UIButton m_ButtonCopyInviteCode;	//!< コピーボタン

	private UITweener m_TweenOpen;
	private UITweener m_TweenClose;

	void Awake()
	{
		// Tweeners on the background are told apart by tweenGroup: group 0 plays on open and group
		// 1 on close. Find returns null if a group is absent.
		List<UITweener> tweens = new List<UITweener>( m_SpriteBG.gameObject.GetComponents<UITweener>() );
		m_TweenOpen = tweens.Find( t => t.tweenGroup == 0 );
		m_TweenClose = tweens.Find( t => t.tweenGroup == 1 );
	}

	public void Start()
	{
		m_TweenOpen.enabled = true;
		m_TweenOpen.ResetToBeginning();
		m_TweenOpen.PlayForward();

		m_LabelRestNum.text = string.Format( Singleton<MessageManager>.I.GetMessage(Message.Common_msg.SYS_INVITE_REST_NUM), Singleton<GlobalDataManager>.I.m_Player.status.canInviteCount );
		m_LabelInviteCode.text = Singleton<GlobalDataManager>.I.m_Player.info.inviteCode;

		m_ButtonMail.gameObject.SetActive( new SNS.SNSPostMail().IsEnabled() );
		m_ButtonLine.gameObject.SetActive( new SNS.SNSPostLine().IsEnabled() );
		m_ButtonTwitter.gameObject.SetActive( new SNS.SNSPostTwitter().IsEnabled() );
		// The copy button appears only where the mail button is hidden, so the two never show
		// together.
		m_ButtonCopyInviteCode.gameObject.SetActive( !m_ButtonMail.gameObject.activeSelf );
	}

	// 閉じる
	public void Close()
	{
		m_TweenClose.enabled = true;
		m_TweenClose.ResetToBeginning();
		m_TweenClose.PlayForward();
	}

	// 閉じるアニメーション完了
	public void OnCloseComplete()
	{
		// Close only starts the close tween; this removes the whole window object.
		Destroy( gameObject );
	}

	/// <summary>
	/// Raises the button event.
	/// </summary>
	/// <param name="buttonObj">Button object.</param>
	private void OnButton( GameObject buttonObj ) {
		// Buttons are matched by GameObject name, so renaming one in the scene silently stops its
		// case from running.
		switch( buttonObj.name ) {

			case "Button Close":
				Close();
				break;

			case "Button Mail":
				{
					SNS.SNSPostMail snsMail = new SNS.SNSPostMail();
					snsMail.Post( Singleton<GlobalDataManager>.I.m_Player.info.inviteCode, null, null );
				}
				break;

			case "Button Line":
				{
					SNS.SNSPostLine snsLine = new SNS.SNSPostLine();
					snsLine.Post( Singleton<GlobalDataManager>.I.m_Player.info.inviteCode, null, null );
				}
				break;

			case "Button Twitter":
				{
					SNS.SNSPostTwitter snsTwitter = new SNS.SNSPostTwitter();
					snsTwitter.Post( Singleton<GlobalDataManager>.I.m_Player.info.inviteCode, null, null );
				}
				break;

			case "Button Copy":
				Clipboard.Set( m_LabelInviteCode.text );
				Singleton<UIManager>.I.CommonUI.OpenDialog( Dialog.Type.OK, Singleton<MessageManager>.I.GetMessage(Message.Common_msg.USER_CODE_COPY), delegate( Dialog.Result sel ) { }, false );
				break;
		}
	}
}
