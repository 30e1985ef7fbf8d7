/*
 * Drives an options screen. Open copies values from GlobalDataManager's m_Config and player info
 * into sliders, toggles and two-choice buttons, then lays the panel out for in-game or out-of-game
 * use. After that, OnButton dispatches on the clicked object's name: it shows or hides sub-panels
 * or writes a new setting back into m_Config, and the slider handlers pass values to SoundManager
 * or m_Config as they move. SwitchButton draws every two-choice setting by moving a cursor sprite
 * onto the chosen side. Stopper, parental lock and low-memory settings are written only after a
 * server request, lock dialog or confirmation dialog reports success.
 */
using UnityEngine;
using System.Collections.Generic;

public class UI_Option : MonoBehaviour {
	[SerializeField] private GameObject m_SubOptionSound		= null;
	[SerializeField] private GameObject m_SubOptionCamera		= null;
	[SerializeField] private GameObject m_SubOptionQuality		= null;
	[SerializeField] private GameObject m_SubOptionScreen		= null;
	[SerializeField] private GameObject m_SubOptionHelper		= null;
	[SerializeField] private GameObject m_SubOptionShortCut		= null;

	/// <summary>
	/// Each two-choice setting has a pair of sprites (ON/OFF, R/L, Performance/Quality or Up/Down)
	/// that act as the two buttons, plus a cursor sprite from the next group.
	/// </summary>
	[SerializeField] private UISprite m_SpriteSkillIconPosR		= null;
	[SerializeField] private UISprite m_SpriteSkillIconPosL		= null;
	[SerializeField] private UISprite m_SpriteFriendIconPosR	= null;
	[SerializeField] private UISprite m_SpriteFriendIconPosL	= null;
	[SerializeField] private UISprite m_SpriteMiniMapPosR		= null;
	[SerializeField] private UISprite m_SpriteMiniMapPosL		= null;
	[SerializeField] private UISprite m_SpriteStopperON			= null;
	[SerializeField] private UISprite m_SpriteStopperOFF		= null;
	[SerializeField] private UISprite m_SpriteParentON			= null;
	[SerializeField] private UISprite m_SpriteParentOFF			= null;
	[SerializeField] private UISprite m_SpriteMatchingON		= null;
	[SerializeField] private UISprite m_SpriteMatchingOFF		= null;
	[SerializeField] private UISprite m_SpriteLowMemoryON		= null;
	[SerializeField] private UISprite m_SpriteLowMemoryOFF		= null;
	[SerializeField] private UISprite m_SpriteGraphicsModePerformance	= null;
	[SerializeField] private UISprite m_SpriteGraphicsModeQuality		= null;

	/// <summary>
	/// SwitchButton moves these cursor sprites onto whichever sprite of their pair is selected.
	/// </summary>
	[SerializeField] private UISprite m_SpriteGraphicsModeCursor		= null;
	[SerializeField] private UISprite m_SpriteSkillIconCursor			= null;
	[SerializeField] private UISprite m_SpriteFriendIconCursor			= null;
	[SerializeField] private UISprite m_SpriteMiniMapCursor				= null;
	[SerializeField] private UISprite m_SpriteStopperCursor				= null;
	[SerializeField] private UISprite m_SpriteParentCursor				= null;
	[SerializeField] private UISprite m_SpriteMatchingCursor			= null;
	[SerializeField] private UISprite m_SpriteLowMemoryCursor			= null;
	[SerializeField] private UISprite m_SpriteNoHelperLocationCursor	= null;
	[SerializeField] private UISprite m_SpriteNoHelperLocationUp		= null;
	[SerializeField] private UISprite m_SpriteNoHelperLocationDown		= null;

	[SerializeField] private UISlider m_SliderBGM	= null;
	[SerializeField] private UISlider m_SliderSE	= null;
	[SerializeField] private UISlider m_SliderVoice	= null;
	/// <summary>
	/// These clips are played in turn when the voice slider thumb is released, so the player hears
	/// the chosen voice volume; m_VolumeCheckVoiceIndex points at the next clip to play.
	/// </summary>
	[SerializeField] private List<AudioClip> m_VolumeCheckVoices	= null;
	[SerializeField] private UISlider m_SliderCameraRotate			= null;
	[SerializeField] private UISlider m_SliderCameraSlide			= null;
	[SerializeField] private UI_Toggle m_ToggleCameraShake			= null;
	[SerializeField] private UI_Toggle m_ToggleCameraZoom			= null;
	[SerializeField] private UI_Toggle m_ToggleCameraAttackHitZoomIn	= null;
	/// <summary>
	/// SetCameraAttackHitZoom recolors these labels to show whether the hit-zoom option can be
	/// used.
	/// </summary>
	[SerializeField] private UILabel[] m_ToggleCameraAttackHitZoomInTexts = null;
	[SerializeField] private UISlider m_SliderCameraDefaultDistance	= null;
	[SerializeField] private UI_Toggle m_ToggleScreenSkillCutIn		= null;
	[SerializeField] private UISlider m_SliderQualityFPS			= null;
	private int m_VolumeCheckVoiceIndex;
	
	/// <summary>
	/// Open stores this callback and "Button Back" invokes it; if it is null, the back button has
	/// no effect.
	/// </summary>
	private System.Action m_OnClose = null;
	
