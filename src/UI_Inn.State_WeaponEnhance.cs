/*
 * Runs the weapon enhancement state's server calls, cleanup and one-time tutorial talk, plus the
 * state that plays an enhancement or evolution effect. PullWeaponCompoData fetches the data for a
 * weapon's next level and caches it in owner.m_CacheLeveledUpData by uwId. RequestWeaponCompo
 * performs the enhancement and then replaces the old weapon in the player's stock with the one the
 * server returns. Each request sets FrontalCollider before it is sent and clears it on success.
 * State_WeaponEnhanceExec runs whatever action the caller stored in owner.m_WeaponCreateExecAction
 * before switching to that state.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public partial class UI_Inn : UIController {
	/////////////////////////////////////////////////////////////////
	//
	// 武器強化
	//
	public partial class State_WeaponEnhance : State_Base {
		void PullWeaponCompoData( WeaponModel.Param weapon, Action<bool, DeckGetCompoWeaponDataListModel.Param> onComplete ) {
			// A cached entry is returned without a request; the evolution state removes the old
			// and new uwIds from this cache so that evolved weapons are fetched again.
			if ( owner.m_CacheLeveledUpData.ContainsKey( weapon.uwId ) ) {
				onComplete( true, owner.m_CacheLeveledUpData[ weapon.uwId ] );
				return;
			}

			// A weapon already at its cap, for example level 10 with levelMax 10 (11 > 10),
			// reports success with null data, sends no request and caches nothing.
			int level = weapon.level + 1;
			if ( level > weapon.levelMax ) {
				onComplete( true, null );
				return;
			}

			var sendParam = new DeckGetCompoWeaponDataListSendParam();
			// The request is keyed by the master weaponId, while the cache is keyed by the owned
			// weapon's uwId.
			sendParam.wId = weapon.weaponId;

			Singleton< UIManager >.I.CommonUI.FrontalCollider = true;

			Singleton< NetworkManager >.I.Request< DeckGetCompoWeaponDataListSendParam, DeckGetCompoWeaponDataListModel >( DeckGetCompoWeaponDataListModel.URL, sendParam, ( ret ) => {
				switch ( ret.Error ) {
				case Error.None:
					Singleton< UIManager >.I.CommonUI.FrontalCollider = false;
					owner.m_CacheLeveledUpData.Add( weapon.uwId, ret.result );
					onComplete( true, ret.result );
					break;
				default:
					// Errors never reach onComplete: Yes re-enters the whole method, so the cache
					// and level checks run again, and No leaves for the Fatal scene.
					Singleton< UIManager >.I.CommonUI.OpenDialog( Dialog.Type.YesNo, ret.Error, ( sel ) => {
						if ( sel == Dialog.Result.Yes ) {
							PullWeaponCompoData( weapon, onComplete );
						} else {
							SceneManager.ChangeOutGame( OutGameManager.Scene.Fatal );
						}
					} );
					break;
				}
			} );
		}

		/// <summary>
		/// Unlike the other requests, a failure here is returned to the caller as (false, null)
		/// after the collider is cleared, with no retry dialog.
		/// </summary>
		void RequestWeaponCompoData( DeckGetCompoWeaponDataSendParam sendParam, Action<bool, DeckGetCompoWeaponDataModel.Param> onComplete ) {
			Singleton< UIManager >.I.CommonUI.FrontalCollider = true;

			Singleton< NetworkManager >.I.Request< DeckGetCompoWeaponDataSendParam, DeckGetCompoWeaponDataModel >( DeckGetCompoWeaponDataModel.URL, sendParam, ( ret ) => {
				switch ( ret.Error ) {
				case Error.None:
					Singleton< UIManager >.I.CommonUI.FrontalCollider = false;
					onComplete( true, ret.result );
					break;
				default:
					// 呼び出し元で処理するのでここでは特に処理しない
					Singleton< UIManager >.I.CommonUI.FrontalCollider = false;
					onComplete( false, null );
					break;
				}
			} );
		}

		void RequestWeaponCompo( DeckCompoWeaponSendParam sendParam, Action<bool, WeaponModel.Param, WeaponModel.Param> onComplete ) {
			Singleton< UIManager >.I.CommonUI.FrontalCollider = true;

			Singleton< NetworkManager >.I.Request< DeckCompoWeaponSendParam, DeckCompoWeaponModel >( DeckCompoWeaponModel.URL, sendParam, ( ret ) => {
				switch ( ret.Error ) {
				case Error.None:
					Singleton< UIManager >.I.CommonUI.FrontalCollider = false;

					var w1 = Singleton< GlobalDataManager >.I.m_Player.stockWeapons.Find( w => w.uwId == sendParam.uwId );
					var w2 = ret.result.weapon;
					// The old entry is removed before the server's weapon is added so that the
					// stock holds one entry per uwId, and decks are refreshed only after the stock
					// is updated.
					Singleton< GlobalDataManager >.I.m_Player.stockWeapons.Remove( w1 );
					Singleton< GlobalDataManager >.I.m_Player.stockWeapons.Add( w2 );
					Singleton< GlobalDataManager >.I.m_Player.RefreshDecks();

					Singleton< GlobalDataManager >.I.m_Player.status.gold = ret.result.money;
					Singleton< OutGameManager >.I.Menu.RefreshTopMenu();

					// The callback receives the pre-enhancement object found in stock and the new
					// object from the server.
					onComplete( true, w1, w2 );
					break;
				default:
					Singleton< UIManager >.I.CommonUI.OpenDialog( Dialog.Type.YesNo, ret.Error, ( s ) => {
						if ( s == Dialog.Result.Yes ) {
							RequestWeaponCompo( sendParam, onComplete );
						} else {
							SceneManager.ChangeOutGame( OutGameManager.Scene.Fatal );
						}
					} );
					break;
				}
			} );
		}

		/// <summary>
		/// Disposes of the detail panel, the list contents and any open talk before the base close
		/// runs.
		/// </summary>
		public override void Close( State nextState, Action onComplete ) {
			if ( m_WeaponEnhanceDetail != null ) {
				GameObject.Destroy( m_WeaponEnhanceDetail.gameObject );
				m_WeaponEnhanceDetail = null;
			}

			owner.m_WeaponEnhanceList.ClearList();
			owner.m_WeaponEnhanceList.gameObject.SetActive( false );
			DestroySimpleTalk();

			base.Close( nextState, onComplete );
		}

		/// <summary>
		/// The talk is shown at most once: only after the enhancement tutorial has ended and while
		/// the "weapon_enhance_end" flag is unset, and the flag is set only when the talk is
		/// closed.
		/// </summary>
		private void TutorialSimpleTalk() {
			if ( Singleton< GlobalDataManager >.I.m_Tutorial.IsWeaponEnhanceTutorialEnd() == false ) {
				return;
			}
			if ( Singleton< GlobalDataManager >.I.m_CommonSaveData.read.IsTutorial( "weapon_enhance_end" ) ) {
				return;
			}
			Singleton< OutGameManager >.I.Menu.OpenBottomMenu();

			UI_SimpleTalk simpleTalk = CreateSimpleTalk( Singleton< UIManager >.I.SystemGUIParent );
			UI_SimpleTalk.OpenInfo openInfo = new UI_SimpleTalk.OpenInfo();

			UI_SimpleTalk.PageInfo pi1 = new UI_SimpleTalk.PageInfo();
			pi1.m_Body = Singleton< MessageManager >.I.GetMessage( Message.Common_msg.TUTO_TALK_WEAPON_END_0 );
			pi1.SetCharacter( CardModel.Param.NPCIndex.Baron );
			openInfo.m_PageInfos.Add( pi1 );

			UI_SimpleTalk.PageInfo pi2 = new UI_SimpleTalk.PageInfo();
			pi2.m_Body = Singleton< MessageManager >.I.GetMessage( Message.Common_msg.TUTO_TALK_WEAPON_END_1 );
			pi2.SetCharacter( CardModel.Param.NPCIndex.Baron );
			openInfo.m_PageInfos.Add( pi2 );

			simpleTalk.Open( openInfo, () => {
				Singleton< GlobalDataManager >.I.m_CommonSaveData.read.SetTutorial( "weapon_enhance_end" );
				DestroySimpleTalk();
			} );
		}

		private UI_SimpleTalk CreateSimpleTalk( GameObject parent ) {
			// Any existing talk is destroyed first, so m_SimpleTalk refers to at most one
			// instance.
			DestroySimpleTalk();
			var obj = Instantiate( Resources.Load( "UI/Prefabs/UI_SimpleTalk" ) ) as GameObject;
			obj.transform.parent = parent.transform;
			obj.transform.localScale = Vector3.one;
			m_SimpleTalk = obj.GetComponent< UI_SimpleTalk >();
			return m_SimpleTalk;
		}

		private void DestroySimpleTalk() {
			if(  m_SimpleTalk != null ){
				GameObject.Destroy( m_SimpleTalk.gameObject );
				m_SimpleTalk = null;
			}
		}
	}

	/////////////////////////////////////////////////////////////////
	//
	// 強化演出
	//
	public class State_WeaponEnhanceExec : State_Base {
		public override void Open() {
			Singleton< OutGameManager >.I.Menu.CloseTopMenu();
			Singleton< OutGameManager >.I.Menu.CloseBottomMenu();

			owner.m_PlaceInn.SetActive( false );
			owner.m_PlaceWeapon.SetActive( true );
			// The action must be assigned before changing to this state, or this call runs a stale
			// or unset action.
			owner.m_WeaponCreateExecAction();
		}
	}
}
