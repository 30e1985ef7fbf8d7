/*
 * Runs the stage-clear sequence as one state of the stage manager's state machine. Start tears
 * down the battle by removing markers, target objects, enemies, statuses, UI and (in solo play)
 * controllers, then collects drops and picks the character to show. Update then steps through
 * Appeal (coop only), In, WinMotion and CompleteLogo before fading out. The simple path, or a tap,
 * jumps to the fade early, and OnCompleteFadeOut switches to the result state. step, timer and
 * isCoopDisconnectComplete are shared between Start, Update and the coop StopMatch callback.
 */
using UnityEngine;
using System.Collections.Generic;

public class StageManagerStateStageClear : StageManagerStateBase
{

	#region memberInclude

	/// <summary>
	/// Current phase, set by Start and advanced by Update; while it is FadeOut no switch case
	/// matches, so Update just waits for the fade callback.
	/// </summary>
	private Step step;

	/// <summary>
	/// Seconds accumulated from DeltaTime3D. It is reset in Start and on entering WinMotion, but
	/// not on entering CompleteLogo, so CompleteLogo's 7-second check counts from the start of
	/// WinMotion.
	/// </summary>
	private float timer;

	/// <summary>
	/// Set from outside; when true, WinMotion ends before its 4-second limit. Start resets it to
	/// false.
	/// </summary>
	public bool IsEndWinMotion { get; set; }

	public bool IsSimple { get; set; }

	/// <summary>
	/// Copied into InGameManager by Start only when this client is a coop guest.
	/// </summary>
	public float timeAttackRestTime { get; set; } 

	#endregion memberInclude

	/// <summary>
	/// Seconds the coop Appeal step lasts; Update moves on once timer exceeds it.
	/// </summary>
	public const float APPEAL_TIME_LENGTH = 10f;

	private CameraAnimePlayer cameraAnimePlayer;

	/// <summary>
	/// Copied into the result only for coop guests outside IsGTSingle2p mode, and only when
	/// non-empty.
	/// </summary>
	public int[] destroyEnemyIds;

	/// <summary>
	/// The character that plays the win pose: myChara, or the helper on ESCORT events when one
	/// exists. If it is null, Start takes the simple fade path.
	/// </summary>
	private Character appearlChara;

	/// <summary>
	/// Starts true. Entering Appeal sets it false, and the StopMatch callback sets it true again,
	/// so the In step cannot start before the coop disconnect finishes.
	/// </summary>
	private bool isCoopDisconnectComplete = true;

	public StageManagerStateStageClear( StageManager sm ) : base( sm )
	{
	}

	public override int GetID() { return (int)StageManager.State.StageClear; }