	// ヘルプ関連
	[SerializeField] private UISprite bg;
	[SerializeField] private UISprite buttonHelper;
	[SerializeField] private UISprite buttonShortCut;
	[SerializeField] private UISprite buttonAccount;
	[SerializeField] private UISprite buttonCache;
	[SerializeField] private GameObject groupQualityFPS;
	[SerializeField] private GameObject groupParent;
	[SerializeField] private GameObject groupStopper;
	[SerializeField] private GameObject groupMatching;
	[SerializeField] private GameObject groupLowMemory;
	[SerializeField] private GameObject groupFriendIcon;
	[SerializeField] private GameObject groupMiniMap;
	[SerializeField] private GameObject groupHandedness;

	// ショートカットメニュー
	[SerializeField] private UI_Toggle m_ToggleShortCutExplore;
	[SerializeField] private GameObject m_Reporter;
	[SerializeField] private UI_Toggle m_ToggleShortCutTownMission;
	/// <summary>
	/// These entries are matched by index to the isOpenBtn array built in Open: index 0 is the
	/// explore shortcut and index 1 the town mission shortcut.
	/// </summary>
	[SerializeField] private List<GameObject> m_ShortCutContent = null; 

	//--------------------------------------------------
	private void UpdateScreenCursors()
	{
		// While each of the three position settings is still Unknown, it falls back to the
		// handedness setting, so an untouched item follows the chosen hand. For example,
		// friendIcon Unknown with handednessType L puts the friend icon cursor on the L sprite.
		bool state = true ;
		if( Singleton<GlobalDataManager>.I.m_Config.friendIcon == ConfigModel.Param.FriendIconPos.Unknown ){
			state = ( Singleton<GlobalDataManager>.I.m_Config.handednessType == ConfigModel.Param.HandednessType.R ) ;
		}else{
			state = ( Singleton<GlobalDataManager>.I.m_Config.friendIcon == ConfigModel.Param.FriendIconPos.R ) ;
		}
		SwitchButton(state, m_SpriteFriendIconPosR, m_SpriteFriendIconPosL, m_SpriteFriendIconCursor);
		if( Singleton<GlobalDataManager>.I.m_Config.miniMap == ConfigModel.Param.MiniMapPos.Unknown ){
			state = ( Singleton<GlobalDataManager>.I.m_Config.handednessType == ConfigModel.Param.HandednessType.R ) ;
		}else{
			state = ( Singleton<GlobalDataManager>.I.m_Config.miniMap == ConfigModel.Param.MiniMapPos.R ) ;
		}
		SwitchButton(state, m_SpriteMiniMapPosR, m_SpriteMiniMapPosL, m_SpriteMiniMapCursor);
		if( Singleton<GlobalDataManager>.I.m_Config.skillIcon == ConfigModel.Param.SkillIconPos.Unknown ){
			state = ( Singleton<GlobalDataManager>.I.m_Config.handednessType == ConfigModel.Param.HandednessType.R ) ;
		}else{
			state = ( Singleton<GlobalDataManager>.I.m_Config.skillIcon == ConfigModel.Param.SkillIconPos.R );
		}
		SwitchButton(state, m_SpriteSkillIconPosR, m_SpriteSkillIconPosL, m_SpriteSkillIconCursor);
	}

	//--------------------------------------------------
	private void UpdateHelperCursor ()
	{
		// Only Up selects the first sprite; any other value of noHelperLocation puts the cursor on
		// Down.
		bool state = ( Singleton<GlobalDataManager>.I.m_Config.noHelperLocation == ConfigModel.Param.NoHelperLocation.Up ) ;
		SwitchButton(state, m_SpriteNoHelperLocationUp, m_SpriteNoHelperLocationDown, m_SpriteNoHelperLocationCursor);
	}

