/*
 * Main play state of the stage manager. OnEnter records whether play resumes from Continue. Start
 * then turns controls and events on, restarts the kept time only on a fresh entry, starts a
 * pending bulk download, places the download indicator, and shows the quest's starting messages
 * once. Update runs event triggers, adds to the playing timer, and in time-attack counts down and
 * fails the mission when time runs out. The download path saves the file list, requests the
 * assets, fades in, and offers a reward dialog that leads back to the world scene.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

using System.Linq;
using Message;

public class StageManagerStatePlaying : StageManagerStateBase
{
	/// <summary>
	/// SetWaitCharacter sets both flags to the same value, so AI thinking and input are paused or
	/// resumed together.
	/// </summary>
	private bool	isAiThinking	= true;
	private bool	isInputEnable	= true;
	
	private bool	isPrevContinue	= false;
	
	public StageManagerStatePlaying(StageManager sm) : base(sm)
	{
	}

	public override int GetID()
	{
		return ((int)StageManager.State.PLAYING);
	}
		
	public void SetWaitCharacter(bool isEnable)
	{
		// Passing true pauses AI thinking and input, and passing false resumes them.
		isAiThinking	= !isEnable;
		isInputEnable	= !isEnable;
	}
	
	public bool IsThinkingValid()
	{
		return (isAiThinking);
	}
	
	public override void OnEnter(IState prev_state)
	{
		base.OnEnter(prev_state);
		
		// Only the type of the previous state matters. A return from Continue keeps the stage
		// timer running instead of calling KeepTime again.
		isPrevContinue	= (prev_state is StageManagerStateContinue);
	}
	
	public override void Start()
	{
		if (InGameManager.IsValid()) {
			InGameManager.I.virtualStick.SetVirtualStickDisp(true);
		}

		if (InGameManager.IsValid()) {
			// The move circle is hidden even though the stick is shown, so no leftover circle
			// appears on entry.
			InGameManager.I.virtualStick.HideMoveCircleForced();
		}

		if (!isPrevContinue) {
			owner.KeepTime();
		}

		if (CharacterManager.I.myChara != null) {
			CharacterManager.I.myChara.characterController.enabled = true;
		}
		
		if (owner.StageEventListener != null) {
			owner.StageEventListener.gameObject.SetActive(true);
		}
		
		if (GlobalDataManager.I.DL_IsBeginToDownload) {
			// The flag is cleared before the download starts, so entering Playing again does not
			// start a second download.
			GlobalDataManager.I.DL_IsBeginToDownload = false;
			DL_all();
		}
		
		if (GlobalDataManager.I.DL_DownloadScene){
			if(InGameManager.IsValid()){
				
				InGameManager.I.InGameUI.HideWithoutMap();
				// The download indicator is moved under the bottom-left or bottom-right UI root,
				// depending on the minimap side, and scaled to 80%.
				if (GlobalDataManager.I.m_Config.IsMiniMapLeft) {
					Transform myTransform = UIManager.I.CommonUI.m_DownloadingInfo.m_SpriteRoot.transform;
					myTransform.parent = InGameManager.I.InGameUI.bottomLeftRoot.transform;
					myTransform.localPosition = new Vector3(386,554,0);
					myTransform.localScale = new Vector3(0.8f, 0.8f, 1);
				}else{
					//【右】左上
					Transform myTransform = UIManager.I.CommonUI.m_DownloadingInfo.m_SpriteRoot.transform;
					myTransform.parent = InGameManager.I.InGameUI.bottomRightRoot.transform;
					myTransform.localPosition = new Vector3(-560,546,0);
					myTransform.localScale = new Vector3(0.8f, 0.8f, 1);
				}
				//=====================座標設定おしまい	
			}
		}
		
		//-----------------------dl end ------------------------------
		
		// ゲーム開始時のメッセージ
		// (the arena has no quest and no messages)
		QuestGenerateModel.Param param = InGameManager.IsValid() ? InGameManager.I.generate : null;
		if (param != null && param.startingDialogs.Any()) {
			foreach (string msg in param.startingDialogs) {
				InGameManager.I.ShowMessageDialog(msg);
			}
			
			// Clearing the list means a later entry, such as after a continue, does not show the
			// messages again.
			param.startingDialogs.Clear();
		}
	}
	
	public override IState Update()
	{
		owner.UpdateEventTrigger();
		
		// タイマーくの前に計測時間を加えないと不整合がでる
		if (InGameManager.IsValid()) {
			// The playing timer is added to before the time-attack draw, so both values below come
			// from the same frame.
			InGameManager.I.playingTimer += TimeManager.I.DeltaTime3D;
		}

		if (InGameManager.IsValid() && InGameManager.I.IsTimeAttack) {
			InGameManager.I.TimeAttackRestTime -= TimeManager.I.DeltaTime3D;
			// The second value is the total limit, elapsed time plus time left. For example, 30 s
			// played with 90 s left draws 30 out of 120.
			InGameManager.I.DrawRemainingTime(InGameManager.I.playingTimer, InGameManager.I.playingTimer + InGameManager.I.TimeAttackRestTime);
			if (InGameManager.I.TimeAttackRestTime <= 0.0f) {
				// Time left is clamped at zero so the display never goes negative.
				InGameManager.I.TimeAttackRestTime = 0;
				if (CoopManager.I.IsCoop) {
					// In coop only the room owner fails the mission. Clients return and wait for
					// the owner's state change.
					if (CoopManager.I.IsRoomOwner()) {
						StageManager.I.FailMission();
					}
					else {
						return this;
					}
				}
				else {
					StageManager.I.FailMission();
				}
			}
		}
		return (this);
	}
	
	public override bool IsInputEnable()
	{
		return (isInputEnable);
	}

	private void DL_all()
	{
		List<string>	filelist	= new List<string>();
		
		// The version zip always comes first in the request.
		filelist.Add(GlobalDataManager.I.DL_VersionZip);
		// A zero size is put in front to match the version zip placed at the front of the file
		// list.
		GlobalDataManager.I.DL_DownloadSize.Insert(0, 0);
		
		string allfilesname = string.Empty;
		foreach (var filename in GlobalDataManager.I.DL_DownloadFiles) {
			filelist.Add(filename);
			// Names are joined with a trailing ';' after each, for example "a;b;".
			allfilesname += filename + ";";
		}
		
		if(GlobalDataManager.I.DL_VoiceNow){
			// Voice downloads and full downloads keep their file lists under separate keys.
			PlayerPrefs.SetString("DL_FILES_VOICE", allfilesname);
			PlayerPrefs.Save();
		}else{
			PlayerPrefs.SetString("DL_FILES", allfilesname);
			PlayerPrefs.Save();
		}

		// Sleep timeout is turned off for the download and turned back on in the completion
		// callback.
		GlobalDataManager.I.SetSleepTimeOutEnable(false, 0.0f);
		GlobalDataManager.I.DL_IsDownLoadFile = true;

		NetworkManager.I.RequestAssets(filelist, (assets) => {
			GlobalDataManager.I.SetSleepTimeOutEnable(true, 0.0f);
			// The download flag is set only while the asset request is in progress.
			GlobalDataManager.I.DL_IsDownLoadFile = false;
			
			//トランジション　on
			TransitionManager.TransitionInfo info = new TransitionManager.TransitionInfo();
			info.time = 1f;
			TransitionManager.I.ColorIn(info);
			
			//アイテムを上げようくん
			RequestReward();
		},false, true, false);
	}

	private void ErrorCallBack(Exception ex)
	{
		GlobalDataManager.I.DL_IsUzipFile = false;
	}
	
	private void RequestReward()
	{
		// Both branches store 1. In the voice branch this is because voice was enabled just before
		// the value is read.
		int value = 0;
		
		if (GlobalDataManager.I.DL_VoiceNow) {
			GlobalDataManager.I.m_Config.enableVoice = true;
			value = GlobalDataManager.I.m_Config.enableVoice ? 1 : 0;
			PlayerPrefs.SetInt("DL_ITEM_voice",value);
			PlayerPrefs.Save();
		}else{
			value = 1;
			PlayerPrefs.SetInt("DL_ITEM_all",value);
			PlayerPrefs.Save();
		}
		
		// The reward dialog is shown only after the download is marked finished.
		UI_DownLoad_All.RequestFinish(1);
		
		string errMsg = MessageManager.I.GetMessage(Common_msg.DL_GET_REWARD);
		
		UIManager.I.CommonUI.OpenDialog(Dialog.Type.YesNo, errMsg, (sel) => {
			if (sel == Dialog.Result.Yes) {
				// Only Yes leaves the stage for the world scene. No just closes the dialog.
				UI_DownLoad_All.OverDownload();
				SceneManager.ChangeOutGame(OutGameManager.Scene.World);
			}
		}
		,false);
	}
}
