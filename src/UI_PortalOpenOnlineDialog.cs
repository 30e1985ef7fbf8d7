/*
 * Dialog for choosing how to open a room slot: random, mutual-follow, or none when closed. Open
 * syncs the follow button and the toggle to the always-random config flag and stores the callback;
 * each choice goes through Close, which hides the dialog and passes the chosen type to the
 * callback. ToggleButton flips that flag in the config and re-syncs both controls without closing.
 */
using UnityEngine;
using System;
using ServerDataDefine;

public class UI_PortalOpenOnlineDialog : MonoBehaviour
{
	//エディタで設定する必要あり.
	[SerializeField]
	private UIButton randomOnlineMatchingButton;

	//エディタで設定する必要あり.
	[SerializeField]
	private UIButton mutualFollowMatchingButton;

	//エディタで設定する必要あり.
	[SerializeField]
	private UI_Toggle toggleAlwaysOnline;

	//閉じたときにどのボタンを押されたかを返す.
	private UI_PortalRoomMenu.OpenSlotType retType;
	private Action<UI_PortalRoomMenu.OpenSlotType> onCallback;

	/// <summary>
	/// ダイアログ開く
	/// </summary>
	public void Open(Action<UI_PortalRoomMenu.OpenSlotType> callback)
	{
		//相互フレンドの募集ボタン
		mutualFollowMatchingButton.collider.enabled 
			= mutualFollowMatchingButton.isEnabled
				= !GlobalDataManager.I.m_Config.isAlwaysRandomMatching;

		//常にオンライン募集のオンオフ
		toggleAlwaysOnline.SetValid(GlobalDataManager.I.m_Config.isAlwaysRandomMatching);

		onCallback = callback;

		this.gameObject.SetActive(true);
	}

	/// <summary>
	/// ダイアログを閉じる
	/// </summary>
	public void Close()
	{
		// When Close is called without a button press, the callback gets the type from the
		// previous choice, or the enum's default if none was made.
		this.gameObject.SetActive(false);

		if (onCallback != null)
		{
			onCallback(retType);
		}
	}
		
	private void OnButton(GameObject buttonObj)
	{
		// Buttons are told apart by GameObject name; any other name is ignored.
		switch (buttonObj.name)
		{
			case "RandomMatching":
			{
				retType=UI_PortalRoomMenu.OpenSlotType.RANDOM;
				Close();
				break;
			}
			case "FollowRandomMatching":
			{
				retType=UI_PortalRoomMenu.OpenSlotType.FOLLOW;
				Close();
				break;
			}
			case "CloseButton":
			{
				retType=UI_PortalRoomMenu.OpenSlotType.NONE;
				Close();
				break;
			}
			case "ToggleButton":
			{
				//フラグ更新
				GlobalDataManager.I.m_Config.isAlwaysRandomMatching = !GlobalDataManager.I.m_Config.isAlwaysRandomMatching;

				//相互フレンドの募集ボタン
				mutualFollowMatchingButton.collider.enabled 
					= mutualFollowMatchingButton.isEnabled
						= !GlobalDataManager.I.m_Config.isAlwaysRandomMatching;

				//常にオンライン募集のオンオフ
				toggleAlwaysOnline.SetValid(GlobalDataManager.I.m_Config.isAlwaysRandomMatching);
				break;
			}
		}
	}

}