	//--------------------------------------------------
	public void Open(bool isInGame, System.Action onClose)
	{
		// The reporter and the parent-lock and stopper groups are hidden on every open, whether or
		// not isInGame is set.
		m_Reporter.SetActive(false);
		groupParent.SetActive (false);
		groupStopper.SetActive(false);

		m_OnClose = onClose;
		
		// Only these three sub-panels are reset to hidden here; the helper, shortcut and screen
		// panels keep whatever active state they already had.
		m_SubOptionSound.gameObject.SetActive(false);
		m_SubOptionCamera.gameObject.SetActive(false);
		m_SubOptionQuality.gameObject.SetActive(false);

		// Controls are seeded from the stored config, and the slider change handlers further down
		// write values back as they move.
		m_SliderBGM.value	= Singleton<GlobalDataManager>.I.m_Config.volumeBgm;
		m_SliderSE.value	= Singleton<GlobalDataManager>.I.m_Config.volumeSe;
		m_SliderVoice.value	= Singleton<GlobalDataManager>.I.m_Config.volumeVoice;

		m_SliderCameraRotate.value = Singleton<GlobalDataManager>.I.m_Config.cameraRotate;
		m_SliderCameraSlide.value = Singleton<GlobalDataManager>.I.m_Config.cameraSlide;
		// cameraShake is stored as an int; the toggle shows on for any shake type except None.
		m_ToggleCameraShake.SetValid(Singleton<GlobalDataManager>.I.m_Config.CameraShake != ConfigModel.Param.CameraShakeType.None);
		m_ToggleCameraZoom.SetValid(Singleton<GlobalDataManager>.I.m_Config.cameraZoom);
		// The hit-zoom toggle's look depends on cameraZoom as well as its own flag, so it is set
		// through the shared helper.
		SetCameraAttackHitZoom();
		m_SliderCameraDefaultDistance.value = Singleton<GlobalDataManager>.I.m_Config.cameraDefaultDistanceRate;
		
		m_ToggleScreenSkillCutIn.SetValid(Singleton<GlobalDataManager>.I.m_Config.isValidSkillProduction);
		
		m_SliderQualityFPS.value = Singleton<GlobalDataManager>.I.m_Config.qualityFPS;

		m_ToggleShortCutExplore.SetValid(Singleton<GlobalDataManager>.I.m_Config.isShowExploreShortCut);
		m_ToggleShortCutTownMission.SetValid(Singleton<GlobalDataManager>.I.m_Config.isShowTownMissionShortCut);
		
		// The town mission shortcut is offered only outside the tutorial; the explore shortcut
		// depends only on isExploreOpen.
		bool isShowTownMission = Singleton<GlobalDataManager>.I.isShowTownMissionShortCut &&
								 !Singleton<GlobalDataManager>.I.m_Tutorial.IsTutorial ();

		bool[] isOpenBtn = {
							  Singleton<GlobalDataManager>.I.isExploreOpen,
							  isShowTownMission
		                   };

		// Visible entries are stacked downward from y -135 in steps of 64. With both entries open
		// they land at y -135 and -199 and count ends at 2.
		int spaceX = 64;
		int posSpaceY = -135;
		int count = 0;
		for( int i=0; i < m_ShortCutContent.Count; i++ )
		{
			if( isOpenBtn[i] )
			{
				GameObject contentObj = m_ShortCutContent[i];
				contentObj.transform.localPosition = new Vector3( contentObj.transform.localPosition.x , posSpaceY , contentObj.transform.localPosition.z );
				posSpaceY -= spaceX;
				count++;
				contentObj.SetActive( true );
			}
		}
		// With no shortcut entry available, the button that opens the shortcut panel is hidden.
		buttonShortCut.gameObject.SetActive( count > 0 ) ;
		// The shortcut panel grows by 64 for each entry beyond the first and moves up by half of
		// that to stay centred. One entry gives y 100 and a 550 by 241 sprite; two give y 68 and
		// 614 by 305.
		m_SubOptionShortCut.transform.localPosition = new Vector3( m_SubOptionShortCut.transform.localPosition.x , 100 - ( (count-1) * spaceX /2) , m_SubOptionShortCut.transform.localPosition.z );
		m_SubOptionShortCut.GetComponent<UISprite>().width = 550 + ( ( count-1 ) * spaceX );
		m_SubOptionShortCut.GetComponent<UISprite>().height = 241 + ( ( count-1 ) * spaceX );
		
		// These five settings are drawn as two-choice rows by SwitchButton. Stopper and parent
		// lock are read from player info rather than m_Config.
		SwitchButton (Singleton<GlobalDataManager>.I.m_Config.graphicsMode == ConfigModel.Param.GraphicsModeType.Performance, m_SpriteGraphicsModePerformance, m_SpriteGraphicsModeQuality, m_SpriteGraphicsModeCursor);
		SwitchButton (Singleton<GlobalDataManager>.I.m_Player.info.IsStopperSet, m_SpriteStopperON, m_SpriteStopperOFF, m_SpriteStopperCursor);
		SwitchButton (Singleton<GlobalDataManager>.I.m_Player.info.IsParentPassSet, m_SpriteParentON, m_SpriteParentOFF, m_SpriteParentCursor);
		SwitchButton (Singleton<GlobalDataManager>.I.m_Config.isAlwaysRandomMatching, m_SpriteMatchingON, m_SpriteMatchingOFF, m_SpriteMatchingCursor);
		SwitchButton (Singleton<GlobalDataManager>.I.m_Config.isLowMemoryMode, m_SpriteLowMemoryON, m_SpriteLowMemoryOFF, m_SpriteLowMemoryCursor);
		UpdateHelperCursor() ;
		
		UpdateScreenCursors() ;
		// The account button label is replaced with the localized account-switch message.
		UILabel label = buttonAccount.transform.GetComponentInChildren<UILabel>();
		label.text = Singleton<MessageManager>.I.GetLocallizeMessage(Message.Localize_msg.SDK_ACCOUNT_SWITCH);
		
		// A sound extension prefab holding a voice on/off switch is instantiated under the sound
		// sub-panel. It sits at y -220 below the voice slider row, or at y -110 to take that row's
		// place when voice is disabled.
		var soundOptionExt = CNFeatureManager.I.InstantiateWithParent("Resources_CN/UI/Prefabs/UI_Option_Sound_Ext", m_SubOptionSound.transform);
		if( Singleton<GlobalDataManager>.I.m_Config.enableVoice )
		{
			m_SliderVoice.transform.parent.gameObject.SetActive( true );
			soundOptionExt.transform.localPosition = new Vector3( 0, -220, 0 );
		}else{
			m_SliderVoice.transform.parent.gameObject.SetActive( false );
			soundOptionExt.transform.localPosition = new Vector3( 0, -110, 0 );
		}
		// The first UI_Toggle in the extension, inactive ones included, is used as the voice
		// switch. Its click handler flips enableVoice and repeats the same show/hide and
		// repositioning as above.
		var switchVoiceToggle = soundOptionExt.transform.GetComponentsInChildren<UI_Toggle>(true)[0];
		if( switchVoiceToggle != null ) {
			switchVoiceToggle.IsValid = Singleton<GlobalDataManager>.I.m_Config.enableVoice;
			switchVoiceToggle.GetComponent<UIEventListener>().onClick += ( GameObject go ) =>
			{
				switchVoiceToggle.IsValid = !switchVoiceToggle.IsValid;
				Singleton<GlobalDataManager>.I.m_Config.enableVoice = switchVoiceToggle.IsValid;
				if( Singleton<GlobalDataManager>.I.m_Config.enableVoice )
				{
					m_SliderVoice.transform.parent.gameObject.SetActive( true );
					soundOptionExt.transform.localPosition = new Vector3( 0, -220, 0 );
				}else{
					m_SliderVoice.transform.parent.gameObject.SetActive( false );
					soundOptionExt.transform.localPosition = new Vector3( 0, -110, 0 );
				}
			};
		}

		// In game, the account, cache, helper and shortcut buttons and the parent, stopper,
		// matching and low-memory groups are hidden. The background is shortened to 490 and the
		// FPS group moved to y -337 to close the gap.
		if( isInGame )
		{
			bg.height = 490 ;
			groupQualityFPS.gameObject.transform.localPosition = new Vector3( groupQualityFPS.gameObject.transform.localPosition.x , -337 , groupQualityFPS.gameObject.transform.localPosition.z );
			buttonHelper.gameObject.SetActive (false);
			buttonShortCut.gameObject.SetActive (false);
			buttonAccount.gameObject.SetActive (false);
			buttonCache.gameObject.SetActive (false);
			groupParent.SetActive (false);
			groupStopper.SetActive (false);
			groupMatching.SetActive (false);
			groupLowMemory.SetActive (false);

			// When InGameManager exists and reports that the layout can't change, the handedness,
			// friend icon and minimap rows are hidden and the screen sub-panel's sprite ends with
			// height 350.
			if( InGameManager.IsValid() && InGameManager.I.IsValidLayoutChange() == false ){

				m_SubOptionScreen.GetComponent<UISprite>().height = 228 ;

				m_SubOptionScreen.GetComponent<UISprite>().height = 350 ;
				groupFriendIcon.SetActive (false);
				groupMiniMap.SetActive (false);
				groupHandedness.SetActive (false);

			}
		}
		else
		{
			// Out of game, the matching and low-memory rows are shown according to feature flags
			// in GlobalDataManager.
			groupMatching.SetActive(Singleton<GlobalDataManager>.I.isEnableFollowMatch);
			groupLowMemory.SetActive( Singleton<GlobalDataManager>.I.isEnableLowmemoryMode );
		}
	}

