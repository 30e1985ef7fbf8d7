/*
 * Routes inn-screen button clicks into state changes. It also runs the weapon and accessory equip
 * editors for one unit, and opens the unit enhance tree. OnButton changes m_StateContext's state
 * by button name, then passes the click to whichever state is current. ShowWeaponEdit fills the
 * weapon list and wires callbacks so the player can move between the weapon and accessory lists.
 * Each committed choice goes to RequestWeaponUpdate or RequestAttachmentUpdate, which replace the
 * player's decks from the server reply. Weapon changes then reload 3D weapon models through
 * LoadCharacterWeapon. A hook on OutGameManager.m_OnChangeScene lets a pending choice be sent
 * before a scene change completes.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using App.Network;

public partial class UI_Inn : UIController
{
    // ------------------------------------------------------------
	// ボタンコールバック
	// ------------------------------------------------------------
	private void OnButton( GameObject buttonObj)
    {
        // Cases match on the GameObject name. Most cases only break, so the click is still
        // forwarded at the end, and it reaches the state set just above. Names that match no case
        // are only forwarded.
        switch (buttonObj.name)
        {
            case "Button Top Back":
                SceneManager.ChangeOutGame( OutGameManager.Scene.Area );
                break;
            case "backbutton":
                // Acts only from the two PvP deck scenes. It raises that scene's static re-entry
                // flag and then changes to Area. From any other scene this case does nothing
                // beyond the forwarding below.
                if( Singleton<OutGameManager>.I.GetCurrentScene() == OutGameManager.Scene.Pvpdeck )
                {
                    Challenge_List.isEnterPvpDeck = true;
                    Singleton<OutGameManager>.I.ChangeScene( OutGameManager.Scene.Area , true );
                }
                else if( Singleton<OutGameManager>.I.GetCurrentScene() == OutGameManager.Scene.Pvp_charts_Deck )
                {
                    PVP_Charts.isEnterPvpchartsdeck = true;
                    Singleton<OutGameManager>.I.ChangeScene( OutGameManager.Scene.Area , true );
                }
                break;
            case "Button (btn_town_buki)":
                m_StateContext.ChangeState( State.WeaponEnter );
                break;
            case "Button (CardEdit) Inn":
            case "Button (Pvp CardEdit) Inn":
                //　ダイアログが出るかもしれないので 画面表示を上だけにしない
                SetOverAll( true );
                m_StateContext.ChangeState( State.InnCardEdit );
                break;
            case "Button (btn_follow_entry)":
                //　ダイアログが出るかもしれないので 画面表示を上だけにしない
                SetOverAll( true );
                m_StateContext.ChangeState( State.InnFollowerEdit );
                break;
            case "Button (btn_follow_entry_disable)":
                // Returns instead of breaking, so the disabled follow-entry button is never
                // forwarded to the current state.
                return;
            case "Button (btn_back) Inn":
                //　ダイアログが出るかもしれないので 画面表示を上だけにしない
                SetOverAll( true );
                m_StateContext.ChangeState( State.InnExit );
                break;
            case "Button (btn_back) WeaponEnhance":
                m_StateContext.ChangeState( State.WeaponTop );
                break;
            case "Button (Enhance) WeaponTop":
                m_StateContext.ChangeState( State.WeaponEnhance );
                break;
            case "Button (Evolution) WeaponTop":
                m_StateContext.ChangeState( State.WeaponEvolution );
                break;
            case "Button (Sell) WeaponTop":
                // When the tutorial has not unlocked selling, a locked-menu OK dialog opens and
                // the state stays as it was. The click is still forwarded below.
                if( Singleton<GlobalDataManager>.I.m_Tutorial.IsEnableSellWeapon() == true )
                {
                    m_StateContext.ChangeState( State.WeaponSell );
                }
                else
                {
                    string message = Singleton<MessageManager>.I.GetMessage( Message.Common_msg.MENU_WARN_LOCKED );
                    Singleton<UIManager>.I.CommonUI.OpenDialog( Dialog.Type.OK, message );
                }
                break;
            case "Button (btn_back) WeaponTop":
                // When m_EnterWeaponDirectly is set, back leaves for the Inn scene through a scene
                // change instead of moving to the WeaponExit state.
                if (m_EnterWeaponDirectly)
                {
                  SceneManager.ChangeOutGame( OutGameManager.Scene.Inn );
                } else {
                  m_StateContext.ChangeState( State.WeaponExit );
                }
                break;
            case "Button (Trade) WeaponTop":
                m_StateContext.ChangeState( State.WeaponTrade );
                break;
            case "Button (CharaTrade) Inn":
                //　ダイアログが出るかもしれないので 画面表示を上だけにしない
                SetOverAll( true );
                m_StateContext.ChangeState( State.CardTrade );
                break;
        }
        // Runs after any ChangeState above, so a button that switches state is handled by the new
        // state, not the old one.
        m_StateContext.State.OnButton( buttonObj );
    }

	/// <summary>
	/// ボタンプレスコールバック
	/// </summary>
	private void OnButtonPress( GameObject buttonObj ) {
        m_StateContext.State.OnButtonPress( buttonObj );
    }

	/// <summary>
	/// ボタンリリースコールバック
	/// </summary>
	private void OnButtonRelease( GameObject buttonObj ) {
        m_StateContext.State.OnButtonRelease( buttonObj );
    }
	
	/// <summary>
	/// ボタンドラッグアウトコールバック
	/// </summary>
	private void OnButtonDragOut( GameObject buttonObj ) {
        m_StateContext.State.OnButtonDragOut( buttonObj );
    }

    /// <summary>
    /// editUnit and the two list references are captured by every callback set here. onClose runs
    /// once the weapon or accessory list is closed, whether or not the request succeeds. The
    /// scene-change hook replaces both lists' m_OnClose with handlers that never call it.
    /// </summary>
    void ShowWeaponEdit( UnitModel.Param unit, Action onClose = null )
    {
        var editUnit = unit;
        var weaponEditList = m_InnWeaponEditList;
        var accessoryEditList = m_AccessoryEquipList;
        weaponEditList.gameObject.SetActive( true );

        // The stock weapons the player owns are filtered to the weapon type of the unit's card.
        IEnumerable<WeaponModel.Param> weaponsInStock = from w
          in Singleton<GlobalDataManager>.I.m_Player.stockWeapons
          where w.WeaponType == editUnit.Card.WeaponType
                         select w;
        List<WeaponModel.Param> weapons = weaponsInStock.ToList();

        IEnumerable<WeaponModel.Param> weaponDefaultP = from w
            in Singleton<GlobalDataManager>.I.m_Environment.defaultWeapons.weapons
            where w.WeaponType == editUnit.Card.WeaponType
                            select w;
        // Only the first default weapon of the matching type is used, and it goes to index 0 ahead
        // of the stock. If none matches, the list holds stock weapons only.
        WeaponModel.Param weaponDefault = weaponDefaultP.FirstOrDefault( );
        if ( weaponDefault != null) {
          weapons.Insert (0, weaponDefault);
        }
        List<UnitModel.Param> equipmentsWeapon = new List<UnitModel.Param>();
        // Collects units from every deck, not just the current one, whose uwId is not "0". For
        // example, units with uwId "0", "12" and "0" add only the "12" unit. This list is passed
        // to Open as the equipped units.
        Singleton<GlobalDataManager>.I.m_Player.decks.ForEach( deck => {
            var ret = from u in deck.units where u.uwId != "0" select u;
            equipmentsWeapon.AddRange( ret );
        });

        weaponEditList.cameraPlayer = InnPlayerCamera;
        weaponEditList.Open( weapons, Vector3.zero, equipmentsWeapon, editUnit );
        // Scene-change hook. It replaces m_OnClose on whichever list is active with a version that
        // sends a changed choice, then cancels that list. oncomplete runs only after the request
        // finishes, on success or failure, or at once if nothing changed. That lets the pending
        // scene change wait for the commit. The replacement skips model reloads and the caller's
        // onClose.
        Singleton<OutGameManager>.I.m_OnChangeScene = (Action oncomplete) => {
            if (weaponEditList.gameObject.activeSelf == true) {
                weaponEditList.m_OnClose = ( weapon ) => {
                    // A null weapon, or one with the unit's current uwId, counts as no change, so
                    // no request is sent.
                    bool isChangedWeapon = ( weapon != null ) && ( weapon.uwId != editUnit.Weapon.uwId );
                    if( isChangedWeapon ) {
                        var sendParam = new DeckUpdateEquipmentSendParam();
                        sendParam.ueid = editUnit.ueId;
                        sendParam.uwid = weapon.uwId;
                        RequestWeaponUpdate( sendParam,
                            () => {
                                oncomplete();
                            },
                            () => {
                                oncomplete();
                            });
                    } else {
                        oncomplete();
                    }
                };
                weaponEditList.OnCancelEvent();
            } else {
                accessoryEditList.m_OnClose = ( accessory ) => {
                    bool isChanged = ( accessory != null ) && ( accessory.uaId != editUnit.Accessory.uaId );
                    if( isChanged ) {
                        var sendParam = new DeckUpdateAttachmentSendParam();
                        sendParam.ueid = editUnit.ueId;
                        sendParam.uaid = accessory.uaId;
                        RequestAttachmentUpdate( sendParam,
                          () => {
                              oncomplete();
                          },
                          () => {
                              oncomplete();
                          } );
                    } else {
                        oncomplete();
                    }
                };
                // The accessory list's cancel method is ChancelEvent, while the weapon list's is
                // OnCancelEvent.
                accessoryEditList.ChancelEvent();
            }
        };

        // Normal close of the weapon list. It clears the scene-change hook first, so the hook
        // cannot run again for an editor that has already closed.
        weaponEditList.m_OnClose = ( weapon ) => {
            Singleton<OutGameManager>.I.m_OnChangeScene = null;
            // isChangedSub is worked out before the request, while CurrentDeck still shows the old
            // state. It is true when some hand unit already holds the chosen uwId, meaning the
            // weapon is being taken from that unit.
            bool isChanged = ( weapon != null ) && ( weapon.uwId != editUnit.Weapon.uwId );
            bool isChangedSub = false;
            if ( isChanged ) {
              foreach (UnitModel.Param unit_sub in Singleton<GlobalDataManager>.I.m_Player.CurrentDeck.HandUnits) {
                if (unit_sub.Weapon.uwId == weapon.uwId) {
                  isChangedSub = true;
                  break;
                }
              }
            }
            if( isChanged ) {
                var sendParam = new DeckUpdateEquipmentSendParam();
                sendParam.ueid = editUnit.ueId;
                sendParam.uwid = weapon.uwId;
                // The snatched unit is read before the request. After editUnit's new weapon loads,
                // that unit is given the default weapon model of the same type, and onClose is
                // passed to that final load.
                var snatchedUnit = weaponEditList.GetSnatchedUnit();
                RequestWeaponUpdate( sendParam, () => {
                    if (isChangedSub) {
                      // Reloads the model of every hand unit except editUnit (compared by card
                      // cId) using that unit's Weapon after the decks were refreshed. This covers
                      // the unit the weapon was taken from.
                      foreach (UnitModel.Param unit_sub in Singleton<GlobalDataManager>.I.m_Player.CurrentDeck.HandUnits) {
                        if (unit_sub.Card.cId != editUnit.Card.cId) {
                          LoadCharacterWeapon( unit_sub, unit_sub.Weapon );
                        }
                      }
                    }
                    LoadCharacterWeapon( editUnit, weapon, () => {
                        if( snatchedUnit == null ) {
                            if( onClose != null ) {
                                onClose ();
                            }
                        } else {
                            var defaultWeapon = WeaponModel.GetDefaultWeapon( weapon.WeaponType );
                            LoadCharacterWeapon( snatchedUnit, defaultWeapon, onClose );
                        }
                    } );
                }, onClose );
            } else {
                if( onClose != null ) {
                    onClose ();
                }
            }
        };
        // The accessory list takes over the same player model from the weapon list, is resumed,
        // and only then is the weapon list hidden.
        weaponEditList.m_OnSwitchAccessory = () =>{
            accessoryEditList.gameObject.SetActive( true );
            accessoryEditList.SetModelParent( weaponEditList.Player, Vector3.zero );
            accessoryEditList.Resume();
            weaponEditList.gameObject.SetActive( false );
        };
        // Sends the weapon choice and then always switches to the accessory list: after the model
        // reload on success, right after failure, or at once if nothing changed. On success
        // editUnit.Weapon is set locally, so later comparisons against editUnit use the new id.
        weaponEditList.m_OnUpdateWeapon = ( weapon ) => {
            bool isChanged = ( weapon != null ) && ( weapon.uwId != editUnit.Weapon.uwId );
            if( isChanged ) {
                var sendParam = new DeckUpdateEquipmentSendParam();
                sendParam.ueid = editUnit.ueId;
                sendParam.uwid = weapon.uwId;
                RequestWeaponUpdate( sendParam, () => {
                    editUnit.Weapon = weapon;
                    var snatchedUnit = weaponEditList.GetSnatchedUnit();
                    LoadCharacterWeapon( editUnit, weapon, () => {
                        if( snatchedUnit == null ) {
                            weaponEditList.m_OnSwitchAccessory();
                        } else {
                            var defaultWeapon = WeaponModel.GetDefaultWeapon( weapon.WeaponType );
                            LoadCharacterWeapon( snatchedUnit, defaultWeapon );
                            weaponEditList.m_OnSwitchAccessory();
                        }
                        // Sets FrontalCollider false after the reload chain. On success,
                        // RequestWeaponUpdate has already done so.
                        Singleton<UIManager>.I.CommonUI.FrontalCollider = false;
                    } );
                }, () => {
                    weaponEditList.m_OnSwitchAccessory();
                } );
            } else {
                weaponEditList.m_OnSwitchAccessory();
            }
        };
        accessoryEditList.m_CameraPlayer = InnPlayerCamera;
        accessoryEditList.Setup( editUnit);
        // Closing the accessory list clears the scene-change hook. It reloads no models and calls
        // onClose after the request, whether it succeeds or fails.
        accessoryEditList.m_OnClose = (accessory ) => {
            Singleton<OutGameManager>.I.m_OnChangeScene = null;
            bool isChanged = ( accessory != null ) && ( accessory.uaId != editUnit.Accessory.uaId );
            if( isChanged ) {
                var sendParam = new DeckUpdateAttachmentSendParam();
                sendParam.ueid = editUnit.ueId;
                sendParam.uaid = accessory.uaId;
                var snatchedUnit = weaponEditList.GetSnatchedUnit();
                RequestAttachmentUpdate( sendParam, onClose, onClose );
            } else {
                if( onClose != null ) {
                    onClose ();
                }
            }
        };
        accessoryEditList.m_OnSwitchWeapon = () => {
            weaponEditList.gameObject.SetActive( true );
            weaponEditList.SetModelParent( accessoryEditList.Player, Vector3.zero );
            weaponEditList.Resume();
            accessoryEditList.gameObject.SetActive( false );
        };
        // Mirrors m_OnUpdateWeapon for accessories. On success editUnit.Accessory is updated, then
        // control returns to the weapon list in every outcome.
        accessoryEditList.m_OnUpdateAccessory = ( accessory ) => {
            bool isChanged = ( accessory != null ) && ( accessory.uaId != editUnit.Accessory.uaId );
            if( isChanged ) {
                var sendParam = new DeckUpdateAttachmentSendParam();
                sendParam.ueid = editUnit.ueId;
                sendParam.uaid = accessory.uaId;
                RequestAttachmentUpdate( sendParam, ()=>{
                    editUnit.Accessory = accessory;
                    accessoryEditList.m_OnSwitchWeapon();
                }, () => {
                    accessoryEditList.m_OnSwitchWeapon();
                });
            } else {
                accessoryEditList.m_OnSwitchWeapon();
            }
        };
        // If a scene change was flagged before this setup ran, the flag is reset and the weapon
        // list is cancelled at once. The hook installed above then applies.
        if( DidCalledChangeScene ) {
            DidCalledChangeScene = false;
            weaponEditList.OnCancelEvent();
        }
    }

    /// <summary>
    /// Finds the first character info whose unit currently holds a weapon with this uwId, skipping
    /// null entries at every level. If none matches, nothing loads and onClose runs at once.
    /// </summary>
    void LoadCharacterWeapon( WeaponModel.Param weapon, Action onClose = null )
    {
        var info = m_InnCharacterInfos
            .Where( ( i ) => i != null && i.m_Unit != null && i.m_Unit.Weapon != null && i.m_Unit.Weapon.uwId != null && i.m_Unit.Weapon.uwId == weapon.uwId )
            .FirstOrDefault();
        if( info == null ) {
            if( onClose != null ) {
                onClose ();
            }
            return;
        }
        LoadCharacterWeapon( info.m_Unit, weapon, onClose );
    }

    void LoadCharacterWeapon( UnitModel.Param editUnit, WeaponModel.Param weapon, Action onClose = null )
    {
        // Matches the character by ueId. If no info matches, the assets still load and onClose
        // still runs, but no model gets the weapon.
        var info = m_InnCharacterInfos
            .Where( (i)=>i.m_UeId == editUnit.ueId )
            .FirstOrDefault();
        // Builds the model paths, using GetModelPath(id, false) for every weapon. A DoubleSword
        // also adds GetModelPath(id, true), so it loads two paths.
        var weaponPaths = new List<string>();
        weaponPaths.Add( WeaponModel.GetModelPath( weapon.weaponId, false ) );
        if ( weapon.WeaponType == Refer.WeaponType.DoubleSword) {
          weaponPaths.Add( WeaponModel.GetModelPath( weapon.weaponId, true ) );
        }
        // Unloads the paths for this owner right away, before the coroutine starts the async load
        // of the same paths.
        Singleton<ResourceManager>.I.Unload(weaponPaths, this );
        StartCoroutine (Singleton<ResourceManager>.I.LoadAsync (weaponPaths, this, (AssetsModel assets) => {
            // On an error the weapon setup below is skipped and only the retry dialog continues.
            if( assets.Error != App.Network.Error.NONE ) {
                // On a load error, Yes reruns the whole load with the same arguments, and No sends
                // the game to the Fatal scene. onClose runs only after a later load succeeds.
                Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.YesNo,assets.Error, (sel) => {
                    if (sel == Dialog.Result.Yes) {
                        LoadCharacterWeapon( editUnit, weapon, onClose );
                    } else {
                        SceneManager.ChangeOutGame( OutGameManager.Scene.Fatal );
                    }
                });
                return;
            }
            // The old weapon is cleaned up before the new one is set up on the character.
            if( info != null ) {
                info.m_Character.CleanupWeapon();
                info.m_Character.SetupWeapon( weapon );
            }
                if( onClose != null ) {
                    onClose ();
                }
        }, true, false, true
        ));

    }
    void RequestWeaponUpdate( DeckUpdateEquipmentSendParam sendParam, System.Action onComplete, System.Action onFailed )
    {
        // FrontalCollider is raised for the request. It is lowered on success, after the OK dialog
        // for the two deck errors, or when a retry is declined. While a retry is running it stays
        // raised.
        Singleton<UIManager>.I.CommonUI.FrontalCollider = true;
        Singleton<NetworkManager>.I.Request<DeckUpdateEquipmentSendParam,DeckUpdateEquipmentModel>
            ( DeckUpdateEquipmentModel.URL, sendParam, ( ret ) => {
            switch( ret.Error ) {
                case Error.NONE:
                    Singleton<UIManager>.I.CommonUI.FrontalCollider = false;
                    // On success the player's stock cards and decks are replaced wholesale with
                    // the server result.
                    Singleton<GlobalDataManager>.I.m_Player.stockCards = ret.result.cards;
                    Singleton<GlobalDataManager>.I.m_Player.decks = ret.result.decks;
                    // Only in the Pvpdeck scene, each PvP hand unit copies uwId from the first
                    // deck unit with the same ucId. The search stops at the first match across all
                    // decks. A PvP unit with no match keeps its old uwId.
                    if (Singleton<OutGameManager>.I.GetCurrentScene () == OutGameManager.Scene.Pvpdeck) {
                        foreach (UnitModel.Param unit in Singleton<GlobalDataManager>.I.m_Player.pvp_deck.HandUnits) {
                            var found = false;
                            foreach (DeckModel.Param deck in Singleton<GlobalDataManager>.I.m_Player.decks) {
                                if (found) {
                                    break;
                                }
                                foreach (UnitModel.Param deckUnit in deck.units) {
                                    if (unit.ucId == deckUnit.ucId) {
                                        found = true;
                                        unit.uwId = deckUnit.uwId;
                                        break;
                                    }
                                }
                            }
                        }
                    }
                    // Decks are refreshed after the PvP sync, so onComplete sees both the new
                    // decks and the copied ids.
                    Singleton<GlobalDataManager>.I.m_Player.RefreshDecks();
                    if( onComplete != null ) {
                        onComplete ();
                    }
                    break;
                // 何かエラー起こった時はキャラ外す
                case Error.ERR_DECK_NO_SET_CARD:
                // These two deck errors show an OK dialog, then lower FrontalCollider and call
                // onFailed. No retry is offered.
                case Error.ERR_DECK_NO_SET_WEAPON:
                    Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.OK,ret.Error, ( s) =>{
                        Singleton<UIManager>.I.CommonUI.FrontalCollider = false;
                        onFailed();
                    });
                    break;
                // Any other error asks whether to retry. Yes sends the same sendParam again with
                // the same callbacks, and No goes to the Fatal scene.
                default:
                    Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.YesNo,ret.Error, ( s) => {
                        if( s == Dialog.Result.Yes ) {
                            RequestWeaponUpdate( sendParam, onComplete, onFailed );
                        } else {
                            Singleton<UIManager>.I.CommonUI.FrontalCollider = false;
                            SceneManager.ChangeOutGame( OutGameManager.Scene.Fatal );
                        }
                    });
                    break;
            }
        }, string.Empty, 0 );
    }

	public void ShowTeamLeaderEnhanceTree()
    {
        // Opens the tree on the live character at placement index 0 with the unit from
        // m_InnUnitBar. No copy is made, and the close action is empty.
        ShowEnhanceTree(GetCharacterInfoByPlacementIndex(0).m_Character, m_InnUnitBar.m_Unit, () =>
        {

        });
    }

    /// <summary>
    /// Mirrors RequestWeaponUpdate for accessories. On success only the decks are replaced, not the
    /// stock cards, and in Pvpdeck it copies uaId instead of uwId.
    /// </summary>
    void RequestAttachmentUpdate( DeckUpdateAttachmentSendParam sendParam, System.Action onComplete, System.Action onFailed )
    {
        Singleton<UIManager>.I.CommonUI.FrontalCollider = true;
        Singleton<NetworkManager>.I.Request<DeckUpdateAttachmentSendParam, DeckUpdateAttachmentModel>
            ( DeckUpdateAttachmentModel.URL, sendParam, ( ret ) => {
            switch( ret.Error ) {
                case Error.NONE:
                    Singleton<UIManager>.I.CommonUI.FrontalCollider = false;
                    Singleton<GlobalDataManager>.I.m_Player.decks = ret.result.decks;
                    if (Singleton<OutGameManager>.I.GetCurrentScene () == OutGameManager.Scene.Pvpdeck) {
                        foreach (UnitModel.Param unit in Singleton<GlobalDataManager>.I.m_Player.pvp_deck.HandUnits) {
                            var found = false;
                            foreach (DeckModel.Param deck in Singleton<GlobalDataManager>.I.m_Player.decks) {
                                if (found) {
                                    break;
                                }
                                foreach (UnitModel.Param deckUnit in deck.units) {
                                    if (unit.ucId == deckUnit.ucId) {
                                        found = true;
                                        unit.uaId = deckUnit.uaId;
                                        break;
                                    }
                                }
                            }
                        }
                    }
                    Singleton<GlobalDataManager>.I.m_Player.RefreshDecks();
                    if( onComplete != null ) {
                        onComplete ();
                    }
                    break;
                // 何かエラー起こった時はキャラ外す
                case Error.ERR_DECK_NO_SET_CARD:
                case Error.ERR_DECK_NO_SET_WEAPON:
                    Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.OK,ret.Error, ( s) =>{
                        Singleton<UIManager>.I.CommonUI.FrontalCollider = false;
                        onFailed();
                    });
                    break;
                default:
                    Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.YesNo,ret.Error, ( s) => {
                        if( s == Dialog.Result.Yes ) {
                            RequestAttachmentUpdate( sendParam, onComplete, onFailed );
                        } else {
                            Singleton<UIManager>.I.CommonUI.FrontalCollider = false;
                            SceneManager.ChangeOutGame( OutGameManager.Scene.Fatal );
                        }
                    });
                    break;
            }
        }, string.Empty, 0 );
    }

    void ShowEnhanceTree( UnitModel.Param unit, System.Action onClose = null )
    {
        // Runs the copy-and-open sequence as a coroutine, because loading the soul board model is
        // asynchronous.
        StartCoroutine(ShowEnhanceTree_Impl(unit, onClose));
    }

    private IEnumerator ShowEnhanceTree_Impl( UnitModel.Param unit, System.Action onClose = null )
    {
        // Waits for the soul board load before popping a player for this unit.
        yield return StartCoroutine( Singleton<CharacterManager>.I.LoadUnitForSoulBoard( unit ) );
        // The tree controller will use the given character and move it around, play animations on it etc.
        // To avoid it messing with the characters the user sees, create copy of the model here. Note that
        // this need to be memory cleaned later.
        var chara = Singleton<CharacterManager>.I.PopSoulBoardPlayer( unit,
          Vector3.zero,
          Quaternion.identity,
          LayerMask.NameToLayer( "Player" ) );
        // The copy is parented under this controller with identity scale, position and rotation.
        chara.gameObject.transform.parent = this.transform;
        chara.gameObject.transform.localScale = Vector3.one;
        chara.gameObject.transform.localPosition = Vector3.zero;
        chara.gameObject.transform.localRotation = Quaternion.identity;

        // Closing destroys the copied model first, then calls the caller's onClose.
        var close = new Action(() =>
        {
          GameObject.Destroy(chara.gameObject);
          if( onClose != null )
              onClose();
        });

        ShowEnhanceTree(chara, unit, close);
    }

    void ShowEnhanceTree( Player chara, UnitModel.Param unit, System.Action onClose = null )
    {
        // Destroys any tree already open, so only one instance exists at a time.
        if( m_UnitEnhanceTree != null ) {
            GameObject.Destroy( m_UnitEnhanceTree.gameObject );
            m_UnitEnhanceTree = null;
        }

        // Saves the active states of the background and the top place before hiding them, so the
        // close handler can restore them.
        var isActiveInnBG = InnBG.activeSelf;
		var isActivePlaceInnTop = m_PlaceInnTop.activeSelf;
        InnBG.SetActive( false );
		m_PlaceInnTop.SetActive( false );

        var go = Instantiate( Resources.Load( "UI/Prefabs/SoulBoard/UI_UnitEnhanceTree" ) ) as GameObject;
        go.transform.parent = this.transform;
        // The tree starts at scale zero at local y -1500. Its m_OnClose is set before Open is
        // called.
        go.transform.localScale = Vector3.zero;
        go.transform.localPosition = new Vector3( 0, -1500, 0 );
        m_UnitEnhanceTree = go.GetComponent<UI_UnitEnhanceTree>();
        Singleton<OutGameManager>.I.Menu.CloseTopMenu();
        Singleton<OutGameManager>.I.Menu.CloseBottomMenu();

        // On close, the background is restored to its saved state. The top place is restored too,
        // except in Pvp_charts_Deck, where it stays hidden.
        m_UnitEnhanceTree.m_OnClose = () => {
            InnBG.SetActive( isActiveInnBG );
			if ( Singleton<OutGameManager>.I.GetCurrentScene () == OutGameManager.Scene.Pvp_charts_Deck ) {
				m_PlaceInnTop.SetActive(false);
			} else {
				m_PlaceInnTop.SetActive( isActivePlaceInnTop );
			}
            // Resets the current animation of every inn character that has a model.
            foreach( var info in m_InnCharacterInfos ) {
                if( info.m_Character != null ) {
                    Motion.ResetAnimation( info.m_Character.animation, info.m_Character.currentAnimationName );
                }
            }
            Singleton<OutGameManager>.I.Menu.OpenTopMenu();
            // The bottom menu reopens only outside the two PvP deck scenes.
            if ( Singleton<OutGameManager>.I.GetCurrentScene () == OutGameManager.Scene.Pvpdeck ) {
                Singleton<OutGameManager>.I.Menu.CloseBottomMenu();
            } else if( Singleton<OutGameManager>.I.GetCurrentScene () == OutGameManager.Scene.Pvp_charts_Deck ){
                Singleton<OutGameManager>.I.Menu.CloseBottomMenu();
				m_PlaceInnTop.SetActive(false);
            } else {
                Singleton<OutGameManager>.I.Menu.OpenBottomMenu();
            }
            SetupLight();

            // Copies the level of the tree's unit into the unit bar before the tree object is
            // destroyed.
            m_InnUnitBar.LvLabel.text = m_UnitEnhanceTree.m_Unit.Card.level.ToString();
            GameObject.Destroy( m_UnitEnhanceTree.gameObject );
            if( onClose != null )
                onClose();

            // The shown power is the sum of PowerNum over the current deck's hand units, worked
            // out after onClose. For example, hand units at 100, 200 and 300 show 600.
            int powerNum = 0;
            List<UnitModel.Param> equipCharaList = Singleton<GlobalDataManager>.I.m_Player.CurrentDeck.HandUnits;
            foreach( var unitone in equipCharaList ) {
                powerNum += unitone.PowerNum;
            }
            UnitModel.Param.SetPowerNum( m_PowerNum, true, powerNum, 0 );
        };
        // Open is called last, after the tree has been placed and its close handler wired.
        m_UnitEnhanceTree.Open( chara, unit );
    }

    void ShowWeaponEnhanceDetaill()
    {
    }
}
