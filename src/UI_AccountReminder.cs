/*
 * Runs the account-takeover reminder form. Open fills the account-type and secret-question popups
 * with localized entries, resets the cached values and shows the panel. Pressing OK runs SendMail,
 * which checks the form fields in a fixed order. If all are filled, it builds a localized mail
 * body, opens the device mail app through a mailto URL and only then closes the panel. Close hides
 * the panel, runs the callback given to Open and empties both popup lists, so each Open must be
 * matched by a Close or the entries pile up on the next Open.
 */
using UnityEngine;
using System;

// =================================================
// UI_AccountReminder
// -------------------------------------------------
// アカウント引き継ぎ画面
//
// =================================================

//====================================================================================================
// UI_AccountReminder

public class UI_AccountReminder : MonoBehaviour
{
	/// <summary>
	/// SendMail copies the form values into these strings; Open resets all five to empty.
	/// </summary>
	string mMailAddress = string.Empty;
	string mNickName = string.Empty;
	string mTownRank = string.Empty;
	string mMailType = string.Empty;
	string mSecretAnswer = string.Empty;

	/// <summary>
	/// Open sets this and Close runs it. If Close is reached before any Open it stays null and
	/// nothing is called.
	/// </summary>
	private System.Action callbackComplete;

	//================================================================================
	// Inspecotr

	[SerializeField]
	private UIPopupList mPopupListAccountType;

	[SerializeField]
	private UIInput mInputMail;

	[SerializeField]
	private UIPopupList mPopupListSecretQuestion;

	[SerializeField]
	private UIInput mInputSecretAnswer;

	[SerializeField]
	private UIInput mInputCharacterName;

	[SerializeField]
	private UIInput mInputTownRank;

	//================================================================================
	// Method

	public void Open(System.Action onComplete)
	{
		mPopupListAccountType.items.Add(Singleton<MessageManager>.I.GetMessage(Message.Common_msg.ACCOUNT_REGISTER_SELECT_MAIL));

		mPopupListSecretQuestion.items.Add(Singleton<MessageManager>.I.GetMessage(Message.Common_msg.SECRET_Q_1));
		mPopupListSecretQuestion.items.Add(Singleton<MessageManager>.I.GetMessage(Message.Common_msg.SECRET_Q_2));
		mPopupListSecretQuestion.items.Add(Singleton<MessageManager>.I.GetMessage(Message.Common_msg.SECRET_Q_3));
		mPopupListSecretQuestion.items.Add(Singleton<MessageManager>.I.GetMessage(Message.Common_msg.SECRET_Q_4));
		mPopupListSecretQuestion.items.Add(Singleton<MessageManager>.I.GetMessage(Message.Common_msg.SECRET_Q_5));
		mPopupListSecretQuestion.items.Add(Singleton<MessageManager>.I.GetMessage(Message.Common_msg.SECRET_Q_6));
		mPopupListSecretQuestion.items.Add(Singleton<MessageManager>.I.GetMessage(Message.Common_msg.SECRET_Q_7));


		// 削除する
		mInputSecretAnswer.value = string.Empty;


		// Of the inputs, only the secret answer is cleared above; the mail, name and rank inputs
		// keep their earlier text while all five cached strings are reset here.
		mMailAddress = string.Empty;
		mNickName = string.Empty;
		mTownRank = string.Empty;
		mMailType = string.Empty;
		mSecretAnswer = string.Empty;

		callbackComplete = onComplete;

		// 画面設定
		this.gameObject.SetActive(true);
	}

	public void Close()
	{
		// 削除
		this.gameObject.SetActive(false);

		// The callback runs before the popup lists are cleared, so it can still read their items.
		if (callbackComplete != null)
		{
			callbackComplete();
		}

		// Popupリスト設定クリアー
		mPopupListAccountType.items.Clear();
		mPopupListSecretQuestion.items.Clear();
	}

	//================================================================================
	// Callback_call

	private void OnButton(GameObject buttonObj)
	{
		// Dispatches on the clicked GameObject's name, so these strings must match the button
		// objects exactly; any other name is ignored.
		switch (buttonObj.name)
		{
			case "Button Reminder Back":
				{
					Close();
				}
				break;

			case "Button Reminder OK":
				{
					// Close is passed as the completion action, so the form stays open whenever a
					// check in SendMail fails and returns early.
					SendMail(() =>
					{
						Close();
					}
					);
				}
				break;
		}
	}