	private void RequestSetStopper(System.Action<bool> onSuccess)
	{
		// FrontalCollider is switched on to block input while the request is pending. Both DB
		// error codes end with an OK dialog and onSuccess(false), and SUCCEED shows the stopper-on
		// message and then onSuccess(true). Any other error asks Yes/No: Yes sends the same
		// request again with the same callback, and No leaves for the Fatal out-game scene.
		UIManager.I.CommonUI.FrontalCollider = true;

		NetworkManager.I.Request<UserSetStopperModel>(UserSetStopperModel.URL, delegate(UserSetStopperModel ret) {
			switch(ret.Error)
			{
			case App.Network.Error.ERR_USER_SETSTOPPER_DB_ERROR:
			case App.Network.Error.ERR_USER_RESETSTOPPER_DB_ERROR:
				UIManager.I.CommonUI.FrontalCollider = false;

				UIManager.I.CommonUI.OpenDialog(Dialog.Type.OK, ret.Error, delegate(Dialog.Result result) {
					onSuccess(false);
				});
				break;
			case App.Network.Error.SUCCEED:
				UIManager.I.CommonUI.FrontalCollider = false;

				UIManager.I.CommonUI.OpenDialog(Dialog.Type.OK, Singleton<MessageManager>.I.GetMessage(Message.Common_msg.OVERUSE_STOPPER_ON), delegate(Dialog.Result result) {
					onSuccess(true);
				}, false);
				break;
			default:
				UIManager.I.CommonUI.OpenDialog(Dialog.Type.YesNo, ret.Error, delegate(Dialog.Result sel) {
					if(sel == Dialog.Result.Yes) {
						RequestSetStopper(onSuccess);
					} else {
						SceneManager.ChangeOutGame(OutGameManager.Scene.Fatal);
					}
				});
				break;
			}
		});
	}
	
	private void RequestResetStopper(System.Action<bool> onSuccess)
	{
		// Mirrors RequestSetStopper against the reset model's URL; on SUCCEED it shows the
		// stopper-off message instead.
		UIManager.I.CommonUI.FrontalCollider = true;

		NetworkManager.I.Request<UserResetStopperModel>(UserResetStopperModel.URL, delegate(UserResetStopperModel ret) {
			switch(ret.Error)
			{
			case App.Network.Error.ERR_USER_SETSTOPPER_DB_ERROR:
			case App.Network.Error.ERR_USER_RESETSTOPPER_DB_ERROR:
				UIManager.I.CommonUI.FrontalCollider = false;

				UIManager.I.CommonUI.OpenDialog(Dialog.Type.OK, ret.Error, delegate(Dialog.Result result) {
					onSuccess(false);
				});
				break;
			case App.Network.Error.SUCCEED:
				UIManager.I.CommonUI.FrontalCollider = false;

				UIManager.I.CommonUI.OpenDialog(Dialog.Type.OK, Singleton<MessageManager>.I.GetMessage(Message.Common_msg.OVERUSE_STOPPER_OFF), delegate(Dialog.Result result) {
					onSuccess(true);
				}, false);
				break;
			default:
				UIManager.I.CommonUI.OpenDialog(Dialog.Type.YesNo, ret.Error, delegate(Dialog.Result sel) {
					if(sel == Dialog.Result.Yes) {
						RequestResetStopper(onSuccess);
					} else {
						SceneManager.ChangeOutGame(OutGameManager.Scene.Fatal);
					}
				});
				break;
			}
		});
	}

