/*
 * Opens the gacha agreement notices. The pressed object's name, Terms1, Terms2 or Terms3, picks
 * which GlobalDataManager notification URL NotificationManager opens, with temporary caching off.
 */
using UnityEngine;

/// <summary>
/// ガチャ内の同意文
/// </summary>
public class UI_GachaTermsLink : MonoBehaviour
{
	/// <summary>
	/// 初期化
	/// </summary>
	void Start()
	{
	
	}

	/// <summary>
	/// 更新
	/// </summary>
	void Update()
	{
	
	}

	/// <summary>
	/// 同意文ボタン押下
	/// </summary>
	private void OnButton( GameObject pressedObj)
	{
		// An object with any other name opens nothing.
		switch (pressedObj.gameObject.name) {
		case "Terms1":
			// 水晶文言
			Singleton<NotificationManager>.I.Open(
				GlobalDataManager.NotificationUrl_Agreement_Crystal
				, null
				, isTemporaryCache		: false
				);
			break;

		case "Terms2":
			// 触媒文言
			Singleton<NotificationManager>.I.Open(
				GlobalDataManager.NotificationUrl_Agreement_Syotori
				, null
				, isTemporaryCache		: false
				);
			break;

		case "Terms3":
			// 課金に関する情報
			Singleton<NotificationManager>.I.Open(
				GlobalDataManager.NotificationUrl_Agreement_Kessai
				, null
				, isTemporaryCache		: false
				);
			break;
		}
	}
}
