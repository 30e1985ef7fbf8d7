/*
 * Runs the sell screen, which switches between a weapon list and an accessory list. Open fills
 * both lists and wires their close callbacks. Each close callback reads the current
 * multi-selection, builds a single-item or multi-item confirmation and, on Yes, sends the selected
 * ids to the server. RequestWeaponSell stores the new gold, replaces the whole weapon stock with
 * the server's list, refreshes decks and reports the sale before returning to WeaponTop. The
 * scene-change hook lets whichever list is visible run its own transition first.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Linq;

public partial class UI_Inn : UIController {
	/////////////////////////////////////////////////////////////////
	//
	// 武器売却 
	//
	public partial class State_WeaponSell : State_Base {
		public override void Open() {
			Singleton< OutGameManager >.I.Menu.CloseTopMenu();
			Singleton< OutGameManager >.I.Menu.OpenBottomMenu();

			owner.m_PlaceInn.SetActive( false );
			owner.m_PlaceWeapon.SetActive( true );
			owner.m_PlaceWeaponSell.SetActive( true );
			owner.m_WeaponShop.Play( UI_WeaponShop.Anim.Sell_In, null );

			var equipments = new List< UnitModel.Param >();
			foreach ( var deck in Singleton< GlobalDataManager >.I.m_Player.decks ) {
				var deck_equipments = deck.units.Where( u => u.uwId != "0" );
				equipments.AddRange( deck_equipments );
			}
			
			owner.m_WeaponSellList.gameObject.SetActive( true );
			owner.m_WeaponSellList.UpdateMoney( 0 );
			owner.m_WeaponSellList.Open( Singleton< GlobalDataManager >.I.m_Player.stockWeapons, Vector3.zero, equipments );

			owner.m_WeaponSellList.m_OnClose = ( weapon )=>{
				// ここで選択決定した武器が取れる
				List<WeaponModel.Param> selectWeapons = owner.m_WeaponSellList.m_SelectWeapons;
				if ( selectWeapons == null || selectWeapons.Count == 0 ) { // 戻る	
					owner.m_StateContext.ChangeState( State.WeaponTop );
				} else {	// SELECTED!
					// sort
					string message = string.Empty;

					// A single sale shows that weapon's name and its sMoney.
					if ( selectWeapons.Count == 1 ) {
						var sw = selectWeapons[0];
						message += string.Format( Singleton< MessageManager >.I.GetMessage( Message.Common_msg.WEAPON_SELL_CONFIRM ), sw.name, sw.sMoney);
					} else {
						int sellMoney = 0;
						// The list is sorted in place by descending rarity so that the same-rarity
						// weapons below fall under one heading.
						selectWeapons.Sort( ( a, b ) => {
							return b.rarity - a.rarity;
						});

						selectWeapons.ForEach( x => {
							sellMoney += x.sMoney;
						});

						string materials = string.Empty;
						int currentRarity = -1;
						foreach ( var item in selectWeapons ) {
							// A heading is written whenever the rarity changes, except for rarity
							// 6 and above. For example, rarities 5,5,3 give heading 5, two names,
							// a blank line, heading 3, one name. With 6,5, the rarity-6 name comes
							// first without a heading, and the heading for 5 gets no preceding
							// blank line because currentRarity is still -1.
							if ( item.rarity != currentRarity && item.rarity < 6 ) {
								if ( currentRarity != -1 ) {
									materials += "\n";
								}
								// The message id is offset from WEAPON_RARELITY_0 by rarity minus
								// one, so rarity 1 maps to WEAPON_RARELITY_0 and rarity 3 to the
								// id two past it.
								materials += Singleton< MessageManager >.I.GetMessage( Message.Common_msg.WEAPON_RARELITY_0 + (item.rarity-1) ) + '\n';
								currentRarity = item.rarity;
							}				
							materials += string.Format( Singleton< MessageManager >.I.GetMessage( Message.Common_msg.WEAPON_SELL_NAME ), item.name ) + '\n';
						}
						materials += '\n';

						message += string.Format( Singleton< MessageManager >.I.GetMessage( Message.Common_msg.WEAPON_SELL_CONFIRM_MULTI ), materials, sellMoney );
					}

					Singleton< UIManager >.I.CommonUI.OpenDialog( Dialog.Type.YesNo, message, ( sel ) => {
						if ( sel == Dialog.Result.No ) {
							// No reopens the weapon list with the equipped units gathered in Open;
							// Yes sends every selected uwId.
							owner.m_WeaponSellList.Open( Singleton< GlobalDataManager >.I.m_Player.stockWeapons, Vector3.zero, equipments );
						} else {
							var sendParam = new DeckSellWeaponSendParam();
							sendParam.SetMaterialUwIds( selectWeapons );
							RequestWeaponSell( sendParam, selectWeapons );
						}
					}, true);
				}
			};

			// Only one list is active at a time; switching shows the accessory list, resumes it
			// and then hides the weapon list.
			owner.m_WeaponSellList.m_OnSwitchAccessory = () => {
				owner.m_AccessoryEditList.gameObject.SetActive( true );
				owner.m_AccessoryEditList.Resume();
				owner.m_WeaponSellList.gameObject.SetActive( false );
			};

			owner.m_WeaponSellList.m_OnUpdateWeapon = ( weapon )=>{
			};

			owner.m_AccessoryEditList.Setup();
			owner.m_AccessoryEditList.m_OnClose = (accessory) => {
				// ここで選択決定した武器が取れる
				List<AccessoryModel.Param> selectAccessories = owner.m_AccessoryEditList.GetSelectedList();
				// As with weapons, a null or empty selection returns to WeaponTop.
				if ( selectAccessories == null || selectAccessories.Count == 0 ) { // 戻る	
					owner.m_StateContext.ChangeState( State.WeaponTop );
				} else {	// SELECTED!
					string message = string.Empty;

					if ( selectAccessories.Count == 1 ) {
						var sw = selectAccessories[0];
						message = string.Format( Singleton< MessageManager >.I.GetMessage( Message.Common_msg.ACCESSORY_SELL_CONFIRM ), sw.name, sw.sMoney);
					} else {
						int sellMoney = 0;
						selectAccessories.ForEach( x => {
							sellMoney += x.sMoney;
						});
						// Multiple accessories are summarised as a count and a total price, with
						// no per-item listing.
						message = string.Format( Singleton< MessageManager >.I.GetMessage( Message.Common_msg.ACCESSORY_SELL_CONFIRM_MULTI ), selectAccessories.Count, sellMoney );
					}

					// Dialog
					Singleton< UIManager >.I.CommonUI.OpenDialog( Dialog.Type.YesNo, message, ( sel ) => {
						if ( sel == Dialog.Result.No ) {
							// No returns via ReOpen rather than a fresh Open of the accessory
							// list.
							owner.m_AccessoryEditList.ReOpen();
						} else {
							var sendParam = new DeckSellAccessorySendParam();
							sendParam.SetMaterialUaIds( selectAccessories );
							RequestAccessorySell( sendParam, selectAccessories );
						}
					}, false);
				}
			};

			owner.m_AccessoryEditList.m_OnSwitchWeapon = () => {
				owner.m_AccessoryEditList.gameObject.SetActive( false );
				owner.m_WeaponSellList.gameObject.SetActive( true );
				owner.m_WeaponSellList.Resume();
			};

			owner.m_AccessoryEditList.m_OnUpdateAccessory = ( accessory )=>{
			};

			// メニュー移動があった場合に演出
			Singleton< OutGameManager >.I.m_OnChangeScene = ( oncomplete ) => {
				// The weapon list is checked first, then the accessory list; if neither is
				// showing, the change proceeds immediately.
				if ( owner.m_WeaponSellList.isActiveAndEnabled ) {
					owner.m_WeaponSellList.menuButtonWeaponUpdate( oncomplete );
				} else if ( owner.m_AccessoryEditList.isActiveAndEnabled ) {
					owner.m_AccessoryEditList.menuButtonAccessoryUpdate( oncomplete );
				} else {
					oncomplete();
				}
			};
		}

		void RequestWeaponSell( DeckSellWeaponSendParam sendParam, List<WeaponModel.Param> weapons ) {
			Singleton< UIManager >.I.CommonUI.FrontalCollider = true;

			Singleton< NetworkManager >.I.Request< DeckSellWeaponSendParam, DeckSellWeaponModel >( DeckSellWeaponModel.URL, sendParam, ( ret ) => {
				switch ( ret.Error ) {
				case Error.None:
					Singleton< UIManager >.I.CommonUI.FrontalCollider = false;

					Singleton< GlobalDataManager >.I.m_Player.status.gold = ret.result.money;
					// The sale amount goes to the weapon list and the gold label on the accessory
					// list is refreshed, so either list shows current gold.
					owner.m_WeaponSellList.UpdateMoney( ret.result.sellMoney );
					owner.m_AccessoryEditList.UpdateGoldLabel();
					Singleton< OutGameManager >.I.Menu.RefreshTopMenu();

					// ベース取得
					// オートコンプリートで直接自分自身の配列にマージするので
					// ここでサーバーからの結果をセットしても良いのだが
					// セットするとサーバーで更新処理されなかった場合配列サイズが壊れるので
					// ここで上書きする
					Singleton< GlobalDataManager >.I.m_Player.stockWeapons = ret.result.weapons;
					Singleton< GlobalDataManager >.I.m_Player.RefreshDecks();

					// SEコール
					Singleton< SoundManager >.I.Play( SoundManager.SE.sell, false );

					string message = string.Empty;
					// The report uses the count of weapons passed in, not anything in the
					// response, and its OK button returns to WeaponTop.
					if ( weapons.Count == 1 ) {
						string name = weapons[ 0 ].name;
						message = string.Format( Singleton< MessageManager >.I.GetMessage( Message.Common_msg.WEAPON_SELL_REPORT ), name, ret.result.sellMoney );
					} else {
						message = string.Format( Singleton< MessageManager >.I.GetMessage( Message.Common_msg.WEAPON_SELL_REPORT_MULTI ), weapons.Count, ret.result.sellMoney );
					}
					Singleton< UIManager >.I.CommonUI.OpenDialog( Dialog.Type.OK, message, ( s ) => {
						owner.m_StateContext.ChangeState( State.WeaponTop );
					}, false);
					break;

				// These two errors end the sale without a retry: after OK the collider is cleared
				// and the state returns to WeaponTop.
				case Error.ERR_DECK_EMPTY_WEAPON_ID:
				case Error.ERR_DECK_NOT_SELL_WEAPON:
					Singleton< UIManager >.I.CommonUI.OpenDialog( Dialog.Type.OK, ret.Error, ( s ) => {
						Singleton< UIManager >.I.CommonUI.FrontalCollider = false;
						owner.m_StateContext.ChangeState( State.WeaponTop );
					});

					break;
				// On Yes the same request is resent, and the resend raises the collider again; on
				// No the collider is cleared before leaving for the Fatal scene.
				default:
					Singleton< UIManager >.I.CommonUI.OpenDialog( Dialog.Type.YesNo, ret.Error, ( s ) => {
						if ( s == Dialog.Result.Yes ) {
							RequestWeaponSell( sendParam, weapons );
						} else {
							Singleton< UIManager >.I.CommonUI.FrontalCollider = false;
							SceneManager.ChangeOutGame( OutGameManager.Scene.Fatal );
						}
					} );
					break;
				}
			} );
		}
	}
}
