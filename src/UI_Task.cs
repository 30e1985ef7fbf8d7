/*
 * Shows the player's current main mission as a dialog and sends the player to wherever that
 * mission is played. Server responses reach TaskHttpHook, which copies their result.curMission
 * object into GlobalDataManager.m_Task; OpenTaskDialog instantiates the prefab, Awake attaches the
 * reward widget and RefreshView draws m_Task, with ShowProgressPanel picking a layout from
 * TaskModel.MapDisplayMode. The go button closes the dialog and dispatches on task.location to a
 * Goto method, which either closes the dialog over a screen already showing the target or sets
 * autoOpen flags in GlobalDataManager.m_Environment and changes scene. The reward button requests
 * the next mission, merges the returned status, items and weapons into the player data and shows a
 * reward dialog whose OK reopens this dialog.
 */
using System;
using App;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Model = UI_Task.TaskModel;

/// <summary>
/// Root component of the UI_Task prefab; the serialized references below must be assigned in that
/// prefab because the methods here use them without checking for null.
/// </summary>
public class UI_Task : UIController
{
	/// <summary>
	/// Holds the instance made by the most recent OpenTaskDialog call; OnDestroy clears it and
	/// DestroyCurrentTaskUI acts on it, so a second OpenTaskDialog call replaces the tracked
	/// instance without closing the first.
	/// </summary>
	public static GameObject CurrentTaskUI;
	
	/// <summary>
	/// RefreshView keeps exactly one of these two panels active: the task panel while an unfinished
	/// mission exists, otherwise the no-task panel, whose text comes from m_NoTextLabel.
	/// </summary>
	[SerializeField] GameObject m_TaskPanel;
	[SerializeField] GameObject m_NoTaskPanel;
	[SerializeField] UILabel m_NoTextLabel;
	
	[SerializeField] UILabel m_TaskTitle;
	[SerializeField] UILabel m_TaskDescription;
	[SerializeField] GameObject m_DoingIcon;
	
	/// <summary>
	/// ShowProgressPanel shows either m_IslandPassedCountPanel or m_ProgressBarPanel, and inside
	/// the progress bar branch only the one of the next three panels whose display mode matches.
	/// </summary>
	[SerializeField] GameObject m_ProgressBarPanel;
	[SerializeField] GameObject m_RankLevelPanel;
	[SerializeField] GameObject m_BuildingLevelPanel;
	[SerializeField] GameObject m_ItemNumberPanel;
	
	[SerializeField] UILabel m_ProgressLabel;
	[SerializeField] UISlider m_ProgressBar;

	[SerializeField] UILabel m_RankLevelTitle;
	[SerializeField] UILabel m_BuildingLevelTitle;
	[SerializeField] UILabel m_ItenNumberTitle;
	
	[SerializeField] UILabel m_IslandPassedCountTitle;
	
	/// <summary>
	/// Used only for the two island display modes: IslandPassed shows the done label,
	/// IslandPassedCount shows the slider and the progress number instead.
	/// </summary>
	[SerializeField] GameObject m_IslandPassedCountPanel;
	[SerializeField] UISlider m_IslandPassedCountProgressBar;
	[SerializeField] UILabel m_IslandPassedCountProgressNumber;
	[SerializeField] UILabel m_IslandPassedCountParamText1;
	[SerializeField] UILabel m_IslandPassedCountParamText2;
	[SerializeField] UILabel m_IslandPassedCountDone;
	
	[SerializeField] GameObject m_RewardBG;
	/// <summary>
	/// Assigned in Awake only when the reward prefab gets attached; RefreshView calls Set on it.
	/// </summary>
	UI_Reward m_Reward;
	
	
	//操作ボタン系
	[SerializeField] GameObject m_TaskButton;
	[SerializeField] GameObject m_RewardButton;
	[SerializeField] GameObject m_Line;
	/// <summary>
	/// Tutorial pointer, created on demand in RefreshView and destroyed there once the tutorial no
	/// longer applies.
	/// </summary>
	GameObject m_Finger;
	
	UI_RewardDialogContent m_RewardDialogContent;
	
	/// <summary>
	/// Top and bottom menu visibility read just before the black market opens, so
	/// destroyBlackMarket can put the menus back as they were.
	/// </summary>
	bool m_OriginTopMenuState;
	bool m_OriginBottomMenuState;
	UI_BlackMarket m_BlackMarketTab;

	/// <summary>
	/// Creates a new dialog from Resources and records it in CurrentTaskUI; Awake runs during
	/// Instantiate, so the view is drawn from whatever m_Task holds at that moment.
	/// </summary>
	public static void OpenTaskDialog()
	{
		GameObject task = Instantiate(Resources.Load("UI/Prefabs/UI_Task")) as GameObject;
		CurrentTaskUI = task;

		// Assigning transform.parent keeps the world position, so local position and scale are
		// reset afterwards to sit the dialog at the parent's origin at unit scale.
		task.transform.parent = Singleton<UIManager>.I.SystemGUIParent.transform;
		task.transform.localPosition = Vector3.zero;
		task.transform.localScale = Vector3.one;
		UI_Common.RecursivelyDepth(task, 9);
	}

	/// <summary>
	/// Called with a raw server response string; it walks result, then curMission, and replaces the
	/// global task only when every step succeeds. A null message, a missing key, a field that is
	/// not an object, a null deserialization result or any exception leaves m_Task untouched,
	/// because the empty catch swallows all errors.
	/// </summary>
	public static void TaskHttpHook(string msg)
	{
		JSONInStream json;
		try {
			if (msg != null) {
				json = new JSONInStream(msg);
				if (json.Has("result")) {
					IJSONFieldValue field = json.node.GetField("result");
					// The exact type comparison means only a JSONObjectFieldValue field is
					// accepted; any other field kind is skipped silently.
					if (field != null && field.GetType() == typeof(JSONObjectFieldValue)) {
						JSONObjectFieldValue objfield = (JSONObjectFieldValue)field;
						
						JSONInStream injson = new JSONInStream(objfield.value);
						if (injson != null) {
							if(injson.Has("curMission")) {
								IJSONFieldValue ifield = injson.node.GetField("curMission");
								if (ifield != null && ifield.GetType() == typeof(JSONObjectFieldValue)) {
									JSONObjectFieldValue iobjfield = (JSONObjectFieldValue)ifield;
									// The curMission object is serialized back to text so
									// JSONSerializer can build the typed TaskModel from it.
									var taskString = iobjfield.value.Serialize();
									if(taskString != null) {
										Model task = JSONSerializer.Deserialize<Model>(taskString);
										if(task != null) {
											Singleton<GlobalDataManager> .I.m_Task = task;
										}
									}
								}
							}
						}
					}
				}
			}
		} catch {}
	}
	 
	
	
	/// <summary>
	/// The reward prefab is instantiated before the check below, so it exists whether or not it
	/// ends up attached.
	/// </summary>
	void Awake()
	{
		GameObject rewardPrefab = Instantiate(Resources.Load("UI/Prefabs/UI_Reward")) as GameObject;
		// If the background already has a child, the new instance is left where Instantiate placed
		// it and m_Reward is not assigned.
		if(rewardPrefab != null && m_RewardBG.transform.childCount == 0) { //Resources　からの取得なので複数回Instantiateされると事故る
			rewardPrefab.transform.parent = m_RewardBG.transform;
			rewardPrefab.transform.localPosition = new Vector3(0, -16, 0);
			m_Reward = rewardPrefab.GetComponent<UI_Reward> ();
			var depth = m_RewardBG.GetComponent<UISprite>().depth;
			// NGUI draws higher depth on top, so depth + 1 puts the reward above its background
			// sprite.
			m_Reward.depth = depth + 1;
		}
			
		// Runs after the reward widget is attached because RefreshView passes the task reward to
		// m_Reward.Set.
		RefreshView ();
		
	}

	/// <summary>
	/// Clears the static reference so it does not outlive this instance.
	/// </summary>
	void OnDestroy()
	{
		CurrentTaskUI = null;
	}
	
