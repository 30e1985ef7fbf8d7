/*
 * Handles taps on the banned-account screen. Tapping the account label opens the device mail app
 * with a prefilled mail to a localized address, containing player details, the current time and
 * device info.
 */
using UnityEngine;
using System;

//====================================================================================================
// UI_BAN.cs
// BANされました表示

public class UI_BAN : MonoBehaviour
{
	public int m_UserId;

	// 押される度に登録
	public void OnButton(GameObject buttonObj)
	{
		switch (buttonObj.name)
		{
			case "Button Back":
				break;

			case "Label Account":
				// Falls back to m_UserId when the player's id is zero or negative, and uses an
				// empty level string when the level is zero or negative.
				int id = Singleton<GlobalDataManager>.I.m_Player.info.id <= 0 ? m_UserId : Singleton<GlobalDataManager>.I.m_Player.info.id;
				string level = Singleton<GlobalDataManager>.I.m_Player.status.level <= 0 ? string.Empty : Singleton<GlobalDataManager>.I.m_Player.status.level.ToString();
				string name = Singleton<GlobalDataManager>.I.m_Player.info.name;
				// Uses local device time in a fixed 24-hour format.
				string nowDate = DateTime.Now.ToString("yyyy/MM/dd HH:mm:ss");
				string mail = Singleton<GlobalDataManager>.I.m_Player.info.advancedUserMail;
				string UserAgent = NetworkNative.getDefaultUserAgent();
				string VERSION = NetworkNative.getNativeVersionName();

				string TO = Singleton<MessageManager>.I.GetMessage(Message.Common_msg.SYS_BAN_MAIL_ADDRESS);
				// The subject template takes the id as {0}; the body template takes name, level,
				// time, mail, user agent and version as {0} to {5}.
				string SUBJECT = MyEscapeURL(string.Format(Singleton<MessageManager>.I.GetMessage(Message.Common_msg.SYS_BAN_MAIL_SUBJECT), id));
				string BODY = MyEscapeURL(
					string.Format(Singleton<MessageManager>.I.GetMessage(Message.Common_msg.SYS_BAN_MAIL_BODY),
						name, level, nowDate, mail, UserAgent, VERSION));

				string mailURL = "mailto:" + TO + "?subject=" + SUBJECT + "&body=" + BODY;

				Native.OpenURL(mailURL);

				break;
		}
	}

	private string MyEscapeURL(string url)
	{
		return WWW.EscapeURL(url).Replace("+", "%20");
	}
}