	// エラーチェック メーラー送信

	public void SendMail(System.Action onComplete)
	{
		// Only the subject and body are URL-escaped; the localized address goes into the URL as it
		// is.
		string TO = Singleton<MessageManager>.I.GetMessage(Message.Common_msg.SYS_SUPPORT_LOGIN);
		string SUBJECT = MyEscapeURL(Singleton<MessageManager>.I.GetMessage(Message.Common_msg.ACCOUNT_REMINDER_MAIL_SUBJECT));

		// The user agent and app version are only used as the last two values of the mail body.
		string UserAgent = NetworkNative.getDefaultUserAgent();
		string VERSION = NetworkNative.getNativeVersionName();
		
		//  アカウント取得
		mMailType = mPopupListAccountType.value;
		// Checks run in this order and stop at the first empty field: account type, mail, secret
		// answer, character name, town rank. Each failure shows an OK dialog and returns without
		// calling onComplete.
		if (string.IsNullOrEmpty(mMailType))
		{
			// ポップアップ
			Singleton<UIManager>.I.CommonUI.OpenDialog(
				Dialog.Type.OK,
				Singleton<MessageManager>.I.GetMessage(Message.Common_msg.ACCOUNT_REMINDER_SELECTACCOUNT),
				null);

			return;
		}

		// メールアドレス取得
		mMailAddress = mInputMail.value;
		if (string.IsNullOrEmpty(mMailAddress))
		{
			// ポップアップ
			Singleton<UIManager>.I.CommonUI.OpenDialog(
				Dialog.Type.OK,
				Singleton<MessageManager>.I.GetMessage(Message.Common_msg.ACCOUNT_LOGIN_MAIL_INPUT),
				null);

			return;
		}

		// 回答取得
		mSecretAnswer = mInputSecretAnswer.value;
		if (string.IsNullOrEmpty(mSecretAnswer))
		{
			// ポップアップ
			Singleton<UIManager>.I.CommonUI.OpenDialog(
				Dialog.Type.OK,
				Singleton<MessageManager>.I.GetMessage(Message.Common_msg.ERR_WCAT_CHANGE_SECRET_QUESTION_NOT_INPUTED_SECRET_ANSWER),
				null);

			return;
		}

		// キャラクター名取得
		mNickName = mInputCharacterName.value;
		if (string.IsNullOrEmpty(mNickName))
		{
			// ポップアップ
			Singleton<UIManager>.I.CommonUI.OpenDialog(
				Dialog.Type.OK,
				Singleton<MessageManager>.I.GetMessage(Message.Common_msg.ACCOUNT_REMINDER_INPUTNAME),
				null);

			return;
		}

		// 詰所ランク取得
		mTownRank = mInputTownRank.value;
		if (string.IsNullOrEmpty(mTownRank))
		{
		    // ポップアップ
		    Singleton<UIManager>.I.CommonUI.OpenDialog(
			    Dialog.Type.OK,
			    Singleton<MessageManager>.I.GetMessage(Message.Common_msg.ACCOUNT_REMINDER_RANK),
			    null);

		    return;
		}

		// メール送信
		string BODY = string.Format(
			Singleton<MessageManager>.I.GetMessage(Message.Common_msg.ACCOUNT_REMINDER_MAIL_BODY),
			mNickName,
			mTownRank,
			mMailType,
			mMailAddress,
			mSecretAnswer,
			UserAgent,
			VERSION
			);

		// The body template above takes seven placeholders in this order: {0} name, {1} rank, {2}
		// account type, {3} mail, {4} secret answer, {5} user agent, {6} app version.
		string bodystr = MyEscapeURL(BODY);

		// Produces mailto:TO?subject=...&body=...; the subject and body must be escaped first or
		// characters such as & in them would split the query.
		string mailURL = "mailto:" + TO + "?subject=" + SUBJECT + "&body=" + bodystr;

		Native.OpenURL(mailURL);

		// Runs right after the URL is handed to the OS; nothing here waits for or confirms that a
		// mail was sent.
		onComplete();
	}

	private string MyEscapeURL(string url)
	{
		return WWW.EscapeURL(url).Replace("+", "%20");
	}
}