	public override void Start()
	{

		Singleton<InGameManager>.I.ClearMessageDialog();
		Singleton<GlobalDataManager>.I.SaveAndClearInGameKey();

		if( Singleton<CoopManager>.I.IsCoop && !Singleton<CoopManager>.I.IsRoomOwner() )
		{
			//ゲストモードならInGameManagerにオーナーから受け取ったゲスト側のタイムアタック計測データをセット
			Singleton<InGameManager>.I.TimeAttackRestTime = timeAttackRestTime;
			
			//ゲスト側で変数セット
			//※受け取ったタイミングではダメ
			if( !Singleton<CoopManager>.I.IsGTSingle2p ) 
			{
				SetInGameResult();
			}
		}
		
		
		// Runs after the guest assignment above, so a guest decides with the owner's value.
		Singleton<InGameManager>.I.DecisionTimeAttackRestTime();

		// Stored in milliseconds and truncated by the int cast: 83.4567 s becomes 83456.
		Singleton<InGameManager>.I.result.PlayingTime = (XorInt)(int)( Singleton<InGameManager>.I.playingTimer * 1000f );

		// Decides whether the stick, emotion menu and in-game UI stay visible, and whether
		// controllers are kept for the appeal phase.
		bool isCoop =( Singleton<CoopManager>.IsValid() && Singleton<CoopManager>.I.IsCoop );

		Singleton<InGameManager>.I.virtualStick.gameObject.SetActive( isCoop );

		Singleton<SoundManager>.I.StopBGM( 0f );

		if( isCoop )
		{
			UI_InGame inGameUI = Singleton<InGameManager>.I.InGameUI;
			inGameUI.emotionMenu.gameObject.SetActive( true );
			inGameUI.skillIcon.gameObject.SetActive( false );
		}

		//全プレイヤーの頭上マーカー消去
		foreach( StageObject obj in Singleton<StageManager>.I.stageObjects )
		{
			if( obj == null )
				continue;
			obj.SetupIcon( UI_Life.IconType.None );
		}

		//ターゲットのブロック等を消去
		List<StageObject> alvieObjs = new List<StageObject>( Singleton<StageManager>.I.GetAliveBreakTargetObject() );
		// Iterates a copy, so the loop does not walk a collection that DestroyObject may change.
		foreach( StageObject obj in alvieObjs )
		{
			if( obj == null )
				continue;
			Singleton<StageManager>.I.DestroyObject( obj );
		}

		//守るターゲットとかが生き残ってるかもしれないので一応DestroyObject
		List<StageObject> alvieDefTarObjs = new List<StageObject>( Singleton<StageManager>.I.GetAliveDefenceTargetObject() );
		foreach( StageObject obj in alvieDefTarObjs )
		{
			if( obj == null )
				continue;
			Singleton<StageManager>.I.DestroyObject( obj );
		}

		foreach( Character ch in Singleton<CharacterManager>.I.GetPlayers() )
		{
			var player = ch as Player;
			if( player != null )
			{
				player.ClearPuppet();
				player.RemoveAllMentalUpsage();
				player.RemoveShieldLevelBuff();
			}

			// In solo play controllers go at once; in coop they stay until the StopMatch callback
			// in Appeal.
			if( !isCoop && ch.controller != null )
			{
				MonoBehaviour.Destroy( ch.controller );
				ch.controller = null;
			}

			//全ステータスを削除
			var statuses = ch.GetComponents<CharacterStatus>();
			foreach( var s in statuses )
			{
				MonoBehaviour.Destroy( s );
			}
			
			// Dead characters still lose their statuses but are not switched to idle.
			if( ch.IsDead() )
				continue;

			//1人やられてても残り全員は待機アニメに変更
			ch.Idle( false );
		}

		List<Character> enemies = Singleton<CharacterManager>.I.GetEnemies();
		if( enemies != null )
		{
			foreach( Character chara in enemies )
			{
				Object.Destroy( chara.gameObject );
			}
		}

		// ポーズボタン解除
		Singleton<InGameManager>.I.InGameUI.pauseButton.SetActive( false );

		// フレンド情報解除
		if( Singleton<GlobalDataManager>.I.m_Config.IsFriendIconLeft )
			Singleton<InGameManager>.I.InGameUI.leftTopAnchor.gameObject.SetActive( false );
		else
			Singleton<InGameManager>.I.InGameUI.rightTopAnchor.gameObject.SetActive( false );

		// TimeAttackUI 削除
		Singleton<InGameManager>.I.InGameUI.gameObject.SetActive( isCoop );

		appearlChara = Singleton<CharacterManager>.I.myChara;

		if( Singleton<GlobalDataManager>.I.m_CurrentQuest.eventCode == GlobalDefine.GuildEventType.ESCORT && Singleton<CharacterManager>.I.helper != null )
			appearlChara = Singleton<CharacterManager>.I.helper;


		// Simple path: hide the other characters and fade straight out. With step set to FadeOut,
		// Update does nothing until OnCompleteFadeOut swaps the state.
		if( IsSimple || appearlChara == null )
		{
			InvisibleOtherChara();
			Singleton<TransitionManager>.I.FadeOut( 0, 1, null, OnCompleteFadeOut );
			step = Step.FadeOut;
		}
		else
		{
			Singleton<SoundManager>.I.Play( SoundManager.JINGLE.Victory, false );
			Singleton<InGameManager>.I.SetupLogo( InGameManager.LogoType.Victory );

			if( isCoop )
			{
				// クリア演出中に発生するダイアログを閉じる
				Singleton<CoopManager>.I.CloseCoopDialogs();

				Singleton<CoopManager>.I.ShowAppealTimeMessage();

				Singleton<CoopManager>.I.GetLocalClientInfo().status = CoopManager.ClientStatus.CLEAR;
				isCoopDisconnectComplete = false;
				step = Step.Appeal;
			}
			else
			{
				step = Step.In;
			}
		}

		IsEndWinMotion = false;
		// Drops still on the field are collected through ItemGet, then the list is emptied.
		foreach( DropItem dropItem in owner.dropItems )
		{
			dropItem.ItemGet();
		}
		owner.dropItems.Clear();
		timer = 0f;
	}

	/// <summary>
	/// Overwrites the result's defeated-enemy list only when the array is non-null and non-empty;
	/// otherwise the existing list stays.
	/// </summary>
	private void SetInGameResult()
	{
		if( destroyEnemyIds != null && destroyEnemyIds.Length > 0 )
		{
			Singleton<InGameManager>.I.result.destroyEnemyIds = Util.IntArrayToXorIntList( destroyEnemyIds );//Guest/Onlyならゲスト側で上書き
		}
	}