	#region 閉じる
	/// <summary>
	/// Closes whichever dialog CurrentTaskUI tracks; does nothing when none is tracked.
	/// </summary>
	public static void DestroyCurrentTaskUI()
	{
		if(CurrentTaskUI != null) {
			// Destroy only takes effect at the end of the frame, so the object is hidden and
			// detached first to drop out of the visible hierarchy at once.
			CurrentTaskUI.gameObject.SetActive(false);
		
			CurrentTaskUI.transform.parent = null;
			Destroy (CurrentTaskUI.gameObject);
		}
	}
	#endregion

	/// <summary>
	/// Lays out the progress area for one task. The int missionType is cast to MissionType and
	/// mapped to a DisplayMode; both island modes use the island panel, and every other mode, No
	/// included, uses the progress bar panel and one matching sub panel.
	/// </summary>
	void ShowProgressPanel(Model task)
	{
		// A missionType with no enum member still casts, and MapDisplayMode then returns
		// DisplayMode.No for it.
		var type = (Model.MissionType)task.missionType;
		var mode = task.MapDisplayMode(type);
		// COOP_RANK_LEVEL also maps to IslandPassed, so it takes this branch and, not being a PASS
		// type, gets the TASK_CLEARED text for parameter one.
		if(mode == Model.DisplayMode.IslandPassed || mode == Model.DisplayMode.IslandPassedCount) {
			this.m_IslandPassedCountPanel.SetActive(true);
			this.m_ProgressBarPanel.SetActive(false);
			// パラメータ１には、島の名前(カウント系の時は、クリア済み or 未クリアを指定する)
			this.m_IslandPassedCountParamText1.text =  
				String.Format (
					Singleton<MessageManager>.I.GetMessage (
						type == Model.MissionType.PASS_NORMAL_QUEST ||
						type == Model.MissionType.PASS_HARD_QUEST
						? Message.Common_msg.TASK_ISLAND_PASSED_PARAM_TEXT1
						: Message.Common_msg.TASK_CLEARED_PARAM_TEXT1
					),
					task.param_text1
				);
			// パラメータ２には、主に数字文字列
			this.m_IslandPassedCountParamText2.text =
				String.Format (
					Singleton<MessageManager>.I.GetMessage (Message.Common_msg.TASK_ISLAND_PASSED_PARAM_TEXT2),
					task.param_text2
				);
			// モードがカウント系の時は、５０％　○／□となるように更新
			if (mode == Model.DisplayMode.IslandPassed) {
				// IslandPassed shows only a done or not-done message chosen by task.done; the
				// slider and number are hidden.
				this.m_IslandPassedCountDone.gameObject.SetActive (true);
				this.m_IslandPassedCountDone.text =
				String.Format (
					Singleton<MessageManager>.I.GetMessage (
						task.done 
						? Message.Common_msg.TASK_ISLAND_PASSED_PARAM_DONE1_PROGRESS
						: Message.Common_msg.TASK_ISLAND_PASSED_PARAM_DONE2_PROGRESS
					)
				);
				this.m_IslandPassedCountProgressBar.gameObject.SetActive (false);
				this.m_IslandPassedCountProgressNumber.gameObject.SetActive (false);
			} else {
				// IslandPassedCount shows the slider and a progress over target text; for progress
				// 3 and target 4 the slider value is 3 / 4 = 0.75.
				this.m_IslandPassedCountDone.gameObject.SetActive (false);
				this.m_IslandPassedCountProgressBar.gameObject.SetActive (true);
				this.m_IslandPassedCountProgressNumber.gameObject.SetActive (true);
				this.m_IslandPassedCountProgressNumber.text =
				String.Format (
					Singleton<MessageManager>.I.GetMessage (Message.Common_msg.TASK_ISLAND_PASSED_COUNT_PROGRESS),
					task.progress,
					task.target
				);
				this.m_IslandPassedCountProgressBar.value = (float)task.progress / (float)task.target;
			}		
		} else {
			// Mode No also ends up here; it matches none of the three sub panels, so all three are
			// hidden and only the bar and label remain.
			this.m_IslandPassedCountPanel.SetActive(false);
			this.m_ProgressBarPanel.SetActive(true);
			this.m_ProgressLabel.text = 
				String.Format (
					Singleton<MessageManager>.I.GetMessage (
						mode == Model.DisplayMode.IslandPassedCount 
						? Message.Common_msg.TASK_PROGRESS_COUNT
						: Message.Common_msg.TASK_PROGRESS
					), task.progress, task.target
				);
			// The ratio is taken from the XorInt values; progress 2 and target 8 give a slider
			// value of 0.25.
			this.m_ProgressBar.value = (float)task.progress.value / (float)task.target.value;
			// Maps each display mode to its sub panel; the loop compares modes as ints and
			// activates only the panel whose key equals the current mode.
			Hashtable table = new Hashtable();
			table.Add(Model.DisplayMode.RankLevel, this.m_RankLevelPanel);
			table.Add(Model.DisplayMode.BuildingLevel, this.m_BuildingLevelPanel);
			table.Add(Model.DisplayMode.ItemNumber, this.m_ItemNumberPanel);
			foreach(DictionaryEntry d in table)
			{
				if((int)d.Key == (int)mode)
				{
					(d.Value as GameObject).SetActive(true);
				}
				else
				{
					(d.Value as GameObject).SetActive(false);
				}
			}
			// Fills the title of the sub panel activated above; modes without a case leave the
			// titles as they were.
			switch(mode)
			{
				case Model.DisplayMode.RankLevel:
					// Runs after RefreshView has set m_TaskTitle, so in RankLevel mode this text
					// replaces the complete or current title.
					this.m_TaskTitle.text = String.Format (
						Singleton<MessageManager>.I.GetMessage (Message.Common_msg.TASK_RANK_LEVEL_TITLE), 
						task.title
					);
				// Every MissionType that MapDisplayMode sends to RankLevel has a case below; a
				// type without one would leave the label text null.
				string modeString = null;
				switch(type) {
					case Model.MissionType.RANK_LEVEL:
						// Only RANK_LEVEL, SPECIAL_ITEM, CITY_BUILDING_NUM, WEAPON_LEVEL,
						// COUNTING_WEAPON_EVOLVE, COUNTING_CARD_EVOLVE and CARD_WITH_RETINE insert
						// param_text1; the other cases pass the message template alone.
						modeString = String.Format (
							Singleton<MessageManager>.I.GetMessage (Message.Common_msg.TASK_RANK_LEVEL), 
							task.param_text1
						);
						break;
						case Model.MissionType.FRIEND_NUMS:
							// With no arguments String.Format returns the template unchanged apart
							// from brace escapes, and throws FormatException if the template
							// contains a placeholder.
							modeString =
								String.Format (
									Singleton<MessageManager>.I.GetMessage (Message.Common_msg.TASK_RANK_LEVEL_TITLE_TEXT_FOLLOW_NUMBER)
								);
							break;
						case Model.MissionType.COUNTING_GACHA_CARD:
							modeString =
								String.Format (
									Singleton<MessageManager>.I.GetMessage (Message.Common_msg.TASK_RANK_LEVEL_TITLE_TEXT_GACHA_CARD)
								);
							break;
						case Model.MissionType.COUNTING_GACHA_WEAPON:
							modeString =
								String.Format (
									Singleton<MessageManager>.I.GetMessage (Message.Common_msg.TASK_RANK_LEVEL_TITLE_TEXT_GACHA_GOLD)
								);
							break;
						case Model.MissionType.MONEY:
							modeString =
								String.Format (
									Singleton<MessageManager>.I.GetMessage (Message.Common_msg.TASK_RANK_LEVEL_TITLE_TEXT_GOLD)
								);
							break;
						case Model.MissionType.SOUL:
							modeString =
								String.Format (
									Singleton<MessageManager>.I.GetMessage (Message.Common_msg.TASK_RANK_LEVEL_TITLE_TEXT_SOUL)
								);
							break;
						case Model.MissionType.SPECIAL_ITEM:
							modeString =
								String.Format (
									Singleton<MessageManager>.I.GetMessage (Message.Common_msg.TASK_RANK_LEVEL_TITLE_TEXT_ITEM),
									task.param_text1
								);
							break;
						case Model.MissionType.WEAPON:
							modeString =
								String.Format (
									Singleton<MessageManager>.I.GetMessage (Message.Common_msg.TASK_RANK_LEVEL_TITLE_TEXT_WEAPON_NUMBER)
								);
							break;
						case Model.MissionType.CARD_LEVEL:
						modeString =
							String.Format (
								Singleton<MessageManager>.I.GetMessage (Message.Common_msg.TASK_RANK_LEVEL_TITLE_TEXT_FRIEND_NUMBER)
							);
							break;
					case Model.MissionType.CARD_EVO:
						modeString =
							String.Format (
								Singleton<MessageManager>.I.GetMessage (Message.Common_msg.TASK_RANK_LEVEL_TITLE_TEXT_EVOLU_NUMBER)
							);
						break;
						case Model.MissionType.WEAPON_FRAGMENT:
							modeString =
								String.Format (
									Singleton<MessageManager>.I.GetMessage (Message.Common_msg.TASK_RANK_LEVEL_TITLE_TEXT_WEAPON_FRAGMENT)
								);
							break;
						case Model.MissionType.CARD_FRAGMENT:
							modeString =
								String.Format (
									Singleton<MessageManager>.I.GetMessage (Message.Common_msg.TASK_RANK_LEVEL_TITLE_TEXT_CARD_FRAGMENT)
								);
							break; 
						case Model.MissionType.DECK_CARD:
							modeString =
								String.Format (
									Singleton<MessageManager>.I.GetMessage (Message.Common_msg.TASK_RANK_LEVEL_TITLE_TEXT_DECK)
								);
							break; 
						case Model.MissionType.COUNTING_UPDATE_WEAPON:
							modeString =
								String.Format (
									Singleton<MessageManager>.I.GetMessage (Message.Common_msg.TASK_RANK_LEVEL_TITLE_TEXT_WEAPON_LOADED)
								);
							break;
						case Model.MissionType.COUNTING_PVP_TIMES:
							modeString =
								String.Format (
									Singleton<MessageManager>.I.GetMessage (Message.Common_msg.TASK_RANK_LEVEL_TITLE_TEXT_PVP_NUMBER)
								);
							break;
						case Model.MissionType.COUNTING_SKILL_UP:
							modeString =
								String.Format (
									Singleton<MessageManager>.I.GetMessage (Message.Common_msg.TASK_RANK_LEVEL_TITLE_TEXT_SKILL)
								);
							break;
						case Model.MissionType.COUNTING_FRAGMENT_COMPOSE:
							modeString =
								String.Format (
									Singleton<MessageManager>.I.GetMessage (Message.Common_msg.TASK_RANK_LEVEL_TITLE_TEXT_COMPOSE)
								);
							break;
						case Model.MissionType.COUNTING_EVENT_QUEST:
							modeString =
								String.Format (
									Singleton<MessageManager>.I.GetMessage (Message.Common_msg.TASK_RANK_LEVEL_TITLE_TEXT_EVENT_NUMBER)
								);
							break;
						case Model.MissionType.COUNTING_MULTI_QUEST:
							modeString =
								String.Format (
									Singleton<MessageManager>.I.GetMessage (Message.Common_msg.TASK_RANK_LEVEL_TITLE_TEXT_EVENT_CATEGORY)
								);
							break;
						case Model.MissionType.COUNTING_AUTO_BATTLE:
							modeString =
								String.Format (
									Singleton<MessageManager>.I.GetMessage (Message.Common_msg.TASK_RANK_LEVEL_TITLE_TEXT_SWEEP_NUMBER)
								);
							break;
						case Model.MissionType.COUNTING_BLACK_MARKET:
							modeString =
								String.Format (
									Singleton<MessageManager>.I.GetMessage (Message.Common_msg.TASK_RANK_LEVEL_TITLE_TEXT_BLACK_MARKET)
								);
							break;
						case Model.MissionType.COUNTING_GET_MONEY_TIMES:
							modeString =
								String.Format (
									Singleton<MessageManager>.I.GetMessage (Message.Common_msg.TASK_RANK_LEVEL_TITLE_TEXT_MINE)
								);
							break;
						case Model.MissionType.CARD_LOVE:
							modeString =
								String.Format (
									Singleton<MessageManager>.I.GetMessage (Message.Common_msg.TASK_RANK_LEVEL_TITLE_TEXT_LOVE)
								);
							break;
						case Model.MissionType.CITY_BUILDING_NUM:
							modeString =
								String.Format (
									Singleton<MessageManager>.I.GetMessage (Message.Common_msg.TASK_RANK_LEVEL_TITLE_TEXT_OWN_BUILDING),
									task.param_text1)
								;
							break;
						case Model.MissionType.COUNTING_COOP_BATTLE:
							modeString =
								String.Format (
									Singleton<MessageManager>.I.GetMessage (Message.Common_msg.TASK_RANK_LEVEL_TITLE_TEXT_COOP)
								);
							break;
						case Model.MissionType.WEAPON_LEVEL:
							modeString =
								String.Format (
									Singleton<MessageManager>.I.GetMessage (Message.Common_msg.TASK_RANK_LEVEL_TITLE_TEXT_WEAPON_LEVEL),
									task.param_text1);
							break;
						case Model.MissionType.COUNTING_WEAPON_EVOLVE:
							modeString =
								String.Format (
									Singleton<MessageManager>.I.GetMessage (Message.Common_msg.TASK_RANK_LEVEL_TITLE_TEXT_WEAPON_EVO_NUMBER),
									task.param_text1);
							break;
						case Model.MissionType.COUNTING_CARD_EVOLVE:
							modeString =
								String.Format (
									Singleton<MessageManager>.I.GetMessage (Message.Common_msg.TASK_RANK_LEVEL_TITLE_TEXT_FRIENT_EVO),
									task.param_text1)
								;
							break;
						case Model.MissionType.CARD_WITH_RETINE:
							modeString =
								String.Format (
									Singleton<MessageManager>.I.GetMessage (Message.Common_msg.TASK_RANK_LEVEL_TITLE_TEXT_FRIENT_NUMBER),
									task.param_text1
								);
							break;
					}
					this.m_RankLevelTitle.text = modeString;
					break;
				case Model.DisplayMode.BuildingLevel:
					// BuildingLevel is used by CITY_BUILDING_LEVEL, with param_text1 inserted into
					// the building level message.
					this.m_BuildingLevelTitle.text = String.Format (
						Singleton<MessageManager>.I.GetMessage (Message.Common_msg.TASK_BUILDING_LEVEL), task.param_text1
					);
					break;
				case Model.DisplayMode.ItemNumber:
					// No MissionType maps to ItemNumber in MapDisplayMode, so this case is reached
					// only if that table gains such an entry.
					this.m_ItenNumberTitle.text = String.Format (
						Singleton<MessageManager>.I.GetMessage (Message.Common_msg.TASK_ITEM_NUMBER), task.param_text1
					);
					break;
			}
		}
	}

