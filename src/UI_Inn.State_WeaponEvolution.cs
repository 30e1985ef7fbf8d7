/*
 * Runs the weapon evolution menu. Open gathers the units equipped across all decks and opens the
 * evolution list, and picking a weapon spawns a detail panel. On confirm, if the panel reports
 * enough cost and an available evolution, the player confirms in a dialog and RequestWeaponEvolve
 * updates the stock, items and gold. The state then clears stale cache entries, stores a playback
 * action and switches to State_WeaponEvolutionExec, whose effect returns to this state when it
 * finishes. Otherwise a single warning explains the first unmet requirement.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Linq;

public partial class UI_Inn : UIController {
	/////////////////////////////////////////////////////////////////
	//
	// 進化メニュー
	//
	public class State_WeaponEvolution : State_Base {
		/// <summary>
		/// At most one detail panel is kept; it is destroyed before a new one is made, after a
		/// request, on back and in Close.
		/// </summary>
		UI_WeaponDetail m_WeaponDetail = null;

		public override void Open() {
			Singleton< OutGameManager >.I.Menu.CloseTopMenu();
			Singleton< OutGameManager >.I.Menu.OpenBottomMenu();

			owner.m_PlaceInn.SetActive( false );
			owner.m_PlaceWeapon.SetActive( true );
			owner.m_PlaceWeaponCreate.SetActive( true );
			owner.m_WeaponShop.Play( UI_WeaponShop.Anim.Evolution_In, null );

			var equipments = new List< UnitModel.Param >();
			foreach ( var deck in Singleton< GlobalDataManager >.I.m_Player.decks ) {
				// Units whose uwId is "0" are left out; the rest are handed to the list as
				// equipped units.
				var deck_equipments = deck.units.Where( u => u.uwId != "0" );
				equipments.AddRange( deck_equipments );
			}

			owner.m_WeaponEvolutionList.gameObject.SetActive( true );
			owner.m_WeaponEvolutionList.UpdateMoney( 0 );
			owner.m_WeaponEvolutionList.Open( Singleton< GlobalDataManager >.I.m_Player.stockWeapons, Vector3.zero, equipments );

			owner.m_WeaponEvolutionList.m_OnClose = ( weapon )=>{
				// A null weapon means the list was backed out of, which returns to WeaponTop.
				if ( weapon != null ) {	// SELECTED!

					// instance detail
					if ( m_WeaponDetail != null ) {
						GameObject.Destroy( m_WeaponDetail.gameObject );
						m_WeaponDetail = null;
					}
					var go = Instantiate( Resources.Load( "UI/Prefabs/UI_WeaponEvolutionDetail" ) ) as GameObject;
					go.transform.parent = owner.m_WeaponEvolutionList.transform;
					go.transform.localScale = Vector3.one;
					go.transform.position = Vector3.zero;

					m_WeaponDetail = go.GetComponent< UI_WeaponDetail >();
					m_WeaponDetail.m_Type = UI_WeaponDetail.Type.Evolve;
					m_WeaponDetail.m_Weapon = weapon;
					m_WeaponDetail.m_OnButton = ( d, bDecide )=> {
						if ( bDecide == true ) {	// 決定ボタンだった
							// Both flags must be true to proceed; otherwise the else branch builds
							// a warning.
							if ( m_WeaponDetail.mEnoughCost && m_WeaponDetail.mHasEvolution ) {
								string message = string.Format( Singleton< MessageManager >.I.GetMessage( Message.Common_msg.WEAPON_EVOL_CONFIRM ) , weapon.name);
								Singleton< UIManager >.I.CommonUI.OpenDialog( Dialog.Type.YesNo, message, ( sel ) => {
									if ( sel == Dialog.Result.No ) {
										return;
									}

									var sendParam = new DeckEvolveWeaponSendParam();
									sendParam.uwId = weapon.uwId;

									RequestWeaponEvolve( sendParam, ( bSuccess, weaponOld, weaponNew ) => {
										if ( bSuccess == true ) {
											// 進化に成功した場合
											// 最新データになるように成長先の武器のキャッシュを削除
											if( owner.m_CacheLeveledUpData != null ){
												// Both uwIds are removed so that PullWeaponCompoData
												// requests fresh next-level data rather than reusing
												// the pre-evolution entry.
												Dictionary<string, DeckGetCompoWeaponDataListModel.Param> data = owner.m_CacheLeveledUpData;
												if ( data.ContainsKey( weaponOld.uwId ) ) {
													data.Remove( weaponOld.uwId );
												}
												if ( data.ContainsKey( weaponNew.uwId ) ) {
													data.Remove( weaponNew.uwId );
												}
											}

											// This is stored before ChangeState because the exec
											// state's Open invokes it immediately; when playback
											// finishes, control returns to this evolution state.
											owner.m_WeaponCreateExecAction = () => {
												// create演出再生且つ
												owner.m_WeaponShop.PlayEvolution( weaponOld, weaponNew, () => {
													owner.m_StateContext.ChangeState( State.WeaponEvolution );
												} );
											};
											owner.m_StateContext.ChangeState( State.WeaponEvolutionExec );

											if ( m_WeaponDetail != null ) {
												GameObject.Destroy( m_WeaponDetail.gameObject );
												m_WeaponDetail = null;
											}
											// The panel is destroyed and the new weapon's model
											// loaded after the state change has been requested.
											owner.LoadCharacterWeapon( weaponNew );
										} else {
											// エラーが起こった場合、通信失敗が起こらない限りエラーにはならないと思われるので
											// 処理はしない。
											if ( m_WeaponDetail != null ) {
												GameObject.Destroy( m_WeaponDetail.gameObject );
												m_WeaponDetail = null;
											}
										}
									} );
								}, false);
							} else {
								string message = string.Empty;
								// Only the first failing check, in this order, is reported; for
								// example, an available evolution with too low a level shows only
								// the level warning. If no check fails, the dialog text stays
								// empty.
								if ( !m_WeaponDetail.mHasEvolution ) {
									message += Singleton<MessageManager>.I.GetMessage( Message.Common_msg.WEAPON_EVOL_WARN_LIMIT );
								} else if ( !m_WeaponDetail.mEnoughLevel ) {
									message += Singleton< MessageManager >.I.GetMessage( Message.Common_msg.WEAPON_EVOL_WARN_LESS_LV );
								} else if ( !m_WeaponDetail.mEnoughGold ) {
									message += Singleton< MessageManager >.I.GetMessage( Message.Common_msg.WEAPON_GOLD_SHORTAGE );
								} else if ( !m_WeaponDetail.mEnoughMaterial ) {
									message += Singleton< MessageManager >.I.GetMessage( Message.Common_msg.WEAPON_EVOL_WARN_LESS_RUNE );
								}
								Singleton< UIManager >.I.CommonUI.OpenDialog( Dialog.Type.OK, message, null, false);
							}
						} else {	// 戻る
							// destroy detail
							if ( m_WeaponDetail != null ) {
								GameObject.Destroy( m_WeaponDetail.gameObject );
								m_WeaponDetail = null;
							}
							// 合成一覧へ戻る
							owner.m_WeaponEvolutionList.Open( Singleton< GlobalDataManager >.I.m_Player.stockWeapons, Vector3.zero, equipments );
						}
					};
					m_WeaponDetail.Open();
				} else {	// 戻る
					owner.m_StateContext.ChangeState( State.WeaponTop );
				}
			};

			// メニュー移動があった場合に演出
			Singleton< OutGameManager >.I.m_OnChangeScene = ( oncomplete ) => {
				// If the list is showing, it runs its own transition and calls oncomplete itself;
				// otherwise the scene change continues at once.
				if ( owner.m_WeaponEvolutionList.isActiveAndEnabled ) {
					owner.m_WeaponEvolutionList.menuButtonWeaponUpdate( oncomplete );
				} else {
					oncomplete();
				}
			};
		}

		/// <summary>
		/// Behaves like the enhancement request, but it also replaces stockItems with the server's
		/// items and unlocks achievements after onComplete returns.
		/// </summary>
		void RequestWeaponEvolve( DeckEvolveWeaponSendParam sendParam, Action<bool, WeaponModel.Param, WeaponModel.Param> onComplete ) {
			Singleton< UIManager >.I.CommonUI.FrontalCollider = true;

			Singleton< NetworkManager >.I.Request< DeckEvolveWeaponSendParam, DeckEvolveWeaponModel >( DeckEvolveWeaponModel.URL, sendParam, ( ret ) => {
				switch ( ret.Error ) {
				case Error.None:
					Singleton< UIManager >.I.CommonUI.FrontalCollider = false;

					var w1 = Singleton< GlobalDataManager >.I.m_Player.stockWeapons.Find( w => w.uwId == sendParam.uwId );
					var w2 = ret.result.weapon;
					Singleton< GlobalDataManager >.I.m_Player.stockItems = ret.result.items;
					Singleton< GlobalDataManager >.I.m_Player.stockWeapons.Remove( w1 );
					Singleton< GlobalDataManager >.I.m_Player.stockWeapons.Add( w2 );
					Singleton< GlobalDataManager >.I.m_Player.RefreshDecks();

					Singleton< GlobalDataManager >.I.m_Player.status.gold = ret.result.money;
					Singleton< OutGameManager >.I.Menu.RefreshTopMenu();

					onComplete( true, w1, w2 );

					// アチーブ達成
					NetworkNative.unlockAchievements( ret.result.achievements );

					break;
				default:
					Singleton< UIManager >.I.CommonUI.OpenDialog( Dialog.Type.YesNo, ret.Error, ( s ) => {
						if ( s == Dialog.Result.Yes ) {
							RequestWeaponEvolve( sendParam, onComplete );
						} else {
							SceneManager.ChangeOutGame( OutGameManager.Scene.Fatal );
						}
					} );
					break;
				}
			} );
		}

		/// <summary>
		/// Destroys the detail panel and hides the emptied list before the base close runs.
		/// </summary>
		public override void Close( State nextState, Action onComplete ) {
			if ( m_WeaponDetail != null ) {
				GameObject.Destroy( m_WeaponDetail.gameObject );
				m_WeaponDetail = null;
			}

			owner.m_WeaponEvolutionList.ClearList();
			owner.m_WeaponEvolutionList.gameObject.SetActive( false );
			base.Close( nextState, onComplete );
		}
	}

	/////////////////////////////////////////////////////////////////
	//
	// 進化演出
	//
	public class State_WeaponEvolutionExec : State_WeaponEnhanceExec {
		public override void Open() {
			// The base Open hides the menus, shows the weapon place and runs
			// owner.m_WeaponCreateExecAction.
			base.Open();

			owner.m_PlaceInn.SetActive( false );
		}
	}
}