	private void ClearCache()
	{
		// The cache is cleared only after the player answers Yes; any other answer closes the
		// dialog without effect.
		UIManager.I.CommonUI.OpenDialog(Dialog.Type.YesNo, Singleton<MessageManager>.I.GetMessage(Message.Common_msg.SYS_DELETE_CACHE), delegate(Dialog.Result sel) {
			if( sel != Dialog.Result.Yes ) {
				return ;
			}
			Singleton<GlobalDataManager>.I.ClearCache(false);
		}, false) ;
	}

	private void SwitchButton(bool isON, UISprite on, UISprite off, UISprite cursor)
	{
		// The cursor jumps onto the chosen sprite. The chosen sprite's collider is disabled and
		// the other one enabled, so only the unselected choice can be clicked. For example, isON
		// true puts the cursor on "on", disables its collider and enables "off".
		cursor.transform.localPosition = !isON ? off.transform.localPosition : on.transform.localPosition;
		on.collider.enabled = !isON;
		off.collider.enabled = isON;
	}
	private void OnButton(GameObject buttonObj)
	{
		bool graphicsModeChanged = false;
		// Dispatches on the clicked GameObject's name, so a button renamed in the prefab no longer
		// matches any case. Unmatched names only reach the final UpdateScreenCursors call.
		switch(buttonObj.name)
		{
			// close
			case "Button Back":
				if(m_OnClose != null) {
					m_OnClose();
				}
				break;
			
			// サウンド設定表示
			case "Button Sound":
				m_SubOptionSound.gameObject.SetActive(true);
				break;
			
			// サウンド設定非表示
			case "Button Back Sound":
				m_SubOptionSound.gameObject.SetActive(false);
				break;
			
			// カメラ設定表示
			case "Button Camera":
				m_SubOptionCamera.gameObject.SetActive(true);
				break;

			// カメラ設定非表示
			case "Button Back Camera":
				m_SubOptionCamera.gameObject.SetActive(false);
				break;

			case "Button Helper":
				m_SubOptionHelper.gameObject.SetActive(true);
				break;
			case "Button Helper Close":
				m_SubOptionHelper.gameObject.SetActive(false);
				break;
			case "Button Short Cut":
				m_SubOptionShortCut.gameObject.SetActive(true);
				break;
			case "Button Back Short Cut":
				m_SubOptionShortCut.gameObject.SetActive(false);
				break;
			case "Button Quality":
				m_SubOptionQuality.gameObject.SetActive(true);
				break;
			case "Button Back Quality":
				m_SubOptionQuality.gameObject.SetActive(false);
				break;
			case "Button Screen":
				m_SubOptionScreen.gameObject.SetActive(true);
				break;
			case "Button Back Screen":
				m_SubOptionScreen.gameObject.SetActive(false);
				break;
			// Position buttons only write m_Config; the cursors are redrawn by the
			// UpdateScreenCursors call at the end of this method.
			case "Button SkillIcon L":			Singleton<GlobalDataManager>.I.m_Config.skillIcon = ConfigModel.Param.SkillIconPos.L;		break;
			case "Button SkillIcon R":			Singleton<GlobalDataManager>.I.m_Config.skillIcon = ConfigModel.Param.SkillIconPos.R;		break;
			case "Button FriendIcon R":			Singleton<GlobalDataManager>.I.m_Config.friendIcon = ConfigModel.Param.FriendIconPos.R;		break;
			case "Button FriendIcon L":			Singleton<GlobalDataManager>.I.m_Config.friendIcon = ConfigModel.Param.FriendIconPos.L;		break;
			case "Button MiniMap R":			Singleton<GlobalDataManager>.I.m_Config.miniMap = ConfigModel.Param.MiniMapPos.R;			break;
			case "Button MiniMap L":			Singleton<GlobalDataManager>.I.m_Config.miniMap = ConfigModel.Param.MiniMapPos.L;			break;
			// Choosing a hand also overwrites the three individual positions with that side,
			// replacing any earlier per-item choice.
			case "Button Handedness R":			Singleton<GlobalDataManager>.I.m_Config.handednessType = ConfigModel.Param.HandednessType.R; Singleton<GlobalDataManager>.I.m_Config.miniMap = ConfigModel.Param.MiniMapPos.R; Singleton<GlobalDataManager>.I.m_Config.friendIcon = ConfigModel.Param.FriendIconPos.R; Singleton<GlobalDataManager>.I.m_Config.skillIcon = ConfigModel.Param.SkillIconPos.R; break;
			case "Button Handedness L":			Singleton<GlobalDataManager>.I.m_Config.handednessType = ConfigModel.Param.HandednessType.L; Singleton<GlobalDataManager>.I.m_Config.miniMap = ConfigModel.Param.MiniMapPos.L; Singleton<GlobalDataManager>.I.m_Config.friendIcon = ConfigModel.Param.FriendIconPos.L; Singleton<GlobalDataManager>.I.m_Config.skillIcon = ConfigModel.Param.SkillIconPos.L;		break;
			case "Button Graphics Mode Performance":
				// graphicsModeChanged is computed before the assignment, so OnChangeGraphicsMode runs only
				// when the mode really changes.
				graphicsModeChanged = Singleton<GlobalDataManager>.I.m_Config.graphicsMode != ConfigModel.Param.GraphicsModeType.Performance;
				Singleton<GlobalDataManager>.I.m_Config.graphicsMode = ConfigModel.Param.GraphicsModeType.Performance;
				SwitchButton (Singleton<GlobalDataManager>.I.m_Config.graphicsMode == ConfigModel.Param.GraphicsModeType.Performance, m_SpriteGraphicsModePerformance, m_SpriteGraphicsModeQuality, m_SpriteGraphicsModeCursor);
				if(graphicsModeChanged) { GraphicsManager.I.OnChangeGraphicsMode(); }
				break;

			case "Button Graphics Mode Quality":
				graphicsModeChanged = Singleton<GlobalDataManager>.I.m_Config.graphicsMode != ConfigModel.Param.GraphicsModeType.Quality;
				Singleton<GlobalDataManager>.I.m_Config.graphicsMode = ConfigModel.Param.GraphicsModeType.Quality;
				// The Performance comparison is false here, so SwitchButton puts the cursor on the
				// Quality sprite.
				SwitchButton (Singleton<GlobalDataManager>.I.m_Config.graphicsMode == ConfigModel.Param.GraphicsModeType.Performance, m_SpriteGraphicsModePerformance, m_SpriteGraphicsModeQuality, m_SpriteGraphicsModeCursor);
				if(graphicsModeChanged) { GraphicsManager.I.OnChangeGraphicsMode(); }
				break;
			
			case "Button Stopper ON":
				// Player info and the cursor change only when the request callback reports
				// success; on false, the stopper row stays as it was.
				RequestSetStopper(delegate(bool success) {
					if(success) {
						Singleton<GlobalDataManager>.I.m_Player.info.IsStopperSet = true;
						SwitchButton (Singleton<GlobalDataManager>.I.m_Player.info.IsStopperSet, m_SpriteStopperON, m_SpriteStopperOFF, m_SpriteStopperCursor);
					}
				});
				break;
			
			case "Button Stopper OFF":
				RequestResetStopper(delegate(bool success) {
					if(success) {
						Singleton<GlobalDataManager>.I.m_Player.info.IsStopperSet = false;
						SwitchButton (Singleton<GlobalDataManager>.I.m_Player.info.IsStopperSet, m_SpriteStopperON, m_SpriteStopperOFF, m_SpriteStopperCursor);
					}
				});
				break;
			case "Button NoHelper Location Up":		Singleton<GlobalDataManager>.I.m_Config.noHelperLocation = ConfigModel.Param.NoHelperLocation.Up;	UpdateHelperCursor();		break;
			case "Button NoHelper Location Down":	Singleton<GlobalDataManager>.I.m_Config.noHelperLocation = ConfigModel.Param.NoHelperLocation.Down;	UpdateHelperCursor();		break;
			case "Button Parent ON":
				// The parental lock prefab is loaded from Resources and parented under the
				// high-priority common UI layer at unit scale and the origin. Register mode sets a
				// password, and on success its close callback marks the password as set and moves
				// the cursor.
				GameObject parentALON = Instantiate(Resources.Load("UI/Prefabs/UI_ParentalLock")) as GameObject;
				parentALON.transform.parent = Singleton<UIManager>.I.CommonUI.m_ObjectLayer[(int)UI_Common.Layer.PriorityHigh].transform;
				parentALON.transform.localScale = Vector3.one;
				parentALON.transform.localPosition = Vector3.zero;
				UI_ParentalLock On_contrl = parentALON.GetComponent<UI_ParentalLock>();
				On_contrl.Open(UI_ParentalLock.Type.Register);
				On_contrl.m_OnClose = delegate(bool success, string password) {
					if(success) {
						Singleton<GlobalDataManager>.I.m_Player.info.IsParentPassSet = true;
						SwitchButton (Singleton<GlobalDataManager>.I.m_Player.info.IsParentPassSet, m_SpriteParentON, m_SpriteParentOFF, m_SpriteParentCursor);
					}
				};
				break;
			
			case "Button Parent OFF":
				GameObject parentALOFF = Instantiate(Resources.Load("UI/Prefabs/UI_ParentalLock")) as GameObject;
				parentALOFF.transform.parent = Singleton<UIManager>.I.CommonUI.m_ObjectLayer[(int)UI_Common.Layer.PriorityHigh].transform;
				parentALOFF.transform.localScale = Vector3.one;
				parentALOFF.transform.localPosition = Vector3.zero;
				UI_ParentalLock OFF_contrl = parentALOFF.GetComponent<UI_ParentalLock>();
				// Same setup in Unregister mode; on success IsParentPassSet is cleared and the
				// cursor moves to OFF.
				OFF_contrl.Open(UI_ParentalLock.Type.Unregister);
				OFF_contrl.m_OnClose = delegate(bool success, string password) {
					if(success) {
						Singleton<GlobalDataManager>.I.m_Player.info.IsParentPassSet = false;
						SwitchButton (Singleton<GlobalDataManager>.I.m_Player.info.IsParentPassSet, m_SpriteParentON, m_SpriteParentOFF, m_SpriteParentCursor);
					}
				};
				break;
			
			case "Button Matching ON":
				Singleton<GlobalDataManager>.I.m_Config.isAlwaysRandomMatching = true;
				SwitchButton (Singleton<GlobalDataManager>.I.m_Config.isAlwaysRandomMatching, m_SpriteMatchingON, m_SpriteMatchingOFF, m_SpriteMatchingCursor);
				break;
			
			case "Button Matching OFF":
				Singleton<GlobalDataManager>.I.m_Config.isAlwaysRandomMatching = false;
				SwitchButton (Singleton<GlobalDataManager>.I.m_Config.isAlwaysRandomMatching, m_SpriteMatchingON, m_SpriteMatchingOFF, m_SpriteMatchingCursor);
				break;

			// アカウント切替
			case "Button Account":
				Singleton<WcatSdkObject>.I.SwitchAccount();
				break;
			case "Button Cache":
				ClearCache();
				break;
			
			//スキル演出OFF
			case "Toggle Screen Skill CutIn":
				// Flips the stored flag and then redraws the toggle from the config, so the toggle
				// mirrors m_Config.
				Singleton<GlobalDataManager>.I.m_Config.isValidSkillProduction = !Singleton<GlobalDataManager>.I.m_Config.isValidSkillProduction;
				m_ToggleScreenSkillCutIn.SetValid(Singleton<GlobalDataManager>.I.m_Config.isValidSkillProduction);
				break;

			//カメラシェイクON/OFF
			case "Toggle CameraShake":
				// None is turned on as Default, and any other shake type is turned off to None.
				Singleton<GlobalDataManager>.I.m_Config.cameraShake = (Singleton<GlobalDataManager>.I.m_Config.CameraShake == ConfigModel.Param.CameraShakeType.None) ? 
					(int)ConfigModel.Param.CameraShakeType.Default : (int)ConfigModel.Param.CameraShakeType.None;
				m_ToggleCameraShake.SetValid(Singleton<GlobalDataManager>.I.m_Config.CameraShake != ConfigModel.Param.CameraShakeType.None);
				break;

			//カメラズームON/OFF
			case "Toggle CameraZoom":
				// Hit-zoom depends on zoom, so its toggle and labels are redrawn as well.
				Singleton<GlobalDataManager>.I.m_Config.cameraZoom = !Singleton<GlobalDataManager>.I.m_Config.cameraZoom;
				m_ToggleCameraZoom.SetValid(Singleton<GlobalDataManager>.I.m_Config.cameraZoom);
				SetCameraAttackHitZoom();
				break;

			//カメラ：攻撃ヒット時ズームインON/OFF
			case "Toggle CameraAttackHitZoomIn":
				// While zoom is off, clicks on the hit-zoom toggle are ignored and its flag keeps
				// its value.
				if (Singleton<GlobalDataManager>.I.m_Config.cameraZoom) {
					Singleton<GlobalDataManager>.I.m_Config.cameraAttackHitZoomIn = !Singleton<GlobalDataManager>.I.m_Config.cameraAttackHitZoomIn;
					SetCameraAttackHitZoom();
				}
				break;

			case "Toggle Short Cut Explore":
				Singleton<GlobalDataManager>.I.m_Config.isShowExploreShortCut = !Singleton<GlobalDataManager>.I.m_Config.isShowExploreShortCut;
				m_ToggleShortCutExplore.SetValid(Singleton<GlobalDataManager>.I.m_Config.isShowExploreShortCut);
				// If the area scene is current, its explore button is updated at once; it appears
				// only when explore is open and the shortcut is enabled. The area UI is found by
				// its clone name, so the button is left unchanged if no object has that name.
				if( OutGameManager.IsValid() && OutGameManager.I.GetCurrentScene() == OutGameManager.Scene.Area){
					var goArea = GameObject.Find("UI_Area(Clone)");
					if( goArea != null ){
						var uiArea = goArea.GetComponent<UI_Area>();
						if( uiArea != null ){
							uiArea.m_MapInfo.m_ButtonExplore.gameObject.SetActive( Singleton<GlobalDataManager>.I.isExploreOpen && Singleton<GlobalDataManager>.I.m_Config.isShowExploreShortCut );
						}
					}
				}
				break;
			case "Toggle Short Cut TownMission":
				Singleton<GlobalDataManager>.I.m_Config.isShowTownMissionShortCut = !Singleton<GlobalDataManager>.I.m_Config.isShowTownMissionShortCut;
				m_ToggleShortCutTownMission.SetValid(Singleton<GlobalDataManager>.I.m_Config.isShowTownMissionShortCut);
				if( OutGameManager.IsValid() && OutGameManager.I.GetCurrentScene() == OutGameManager.Scene.Area){
					var goArea = GameObject.Find("UI_Area(Clone)");
					if( goArea != null ){
						var uiArea = goArea.GetComponent<UI_Area>();
						if( uiArea != null ){
							// The area's town mission button follows only the config flag.
							uiArea.m_MapInfo.m_ButtonTownMission.gameObject.SetActive( Singleton<GlobalDataManager>.I.m_Config.isShowTownMissionShortCut );
						}
					}
				}
				break;

			// Low-memory buttons go through the confirmation in OnPressLowMemoryConfig and don't
			// write m_Config directly.
			case "BTN_LOWMEM_OFF":
				OnPressLowMemoryConfig( false ) ;
				break;
			
			case "BTN_LOWMEM_ON":
				OnPressLowMemoryConfig( true ) ;
				break;
		}
		
		// Runs after every button, including unmatched names, so the position cursors reflect
		// m_Config, for example right after a handedness change.
		UpdateScreenCursors() ;
	}
	public void OnButtonRelease(GameObject buttonObj)
	{
		switch(buttonObj.name)
		{
			case "Slider Voice Thumb" :
				// Plays the next check clip so the player hears the volume just set, then advances
				// the index, wrapping with modulo; with three clips the order is 0, 1, 2, 0.
				Singleton<SoundManager>.I.PlayVoice(this.m_VolumeCheckVoices[m_VolumeCheckVoiceIndex],null);
				m_VolumeCheckVoiceIndex = (m_VolumeCheckVoiceIndex + 1) % m_VolumeCheckVoices.Count;
				break;
		}
	}