	/// <summary>
	/// Redraws the whole dialog from GlobalDataManager.m_Task; it runs once from Awake, and the
	/// reward flow reopens a new dialog instead of calling this again.
	/// </summary>
	void RefreshView()
	{
		var task = Singleton<GlobalDataManager>.I.m_Task;
		// A null task and a task with allMissionFinished set both show the no-task panel.
		if(task != null && !task.allMissionFinished) {
			m_TaskPanel.SetActive(true);
			m_NoTaskPanel.SetActive(false);
			
			// A done task swaps the go button for the reward button and recolors every sprite
			// under m_Line; an unfinished task does the reverse with a second color.
			if (task.done)
			{
				m_RewardButton.SetActive(true);
				m_TaskButton.SetActive(false);
				UISprite[] sprites = m_Line.GetComponentsInChildren<UISprite>();
				foreach (UISprite item in sprites)
				{
					item.color = new Color32(0x5F,0x3C,0x2A, 0xFF);
				}
			}
			else 
			{
				m_RewardButton.SetActive(false);
				m_TaskButton.SetActive(true);
				UISprite[] sprites = m_Line.GetComponentsInChildren<UISprite>();
				foreach (UISprite item in sprites)
				{
					item.color = new Color32(214,52,6, 0xFF);
				}
			}
				// Set before ShowProgressPanel because that method may overwrite this title in
				// RankLevel mode.
				m_TaskTitle.text = String.Format(
					Singleton<MessageManager>.I.GetMessage(
						task.done ? Message.Common_msg.TASK_COMPLETE : Message.Common_msg.TASK_CURRENT), task.title);
			
			string iconName = task.done ? "mission_done" : "mission_ing"; //doneで進捗アイコンを変えるだけらしい。
			m_DoingIcon.GetComponent<UISprite>().spriteName = iconName;
			
			m_TaskDescription.text = 
						String.Format(Singleton<MessageManager>.I.GetMessage(Message.Common_msg.TASK_DESCRIPTION), task.description);

			ShowProgressPanel(task);
			
			m_Reward.Set (task.reward); //報酬
			
			// While the extra menu tutorial applies, a finger is placed on the task button and the
			// tutorial step is marked done here.
			bool tutorial = Singleton<GlobalDataManager>.I.m_Tutorial.IsExtraMenuTutorial();
			if(tutorial) { 
				if (m_Finger == null){
					m_Finger = Instantiate(Resources.Load("UI/Prefabs/UI_Finger")) as GameObject;
				}
				Vector3 pos = m_TaskButton.gameObject.transform.position;
				m_Finger.transform.position = pos;
				// Reparenting keeps the world position just copied from the task button, so the
				// finger stays on the button.
				m_Finger. transform.parent = gameObject.transform;
				Singleton<GlobalDataManager>.I. m_Tutorial.EXTRA_MENU_DONE = true;
			}
			else if (m_Finger != null)
			{
				// Outside the tutorial an existing finger is hidden, detached and destroyed, the
				// same order used when closing the dialog.
				m_Finger.gameObject.SetActive(false);
				m_Finger.gameObject.transform.parent = null;
				Destroy (m_Finger.gameObject);
			}
		}
		else {
			m_TaskPanel.SetActive(false);
			m_NoTaskPanel.SetActive(true);
			m_NoTextLabel.text = Singleton<MessageManager>.I.GetMessage(Message.Common_msg.TASK_NO);
		}
	}
		
