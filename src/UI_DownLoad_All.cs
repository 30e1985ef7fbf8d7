/*
 * Lets the player choose to download either the general resource pack or the voice pack, and runs
 * the download session through static helpers. Open records the pack list and, for each pack,
 * shows a downloaded or not-downloaded hint with its size. When the player confirms a button
 * press, the chosen pack's version, files and sizes are copied into GlobalDataManager and
 * RequestQuest starts the session. RequestQuest marks the session in PlayerPrefs and
 * GlobalDataManager, swaps the player's deck for a generated one and enters the game scene.
 * OverDownload clears those marks and restores the saved deck, and RequestFinish reports a status
 * together with the receipt that RequestQuest stored.
 */
using UnityEngine;
using System.Collections.Generic;


/// <summary>
/// 下载资源
/// </summary>
public class UI_DownLoad_All : MonoBehaviour 
{
	#region 声明
	[SerializeField] private GameObject m_cIsFirst = null;                      // 是否是一次下载一共
	[SerializeField] private GameObject m_cIsUpdate = null;                     // 是否是更新

	[SerializeField] private GameObject m_cNoDownload = null;					// 未下载提示
	[SerializeField] private GameObject m_cAlreadyDownload = null;				// 已下载提示
	[SerializeField] private UILabel m_cSize = null;							// 大小
	
	[SerializeField] private GameObject m_cVoiceNoDownload = null;				// 未下载提示
	[SerializeField] private GameObject m_cVoiceAlreadyDownload = null;			// 已下载提示
	[SerializeField] private UILabel m_cVoiceSize = null;						// 大小

	public static GameObject DownloadTip = null;                                // 下载退出提示

	private bool m_bIsAlreadyDownload = false;									// 是否下载过
	private bool m_bIsVoiceAlreadyDownload = false;								// 是否下载过
	 
    /// <summary>
    /// Holds both the general and the voice entries, and OnButton reads whichever one the pressed
    /// button selects, so Open must run before any button press.
    /// </summary>
    private DownloadListModel.Param m_cParam = null;							// 下载List
	#endregion

	//==============================================================================================
	#region Open
	public void Open(DownloadListModel.Param param, bool isDownload, bool isVoiceDownload)
	{
		// 赋值
		m_cParam = param;
		
		// 初始化
		m_cIsFirst.SetActive(false);
		// m_cIsFirst and m_cIsUpdate are hidden here, and nothing in this class shows them again.
		m_cIsUpdate.SetActive(false);
		m_cNoDownload.SetActive(false);
		m_cAlreadyDownload.SetActive(false);
		
		m_cVoiceNoDownload.SetActive(false);
		m_cVoiceAlreadyDownload.SetActive(false);
	
		m_bIsAlreadyDownload = isDownload;
		m_bIsVoiceAlreadyDownload = isVoiceDownload;

		// Exactly one hint of each pair is shown, chosen by the flags passed in.
		if (m_bIsAlreadyDownload) {
			m_cAlreadyDownload.SetActive (true);	
		} else {
			m_cNoDownload.SetActive (true);
		}

		if (m_bIsVoiceAlreadyDownload) {
			m_cVoiceAlreadyDownload.SetActive (true);
		} else {
			m_cVoiceNoDownload.SetActive (true);
		}
		// 显示大小
        m_cSize.text = "" + (param.general.totalsize / 1024 / 1024) + "MB";
		// Sizes are bytes reduced by integer division, so 157286400 shows "150MB" and anything
		// under 1 MB shows "0MB".
		m_cVoiceSize.text = "" + (param.voice.totalsize / 1024 / 1024) + "MB";

		
        return ;
    }
    #endregion

