/*
 * Runs two inn screens: the inn top screen can renumber and rotate the characters standing in the
 * inn, and the card edit state runs the deck editing screen. Card edit closes menus and fades in a
 * camera blur. It then passes the current deck to the unit edit list with callbacks, and on submit
 * either sends the new hand to the server or returns to the inn top. A scene change that arrives
 * during editing is routed through m_ForceAction, which then replaces the return to the inn top. A
 * first-run tutorial guides the player through moving a unit into the deck.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System;

public partial class UI_Inn : UIController {
	public partial class State_InnTop : State_Base {
		/// <summary>
		/// Renumbers placement indices to 0..n-1 with no gaps. Valid characters keep their relative
		/// order, and invalid ones sort after them because they all get the key Count. Example:
		/// valid A at 2, valid B at 0 and invalid C sort as B, A, C, so B gets 0, A gets 1 and C
		/// gets 2.
		/// </summary>
		private void FillCharacterPlacementIndex() {
			var rereads = 
				from w in owner.m_InnCharacterInfos
				orderby (w.IsValid() ? w.m_PlacementIndex : owner.m_InnCharacterInfos.Count)
				select w;

			// OrderBy collects all elements and their keys before it yields the first one, so
			// writing m_PlacementIndex inside this loop does not disturb the sort.
			foreach (var win in rereads.Select((v, i) => new { v, i })) {

				win.v.m_PlacementIndex = win.i;
			}
		}

		/// <summary>
		/// Moves each valid character one step around the four stand slots in the direction given
		/// by isLeft. Each character gets a preference list of slots that ends with its own slot,
		/// and it takes the first slot currently held by a valid character. All targets are chosen
		/// from the old layout before any index is written.
		/// </summary>
		private void RotationCharacterPlacement(bool isLeft) {

			var targetSlots = new List<int>();
			var actives = owner.m_InnCharacterInfos.FindAll( u => u.IsValid());

			foreach( var v in actives.Select((v, i) => new { v, i })) {

				var next = new List<int>();

				// Example with isLeft and characters at slots 0 and 2: slot 0 tries 1 and 3, finds
				// them empty and takes 2; slot 2 tries 0 and takes it, so the two swap. An index
				// outside 0 to 3 matches no case, which leaves next empty.
				switch (v.v.m_PlacementIndex) {
				case 0:
					if (isLeft) {
						next.Add(1);
						next.Add(3);
						next.Add(2);
						next.Add(v.v.m_PlacementIndex);
					} else {
						next.Add(2);
						next.Add(3);
						next.Add(1);
						next.Add(v.v.m_PlacementIndex);
					}
					break;
				case 1:
					if (isLeft) {
						next.Add(3);
						next.Add(2);
						next.Add(0);
						next.Add(v.v.m_PlacementIndex);
					} else {
						next.Add(0);
						next.Add(2);
						next.Add(3);
						next.Add(v.v.m_PlacementIndex);
					}
					break;
				case 2:
					if (isLeft) {
						next.Add(0);
						next.Add(1);
						next.Add(3);
						next.Add(v.v.m_PlacementIndex);
					} else {
						next.Add(3);
						next.Add(1);
						next.Add(0);
						next.Add(v.v.m_PlacementIndex);
					}
					break;
				case 3:
					if (isLeft) {
						next.Add(2);
						next.Add(0);
						next.Add(1);
						next.Add(v.v.m_PlacementIndex);
					} else {
						next.Add(1);
						next.Add(0);
						next.Add(2);
						next.Add(v.v.m_PlacementIndex);
					}
					break;
				}

				// The character's own slot comes last, so it stays put when no other candidate
				// slot is occupied.
				foreach( var _index in next ) {

					var info = owner.GetCharacterInfoByPlacementIndex(_index);
					if(!info.IsValid()) {
						continue;
					}
					targetSlots.Add(_index);
					break;
				}
			}

			//操作換え
			if(targetSlots.Count == actives.Count) {
				// targetSlots runs parallel to actives and is applied only when every active
				// character found a slot; if any did not, for example one with an index outside 0
				// to 3, nobody moves.
				foreach(var v in actives.Select((v, i) => new { v, i })) {
					
					// Characters whose slot is unchanged are not walked.
					if( v.v.m_PlacementIndex == targetSlots[v.i] ) {
						continue;
					}
					
					v.v.m_PlacementIndex = targetSlots[v.i];
					
					owner.WalkCharacter(v.v, CharacterInfo.CharaStandPosTable[v.v.m_PlacementIndex], 0);
				}
			}

			// The view is refreshed even when no character moved.
			UpdateInnTopView();
		}
	}

	/// <summary>
	/// Deck editing state. When a scene change sets m_ForceAction, it replaces the usual change
	/// back to InnTop after editing ends.
	/// </summary>
	public class State_InnCardEdit : State_Base {
		/// <summary>
		/// Finger objects created by the tutorial; CloseImp destroys and clears them.
		/// </summary>
		private List<GameObject> m_TutorialFingers = new List<GameObject>();
		/// <summary>
		/// Durations in seconds, used both as the tween time and as the wait after it.
		/// </summary>
		private float m_BlurInTime = 0.5f;
		private float m_BlurOutTime = 0.3f;
		private UI_SimpleTalk m_SimpleTalk;
		private Action m_ForceAction;

		public State_InnCardEdit() {

		}

		/// <summary>
		/// The bottom menu is hidden in the two PvP deck scenes and shown elsewhere.
		/// SetOverAll(true) here pairs with SetOverAll(false) at the end of OpenImp and brackets
		/// the blur fade-in.
		/// </summary>
		public override void Open() {
			Singleton<OutGameManager>.I.Menu.CloseTopMenu();

			if( 
				Singleton<OutGameManager>.I.GetCurrentScene() == OutGameManager.Scene.Pvpdeck
				|| Singleton<OutGameManager>.I.GetCurrentScene() == OutGameManager.Scene.Pvp_charts_Deck
			) {
				Singleton<OutGameManager>.I.Menu.CloseBottomMenu();
			} else {
				Singleton<OutGameManager>.I.Menu.OpenBottomMenu();
			}
			
			owner.m_PlaceInn.SetActive(true);
			owner.m_PlaceInnCardEdit.SetActive(true);
			owner.m_InnPlayerCamera.gameObject.SetActive(false);
			owner.SetOverAll(true);
			owner.StartCoroutine(OpenImp());

		}

		IEnumerator OpenImp() {
			// The blur component is added here and destroyed in CloseImp, so each open adds a
			// fresh one.
			BlurEffect _blur = owner.m_InnBGCamera.gameObject.AddComponent<BlurEffect>();
			_blur.blurShader = Shader.Find("Hidden/BlurEffectConeTap");
			_blur.blurSpread = 0;
			_blur.iterations = 2;

			owner.m_InnSpriteBG.alpha = 0;

			// Tweens from 0 to 1 over m_BlurInTime and raises blur spread and background alpha
			// together; at v = 0.5 the background sits at half of m_InnSpriteBGAlpha.
			iTween.ValueTo(_blur.gameObject, iTween.Hash("from", 0, "to", 1, "time", m_BlurInTime,
				"onupdate", (Action<float>)((float v) => {
					owner.m_InnSpriteBG.alpha = (v * owner.m_InnSpriteBGAlpha);
					_blur.blurSpread = v;
				})
			));

			// Waits for the fade to finish before opening the edit list.
			yield return new WaitForSeconds(m_BlurInTime);

			// Deck number captured when the editor opened. The submit callback compares against it
			// to detect a deck switch, and restores it when nothing is saved.
			int deckNo = Singleton<GlobalDataManager>.I.m_Player.status.deckNo;

 			Action<UnitModel.Param, Action> _openSoulTree = (UnitModel.Param unit, Action onclose) => {
				Action _onclose = () => {
					onclose();
				};
				owner.ShowEnhanceTree(unit, _onclose);
			};

			// Opening weapon edit turns on its place and the player camera. The close handler
			// turns both off, clears FrontalCollider, and, if the accessory list is showing,
			// switches back to the weapon edit list and moves the model over from the accessory
			// list's player.
			Action<UnitModel.Param, Action> _openWeaponEdit = (UnitModel.Param unit, Action onclose) => {
				Action _onclose = () => {
					if(owner.m_AccessoryEquipList.gameObject.activeSelf) {
						owner.m_InnWeaponEditList.gameObject.SetActive(true);
						owner.m_InnWeaponEditList.ReadyToEaseInUI();
						owner.m_InnWeaponEditList.SetModelParent(owner.m_AccessoryEquipList.Player, Vector3.zero);
						owner.m_AccessoryEquipList.gameObject.SetActive(false);
					}
					owner.m_PlaceInnWeaponEdit.SetActive(false);
					owner.m_InnPlayerCamera.gameObject.SetActive(false);
					Singleton<UIManager>.I.CommonUI.FrontalCollider = false;
					onclose();
				};
				owner.m_PlaceInnWeaponEdit.SetActive(true);
				owner.m_InnPlayerCamera.gameObject.SetActive(true);
				owner.ShowWeaponEdit(unit, _onclose);
			};

			owner.m_InnUnitEditList.m_OpenSoulTree = _openSoulTree;
			owner.m_InnUnitEditList.m_OpenWeaponEdit = _openWeaponEdit;
			owner.m_InnUnitEditList.gameObject.SetActive(true);

			owner.m_InnUnitEditList.Open(Singleton<GlobalDataManager>.I.m_Player.CurrentDeck.units, (UnitModel.Param based, UnitModel.Param[] units) => {
				// In the PvP deck scene the comparison uses the PvP deck's hand instead.
				var handUnits = Singleton<GlobalDataManager>.I.m_Player.CurrentDeck.HandUnits;
				if( Singleton<OutGameManager>.I.GetCurrentScene() == OutGameManager.Scene.Pvpdeck ) {
					handUnits = Singleton<GlobalDataManager>.I.m_Player.pvp_deck.HandUnits;
				}

				// Outside PvP, a save needs 1 to 4 units and either a hand that differs from the
				// current one or a deck number changed since opening. The length check runs first,
				// so units[u.i] is only indexed when both lengths match. Example: hand [a,b] with
				// units [a,c] differs at index 1 and saves; units [a,b] with the same deck number
				// does not.
				bool isStandardSubmit = 
					units != null &&
					units.Length <= 4 &&
					units.Length > 0 && (
						!(
							handUnits.Count == units.Length &&
							handUnits.Select((v, i) => new { v, i }).Where(
									u => u.v != units[u.i]
								).Count() <= 0
						) || deckNo != Singleton<GlobalDataManager>.I.m_Player.status.deckNo
					);
				// PvP ignores the deck number and saves only when the units differ from the PvP
				// hand; the count test short-circuits before any indexing.
				if( Singleton<OutGameManager>.I.GetCurrentScene() == OutGameManager.Scene.Pvpdeck ) {
					isStandardSubmit =
						units != null &&
						units.Length <= 4 &&
						units.Length > 0 && (
							handUnits.Count != units.Length ||
							handUnits.Select((v, i) => new { v, i }).Where(
									u => u.v != units[u.i]
								).Count() > 0
						);
				}

				if( isStandardSubmit ) {
					// FrontalCollider stays on for the whole request and is cleared in its
					// callback.
					Singleton<UIManager>.I.CommonUI.FrontalCollider = true;

					if( Singleton<OutGameManager>.I.GetCurrentScene() == OutGameManager.Scene.Pvpdeck ) {
						RequestPvpDeckUpdate(units, (bool ret) => {
							Singleton<UIManager>.I.CommonUI.FrontalCollider = false;
							// On a false result the state stays open and the player can keep
							// editing.
							if(ret) {
								//viewを戻す
								if(m_ForceAction == null) {
									owner.m_StateContext.ChangeState(State.InnTop);
								} else {
									m_ForceAction();
								}
							}
						});
					} else {
						RequestDeckUpdate(units, (bool ret) => {
							Singleton<UIManager>.I.CommonUI.FrontalCollider = false;
							if(ret) {
								//viewを戻す
								if(m_ForceAction == null) {
									owner.m_StateContext.ChangeState(State.InnTop);
								} else {
									m_ForceAction();
								}
							}
						});
					}
				} else {
					// Nothing is saved here. Outside PvP the deck number reverts to the one
					// captured at open, which matters when the unit list was null, empty or longer
					// than 4 while another deck was chosen.
					if( Singleton<OutGameManager>.I.GetCurrentScene() != OutGameManager.Scene.Pvpdeck ) {
						Singleton<GlobalDataManager>.I.m_Player.status.deckNo = deckNo;
					}

					//viewを戻す
					if(m_ForceAction == null) {
						owner.m_StateContext.ChangeState(State.InnTop);
					} else {
						m_ForceAction();
					}
				}
			});
			
			// While this state is open, a scene change stores its completion callback as
			// m_ForceAction and cancels the edit list. Close removes this hook.
			Singleton<OutGameManager>.I.m_OnChangeScene = (Action oncomplete) => {
				m_ForceAction = oncomplete;
				owner.m_InnUnitEditList.OnCancelEvent();
			};

			owner.SetOverAll(false);

			// The tutorial starts only after the fade-in has ended and SetOverAll is off.
			this.TutorialDeckEditDescription();
		}

		/// <summary>
		/// Sends the unit ids to the PvP deck endpoint. Success stores the PvP status and rebuilds
		/// pvp_deck.units locally. An equipment error shows an OK dialog and reports false. Any
		/// other error offers a retry with the same arguments or goes to the Fatal scene, and in
		/// that case onComplete is never called.
		/// </summary>
		void RequestPvpDeckUpdate(UnitModel.Param[] units, Action<bool> onComplete) {
			PvpDeckUpdateSender param = new PvpDeckUpdateSender();
			param.SetUeids(units);

			Singleton<NetworkManager>.I.Request<PvpDeckUpdateSender,PVPModel>(PvpDeckUpdateModel.URL, param, (PVPModel ret) => {
				switch(ret.Error) {
				case App.Network.Error.None:

					UI_Inn.userPvpStatus = ret;

					// Null slots are skipped, but each copy keeps its original position as order,
					// so [a, null, b] gives orders 0 and 2.
					List<UnitModel.Param> units2 = new List<UnitModel.Param>();
					for( int i = 0; i < units.Length; i++ ) {
						if( units[i] != null ) {
							UnitModel.Param p = new UnitModel.Param();
							p.ueId = units[i].ueId;
							p.ucId = units[i].ucId;
							p.uwId = units[i].uwId;
							p.order = i;
							units2.Add(p);
						}
					}
					Singleton<GlobalDataManager>.I.m_Player.pvp_deck.units = units2;
					// Decks are refreshed after pvp_deck.units is replaced, so derived deck data
					// reflects the new list.
					Singleton<GlobalDataManager>.I.m_Player.RefreshDecks();
					Singleton<GlobalDataManager>.I.m_Player.pvp_extra_info = ret.result.pvp_extra_info;

					if(onComplete != null) {
						onComplete(true);
					}
					break;
				case App.Network.Error.ERR_DECK_NO_SET_EQUIPMENT:
					Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.OK,
													   ret.Error,
													   (Dialog.Result s) => {
														if(onComplete != null) {
															onComplete(false);
														}
													});
					break;
				default:
					//リトライ
					Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.YesNo, ret.Error,
													   (Dialog.Result s) => {
															if (s == Dialog.Result.Yes) {
																RequestPvpDeckUpdate(units, onComplete);
															} else {
																SceneManager.ChangeOutGame (OutGameManager.Scene.Fatal);
															}
													});
					break;
				}
			});
		}

		/// <summary>
		/// dn is read each time a request is built, so a retry sends the deck number current at
		/// that moment. Success replaces the player's stock cards and decks with the server's
		/// lists.
		/// </summary>
		void RequestDeckUpdate(UnitModel.Param[] units, Action<bool> onComplete) {
			DeckUpdateDeckSendParam param = new DeckUpdateDeckSendParam();
			param.dn = Singleton<GlobalDataManager>.I.m_Player.status.deckNo;
			param.SetUeids(units);
			
			Singleton<NetworkManager>.I.Request<DeckUpdateDeckSendParam, DeckUpdateDeck>(DeckUpdateDeck.URL, param, (DeckUpdateDeck ret) => {
				switch(ret.Error) {
				case App.Network.Error.None:
					Singleton<GlobalDataManager>.I.m_Player.stockCards = ret.result.cards;
					Singleton<GlobalDataManager>.I.m_Player.decks = ret.result.decks;
					Singleton<GlobalDataManager>.I.m_Player.RefreshDecks();
					if(onComplete != null) {
						onComplete(true);
					}
					break;
				case App.Network.Error.ERR_DECK_NO_SET_EQUIPMENT:
					Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.OK,
					                                   	   ret.Error,
					                                   	   (Dialog.Result s) => {
					                                        if(onComplete != null) {
					                                        	onComplete(false);
					                                        }
					                                	});
					break;
				default:
					//リトライ
					Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.YesNo, ret.Error,
					                                   	   (Dialog.Result s) => {
					                                        	if (s == Dialog.Result.Yes) {
					                                        		// The retry calls this method again with the same
					                                        		// units and callback.
					                                        		RequestDeckUpdate(units, onComplete);
					                                        	} else {
					                                    			SceneManager.ChangeOutGame (OutGameManager.Scene.Fatal);
																}
					                                    	});
					break;
				}
			});
		}
		
		/// <summary>
		/// m_OnChangeScene is cleared first, so later scene changes no longer go through this
		/// state's edit list.
		/// </summary>
		public override void Close(State nextState, Action onComplete) {
			Singleton<OutGameManager>.I.m_OnChangeScene = null;
              
			owner.StartCoroutine(CloseImp(nextState, onComplete));
		}
		
		IEnumerator CloseImp(State nextState, Action onComplete) {
			// Stops and removes the animated tutorial finger before the shared finger list is
			// destroyed.
			if(fingerObjReal != null) {
				iTween.Stop(fingerObjReal);
				fingerObjReal.SetActive(false);
				fingerObjReal.transform.parent = null;
				UnityEngine.Object.Destroy(fingerObjReal);
				fingerObjReal = null;
			}

			if(fingerObj0 != null) {
				fingerObj0.SetActive(true);
			}

			// SetOverAll stays on from here until the blur is removed.
			owner.SetOverAll(true);

			foreach(var obj in m_TutorialFingers) {
				UnityEngine.Object.Destroy(obj);
			}
			m_TutorialFingers.Clear();

			if(m_SimpleTalk != null) {
				UnityEngine.Object.Destroy(m_SimpleTalk.gameObject);
				m_SimpleTalk = null;
			}

			owner.m_InnUnitEditList.Clear();
			owner.m_InnUnitEditList.gameObject.SetActive(false);

			// This is the blur added in OpenImp. When the next state is TownCanvas it is removed
			// at once with no fade-out.
			var _blur = owner.m_InnBGCamera.gameObject.GetComponent<BlurEffect>();
			if(nextState != State.TownCanvas) {
				_blur.blurShader = Shader.Find("Hidden/BlurEffectConeTap");
				_blur.blurSpread = 1;
				_blur.iterations = 2;		
				owner.m_InnSpriteBG.alpha = (owner.m_InnSpriteBGAlpha);
				// Runs the fade-in in reverse, from full blur and background alpha down to zero.
				iTween.ValueTo(_blur.gameObject, iTween.Hash("from", 1, "to", 0, "time", m_BlurOutTime,
					"onupdate", (Action<float>)((float v) => {
						owner.m_InnSpriteBG.alpha = (v * owner.m_InnSpriteBGAlpha);
						_blur.blurSpread = v;
					})
				));
				yield return new WaitForSeconds(m_BlurOutTime);
			}
			UnityEngine.Object.Destroy(_blur);
			owner.SetOverAll(false);

			// Shows the player camera that Open hid and reactivates each loaded character.
			owner.m_InnPlayerCamera.gameObject.SetActive(true);

			owner.m_InnCharacterInfos.ForEach((CharacterInfo info) => {
				if(info.m_Character != null) {
					info.m_Character.gameObject.SetActive(true);
				}
			});

			// The base close runs only after the fade-out has finished.
			base.Close(nextState, onComplete);
		}

		/// <summary>
		/// isSame is true when the hand differs from m_LastHandUnitUeIds, either by count or by any
		/// ueId at the same position. Only then are characters reloaded and walked to their stand
		/// slots.
		/// </summary>
		void UpdateChara() {
			var handUnits = Singleton<GlobalDataManager>.I.m_Player.CurrentDeck.HandUnits;
			if( Singleton<OutGameManager>.I.GetCurrentScene() == OutGameManager.Scene.Pvpdeck ) {
				handUnits = Singleton<GlobalDataManager>.I.m_Player.pvp_deck.HandUnits;
			}
			bool isSame = owner.m_LastHandUnitUeIds.Count != handUnits.Count;
			if(!isSame) {
				// The counts are equal at this point, so handUnits[win.i] stays in range.
				foreach(var win in owner.m_LastHandUnitUeIds.Select((v, i) => new { v, i })) {

					isSame |= (handUnits[win.i].ueId != win.v);
				}
			}

			if(isSame) {
				owner.LoadAsyncCharacter(handUnits, () => {
					foreach(var info in owner.m_InnCharacterInfos) {
						if(info.m_Character != null) {
							owner.WalkCharacter(info, CharacterInfo.CharaStandPosTable[info.m_PlacementIndex], 1);
						}
					}
				});
			}

			// The character in slot 0 is the one shown in the unit bar, and the bar's enhance tree
			// button opens that character's tree.
			UnitModel.Param unit = owner.GetCharacterInfoByPlacementIndex(0).m_Unit;
			if(unit != null) {
				owner.m_InnCurrentUnitUeId = unit.ueId;
				owner.m_InnUnitBar.Open(unit);
				owner.m_InnUnitBar.m_OnClickWeaponChange = (UI_UnitBar item) => {
					owner.m_StateContext.ChangeState(State.InnWeaponEdit);
				};

				owner.m_InnUnitBar.m_OnClickShowEnhanceTree = (UI_UnitBar item) =>{
					owner.ShowEnhanceTree(owner.GetCharacterInfoByPlacementIndex(0).m_Character, item.m_Unit, null);
				};
			}


		}

		/// <summary>
		/// fingerObjReal is the looping animated finger and fingerObj0 the first tutorial finger.
		/// Both persist between talks and are cleaned up in CloseImp or the select handler.
		/// </summary>
		GameObject fingerObjReal = null;
		GameObject fingerObj0 = null;

		/// <summary>
		/// Runs only during the deck select tutorial and only until the card_edit flag is saved.
		/// The talk pages and finger paths all use item index 1 of the stock and select lists, so
		/// each list needs at least two items.
		/// </summary>
		private void TutorialDeckEditDescription() {
			if(Singleton<GlobalDataManager>.I.m_Tutorial.IsDeckSelectTutorial() && 
			   !Singleton<GlobalDataManager>.I.m_CommonSaveData.read.IsTutorial("card_edit")) {

				// Replaces any finger left over from an earlier run.
				if(fingerObj0 != null) {
					fingerObj0.SetActive(false);
					fingerObj0.transform.parent = null;
					UnityEngine.Object.Destroy(fingerObj0);
				}
				fingerObj0 = UnityEngine.Object.Instantiate(Resources.Load("UI/Prefabs/UI_Finger")) as GameObject;				
				fingerObj0.transform.parent = owner.m_InnUnitEditList.transform;
				fingerObj0.layer = owner.m_InnUnitEditList.gameObject.layer;
				fingerObj0.transform.localScale = Vector3.one;
				// Both fingers start parked 1440 units below their parent.
				fingerObj0.transform.localPosition = Vector3.down * 1440;
				UI_Finger finger0 = fingerObj0.GetComponent<UI_Finger>();				
				m_TutorialFingers.Add(fingerObj0);

				GameObject fingerObj1 = UnityEngine.Object.Instantiate(Resources.Load("UI/Prefabs/UI_Finger")) as GameObject;				
				fingerObj1.transform.parent = owner.m_InnUnitEditList.transform;
				fingerObj1.layer = owner.m_InnUnitEditList.gameObject.layer;
				fingerObj1.transform.localScale = Vector3.one;
				fingerObj1.transform.localPosition = Vector3.down * 1440;
				m_TutorialFingers.Add(fingerObj1);

				GameObject obj = UnityEngine.Object.Instantiate(Resources.Load("UI/Prefabs/UI_SimpleTalk")) as GameObject;
				obj.transform.parent = Singleton<UIManager>.I.SystemGUICamera.transform;
				obj.transform.localScale = Vector3.one;
				m_SimpleTalk = obj.GetComponent<UI_SimpleTalk>();

				var info = new UI_SimpleTalk.OpenInfo();

				var page0 = new UI_SimpleTalk.PageInfo();
				page0.m_Body = Singleton<MessageManager>.I.GetMessage(Message.Common_msg.TUTO_TALK_DECK_STOCK);
				page0.SetCharacter(10400010);
				page0.m_OnStart = () => {
					finger0.m_ConstTarget = owner.m_InnUnitEditList.StockUnitListItems[1].gameObject;			
				};
				info.m_PageInfos.Add(page0);

				var page1 = new UI_SimpleTalk.PageInfo();
				page1.m_Body = Singleton<MessageManager>.I.GetMessage(Message.Common_msg.TUTO_TALK_DECK_SELECT);
				page1.SetCharacter(10400010);
				// The second page's window is mirrored vertically.
				page1.m_WindowPos.y *= -1;
				page1.m_OnStart = () => {
					finger0.m_ConstTarget = owner.m_InnUnitEditList.SelectUnitListItems[1].gameObject;			
				};
				info.m_PageInfos.Add(page1);

				// When the first talk closes, fingerObj0 gets a loop tween and is then hidden. The
				// visible guide is fingerObjReal, which copies finger0's depth and loops for 1.5 s
				// from stock item 1 to just below select item 1.
				m_SimpleTalk.Open(info, () => {
					m_SimpleTalk.gameObject.SetActive(false);
					finger0.m_ConstTarget = null;
					fingerObj0.transform.position = owner.m_InnUnitEditList.StockUnitListItems[1].transform.position;
					iTween.MoveTo(fingerObj0, iTween.Hash(
						"position", owner.m_InnUnitEditList.SelectUnitListItems[1].transform.position,
						"time", 1.5f,
						"looptype", iTween.LoopType.loop
						));
					fingerObj0.SetActive(false);

					var ff = finger0.GetComponent<UI_Finger>();
					int depth = ff.Depth;
					if(fingerObjReal != null) {
						iTween.Stop(fingerObjReal);
						fingerObjReal.SetActive(false);
						fingerObjReal.transform.parent = null;
						UnityEngine.Object.Destroy(fingerObjReal);
						fingerObjReal = null;
					}
					fingerObjReal = UnityEngine.Object.Instantiate(Resources.Load("Resources_CN/UI/Prefabs/UI_FingerReal")) as GameObject;
					fingerObjReal.transform.parent = fingerObj0.transform.parent;
					fingerObjReal.transform.localScale = Vector3.one;
					fingerObjReal.transform.position = owner.m_InnUnitEditList.StockUnitListItems[1].transform.position;
					fingerObjReal.transform.Find("Finger").gameObject.GetComponent<UISprite>().depth = depth;
					iTween.MoveTo(fingerObjReal, iTween.Hash(
						"position", owner.m_InnUnitEditList.SelectUnitListItems[1].transform.position - new Vector3(0, 0.15f, 0),
						"time", 1.5f,
						"looptype", iTween.LoopType.loop
					));
				});

				// Does nothing until at least two units are selected. It then removes the guide,
				// moves both fingers away and shows the submit talk that points fingerObj0 at the
				// OK button. It removes itself afterwards, so it runs only once.
				owner.m_InnUnitEditList.m_OnSetSelectUnit = (UI_UnitListItem item) =>{

					if(owner.m_InnUnitEditList.SelectUnits.Length < 2) {
						return;
					}

					if(fingerObjReal != null) {
						iTween.Stop(fingerObjReal);
						fingerObjReal.SetActive(false);
						fingerObjReal.transform.parent = null;
						UnityEngine.Object.Destroy(fingerObjReal);
						fingerObjReal = null;
					}

					iTween.Stop(fingerObj0);
					// These are world positions, unlike the local positions set at creation.
					fingerObj0.transform.position = Vector3.down * 1440;
					fingerObj1.transform.position = Vector3.down * 1440;

					var info1 = new UI_SimpleTalk.OpenInfo();

					var page0_1 = new UI_SimpleTalk.PageInfo();
					page0_1.m_Body = Singleton<MessageManager>.I.GetMessage(Message.Common_msg.TUTO_TALK_DECK_SUBMIT_0);
					page0_1.SetCharacter(10400010);
					info1.m_PageInfos.Add(page0_1);

					var page1_1 = new UI_SimpleTalk.PageInfo();
					page1_1.m_Body = Singleton<MessageManager>.I.GetMessage(Message.Common_msg.TUTO_TALK_DECK_SUBMIT_1);
					page1_1.SetCharacter(10400010);
					page1_1.m_OnStart = () => {
						fingerObj0.transform.position = owner.m_InnUnitEditList.m_ButtonOK.transform.position;
					};
					info1.m_PageInfos.Add(page1_1);

					m_SimpleTalk.gameObject.SetActive(true);
					m_SimpleTalk.Open(info1, () => {
						m_SimpleTalk.gameObject.SetActive(false);
						// Saving the flag here keeps the tutorial from running on later opens.
						Singleton<GlobalDataManager>.I.m_CommonSaveData.read.SetTutorial("card_edit");
					});
					owner.m_InnUnitEditList.m_OnSetSelectUnit = null;
				};


			}
		}
	}

	public partial class State_InnFollowerEdit : State_Base {
		/// <summary>
		/// Holds the same tutorial, blur timing, talk and forced-action fields as the card edit
		/// state.
		/// </summary>
		private List<GameObject> m_TutorialFingers = new List<GameObject>();
		private float m_BlurInTime = 0.5f;
		private float m_BlurOutTime = 0.3f;
		private UI_SimpleTalk m_SimpleTalk;
		private Action m_ForceAction;

		public State_InnFollowerEdit() {

		}
	}
}