	//もろもろの、ゴール条件
	void GotoCurrentIsland()
	{
		// Changes to the Area scene only when the current scene is not Area while current_ui_area
		// reports quest select outside PVP; in every other case it just closes the dialog.
		if(Singleton<OutGameManager> .I.GetCurrentScene() != OutGameManager.Scene.Area && 
			!UI_Area.current_ui_area.isInPVP() && UI_Area.current_ui_area.CurrentPlace == UI_Area.Place.QuestSelect) {
			SceneManager.ChangeOutGame(OutGameManager.Scene.Area);
		}
		else {
			DestroyCurrentTaskUI();
		}
	}
	void GotoPVP()
	{
		// Already in the Area scene with PVP showing, only the dialog closes; otherwise
		// autoOpenPvp is set before switching to Area.
		if(Singleton<OutGameManager> .I.GetCurrentScene() == OutGameManager.Scene.Area && UI_Area.current_ui_area.isInPVP()) { 
			DestroyCurrentTaskUI();
		}
		else {
			Singleton<GlobalDataManager>.I.m_Environment.autoOpenPvp = true;
			SceneManager.ChangeOutGame(OutGameManager.Scene.Area);
		}
	}
	void GotoPortal()
	{
		// Portal scene already showing: close only; otherwise switch to Portal.
		if(Singleton<OutGameManager> .I.GetCurrentScene() == OutGameManager.Scene.Portal) { 
			DestroyCurrentTaskUI();
		}
		else {
			SceneManager.ChangeOutGame(OutGameManager.Scene.Portal);
		}
	}
	void GotoTown()
	{
		// Town scene already showing: close only; otherwise switch to Town.
		if(Singleton<OutGameManager> .I.GetCurrentScene() != OutGameManager.Scene.Town) { 
			SceneManager.ChangeOutGame(OutGameManager.Scene.Town);
		}
		else {
			DestroyCurrentTaskUI();
		}
	}
	void GotoBuild(int i)
	{
		// The build flag and id are set only when leaving for Town; inside Town the dialog just
		// closes and no build menu is requested.
		if(Singleton<OutGameManager> .I.GetCurrentScene() != OutGameManager.Scene.Town) {
			Singleton<GlobalDataManager> .I.m_Environment.autoOpenBuildMenu = true;
			Singleton<GlobalDataManager> .I.m_Environment.autoOpenBuildId = i;
			SceneManager.ChangeOutGame(OutGameManager.Scene.Town);
		}
		else {
			DestroyCurrentTaskUI();
		}
	}
	/// <summary>
	/// Opens the quest list in place only in the Area scene at quest select, outside PVP, with the
	/// found area current and the saved difficulty equal to the requested one. Otherwise, if the
	/// area exists, it saves the difficulty, sets the auto-open island, target and quest id, and
	/// changes to the World scene; an unknown area id does nothing.
	/// </summary>
	void GotoIsland(int i, int questId, int difficulty)
	{
		
		bool handledInPlace = false;
		// List.Find returns null when no area in the current world has this areaId, which skips
		// both branches below.
		var t = Singleton<GlobalDataManager>.I.m_CurrentWorld.areas.Find(area => area.areaId == i);
			
		bool isTheDeficulty = Singleton<GlobalDataManager>.I.m_CommonSaveData.lastQuestDifficultyValue == difficulty;
		if(Singleton<OutGameManager>.I.GetCurrentScene() == OutGameManager.Scene.Area && !UI_Area.current_ui_area.isInPVP() && UI_Area.current_ui_area.CurrentPlace == UI_Area.Place.QuestSelect) { 
			if(t != null && Singleton<GlobalDataManager>.I .m_CurrentArea.areaId == t.areaId) { 
				if(isTheDeficulty)
				{
					DestroyCurrentTaskUI();
					handledInPlace = true;
					//ここで、特定の町をクリックさせる
					UI_Area.current_ui_area.OpenQuestListOfArea(questId);
				}
			}
		}
		// Also reached from inside the Area scene when the difficulty or area differs, so that
		// case reloads through the World scene.
		if (!handledInPlace &&  t != null) {
			Singleton<GlobalDataManager>.I.m_CommonSaveData.lastQuestDifficultyValue = difficulty;
			Singleton<GlobalDataManager> .I.m_Environment.autoOpenIsland = true;
			Singleton<GlobalDataManager> .I.m_Environment.autoOpenIslandTarget = t;
			Singleton<GlobalDataManager>.I.m_Environment.autoOpenQuestId = questId;
			Singleton<OutGameManager>.I.ChangeScene(OutGameManager.Scene.World, true);
		}
	}
	