	/// <summary>
	/// Hides the helper and the player character unless that one is the appealing character; null
	/// entries are skipped.
	/// </summary>
	private void InvisibleOtherChara()
	{
		if( (Singleton<CharacterManager>.I.helper != null) && (Singleton<CharacterManager>.I.helper != appearlChara) )
			Singleton<CharacterManager>.I.helper.gameObject.SetActive( false );
		if( (Singleton<CharacterManager>.I.myChara != null) && (Singleton<CharacterManager>.I.myChara != appearlChara) )
			Singleton<CharacterManager>.I.myChara.gameObject.SetActive( false );
	}

	public override IState Update()
	{
	switch( step )
		{
			case Step.Appeal:
				// During the 10-second appeal the remaining time is drawn every frame. Once the
				// victory logo ends, break and defence targets are destroyed every frame, so
				// targets that appear later are also removed.
				timer += Singleton<TimeManager>.I.DeltaTime3D;


				Singleton<InGameManager>.I.DrawRemainingTime( timer, APPEAL_TIME_LENGTH );
				if( !Singleton<InGameManager>.I.IsPlayingLogo() )
				{
					List<StageObject> StageObjects = new List<StageObject>( Singleton<StageManager>.I.stageObjects );

					foreach( StageObject stageObject in StageObjects )
					{
						var placement = stageObject as PlacementObject;
						if( null == placement )
							continue;
		
						if( !placement.IsBreakTarget && !placement.IsDefenceTarget )
							continue;

						Singleton<StageManager>.I.DestroyObject( placement );
					}
				}

				// Step moves to In at once, but In still waits until the StopMatch callback has
				// set isCoopDisconnectComplete.
				if( APPEAL_TIME_LENGTH < timer )
				{
					Singleton<SoundManager>.I.StopBGM( 0f );
					step = Step.In;

					// Once the match stops, hides the stick and UI, removes friends' controllers,
					// and idles the friends still alive.
					Singleton<CoopManager>.I.StopMatch( delegate () {
					
						Singleton<InGameManager>.I.virtualStick.gameObject.SetActive( false );
						Singleton<InGameManager>.I.InGameUI.gameObject.SetActive( false );


						foreach( Character chara in Singleton<CharacterManager>.I.GetFriends( null ) )
						{
							chara.SetActiveUIName( false );

							if( chara.controller != null )
							{
								MonoBehaviour.Destroy( chara.controller );
								chara.controller = null;
							}

							if( chara.IsDead() )
								continue;

							chara.Idle( false );
						}
						isCoopDisconnectComplete = true;
					} );
				}
				break;
			case Step.In:
				// Waits for the logo to end and, in coop, for the disconnect callback.
				if( !Singleton<InGameManager>.I.IsPlayingLogo() && isCoopDisconnectComplete )
				{
					List<StageObject> StageObjects = new List<StageObject>( Singleton<StageManager>.I.stageObjects );

					foreach( StageObject stageObject in StageObjects )
					{
						var placement = stageObject as PlacementObject;
						if( null == placement )
							continue;

						if( !placement.IsBreakTarget && !placement.IsDefenceTarget )
							continue;

						Singleton<StageManager>.I.DestroyObject( placement );
					}
					timer = 0f;
					step = Step.WinMotion;

					// Finds the most open direction by casting up to 16 rays from 0.5 above the
					// character, relative to its current facing, against the Stage, StageObject
					// and BreakableStageObject layers. i=2 gives 22.5*2*1 = 45 and i=3 gives -45,
					// up to ±315. The longest hit wins; a ray that hits nothing within 100 is
					// taken at once and ends the search.
					int N = 16;
					float divangle = 360.0f / N;
					float maxdist = 0.0f;
					float maxangle = 0.0f;
					float cangle = 0.0f;
					for( int i = 0; i < N; ++i )
					{
						//	0、+2、-2、+4、-4、…
						cangle = divangle * 2.0f * ( i / 2 ) * ( ( ( i % 2 ) != 0 ) ? -1.0f : 1.0f );
						
						Vector3 pos = appearlChara.transform.position + Vector3.up * 0.5f;
						Vector3 dir = Quaternion.Euler( 0f, cangle, 0f ) * ( appearlChara.transform.rotation * Vector3.forward );
						Ray ray = new Ray( pos, dir );
						RaycastHit raycastHit = new RaycastHit();

						int mask = 1 << LayerMask.NameToLayer( "Stage" );
						mask |= 1 << LayerMask.NameToLayer( "StageObject" );
						mask |= 1 << LayerMask.NameToLayer( "BreakableStageObject" );
						float range = 100.0f;
						if (Physics.Raycast(ray, out raycastHit, range, mask))
						{
							if(maxdist < raycastHit.distance )
							{
							maxdist = raycastHit.distance;
							maxangle = cangle;
							}
						}
						else
						{
						maxdist = range;
						maxangle = cangle;
						break;
						}
					}

					// 角度をセット
					appearlChara.transform.rotation = appearlChara.TargetRotate = 
						Quaternion.Euler(0.0f , appearlChara.transform.rotation.eulerAngles.y + maxangle , 0.0f);


					if( appearlChara.IsDead() && appearlChara.Hp == 0 )
					{
						//ノーダメでクリアした時にここに入る事があるのでその時はHPを調整して生きてる風にしておく
						appearlChara.Hp = 1;
						appearlChara.Idle( false );
					}

					appearlChara.PlayMotionWin();

					InvisibleOtherChara();

					//カメラアニメ
					//異脳力者は専用のカメラアニメがあるので差替え
					string path = "CameraAnime/anm_" + ((int)appearlChara.EquipWeapon.type).ToString( "0000" );
					path += "0001_cam";
					if( appearlChara.IsXiaoXin )
					{
						path += "_l";	//異脳力者だったら
					}

					Object obj = Resources.Load( path );

					if( obj != null )
					{
						// IsAutoDestroy is false, so the player stays on root3D until OnExit
						// destroys it.
						cameraAnimePlayer = Singleton<CameraManager>.I.root3D.gameObject.AddComponent<CameraAnimePlayer>();
						GameObject effect = (GameObject)Object.Instantiate( obj );
						effect.transform.parent = appearlChara.myTransform;
						cameraAnimePlayer.IsAutoDestroy = false;
						cameraAnimePlayer.Play( effect );
					}

					Singleton<SoundManager>.I.Play( SoundManager.JINGLE.Missioncomplete, false );

					// Hides every DropItem under the stage manager during the win pose.
					var componets = Singleton<StageManager>.I.gameObject.GetComponentsInChildren<DropItem>();
					foreach( var component in componets )
					{
						component.gameObject.SetActive( false );
					}

					Singleton<InGameManager>.I.CleanupLogo();
				}
				break;
			case Step.WinMotion:
				// Ends after 4 s or when IsEndWinMotion is set; a tap skips straight to the fade.
				// The timer grows after the check.
				if( ( timer > 4f ) || IsEndWinMotion )
				{
					appearlChara.PlayVoice( SoundManager.VoiceType.Win );
					Singleton<InGameManager>.I.SetupLogo( InGameManager.LogoType.MissionComplete );
					step = Step.CompleteLogo;
				}
				else if( Input.GetMouseButtonDown(0) )
				{
					EndFade();
				}
				timer += Singleton<TimeManager>.I.DeltaTime3D;
				break;
			case Step.CompleteLogo:
				timer += Singleton<TimeManager>.I.DeltaTime3D;

				// Needs more than 7 s since WinMotion began and a finished logo, unless a tap
				// skips ahead.
				if( ( timer > 7f && !Singleton<InGameManager>.I.IsPlayingLogo() ) || Input.GetMouseButtonDown(0) )
				{
					Singleton<SoundManager>.I.Play( SoundManager.BGM.Title, true, null, false );
					EndFade();
				}
				break;
		}
		return this;
	}