	//--------------------------------------------------
	private void SetCameraAttackHitZoom()
	{
		// Hit-zoom shows as on only when camera zoom and its own flag are both set, and its labels
		// are drawn light gray while zoom is off.
		var value = Singleton<GlobalDataManager>.I.m_Config.cameraZoom && Singleton<GlobalDataManager>.I.m_Config.cameraAttackHitZoomIn;
		m_ToggleCameraAttackHitZoomIn.SetValid(value);
		foreach (var text in m_ToggleCameraAttackHitZoomInTexts) {
			text.color = Singleton<GlobalDataManager>.I.m_Config.cameraZoom ?
						 new Color(120.0f/255.0f, 82.0f/255.0f, 58.0f/255.0f) :
						 new Color(200.0f/255.0f, 200.0f/255.0f, 200.0f/255.0f);
		}
	}

	//--------------------------------------------------
	public void OnChangeSliderBGM()
	{
		// Volume sliders pass their value straight to SoundManager as they move; no m_Config field
		// is written in this class for them.
		SoundManager.I.ChangeBGMVolume(m_SliderBGM.value);
	}
	
	//--------------------------------------------------
	public void OnChangeSliderSE()
	{
		SoundManager.I.ChangeSEVolume(m_SliderSE.value);
	}

	//--------------------------------------------------
	public void OnChangeSliderVoice()
	{
		SoundManager.I.ChangeVoiceVolume(m_SliderVoice.value);
	}

