using System;
using UnityEngine;

/// <summary>
/// 仮アカウント本登録: the account register screen that the login menu opens. The e-mail, the
/// password with its confirmation and the secret question go to the server, which checks them;
/// on success the user info it answers (now an advanced account) replaces the player's.
/// </summary>
public class UI_AccountRegister : MonoBehaviour
{
	[SerializeField]
	private UIInput		m_InputEmail;
	[SerializeField]
	private UIInput		m_InputPassword;
	[SerializeField]
	private UIInput		m_InputPasswordConfirm;
	[SerializeField]
	private UIPopupList	m_PopupSecretQuestion;
	[SerializeField]
	private UIInput		m_InputSecretAnswer;

	private Action m_OnClose;

	/// <summary>
	/// 外部から、コールバック関数を指定して開く
	/// </summary>
	public void Open(Action onClose)
	{
		m_OnClose = onClose;

		// SECRET_Q_1 to SECRET_Q_7: question type k is the k-th item.
		m_PopupSecretQuestion.items.Clear();
		for (int i = 0; i < 7; i++)
		{
			m_PopupSecretQuestion.items.Add(Singleton<MessageManager>.I.GetMessage(Message.Common_msg.SECRET_Q_1 + i));
		}
	}

	public void Close()
	{
		if (m_OnClose != null)
		{
			m_OnClose();
		}
		m_OnClose = null;
	}

	/// <summary>
	/// 本登録依頼
	/// </summary>
	private void RequestCreateWcatAccount(RegistCreateWcatAccountSendParam sendParam)
	{
		Singleton<UIManager>.I.CommonUI.FrontalCollider = true;

		Singleton<NetworkManager>.I.Request<RegistCreateWcatAccountSendParam, RegistCreateWcatAccountModel>
		(RegistCreateWcatAccountModel.URL, sendParam, (ret) =>
			{
				switch (ret.Error)
				{
					case App.Network.Error.None:
						Singleton<GlobalDataManager>.I.m_Player.info = ret.result;
						Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.OK, Singleton<MessageManager>.I.GetMessage(Message.Common_msg.REGISTER_COMPLETE), (sel) =>
						{
							Singleton<UIManager>.I.CommonUI.FrontalCollider = false;
							this.Close();
						});
						break;

					// 入力チェック: the screen stays open for the player to mend the input
					default:
						Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.OK, ret.Error, (sel) =>
						{
							Singleton<UIManager>.I.CommonUI.FrontalCollider = false;
						});
						break;
				}
			});
	}

	private void OnButton(GameObject buttonObj)
	{
		switch (buttonObj.name)
		{
			case "Button Back":
				this.Close();
				break;

			case "Button OK":
				RegistCreateWcatAccountSendParam sendParam = new RegistCreateWcatAccountSendParam();
				sendParam.d = NetworkNative.getUniqueDeviceId() ?? string.Empty;
				sendParam.email = m_InputEmail.value;
				sendParam.password = m_InputPassword.value;
				sendParam.confirmPassword = m_InputPasswordConfirm.value;
				// 0: no question chosen (the server answers ERR_REGISTER_NOT_SELECTED_SECRET_QUESTION_TYPE).
				sendParam.secretQuestionType = m_PopupSecretQuestion.items.IndexOf(m_PopupSecretQuestion.value) + 1;
				sendParam.secretQuestionAnswer = m_InputSecretAnswer.value;
				RequestCreateWcatAccount(sendParam);
				break;
		}
	}
}