	void GotoSearchFriend()
	{
		// Outside the Friend scene the search flag is set before UI_Menu.GotoFriend; inside it,
		// the dialog just closes.
		if(Singleton<OutGameManager> .I.GetCurrentScene() != OutGameManager.Scene.Friend) { 
			Singleton<GlobalDataManager>.I.m_Environment.autoOpenFriendSearch = true;
			UI_Menu.GotoFriend();
		}
		else {
			DestroyCurrentTaskUI();
		}
	}
	/// <summary>
	/// Returns the gacha screen only in the Gacha scene, found by its fixed clone path under
	/// UIManager; any other scene or a missing object gives null.
	/// </summary>
	UI_Gacha GetCurrentGacha()
	{
		if(Singleton<OutGameManager>.I.GetCurrentScene() == OutGameManager.Scene.Gacha) { 
			var t = Singleton<UIManager>.I.transform.Find("UI Root (2D)/Camera UI/UI_Gacha(Clone)");
			if(t != null)
			{
				var instance = t.gameObject;
				
	    		if(instance != null)
	    		{
	    			var ui = instance.GetComponent<UI_Gacha>();
	    		
	                return ui;
		    	}
		    }
	    }
		return null;
	}
	UI_Gacha.CurrentPageType GetCurrentGachaPageType()
	{
		var cgacha = GetCurrentGacha();
		if(cgacha != null) {
			return cgacha.PageType;
		}
		// Fallback when no gacha screen is found, so the callers' Character and Weapon comparisons
		// do not take their in-place branches.
		return (UI_Gacha.CurrentPageType)999;
	}
	void GotoGachaCard()
	{
		// handledInPlace records whether the request was handled in place. When it stays false, the code
		// does a full scene change.
		bool handledInPlace = false;
		// Character page already showing: close only. Weapon page: close and switch the screen to
		// the character page. Any other case changes scene with autoOpenWeaponGacha set to false,
		// the opposite of GotoGachaWeapon.
		if(Singleton<OutGameManager>.I.GetCurrentScene() == OutGameManager.Scene.Gacha) { 
			UI_Gacha.CurrentPageType gpType = GetCurrentGachaPageType();
			
			if(gpType == UI_Gacha.CurrentPageType.Character) {
				DestroyCurrentTaskUI();
				handledInPlace = true;
			}
			else if (gpType == UI_Gacha.CurrentPageType.Weapon) {//そのままで武器ガチャが開いているときは、見えるところからみえるとこまで……
				DestroyCurrentTaskUI();
				
				var ui = GetCurrentGacha();
				// handledInPlace stays false if the gacha screen cannot be found again, which
				// falls back to the scene change.
				if(ui != null) {
					ui.GotoCharacterGacha();
					handledInPlace = true;
				}
			}
		}
		if(!handledInPlace) {
			Singleton<GlobalDataManager>.I.m_Environment.autoOpenWeaponGacha = false;
			SceneManager.ChangeOutGame(OutGameManager.Scene.Gacha);
		}
	}
	void GotoGachaWeapon()
	{
		bool handledInPlace = false;
		// Mirror of GotoGachaCard: Weapon page closes only, Character page switches to the weapon
		// page in place, anything else changes scene with autoOpenWeaponGacha set to true.
		if(Singleton<OutGameManager>.I.GetCurrentScene() == OutGameManager.Scene.Gacha) { 
			UI_Gacha.CurrentPageType gpType = GetCurrentGachaPageType();
		
			if(gpType == UI_Gacha.CurrentPageType.Weapon) {
				DestroyCurrentTaskUI();
				handledInPlace = true;
			}
			else if (gpType == UI_Gacha.CurrentPageType.Character) {//そのままでカードガチャが開いているときは、見えるところからみえるとこまで……
				DestroyCurrentTaskUI();
				var ui = GetCurrentGacha();
				if(ui != null) {
					ui.GotoWeaponGacha();
					handledInPlace = true;
				}
			}
		}
		if(!handledInPlace) {
			Singleton<GlobalDataManager>.I.m_Environment.autoOpenWeaponGacha = true;
			SceneManager.ChangeOutGame(OutGameManager.Scene.Gacha);
		}
	}
	
	/// <summary>
	/// Loads the black market prefab, puts it under the system GUI parent, saves the menu states,
	/// hides this dialog, opens the market with both menus hidden and registers destroyBlackMarket
	/// as its close callback. The isOpen argument is not read.
	/// </summary>
	void OpenBlackMarketTab (bool isOpen)
	{
		var instance = Resources.Load("Resources_CN/UI/Prefabs/UI_BlackMarket") as GameObject;
		var ui = Instantiate(instance) as GameObject;
		ui.transform.parent = Singleton<UIManager>.I.SystemGUIParent.transform;
		ui.transform.localScale = Vector3.one;
		ui.transform.localPosition = Vector3.zero;
		
		m_OriginTopMenuState = Singleton<OutGameManager>.I.Menu.IsActiveTopMenu(); 
		m_OriginBottomMenuState = Singleton<OutGameManager>.I.Menu.IsActiveBottomMenu();
		
		m_BlackMarketTab = ui.GetComponent<UI_BlackMarket>();
		// This GameObject is deactivated rather than destroyed here, and the menu states are saved
		// before setIsHideMenu changes them.
		gameObject.SetActive (false);
		m_BlackMarketTab.Open();
		m_BlackMarketTab.setIsHideMenu(true, true);
		m_BlackMarketTab.OnClose = destroyBlackMarket;
	}
	/// <summary>
	/// Close callback of the black market: restores the menus, destroys the market, reactivates
	/// UIManager.UIParent and then calls Close.
	/// </summary>
	public void destroyBlackMarket(bool ret)
	{
		if (m_BlackMarketTab != null)
		{
			// setIsHideMenu takes hide flags, so the saved active states are negated: a menu that
			// was active (true) gets hide = false.
			m_BlackMarketTab.setIsHideMenu(!m_OriginTopMenuState, !m_OriginBottomMenuState);
			Destroy(m_BlackMarketTab.gameObject);
			m_BlackMarketTab = null;
		}
		Singleton<UIManager>.I.UIParent.gameObject.SetActive(true);
		Close();
	}
	
	void GotoBlackMarket()
	{
		OpenBlackMarketTab (true);
	}

	/// <summary>
	/// Same lookup as GetCurrentGacha, for the inn screen in the Inn scene.
	/// </summary>
	UI_Inn GetCurrentInn()
	{
		if(Singleton<OutGameManager>.I.GetCurrentScene() == OutGameManager.Scene.Inn) { 
			var t = Singleton<UIManager>.I.transform.Find("UI Root (2D)/Camera UI/UI_Inn(Clone)");
			if(t != null)
			{
				var instance = t.gameObject;
				
	    		if(instance != null)
	    		{
	    			var ui = instance.GetComponent<UI_Inn>();
	    		
	                return ui;
		    	}
		    }
	    }
		return null;
	}
	/// <summary>
	/// Null outside the Inn scene or when the inn screen is not found, which makes the callers
	/// below take their scene change branch.
	/// </summary>
	UI_Inn.StateContext GetCurrentInnStageContext()
	{
		var cinn = GetCurrentInn();
		if(cinn != null) {
			return cinn.CurrentStateContext;
		}
		return null; 
	}
	