	//--------------------------------------------------
	public void OnChangeSliderCameraRotate()
	{
		// Camera and quality sliders write their value into m_Config on each change.
		Singleton<GlobalDataManager>.I.m_Config.cameraRotate = m_SliderCameraRotate.value;
	}

	//--------------------------------------------------
	public void OnChangeSliderCameraShake()
	{
		// Writes the slide slider's value into cameraSlide.
		Singleton<GlobalDataManager>.I.m_Config.cameraSlide = m_SliderCameraSlide.value;
	}

	//--------------------------------------------------
	public void OnChangeSliderCameraDefaultDistance()
	{
		Singleton<GlobalDataManager>.I.m_Config.cameraDefaultDistanceRate = m_SliderCameraDefaultDistance.value;
	}

	//--------------------------------------------------
	public void OnChangeSliderQualityFPS()
	{
		Singleton<GlobalDataManager>.I.m_Config.qualityFPS = m_SliderQualityFPS.value;
		// The frame rate is applied at once from GetTargetFrameRate, which is read after the new
		// qualityFPS is stored.
		Application.targetFrameRate = Singleton<GlobalDataManager>.I.m_Config.GetTargetFrameRate();
	}

	public void OnPressLowMemoryConfig( bool isLowMem )
	{
		// Pressing the choice that is already selected does nothing.
		if( Singleton<GlobalDataManager>.I.m_Config.isLowMemoryMode == isLowMem )
		{
			return;
		}
		Message.Common_msg msg_id = isLowMem ? Message.Common_msg.CONFIRM_CHANGE_LOWMEMORY_TRUE : Message.Common_msg.CONFIRM_CHANGE_LOWMEMORY_FALSE;
		string msg = Singleton<MessageManager>.I.GetMessage ( msg_id ) ;
	
		// Two dialogs follow in sequence: a Yes/No confirmation, then an OK warning. Any answer
		// other than No goes on to the warning. isLowMemoryMode is stored and SoftReset called
		// only after that warning is dismissed, so cancelling at the first dialog leaves
		// everything unchanged.
		Singleton<UIManager>.I.CommonUI.OpenDialog( Dialog.Type.YesNo , msg, delegate( Dialog.Result result ){
		
			if (result == Dialog.Result.No)
			{
				return;
			}
		
			// msg_id and msg are the captured outer locals, reused here for the warning text.
			msg_id = isLowMem ? Message.Common_msg.WARNING_CHANGE_LOWMEMORY_TRUE : Message.Common_msg.WARNING_CHANGE_LOWMEMORY_FALSE;
			msg = Singleton<MessageManager>.I.GetMessage ( msg_id ) ;
			Singleton<UIManager>.I.CommonUI.OpenDialog( Dialog.Type.OK , msg, delegate( Dialog.Result r ){
			
				Singleton<GlobalDataManager>.I.m_Config.isLowMemoryMode = isLowMem;
				Singleton<GlobalDataManager>.I.SoftReset() ;
				
			}, false );
		
		}, false );
	}
}