	/// <summary>
	/// Sets step to FadeOut first, so later Update calls match no case and cannot start another
	/// fade.
	/// </summary>
	private void EndFade()
	{
		step = Step.FadeOut;

		// 演出中断時に終了演出のダイアログが残る事があるので消しておく
		UI_InGame inGameUI = Singleton<UIManager>.I.gameObject.GetComponentInChildren<UI_InGame>();
		if( inGameUI != null )
			inGameUI.gameObject.SetActive( false );

		Singleton<TransitionManager>.I.FadeOut( 0, 1, null, OnCompleteFadeOut );
	}

	/// <summary>
	/// Callback for both fade paths: clears all characters, then enters the result state.
	/// </summary>
	public void OnCompleteFadeOut()
	{
		Singleton<CharacterManager>.I.CleanupAllCharacter();
		owner.StateContext.SetState(new StageManagerStateResult( owner ), true );
	}

	/// <summary>
	/// Removes the camera player added in the In step, then clears the logo and the stage.
	/// </summary>
	public override void OnExit( IState next )
	{
		if( cameraAnimePlayer != null )
			Object.Destroy( cameraAnimePlayer );

		Singleton<InGameManager>.I.CleanupLogo();
		Singleton<StageManager>.I.Cleanup( true );
	}

	/// <summary>
	/// Input stays enabled only in coop play.
	/// </summary>
	public override bool IsInputEnable()
	{
		bool isCoop = (Singleton<CoopManager>.IsValid() && Singleton<CoopManager>.I.IsCoop);

		return isCoop;
	}

	/// <summary>
	/// Steps run Appeal, In, WinMotion, CompleteLogo, FadeOut; the simple path goes straight to
	/// FadeOut.
	/// </summary>
	private enum Step
	{
		Prepare,
		Appeal,
		In,
		WinMotion,
		CompleteLogo,
		FadeOut,
		Max,
	}
}