	void GotoDeck()
	{
		var c = GetCurrentInnStageContext();
		// Inn top already showing: close only. Any other state, inside or outside the inn, reloads
		// the Inn scene with no auto-open flag.
		if(c != null && c.m_CurrentState ==  UI_Inn.State.InnTop) {
			DestroyCurrentTaskUI();
		}
		else {
			SceneManager.ChangeOutGame(OutGameManager.Scene.Inn);
		}
	}
	void GotoSoulBoard()
	{
		var c = GetCurrentInnStageContext();
		// Three routes: inn top opens the enhance tree through the state context's owner, the
		// Pvpdeck scene opens it through the inn screen's unit bar, and any other case sets
		// autoOpenSoulBoard and loads the Inn scene.
		if(c != null && c.m_CurrentState ==  UI_Inn.State.InnTop) {
			DestroyCurrentTaskUI();
			c.owner.ShowTeamLeaderEnhanceTree();
		}
		else if(Singleton<OutGameManager>.IsValid() && Singleton<OutGameManager>.I.GetCurrentScene() == OutGameManager.Scene.Pvpdeck){
			DestroyCurrentTaskUI();
			var t = Singleton<UIManager>.I.UICamera.transform.Find ("UI_Inn(Clone)");
			if (null != t) {
				UI_Inn inn = t.gameObject.GetComponent<UI_Inn>();
				if( null != inn ) inn.UnitBar.OpenEnhanceTree();
			}
		}
		else {
			Singleton<GlobalDataManager>.I.m_Environment.autoOpenSoulBoard = true;
			SceneManager.ChangeOutGame(OutGameManager.Scene.Inn);
		}
	}
	void GotoDeckWeapon()
	{
		var c = GetCurrentInnStageContext();
		// Same checks and result as GotoDeck.
		if(c != null && c.m_CurrentState == UI_Inn.State.InnTop) {
			DestroyCurrentTaskUI();
		}
		else {
			SceneManager.ChangeOutGame(OutGameManager.Scene.Inn);
		}
	}
	void GotoDeckEditCard()
	{
		bool handledInPlace = false;
		var c = GetCurrentInnStageContext();
		if(c != null) {
			// Card edit already showing: close only. Inn top: close and move to card edit. Other
			// states and scenes set autoOpenCardEditInn and load the Inn scene.
			if(c.m_CurrentState ==  UI_Inn.State.InnCardEdit) {
				DestroyCurrentTaskUI();
				handledInPlace = true;
			}
			else  if(c.m_CurrentState ==  UI_Inn.State.InnTop) {
				DestroyCurrentTaskUI();
				var ic = GetCurrentInn();
				if(ic != null) {
					ic.GotoCardEdit();
				}
				// Counted as handled even when GetCurrentInn returns null, in which case only the
				// dialog closes.
				handledInPlace = true;
			}
		}
		if(!handledInPlace) {
			Singleton<GlobalDataManager>.I.m_Environment.autoOpenCardEditInn = true;
			SceneManager.ChangeOutGame(OutGameManager.Scene.Inn);
		}
	}

	void GotoFragment()
	{
		// Outside the Debris scene the weapon fragment flag is set and the extra menu's particle
		// icon handler is invoked; inside it, the dialog closes and the debris screen switches to
		// its weapon page.
		if(Singleton<OutGameManager> .I.GetCurrentScene() != OutGameManager.Scene.Debris) { 
			Singleton<GlobalDataManager>.I.m_Environment.autoOpenWeaponFragment = true;
			Singleton<OutGameManager>.I.ExtraMenu.OnClickParticleIcon();
		}
		else {
			DestroyCurrentTaskUI();
			var t = Singleton<UIManager>.I.UICamera.transform.Find ("UI_Debris(Clone)");
			if (null != t) {
				UI_Debris debris = t.gameObject.GetComponent<UI_Debris>();
				debris.GotoDebrisWeapon();
			}
		}
	}
	void GotoEvent()
	{
		bool handledInPlace = false;
		// Only the Area scene with event select showing is handled in place; every other case sets
		// autoOpenEventQuest and loads Area.
		if(Singleton<OutGameManager> .I.GetCurrentScene() == OutGameManager.Scene.Area && UI_Area.current_ui_area.CurrentPlace == UI_Area.Place.EventSelect) { 
			DestroyCurrentTaskUI();
			handledInPlace = true;
		}
		if(!handledInPlace) {
			Singleton<GlobalDataManager>.I.m_Environment.autoOpenEventQuest = true;
			SceneManager.ChangeOutGame(OutGameManager.Scene.Area);
		}
	}
	void GotoWeapon()
	{
		bool handledInPlace = false;
		// In the Inn scene, weapon top closes only and inn top changes state to WeaponEnter; other
		// states or scenes set autoOpenWeapon and load the Inn scene.
		if(Singleton<OutGameManager>.I.GetCurrentScene() == OutGameManager.Scene.Inn) { 
			var c = GetCurrentInnStageContext();
			if(c != null) {
				if(c.m_CurrentState == UI_Inn.State.WeaponTop) {
					DestroyCurrentTaskUI();
					handledInPlace = true;
				}
				else if(c.m_CurrentState ==  UI_Inn.State.InnTop) {
					DestroyCurrentTaskUI();
					c.ChangeState(UI_Inn.State.WeaponEnter);
					handledInPlace = true;
				}
			}
		}
		if (!handledInPlace) {
			Singleton<GlobalDataManager>.I.m_Environment.autoOpenWeapon = true;
			SceneManager.ChangeOutGame(OutGameManager.Scene.Inn);
		}
	}

	//ボタンイベント

	void CloseTaskDialog()
	{
		// Detach, hide, then Destroy: the same order as DestroyCurrentTaskUI, so the dialog leaves
		// the hierarchy before the deferred Destroy runs.
		transform.parent = null;
		gameObject.SetActive(false);
		Destroy(this.gameObject);
	}

	#region イベントリスナ

	/// <summary>
	/// Handler of the go button. The task is read before the dialog closes, and each Goto method
	/// then runs on a component whose GameObject is already hidden and queued for destruction.
	/// </summary>
	public void OnGotoTask(GameObject buttonObj)
	{
	    Model task = Singleton<GlobalDataManager> .I.m_Task;
		
		CloseTaskDialog();
		if(task.location != null) {
			// Exact names only; a name that matches no case falls through to the Island: and
			// Build: prefix checks below, and a location matching neither does nothing beyond
			// closing.
			switch(task.location) {
			case "CurrentIsland" :
				GotoCurrentIsland();
				break;
			case "PVP" :
				GotoPVP();
				break;
			case "Portal" :
				GotoPortal();
				break;
			case "Town" :
				GotoTown();
				break;
			case "SearchFriend" :
				GotoSearchFriend();
				break;
			case "GachaCard" :
				GotoGachaCard();
				break;
			case "GachaWeapon" :
				GotoGachaWeapon();
				break;
			case "BlackMarket" :
				GotoBlackMarket();
				break;
			case "Deck" :
				GotoDeck();
				break;
			case "SoulBoard" :
				GotoSoulBoard();
				break;
			// "DeckWeapon" dispatches to GotoWeapon, the same target as "Weapon".
			case "DeckWeapon" :
				GotoWeapon();
				break;
			case "DeckEditCard" :
				GotoDeckEditCard();
				break;
			case "Event" :
				GotoEvent();
				break;
			case "Fragment" :
				GotoFragment();
				break;
			case "Weapon" :
				GotoWeapon();
				break;
			}
		}
		
		// Splits on ':' and passes the numbers by position into GotoIsland's i, questId and
		// difficulty parameters. For "Island:3:2:15" the call is GotoIsland(3, 2, 15);
		// "Island:3:2" gives GotoIsland(3, 2, 0). int.Parse throws on a non-numeric or empty
		// token, as in "Island:".
		if (task.location != null && task.location.StartsWith ("Island:")) {
			var tokens = task.location.Split (new Char[]{ ':' });
			
			if (tokens.Length == 4) {
				var world = int.Parse (tokens [1]);
				var deep = int.Parse (tokens [2]);
				var questId = int.Parse (tokens [3]);
				GotoIsland(world, deep, questId);
			}
			else if (tokens.Length == 3) {
				var world = int.Parse (tokens [1]);
				var deep = int.Parse (tokens [2]);
				GotoIsland(world, deep, 0);
			}
			else {
				// Any token count other than 3 or 4 lands here; with 5 or more tokens, only the
				// second is read.
				var world = int.Parse (tokens [1]);
				GotoIsland (world, 0, 0);
			}
			
		} 
		
		else if (task.location != null && task.location.StartsWith ("Build:")) {
			// Only the exact form Build:<id> is used; "Build:12" calls GotoBuild(12), and any
			// other token count is ignored.
			var tokens = task.location.Split (new Char[]{ ':' });
			if (tokens.Length == 2) {
				var id = int.Parse (tokens [1]);
				GotoBuild(id);
			}
		}
	}