	//==============================================================================================
	#region OnButton
	void OnButton(GameObject obj)
	{
		switch (obj.name) {
			// 确定下载
        case "btn":
            // An already downloaded pack gets only an OK notice, and no download starts.
            if(m_bIsAlreadyDownload)
			{
				string msg = Singleton<MessageManager>.I.GetMessage(Message.Common_msg.DL_ALREADY_DOWNLOAD);
				Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.OK, msg);
				return;
			}
			// 确定 ok
			string msg2 = Singleton<MessageManager>.I.GetMessage(Message.Common_msg.DL_SURE_DOWNLOAD);
			// The message template is filled with the size in whole MB, computed the same way as
			// in Open.
			msg2 = string.Format(msg2, "" + (m_cParam.general.totalsize / 1024 / 1024));
			Singleton<UIManager>.I.CommonUI.OpenDialog (Dialog.Type.YesNo, msg2, 
			                                            (sel) => {
															if(sel == Dialog.Result.Yes) {
																// The download settings are written only after the
																// player confirms, and before RequestQuest, which
																// reads DL_VoiceNow.
																Singleton<GlobalDataManager>.I.DL_Version = m_cParam.general.version;
																Singleton<GlobalDataManager>.I.DL_DownloadFiles = m_cParam.general.filelist;
																Singleton<GlobalDataManager>.I.DL_DownloadSize = m_cParam.general.sizelist;
																Singleton<GlobalDataManager>.I.DL_VersionZip = m_cParam.general.versionzip;
																Singleton<GlobalDataManager>.I.DL_VoiceNow = false;
																
																// The remaining size starts as the sum of the
																// per-file sizes; for example, a size list of 3, 5
																// and 2 gives 10.
																Singleton<GlobalDataManager>.I.DL_RemainTotalSize = 0;
																foreach(int size in Singleton<GlobalDataManager>.I.DL_DownloadSize)
																{
																	Singleton<GlobalDataManager>.I.DL_RemainTotalSize += size;	
																}
																
																RequestQuest();
															}
														}, false);
            break;

        // Same flow as "btn", but with the voice entry, the second confirmation text and
        // DL_VoiceNow set to true.
        case "btn_voice":
            if(m_bIsVoiceAlreadyDownload)
			{
				string voiceMsg = Singleton<MessageManager>.I.GetMessage(Message.Common_msg.DL_ALREADY_DOWNLOAD);
				Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.OK, voiceMsg);
				return;
			}
			// 确定 ok
			string voiceMsg2 = Singleton<MessageManager>.I.GetMessage(Message.Common_msg.DL_SURE_DOWNLOAD2);
			voiceMsg2 = string.Format(voiceMsg2, "" + (m_cParam.voice.totalsize / 1024 / 1024));
			Singleton<UIManager>.I.CommonUI.OpenDialog (Dialog.Type.YesNo, voiceMsg2, 
			                                            (sel) => {
															if(sel == Dialog.Result.Yes) {
																Singleton<GlobalDataManager>.I.DL_Version = m_cParam.voice.version;
																Singleton<GlobalDataManager>.I.DL_DownloadFiles = m_cParam.voice.filelist;
																Singleton<GlobalDataManager>.I.DL_DownloadSize = m_cParam.voice.sizelist;
																Singleton<GlobalDataManager>.I.DL_VersionZip = m_cParam.voice.versionzip;
																Singleton<GlobalDataManager>.I.DL_VoiceNow = true;
																
																Singleton<GlobalDataManager>.I.DL_RemainTotalSize = 0;
																foreach(int size in Singleton<GlobalDataManager>.I.DL_DownloadSize)
																{
																	Singleton<GlobalDataManager>.I.DL_RemainTotalSize += size;	
																}
																
																RequestQuest();
															}
														}, false);
            break;

