/*
 * Handles a failed stage. On entry it closes dialogs and, in coop, leaves the room. A room owner
 * with result sync on a failed stage first broadcasts a fail-quest packet and leaves after the
 * ack. Fail then stops BGM and reports the retire to the server, except during a download scene,
 * where the game-over display is raised directly. Leftover drops are destroyed, and Update keeps
 * this state.
 */
using UnityEngine;

public class StageManagerStateStageFail : StageManagerStateBase
{
	public StageManagerStateStageFail( StageManager sm ) : base( sm )
	{
	}

	public override int GetID() { return (int)StageManager.State.StageFail; }

	public override void OnEnter( IState prev )
	{
		// 終了処理遷移チェック中に発生するメッセージダイアログを閉じる
		Singleton<InGameManager>.I.ClearMessageDialog();

		bool isCoop = (Singleton<CoopManager>.IsValid() && Singleton<CoopManager>.I.IsCoop);
		if( isCoop )
		{
			// クリア演出中に発生するダイアログを閉じる
			Singleton<CoopManager>.I.CloseCoopDialogs();

			// オンラインの場合はクエストの終了処理を行う
			if( Singleton<ValnetixWebSocket>.I.IsConnected() )
			{
				// Only the owner broadcasts, and only when result sync is on and the stage really
				// failed; the room is left once the ack arrives.
				if( Singleton<CoopManager>.I.IsQuestResultSync && Singleton<StageManager>.I.IsFailed &&  Singleton<CoopManager>.I.IsRoomOwner() )
				{
					// クエスト失敗を送信して切断
					Coop_Model_FailQuest request = new Coop_Model_FailQuest();
					request.dest_object_id = (int)CoopManager.OBJECT_ID.NONE;
					Singleton<CoopManager>.I.SendInGamePacketBroadcast( request, true, delegate( Coop_Model_ACK ackModel ) {
						Singleton<CoopManager>.I.LeaveRoom( Fail );
						return true;
					} );
				}
				else
				{
					// ルームを抜ける
					Singleton<CoopManager>.I.LeaveRoom( Fail );// 失敗時のBGM
				}
			}
			else
			{
				// ルームを抜ける
				Singleton<CoopManager>.I.LeaveRoom( Fail );// 失敗時のBGM
			}
		}
		else
		{
			
			Fail();// 失敗時のBGM
		}

		// Unlike a clear, leftover drops are destroyed rather than collected.
		foreach( DropItem dropItem in owner.dropItems )
		{
			Object.Destroy( dropItem.gameObject );
		}
		owner.dropItems.Clear();
		
		if (Singleton<GlobalDataManager>.I.DL_DownloadScene)
		{
			//DL中に失敗した場合

			//ダイアログを強制解除
			UI_DownLoad_All.OverDownload();

			//ゲームオーバーの表示を出す
			Singleton<InGameManager>.I.FailedQuest();
		}
	}

	private void Fail()
	{
		Singleton<SoundManager>.I.StopBGM(0f);
		// During a download no retire is sent; OnEnter shows the game-over display itself.
		if( !Singleton<GlobalDataManager>.I.DL_DownloadScene )
			RequestQuestRetire();
	}

	public override IState Update()
	{
		return this;
	}

	public override void OnExit( IState next )
	{
	}

	private void RequestQuestRetire()
	{
		QuestRetireSendParam param = new QuestRetireSendParam( Singleton<InGameManager>.I.result );
		param.qt = Singleton<GlobalDataManager>.I.m_CurrentGeneratedQuest.qt;
		param.guildevent = Singleton<InGameManager>.I.IsPointQuest ? 1 : 0;
		param.gt = (int)Singleton<CoopManager>.I.gameType;
		// On a server error a Yes/No dialog opens: Yes resends the same request, No goes to the
		// Fatal scene. On success the player status is updated before the game-over display.
		Singleton<NetworkManager>.I.Request( QuestRetireModel.URL, param, ( QuestRetireModel ret ) =>
		{
			if( ret.Error != Nwerr.NWERR_OK )
			{
				Singleton<UIManager>.I.CommonUI.OpenDialog( Dialog.Type.YesNo, ret.Error, ( dlgResult ) => 
				{
					if( dlgResult == Dialog.Result.Yes )
					{
						RequestQuestRetire();
					}
					else
					{
						SceneManager.ChangeOutGame( OutGameManager.Scene.Fatal );
					}
				} );
				return;
			}

			Singleton<GlobalDataManager>.I.m_Player.status = ret.result.userStatus;
			//失敗したらGameOverの表示にする　①
			Singleton<InGameManager>.I.FailedQuest();
		} );
	}
}