	/// <summary>
	/// Handler of the reward button. The collider is disabled until the response arrives, so
	/// repeated taps cannot send a second request.
	/// </summary>
	public void OnGetReward(GameObject buttonObj)
	{
		m_RewardButton.GetComponent<BoxCollider>().enabled = false;
		Model task = Singleton<GlobalDataManager>.I.m_Task;
		// The task is captured before the request so the reward dialog can be filled from the
		// finished mission.
		Singleton<NetworkManager>.I.Request <TaskGetResult> ("ajax/mainmission/next/", (TaskGetResult ret) => {

			// Re-enabled on every response, error or not, so the button can be used again.
			m_RewardButton.GetComponent<BoxCollider>().enabled = true;
			App.Network.Error err = ret.Error;
			switch(err)
			{
				case App.Network.Error.OK:
					// SE
					Singleton<SoundManager>.I.Play(SoundManager.JINGLE.Result_itemget, false);
					
					// The whole status object is replaced by the server's userStatus, and the top
					// menu is redrawn from it.
					if (ret.result != null && ret.result.userStatus != null) {
						Singleton<GlobalDataManager>.I.m_Player.status.presentNum = Singleton<GlobalDataManager>.I.m_Player.status.presentNum + 1;
						Singleton<GlobalDataManager>.I.m_Player.status = ret.result.userStatus;

						Singleton<OutGameManager>.I.Menu.RefreshTopMenu();
					}
					// Merges items by iId: every stock entry with a matching iId takes the server
					// count, and unmatched items are appended. A stock entry iId 5 num 2 with a
					// result iId 5 num 7 becomes num 7.
					if(ret.result != null && ret.result.userItems != null) {
						foreach(ItemModel.Param item in ret.result.userItems) {
							bool found = false;
							foreach(ItemModel.Param i1 in Singleton<GlobalDataManager>.I.m_Player.stockItems) {
								if(i1.iId == item.iId) {
									i1.num = item.num;
									found = true;
								}
							}
							if(!found) {
								Singleton<GlobalDataManager>.I.m_Player.stockItems.Add(item);
							}
						}
						
						// fragment_info is copied and the debris data setup restarted only when
						// the response has a userItems list.
						Singleton<GlobalDataManager>.I.m_Player.status.fragment_info = ret.result.fragment_info;
						
						Singleton<OutGameManager>.I.Menu.RefreshItemList(Singleton<GlobalDataManager>.I.m_Player.stockItems);
						
						StartCoroutine( GAME_GLOBAL.I.CachedDebrisData.Setup( this ) );
					}
					// Returned weapons are appended without any duplicate check, then the item
					// list and, if the town is active, the town info are refreshed.
					if(ret.result != null && ret.result.userWeapons != null) {
						 Singleton<GlobalDataManager>.I.m_Player.stockWeapons.AddRange(ret.result.userWeapons);
						
						Singleton<OutGameManager>.I.Menu.RefreshItemList(Singleton<GlobalDataManager>.I.m_Player.stockItems);
						if(Singleton<TownManager>.IsValid () && Singleton<TownManager>.I.gameObject.activeSelf) {
							Singleton<TownManager>.I. UpdateTownInfo();
						}
					}
					
					// Both variables are declared before OpenDialog because the OK callback
					// captures reward; the callback runs only when the player presses OK, after
					// reward has been assigned below.
					var dialog = null as UI_Dialog;
					GameObject reward = null;
					// On OK the reward content is detached, hidden and destroyed, and a fresh task
					// dialog opens, drawn from whatever m_Task holds then.
					Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.OK, string.Empty, (Dialog.Result a) => {
						reward.transform.parent = null;
						reward.SetActive(false);
						Destroy(reward);
						
						OpenTaskDialog();
					}, false);
					// Read right after OpenDialog, on the assumption that CurrentDialog is the
					// dialog just opened.
					dialog = Singleton<UIManager>.I.CommonUI.CurrentDialog;
					var label = dialog.LabelBody;
					
					
					// The reward content is parented under the dialog's body label, reset to its
					// origin and drawn one depth above the label.
					reward = Instantiate(Resources.Load("UI/Prefabs/UI_RewardDialogContent")) as GameObject;
					reward.transform.parent = label.gameObject.transform;
					m_RewardDialogContent = reward.GetComponent<UI_RewardDialogContent>();
					m_RewardDialogContent.Set(task, ret.result.sentByPresent);
					m_RewardDialogContent.transform.localPosition = Vector3.zero;
					m_RewardDialogContent.transform.localScale = Vector3.one; //ダイアログで大きさが違うのを補正
					m_RewardDialogContent.depth = label.depth + 1;
					//とじる
					
					Destroy(gameObject);
					break;
				// Any other error code shows an OK dialog with the error and nothing else; the
				// player may press the reward button again.
				default:
					//エラー
					Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.OK, ret.Error, (Dialog.Result sel) => {
					});
					break;
			}
		}, string.Empty, 0, false);
	}
	
	public void OnClose(GameObject buttonObj)
	{
		CloseTaskDialog();
	}

	#endregion
	
	/// <summary>
	/// Shape of the next-mission response; each field starts as an empty instance.
	/// </summary>
	public class TaskGetResult : BaseModel
	{
		public Param result = new Param();
		public class Param
		{
			public bool sentByPresent;
			public UserStatusModel.Param userStatus = new UserStatusModel.Param();
			public List<WeaponModel.Param> userWeapons = new List<WeaponModel.Param>();
			public List<ItemModel.Param> userItems = new List<ItemModel.Param>();
			public List<TownModel.BuiltBuildingInfo> userOrnaments = new List<TownModel.BuiltBuildingInfo>();
			public PresentReceiveModel.Param.FragmentInfo fragment_info = new PresentReceiveModel.Param.FragmentInfo();
		}
	}
	
	//モデル
	[Serializable]
	public class TaskModel
	{
		
		/// <summary>
		/// Layouts ShowProgressPanel can draw; it compares these values as ints, so their order
		/// must match the keys of its panel table.
		/// </summary>
		public enum DisplayMode
		{
			No, //表示しない
			RankLevel, //ランクレベル時
			BuildingLevel, //建物取得数
			IslandPassedCount, //島クリア数
			ItemNumber, //アイテム数獲得
			IslandPassed, //島クリアきめうち時
		}
		
		/// <summary>
		/// Values are the server's missionType numbers, not a contiguous range: 1002 has no member,
		/// so an int of 1002 casts to an unnamed value and maps to DisplayMode.No.
		/// </summary>
		public enum MissionType
		{
			// 任務対象ランク Lvユーザーのトレーナーランクです。
			RANK_LEVEL = 1001,
			
			COOP_RANK_LEVEL = 1003,
			
			CITY_BUILDING_LEVEL = 1004, //街に○Lv建物有
			
			PASS_NORMAL_QUEST = 1005, //パスした島
			COUNTING_PASS_NORMAL_QUEST = 1006, //パスした島数
			PASS_HARD_QUEST = 1031, //パスした島
			COUNTING_PASS_HARD_QUEST = 1032, //パスした島数
			FRIEND_NUMS = 1007, //フレンド数
			COUNTING_GACHA_CARD = 1008, //カードガチャカウンター
			COUNTING_GACHA_WEAPON = 1009, //武器ガチャカウンター
			MONEY = 1010, //ゴールド
			SOUL = 1011, //エナジー
			SPECIAL_ITEM = 1012, //特殊アイテム数
			WEAPON = 1013, //汎用武器数
			CARD_LEVEL = 1014, //カードレベル
			CARD_EVO = 1015, //カード進化度
			WEAPON_FRAGMENT = 1016, //武器かけら数
			CARD_FRAGMENT = 1017, //カードかけら数
			DECK_CARD = 1018, //デッキのカード数
			COUNTING_UPDATE_WEAPON = 1019, //武器装着カウンター
			COUNTING_PVP_TIMES = 1020, //PVP回数カウンター
			COUNTING_SKILL_UP = 1021, //スキル解放カウンター
			COUNTING_FRAGMENT_COMPOSE = 1022, //武器のかけら合成カウンター
			COUNTING_EVENT_QUEST = 1023, //EXイベントクエストカウンター
			COUNTING_MULTI_QUEST = 1024, //マルチクエストカウンター
			COUNTING_AUTO_BATTLE = 1025, //オート戦闘カウンター
			COUNTING_BLACK_MARKET = 1026, //取引カウンター
			COUNTING_GET_MONEY_TIMES = 1027, //採掘カウンター
			CARD_LOVE = 1028, //好感度
			CITY_BUILDING_NUM = 1029, //街に存在する特定の建物カウンター
			COUNTING_COOP_BATTLE = 1030, //共闘クエストカウンター
			WEAPON_LEVEL = 1033, //武器のLV
			COUNTING_WEAPON_EVOLVE = 1034, //武器進化カウンター
			COUNTING_CARD_EVOLVE = 1035, //カード進化カウンター
			CARD_WITH_RETINE = 1036, //デッキに特定カードを持っているかどうか
		}
		
		
		/// <summary>
		/// When true, RefreshView shows the no-task panel even if a task object exists, and
		/// canGetReward returns false.
		/// </summary>
		public bool allMissionFinished;
		
		//ミッションタイトル
		public string title;
		//説明 -> 実績マスタのDescription
		public string description;
		//パラメータ > パラメータ２で表示
		public string param_text1;
		/// <summary>
		/// Only the island panel shows param_text2, as parameter two of its message.
		/// </summary>
		public string param_text2;
		//目標コンプリートするには
		public XorInt target;
		//現在の進捗
		public XorInt progress;
		
		/// <summary>
		/// Kept as an int and cast to MissionType in ShowProgressPanel.
		/// </summary>
		public int missionType;
		public XorInt param;
		
		//報酬
		public VipRewardTemplate reward;
		
		//場所
		public string location;
		
		public bool sentByPresent; //最後の報酬請求とき、プレゼントとして入った
		
		/// <summary>
		/// Static, so a single table is shared by all TaskModel instances and built on the first
		/// MapDisplayMode call.
		/// </summary>
		static Hashtable MisstionTypeToDisplaymodeMap = new Hashtable();
		public DisplayMode MapDisplayMode(MissionType t)
		{
			// Hashtable.Add throws on a duplicate key, so the table is filled only while it is
			// empty.
			if (MisstionTypeToDisplaymodeMap.Count == 0)
			{
				MisstionTypeToDisplaymodeMap.Add (MissionType.RANK_LEVEL, DisplayMode.RankLevel); //ランクレベル
				MisstionTypeToDisplaymodeMap.Add(MissionType.COOP_RANK_LEVEL, DisplayMode.IslandPassed);
				MisstionTypeToDisplaymodeMap.Add(MissionType.CITY_BUILDING_LEVEL, DisplayMode.BuildingLevel); //建物のレベル
				
				MisstionTypeToDisplaymodeMap.Add (MissionType.PASS_NORMAL_QUEST, DisplayMode.IslandPassed);
				MisstionTypeToDisplaymodeMap.Add (MissionType.COUNTING_PASS_NORMAL_QUEST, DisplayMode.IslandPassedCount); // すべての${条件の島} のうち ${progress}/${target}
				
				MisstionTypeToDisplaymodeMap.Add (MissionType.PASS_HARD_QUEST, DisplayMode.IslandPassed); // ${パラメタ条件の島}
				MisstionTypeToDisplaymodeMap.Add (MissionType.COUNTING_PASS_HARD_QUEST, DisplayMode.IslandPassedCount); //同上
				
				MisstionTypeToDisplaymodeMap.Add (MissionType.FRIEND_NUMS, DisplayMode.RankLevel); //フレンド数
				MisstionTypeToDisplaymodeMap.Add (MissionType.COUNTING_GACHA_CARD, DisplayMode.RankLevel); //カードガチャ
				MisstionTypeToDisplaymodeMap.Add (MissionType.COUNTING_GACHA_WEAPON, DisplayMode.RankLevel); //武器ガチャ
				MisstionTypeToDisplaymodeMap.Add (MissionType.MONEY, DisplayMode.RankLevel); //お金
				MisstionTypeToDisplaymodeMap.Add (MissionType.SOUL, DisplayMode.RankLevel); //エネルギー
				MisstionTypeToDisplaymodeMap.Add (MissionType.SPECIAL_ITEM, DisplayMode.RankLevel); //特殊アイテム
				MisstionTypeToDisplaymodeMap.Add (MissionType.WEAPON, DisplayMode.RankLevel); //汎用武器
				MisstionTypeToDisplaymodeMap.Add (MissionType.CARD_LEVEL, DisplayMode.RankLevel); //カードレベル
				MisstionTypeToDisplaymodeMap.Add (MissionType.CARD_EVO, DisplayMode.RankLevel); //進化
				
				MisstionTypeToDisplaymodeMap.Add (MissionType.WEAPON_FRAGMENT, DisplayMode.RankLevel); //かけら
				MisstionTypeToDisplaymodeMap.Add (MissionType.CARD_FRAGMENT, DisplayMode.RankLevel);
				
				MisstionTypeToDisplaymodeMap.Add (MissionType.DECK_CARD, DisplayMode.RankLevel);
				MisstionTypeToDisplaymodeMap.Add (MissionType.COUNTING_UPDATE_WEAPON, DisplayMode.RankLevel);
				MisstionTypeToDisplaymodeMap.Add (MissionType.COUNTING_PVP_TIMES, DisplayMode.RankLevel);
				MisstionTypeToDisplaymodeMap.Add (MissionType.COUNTING_SKILL_UP, DisplayMode.RankLevel);
				MisstionTypeToDisplaymodeMap.Add (MissionType.COUNTING_FRAGMENT_COMPOSE, DisplayMode.RankLevel);
				MisstionTypeToDisplaymodeMap.Add (MissionType.COUNTING_EVENT_QUEST, DisplayMode.RankLevel);
				MisstionTypeToDisplaymodeMap.Add (MissionType.COUNTING_MULTI_QUEST, DisplayMode.RankLevel);
				MisstionTypeToDisplaymodeMap.Add (MissionType.COUNTING_AUTO_BATTLE, DisplayMode.RankLevel);
				
				MisstionTypeToDisplaymodeMap.Add (MissionType.COUNTING_BLACK_MARKET, DisplayMode.RankLevel);
				MisstionTypeToDisplaymodeMap.Add (MissionType.COUNTING_GET_MONEY_TIMES, DisplayMode.RankLevel);
				
				MisstionTypeToDisplaymodeMap.Add (MissionType.CARD_LOVE, DisplayMode.RankLevel);
				
				MisstionTypeToDisplaymodeMap.Add (MissionType.CITY_BUILDING_NUM, DisplayMode.RankLevel);
				MisstionTypeToDisplaymodeMap.Add (MissionType.COUNTING_COOP_BATTLE, DisplayMode.RankLevel);
				MisstionTypeToDisplaymodeMap.Add (MissionType.WEAPON_LEVEL, DisplayMode.RankLevel);
				MisstionTypeToDisplaymodeMap.Add (MissionType.COUNTING_WEAPON_EVOLVE, DisplayMode.RankLevel);
				MisstionTypeToDisplaymodeMap.Add (MissionType.COUNTING_CARD_EVOLVE, DisplayMode.RankLevel);
				MisstionTypeToDisplaymodeMap.Add (MissionType.CARD_WITH_RETINE, DisplayMode.RankLevel);
			}
			
			// Types not in the table, such as an unnamed 1002, return DisplayMode.No.
			if (MisstionTypeToDisplaymodeMap.ContainsKey(t))
			{
				return (DisplayMode)MisstionTypeToDisplaymodeMap[t];
			}
			return DisplayMode.No;
		}
		
		
		//終わり
		public bool done {
			// True only when both values exist and progress has reached the target: target 5 with
			// progress 5 or 6 is done, progress 4 is not, and either being null is never done.
			get {
				return target != null && progress != null && target.value <= progress.value;
			}
		}
		
		//終わってないといけない。
		public bool canGetReward() {
			// A reward is claimable only for a done task while allMissionFinished is false.
			return !allMissionFinished && done;
		}
	}
}