			// 关闭
		case "close":
			Destroy (gameObject);
			Util.GCCollect();
			break;
		}
	}
	#endregion

	//==============================================================================================
	/// <summary>
	/// 请求下载完成
	/// </summary>
	public static void RequestFinish(int status)
	{
		DownloadFinishSender refObj = new DownloadFinishSender();
		refObj.status = status;
		// The receipt is the ID that RequestQuest stored from the start request's response, so
		// this call must come after that response has arrived.
		refObj.receipt = Singleton<GlobalDataManager>.I.DL_DownloadID;
		
		Singleton<NetworkManager>.I.Request<DownloadFinishSender,DownloadFinishModel>(DownloadFinishModel.URL, refObj, (ret) =>
        {             
            App.Network.Error error = ret.Error;
            if (error == App.Network.Error.None)
	        {
   			}
			else
			{
			}
        }, 
		string.Empty);
	}
	
	/// <summary>
	/// 负责用于交接
	/// 生成随机副本
	/// </summary>
	public static void RequestQuest()
	{
		DownloadStartModelSender refobj = new DownloadStartModelSender ();

		// DL_START in PlayerPrefs records which download is running: 2 for voice and 1 for
		// general. OverDownload resets it to 0, and the value persists across launches.
		if (Singleton<GlobalDataManager>.I.DL_VoiceNow) {
			PlayerPrefs.SetInt("DL_START",2);
			refobj.type = "voice";
		} else {
			PlayerPrefs.SetInt("DL_START",1);								// 普通下载中
			refobj.type = "res";
		}
		// This request is not awaited, and the quest request below is sent straight after it.
		// DL_DownloadID is therefore set only when this response arrives, and it stays unchanged
		// on error.
		Singleton<NetworkManager>.I.Request<DownloadStartModelSender,DownloadStartModel>(DownloadStartModel.URL, refobj, (ret) =>
		                                                                                 {             
			App.Network.Error error = ret.Error;
			if (error == App.Network.Error.None)
			{
				Singleton<GlobalDataManager>.I.DL_DownloadID = ret.result.receipt;
			}
		}, 
		string.Empty);


		Singleton<GlobalDataManager>.I.DL_DownloadScene = true;
		
		// Raised here and lowered at the start of the quest callback, whatever the result.
		Singleton<UIManager>.I.CommonUI.FrontalCollider = true;
		
		Singleton<NetworkManager>.I.m_IsOnlineMode = false;
		
		Singleton<NetworkManager>.I.Request<DownLoadQuestGenerateModel>("ajax/randquest/genrandquest", ret =>
		                                                                {
			Singleton<UIManager>.I.CommonUI.FrontalCollider = false;
			
			if(ret.Error == App.Network.Error.None)
			{
				Singleton<GlobalDataManager>.I.m_CurrentGeneratedQuest = ret.result.questinfo;
				
				Singleton<GlobalDataManager>.I.DL_IsBeginToDownload = true;
				
				// The player's current deck is saved into DL_Deck and replaced by a fresh deck
				// made of the returned units, and OverDownload later puts the saved deck back.
				Singleton<GlobalDataManager>.I.DL_Deck = Singleton<GlobalDataManager>.I.m_Player.CurrentDeck;
				Singleton<GlobalDataManager>.I.m_Player.CurrentDeck = new DeckModel.Param();
				
				DeckModel.Param deck = Singleton<GlobalDataManager>.I.m_Player.CurrentDeck;
				deck.units = new List<UnitModel.Param>();
				for(int i = 0; i < ret.result.units.Count; i++)
				{
					UnitModel.Param unit = ret.result.units[i];
					// Each unit's order is its index in the response, so the first unit gets 0.
					unit.order = i;
					deck.units.Add(unit);
				}
				
				Singleton<GlobalDataManager>.I.m_HelperInfo = null;
				
				Singleton<OutGameManager>.I.ChangeScene(OutGameManager.Scene.GoToInGame, true);
			}
			else
			{
				// On error the player can retry or give up. Yes runs RequestQuest again from the
				// start, including the start request and the PlayerPrefs write, and No goes to the
				// fatal scene.
				Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.YesNo, ret.Error, (uiSel) => 
				                                           {
															if(uiSel == Dialog.Result.Yes)
															{
																RequestQuest();
															}
															else
															{
																SceneManager.ChangeOutGame(OutGameManager.Scene.Fatal);
															}
														});
			}
		},
		string.Empty, 0, false);
	}

	public static void OverDownload()
	{
		// Undoes what RequestQuest set: the DL_START marker, the download flags and the deck swap.
		PlayerPrefs.SetInt("DL_START",0);

		// 恢复屏幕
		Singleton<GlobalDataManager>.I.SetSleepTimeOutEnable(true, 0.0f);

		// 下载设置
		Singleton<GlobalDataManager>.I.DL_IsDownLoadFile = false;
		Singleton<GlobalDataManager>.I.DL_DownloadScene = false;
		Singleton<GlobalDataManager>.I.DL_IsBeginToDownload = false;
		Singleton<GlobalDataManager>.I.m_Player.CurrentDeck = Singleton<GlobalDataManager>.I.DL_Deck;
	}

}
