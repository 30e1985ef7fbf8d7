/*
 * Runs the inn and weapon-shop screens as states of UI_Inn. Each state's Open shows its places and
 * menus, and Close hides them before calling base.Close. Follower edit and weapon edit share a
 * fade: a BlurEffect is added to the inn background camera on open, tweened in with the background
 * sprite's alpha, tweened out or skipped on close, then destroyed. Some states set
 * OutGameManager.m_OnChangeScene so that a scene change first finishes their own work, and they
 * clear it again on close. Tutorial hints are UI_Finger and UI_SimpleTalk objects made from
 * Resources prefabs, tracked in fields and destroyed on close.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using static UnitModel;
using UnityEngine;

/// <summary>
/// UI 酒場
/// </summary>
public partial class UI_Inn : UIController
{


	/// <summary>
	/// カードエディット
	/// </summary>
	public partial class State_InnFollowerEdit : State_Base
	{
		/// <summary>
		/// SetOverAll(true) stays on until OpenImp finishes the blur fade-in and opens the list,
		/// and OpenImp turns it off at the end.
		/// </summary>
		public override void Open()
		{
			Singleton<OutGameManager>.I.Menu.CloseTopMenu();
			Singleton<OutGameManager>.I.Menu.OpenBottomMenu();
			owner.m_PlaceInn.SetActive(true);
			owner.m_PlaceInnFollowerEdit.SetActive(true);
			owner.m_InnPlayerCamera.gameObject.SetActive(false);
			owner.SetOverAll(true);

			owner.StartCoroutine(OpenImp());
		}

		private IEnumerator OpenImp()
		{
			// The blur component is added on every open, and CloseImp fetches and destroys it.
			// Opening twice without a close would leave two components, and GetComponent would
			// return only one of them.
			BlurEffect blur = owner.m_InnBGCamera.gameObject.AddComponent<BlurEffect>();
			blur.blurShader = Shader.Find("Hidden/BlurEffectConeTap");
			blur.blurSpread = 0.0f;
			blur.iterations = 2;
			owner.m_InnSpriteBG.alpha = 0.0f;
			// One tween value v from 0 to 1 drives both the blur spread and the sprite alpha. For
			// example, at v = 0.5 with m_InnSpriteBGAlpha = 0.8, the alpha is 0.4 and the spread
			// is 0.5.
			iTween.ValueTo(blur.gameObject, iTween.Hash(
				"from", 0,
				"to", 1,
				"time", m_BlurInTime,
				"onupdate", new System.Action<float>((float v) =>
				{
					owner.m_InnSpriteBG.alpha = v * owner.m_InnSpriteBGAlpha;
					blur.blurSpread = v;
				})
			));
			yield return new WaitForSeconds(m_BlurInTime);

			// The list calls these two delegates to open the enhance tree or the weapon editor for
			// a unit and passes its own close callback. The weapon-edit wrapper turns the
			// weapon-edit place and player camera on, and turns them back off before calling the
			// list's callback.
			System.Action<UnitModel.Param, System.Action> openSoulTree = (param, onclose) =>
			{
				System.Action onClose = new System.Action(() =>
				{
					onclose();
				});
				owner.ShowEnhanceTree(param, onClose);
			};
			System.Action<UnitModel.Param, System.Action> openWeaponEdit = (param, onclose) =>
			{
				System.Action onclose_ = new System.Action(() =>
				{
					owner.m_PlaceInnWeaponEdit.SetActive(false);
					owner.m_InnPlayerCamera.gameObject.SetActive(false);
					onclose();
				});
				owner.m_PlaceInnWeaponEdit.SetActive(true);
				owner.m_InnPlayerCamera.gameObject.SetActive(true);
				owner.ShowWeaponEdit(param, onclose_);
			};

			owner.m_InnUnitFollowerEditList.m_OpenSoulTree = openSoulTree;
			owner.m_InnUnitFollowerEditList.m_OpenWeaponEdit = openWeaponEdit;
			owner.m_InnUnitFollowerEditList.gameObject.SetActive(true);
			// The list gets the current deck's units. Its close callback sends a follower update
			// only when it returns a base unit and reports a change. Otherwise, or after a
			// successful update, control moves on. A failed update leaves the state as it is.
			owner.m_InnUnitFollowerEditList.Open(Singleton<GlobalDataManager>.I.m_Player.CurrentDeck.units, (based, units) =>
			{
				if (based != null && owner.m_InnUnitFollowerEditList.IsChanged())
				{
					owner.m_InnUnitFollowerEditList.RequestFollowerUpdate(based, units, ret =>
					{
						if (ret)
						{
							// m_ForceAction is non-null only when the scene-change hook below has
							// fired. Then the scene change's continuation runs instead of
							// returning to InnTop.
							if (m_ForceAction == null)
							{
								owner.m_StateContext.ChangeState(State.InnTop);
							}
							else
							{
								m_ForceAction();
							}
						}
					});
				}
				else
				{
					if (m_ForceAction == null)
					{
						owner.m_StateContext.ChangeState(State.InnTop);
					}
					else
					{
						m_ForceAction();
					}
				}
			});
			// A scene change during editing stores the continuation and cancels the list. The
			// list's close path then reaches m_ForceAction.
			Singleton<OutGameManager>.I.m_OnChangeScene = oncomplete =>
			{
				this.m_ForceAction = oncomplete;
				owner.m_InnUnitFollowerEditList.OnCancelEvent();
			};
			owner.SetOverAll(false);

			TutorialDeckEditDescription();
		}
		public override void Close(State nextState, System.Action onComplete)
		{
			// The hook is cleared before the close coroutine starts, so a later scene change does
			// not call into this closed state.
			Singleton<OutGameManager>.I.m_OnChangeScene = null;
			owner.StartCoroutine(CloseImp(nextState, onComplete));
		}

		private IEnumerator CloseImp(State nextState, System.Action onComplete)
		{
			owner.SetOverAll(true);


			foreach (var obj in m_TutorialFingers)
			{
				Destroy(obj);
			}
			m_TutorialFingers.Clear();

			if (m_SimpleTalk != null)
			{
				Destroy(m_SimpleTalk.gameObject);
				m_SimpleTalk = null;
			}

			owner.m_InnUnitFollowerEditList.Clear();
			owner.m_InnUnitFollowerEditList.gameObject.SetActive(false);
			BlurEffect blur = owner.m_InnBGCamera.gameObject.GetComponent<BlurEffect>();
			// Going back to InnTop skips the fade-out, and the blur is destroyed at once. Any
			// other next state fades the spread and alpha from full to zero over m_BlurOutTime.
			if (nextState != State.InnTop)
			{
				blur.blurShader = Shader.Find("Hidden/BlurEffectConeTap");
				blur.blurSpread = 1.0f;
				blur.iterations = 2;
				owner.m_InnSpriteBG.alpha = owner.m_InnSpriteBGAlpha;
				iTween.ValueTo(blur.gameObject, iTween.Hash(
					"from", 1,
					"to", 0,
					"time", m_BlurOutTime,
					"onupdate", new System.Action<float>((float v) =>
					{
						owner.m_InnSpriteBG.alpha = v * owner.m_InnSpriteBGAlpha;
						blur.blurSpread = v;
					})
				));
				yield return new WaitForSeconds(m_BlurOutTime);
			}
			Destroy(blur);

			owner.SetOverAll(false);
			owner.m_InnPlayerCamera.gameObject.SetActive(true);
			owner.m_InnCharacterInfos.ForEach((info) =>
			{
				if (info.m_Character != null)
				{//ウォークなどをしているが、非表示になる場合もあるので
					info.m_Character.gameObject.SetActive(true);
				}
			});


			base.Close(nextState, onComplete);
		}
		/// <summary>
		/// Reloads the deck's characters only when the hand lineup differs from the saved ueIds.
		/// Then it points the unit bar at the character in placement 0.
		/// </summary>
		private void UpdateChara()
		{
			var handUnits = Singleton<GlobalDataManager>.I.m_Player.CurrentDeck.HandUnits;
			// 編成が変わっていたらロードプロセスからやる
			bool changed = owner.m_LastHandUnitUeIds.Count != handUnits.Count;
			if (!changed)
			{
				foreach (var indexed in owner.m_LastHandUnitUeIds.Select((v, i) => new { v, i }))
				{
					changed |= handUnits[indexed.i].ueId != indexed.v;
				}
			}
			if (changed)
			{
				// After loading, each character that loaded walks to the CharaStandPosTable entry
				// for its placement index.
				owner.LoadAsyncCharacter(handUnits, () =>
				{
					foreach (var info in owner.m_InnCharacterInfos)
					{
						if (info.m_Character != null)
						{
							owner.WalkCharacter(info, CharacterInfo.CharaStandPosTable[info.m_PlacementIndex], 1f);
						}
					}
				});
			}

			{
				var unit = owner.GetCharacterInfoByPlacementIndex(0).m_Unit;
				if (unit != null)
				{
					owner.m_InnCurrentUnitUeId = unit.ueId;
					owner.m_InnUnitBar.Open(unit);
					owner.m_InnUnitBar.m_OnClickWeaponChange = (item) =>
					{
						owner.m_StateContext.ChangeState(State.InnWeaponEdit);
					};
					owner.m_InnUnitBar.m_OnClickShowEnhanceTree = (item) =>
					{
						owner.ShowEnhanceTree(owner.GetCharacterInfoByPlacementIndex(0).m_Character, item.m_Unit, null);
					};

				}
			}
		}

		/// <summary>
		/// Runs only while the deck-select tutorial is active and the "card_edit" flag is unset.
		/// The flag is set when the final talk closes, so the walkthrough does not repeat after it
		/// has been completed.
		/// </summary>
		void TutorialDeckEditDescription()
		{
			if (Singleton<GlobalDataManager>.I.m_Tutorial.IsDeckSelectTutorial())
			{
				if (Singleton<GlobalDataManager>.I.m_CommonSaveData.read.IsTutorial("card_edit") == false)
				{
					// Both fingers are parented to the follower list and take its layer so they
					// draw with it. Both are tracked in m_TutorialFingers so CloseImp destroys
					// them.
					GameObject fingerObj0 = Instantiate(Resources.Load("UI/Prefabs/UI_Finger")) as GameObject;
					fingerObj0.transform.parent = owner.m_InnUnitFollowerEditList.transform;
					fingerObj0.gameObject.layer = owner.m_InnUnitFollowerEditList.gameObject.layer;
					fingerObj0.transform.localScale = Vector3.one;
					fingerObj0.transform.localPosition = Vector3.down * 1440;
					var finger0 = fingerObj0.GetComponent<UI_Finger>();
					m_TutorialFingers.Add(fingerObj0);

					GameObject fingerObj1 = Instantiate(Resources.Load("UI/Prefabs/UI_Finger")) as GameObject;
					fingerObj1.transform.parent = owner.m_InnUnitFollowerEditList.transform;
					fingerObj1.gameObject.layer = owner.m_InnUnitFollowerEditList.gameObject.layer;
					fingerObj1.transform.localScale = Vector3.one;
					fingerObj1.transform.localPosition = Vector3.down * 1440;
					m_TutorialFingers.Add(fingerObj1);

					GameObject obj = Instantiate(Resources.Load("UI/Prefabs/UI_SimpleTalk")) as GameObject;
					// The talk window is parented to the system GUI camera rather than the list.
					// CloseImp destroys it through m_SimpleTalk.
					obj.transform.parent = Singleton<UIManager>.I.SystemGUICamera.transform;
					obj.transform.localScale = Vector3.one;
					m_SimpleTalk = obj.GetComponent<UI_SimpleTalk>();
					var	simpleTalk_openInfo = new UI_SimpleTalk.OpenInfo();
					{
						var info = new UI_SimpleTalk.PageInfo();
						info.m_Body = Singleton<MessageManager>.I.GetMessage(Message.Common_msg.TUTO_TALK_DECK_STOCK);
						info.SetCharacter(10400010);
						info.m_OnStart = () =>
						{
							// Each page's start hook retargets finger0. These hooks index item 1
							// of the stock list and of the select list, so each list must hold at
							// least two items.
							finger0.m_ConstTarget = owner.m_InnUnitFollowerEditList.StockUnitListItems[1].gameObject;
						};
						simpleTalk_openInfo.m_PageInfos.Add(info);
					}
					{
						var info = new UI_SimpleTalk.PageInfo();
						info.m_Body = Singleton<MessageManager>.I.GetMessage(Message.Common_msg.TUTO_TALK_DECK_SELECT);
						info.SetCharacter(10400010);
						// Flipping the window's y position moves this page's window to the
						// opposite side for the second page.
						info.m_WindowPos.y *= -1;
						info.m_OnStart = () =>
						{
							finger0.m_ConstTarget = owner.m_InnUnitFollowerEditList.SelectUnitListItems[1].gameObject;
						};
						simpleTalk_openInfo.m_PageInfos.Add(info);
					}

					// After the first talk, finger0 stops following a fixed target and loops a
					// 1.5-second move from stock item 1 to select item 1.
					m_SimpleTalk.Open(simpleTalk_openInfo, () =>
					{
						m_SimpleTalk.gameObject.SetActive(false);
						finger0.m_ConstTarget = null;
						fingerObj0.transform.position = owner.m_InnUnitFollowerEditList.StockUnitListItems[1].transform.position;
						iTween.MoveTo(fingerObj0, iTween.Hash("position", owner.m_InnUnitFollowerEditList.SelectUnitListItems[1].transform.position, "time", 1.5f, "looptype", iTween.LoopType.loop));
					});

					// The hook ignores selections until at least two units are selected. The first
					// selection that meets this stops the looping move, shows the submit talk and
					// removes the hook, so the submit talk opens once.
					owner.m_InnUnitFollowerEditList.m_OnSetSelectUnit =
						(item) =>
						{
							if (owner.m_InnUnitFollowerEditList.SelectUnits.Length < 2)
							{
								return;
							}
							iTween.Stop(fingerObj0);
							fingerObj0.transform.position = Vector3.down * 1440;
							fingerObj1.transform.position = Vector3.down * 1440;
							var editTalk_openInfo = new UI_SimpleTalk.OpenInfo();
							{
								var info = new UI_SimpleTalk.PageInfo();
								info.m_Body = Singleton<MessageManager>.I.GetMessage(Message.Common_msg.TUTO_TALK_DECK_SUBMIT_0);
								info.SetCharacter(10400010);
								editTalk_openInfo.m_PageInfos.Add(info);
							}
							{
								var info = new UI_SimpleTalk.PageInfo();
								info.m_Body = Singleton<MessageManager>.I.GetMessage(Message.Common_msg.TUTO_TALK_DECK_SUBMIT_1);
								info.SetCharacter(10400010);
								info.m_OnStart = () =>
								{
									// Points finger0 at the OK button of m_InnUnitEditList for the
									// second submit page.
									fingerObj0.transform.position = owner.m_InnUnitEditList.m_ButtonOK.transform.position;
								};
								editTalk_openInfo.m_PageInfos.Add(info);
							}

							m_SimpleTalk.gameObject.SetActive(true);
							m_SimpleTalk.Open(editTalk_openInfo, () =>
							{
								m_SimpleTalk.gameObject.SetActive(false);
								// Saving the "card_edit" flag here, after the last page, is what
								// stops TutorialDeckEditDescription from running again.
								Singleton<GlobalDataManager>.I.m_CommonSaveData.read.SetTutorial("card_edit");
							});
							owner.m_InnUnitFollowerEditList.m_OnSetSelectUnit = null;
						};
				}
			}
		}

	}


	public class State_InnSoulTree : State_Base
	{

		public override void Open()
		{
		}

		public override void Close(State nextState, System.Action onComplete)
		{
		}
	}


	/// <summary>
	/// 武器編集
	/// </summary>
	public class State_InnWeaponEdit : State_Base
	{
		/// <summary>
		/// Unlike follower edit, this state leaves the player camera on and does not set a
		/// scene-change hook. Close still clears the hook.
		/// </summary>
		public override void Open()
		{
			Singleton<OutGameManager>.I.Menu.CloseTopMenu();
			Singleton<OutGameManager>.I.Menu.OpenBottomMenu();
			owner.m_PlaceInn.SetActive(true);
			owner.m_PlaceInnWeaponEdit.SetActive(true);
			owner.SetOverAll(true);

			owner.StartCoroutine(OpenImp());
		}

		/// <summary>
		/// Runs the same blur and alpha fade-in as follower edit with a fixed 0.5 seconds. It then
		/// moves every loaded character's hierarchy to the "Default" layer and opens the weapon
		/// editor for owner.m_InnCurrentUnit.
		/// </summary>
		private IEnumerator OpenImp()
		{
			BlurEffect blur = owner.m_InnBGCamera.gameObject.AddComponent<BlurEffect>();
			blur.blurShader = Shader.Find("Hidden/BlurEffectConeTap");
			blur.blurSpread = 0.0f;
			blur.iterations = 2;
			owner.m_InnSpriteBG.alpha = 0.0f;
			iTween.ValueTo(blur.gameObject, iTween.Hash(
				"from", 0,
				"to", 1,
				"time", 0.5f,
				"onupdate", new System.Action<float>((float v) =>
				{
					owner.m_InnSpriteBG.alpha = v * owner.m_InnSpriteBGAlpha;
					blur.blurSpread = v;
				})
			));
			yield return new WaitForSeconds(0.5f);

			foreach (var info in owner.m_InnCharacterInfos)
			{
				if (info.m_Character != null)
				{
					info.m_Character.transform.SetLayerInChildren("Default");
				}
			}

			UnitModel.Param editUnit = owner.m_InnCurrentUnit;

			// Closing the editor always returns to InnTop and turns off the common UI's
			// FrontalCollider.
			System.Action onClose = new System.Action(() => {
				owner.m_StateContext.ChangeState(State.InnTop);
				Singleton<UIManager>.I.CommonUI.FrontalCollider = false;
			});

			owner.ShowWeaponEdit(editUnit, onClose);

			owner.SetOverAll(false);
		}
		public override void Close(State nextState, System.Action onComplete)
		{
			Singleton<OutGameManager>.I.m_OnChangeScene = null;
			owner.StartCoroutine(Close_Impl(nextState, onComplete));
		}
		private IEnumerator Close_Impl(State nextState, System.Action onComplete)
		{
			owner.SetOverAll(true);

			// Both the weapon list and the accessory list are cleared and hidden, whichever one
			// the editor used.
			owner.m_InnWeaponEditList.ClearList();
			owner.m_InnWeaponEditList.gameObject.SetActive(false);
			owner.m_AccessoryEquipList.ClearList();
			owner.m_AccessoryEquipList.gameObject.SetActive(false);
			BlurEffect blur = owner.m_InnBGCamera.gameObject.GetComponent<BlurEffect>();
			// The fade-out runs only when leaving to a state other than InnTop. When going to
			// InnTop, any running tween on the blur object is stopped before the component is
			// destroyed, so its update callback is not left writing to a destroyed blur.
			if (nextState != State.InnTop)
			{
				blur.blurShader = Shader.Find("Hidden/BlurEffectConeTap");
				blur.blurSpread = 1.0f;
				blur.iterations = 2;
				owner.m_InnSpriteBG.alpha = owner.m_InnSpriteBGAlpha;
				iTween.ValueTo(blur.gameObject, iTween.Hash(
					"from", 1,
					"to", 0,
					"time", 0.5f,
					"onupdate", new System.Action<float>((float v) =>
					{
						owner.m_InnSpriteBG.alpha = v * owner.m_InnSpriteBGAlpha;
						blur.blurSpread = v;
					})
				));
				yield return new WaitForSeconds(0.5f);
			}
			else
			{
				iTween.Stop(blur.gameObject);
			}
			Destroy(blur);

			owner.SetOverAll(false);
			base.Close(nextState, onComplete);
		}
	}

	/// <summary>
	/// 酒場終了
	/// </summary>
	public class State_InnExit : State_Base
	{
		public override void Open()
		{
			Singleton<OutGameManager>.I.Menu.CloseTopMenu();
			Singleton<OutGameManager>.I.Menu.CloseBottomMenu();
			owner.m_PlaceInn.SetActive(true);
			// Keeps the inn place active while the scene changes to Area.
			Singleton<OutGameManager>.I.ChangeScene(OutGameManager.Scene.Area, true);
		}
	}

	/// <summary>
	/// 武具工房入場
	/// </summary>
	public class State_WeaponEnter : State_Base
	{
		public override void Open()
		{
			Singleton<OutGameManager>.I.Menu.CloseTopMenu();
			Singleton<OutGameManager>.I.Menu.CloseBottomMenu();
			owner.m_PlaceInn.SetActive(false);
			owner.m_PlaceWeapon.SetActive(true);

			// Swaps the inn background camera for the shop camera before the entry animation. The
			// state moves to WeaponTop only when that animation's completion callback runs.
			owner.m_InnBGCamera.gameObject.SetActive(false);
			owner.m_WeaponShop.SetCameraActive(true);
			owner.m_WeaponShop.Play(UI_WeaponShop.Anim.In, () =>
			{
				owner.m_StateContext.ChangeState(State.WeaponTop);
			});
		}
	}

	/// <summary>
	/// 武具工房TOP
	/// </summary>
	public class State_WeaponTop : State_Base
	{
		/// <summary>
		/// Holds the tutorial fingers made on open so Close can destroy them.
		/// </summary>
		List<GameObject> m_TutorialFingers = new List<GameObject>();
		public override void Open()
		{
			Singleton<OutGameManager>.I.Menu.OpenTopMenu();
			Singleton<OutGameManager>.I.Menu.OpenBottomMenu();
			owner.m_PlaceInn.SetActive(false);
			owner.m_PlaceWeapon.SetActive(true);
			owner.m_PlaceWeaponTop.SetActive(true);

			// Plays the out animation that matches the previous state. WeaponTrade also plays
			// Evolution_Out, and any other previous state plays nothing.
			switch (owner.m_StateContext.m_OldState)
			{
			case State.WeaponEnhance:
				owner.m_WeaponShop.Play(UI_WeaponShop.Anim.Enhance_Out, null);
				break;
			case State.WeaponEvolution:
				owner.m_WeaponShop.Play(UI_WeaponShop.Anim.Evolution_Out, null);
				break;
			case State.WeaponSell:
				owner.m_WeaponShop.Play(UI_WeaponShop.Anim.Sell_Out, null);
				break;
			case State.WeaponTrade:
				owner.m_WeaponShop.Play(UI_WeaponShop.Anim.Evolution_Out, null);
				break;
			}

			TutorialWeaponTopDescription();
			TutorialFinger();

			if (owner.MenuWeaponTop != null)
			{
				owner.MenuWeaponTop.Setup();
			}
		}
		public override void Close(State nextState, System.Action onComplete)
		{
			foreach (var obj in m_TutorialFingers)
			{
				Destroy(obj);
			}
			m_TutorialFingers.Clear();
			base.Close(nextState, onComplete);
		}

		void TutorialWeaponTopDescription()
		{

		}

		/// <summary>
		/// When the weapon-enhance tutorial is active, places one finger at the local origin of the
		/// top menu's enhance button. This reads owner.MenuWeaponTop without the null check used in
		/// Open.
		/// </summary>
		void TutorialFinger()
		{
			System.Func<GameObject, GameObject> makeFingerObj = (parent) =>
			{
				var obj = Instantiate(Resources.Load("UI/Prefabs/UI_Finger")) as GameObject;
				obj.transform.parent = parent.transform;
				obj.transform.localScale = Vector3.one;
				obj.transform.localPosition = Vector3.zero;
				return obj;
			};
			if (Singleton<GlobalDataManager>.I.m_Tutorial.IsWeaponEnhanceTutorial())
			{
				m_TutorialFingers.Add(makeFingerObj(owner.MenuWeaponTop.ButtonEnhance.gameObject));
			}
		}
	}

	/// <summary>
	/// 武具工房強化
	/// </summary>
	public partial class State_WeaponEnhance : State_Base
	{
		/// <summary>
		/// At most one detail panel exists at a time, and each path that opens or finishes one
		/// destroys the previous one first.
		/// </summary>
		UI_WeaponEnhanceDetail m_WeaponEnhanceDetail = null;
		UI_SimpleTalk m_SimpleTalk = null;

		public override void Open()
		{
			Singleton<OutGameManager>.I.Menu.CloseTopMenu();
			Singleton<OutGameManager>.I.Menu.OpenBottomMenu();
			owner.m_PlaceInn.SetActive(false);
			owner.m_PlaceWeapon.SetActive(true);
			owner.m_PlaceWeaponCreate.SetActive(true);
			owner.m_WeaponShop.Play(UI_WeaponShop.Anim.Enhance_In, null);
			owner.m_WeaponEnhanceList.gameObject.SetActive(true);

			// m_LastEnhancedWeapon is set to null before the detail opens, so it is used once. A
			// later Open shows the list instead of reopening that weapon.
			var leveledUpWeapon = Singleton<GlobalDataManager>.I.m_LastEnhancedWeapon;
			if (leveledUpWeapon != null && leveledUpWeapon.wId > 0)
			{
				owner.m_WeaponEnhanceList.ReadyToEaseInUI();
				Singleton<GlobalDataManager>.I.m_LastEnhancedWeapon = null;
				OpenDetailProc(leveledUpWeapon);
			}
			else
			{
				owner.m_WeaponEnhanceList.UpdateMoney(0);

				// Gathers the units in every deck whose uwId is not "0" and passes them to the
				// enhance list with the stock weapons.
				List<UnitModel.Param> equipments = new List<UnitModel.Param>();
				Singleton<GlobalDataManager>.I.m_Player.decks.ForEach((deck) =>
				{
					var eq = deck.units.Where((u) => u.uwId != "0");
					equipments.AddRange(eq);
				});
				owner.m_WeaponEnhanceList.Open(Singleton<GlobalDataManager>.I.m_Player.stockWeapons, Vector3.zero, equipments, null);
				owner.m_WeaponEnhanceList.m_OnClose = (weapon) =>
				{
					OpenDetailProc(weapon);
				};
				TutorialSimpleTalk();
			}

			// During a scene change, menuButtonWeaponUpdate gets the continuation while the
			// enhance list is active and enabled. Otherwise the continuation runs at once.
			Singleton<OutGameManager>.I.m_OnChangeScene = (oncomplete) =>
			{
				if (owner.m_WeaponEnhanceList.isActiveAndEnabled)
					owner.m_WeaponEnhanceList.menuButtonWeaponUpdate(oncomplete);
				else
					oncomplete();
			};
		}

		/// <summary>
		/// A null weapon, or failing to fetch its compo data, sends the state back to WeaponTop.
		/// Success opens the detail with the fetched level-up data and refreshes the list's
		/// tutorial finger after an enhance.
		/// </summary>
		void OpenDetailProc(WeaponModel.Param weapon)
		{
			if (weapon != null)
			{
				if (m_WeaponEnhanceDetail != null)
				{
					Destroy(m_WeaponEnhanceDetail.gameObject);
					m_WeaponEnhanceDetail = null;
				}

				PullWeaponCompoData(weapon, (bSuccess, LeveledUpData) =>
				{
					if (bSuccess)
					{
						OpenDetail(weapon, LeveledUpData, () =>
						{
							owner.m_WeaponEnhanceList.UpdateTutorialFinger();
						});
					}
					else
					{
						owner.m_StateContext.ChangeState(State.WeaponTop);
					}
				});
			}
			else
			{
				owner.m_StateContext.ChangeState(State.WeaponTop);
			}
		}

		void OpenDetail(WeaponModel.Param weapon, DeckGetCompoWeaponDataListModel.Param leveledUpData, System.Action onEnhanced)
		{
			var obj = Instantiate(Resources.Load("UI/Prefabs/UI_WeaponEnhanceDetail")) as GameObject;
			obj.transform.parent = owner.m_WeaponEnhanceList.transform;
			obj.transform.localScale = Vector3.one;
			obj.transform.position = Vector3.zero;
			m_WeaponEnhanceDetail = obj.GetComponent<UI_WeaponEnhanceDetail>();
			m_WeaponEnhanceDetail.m_Weapon = weapon;

			if (leveledUpData != null)
			{
				m_WeaponEnhanceDetail.mNextLevelDataList = leveledUpData.compoWeapons;
			}

			// With bDecide true and enough cost, a Yes/No confirmation must be answered Yes before
			// the request. Without enough cost, the level-limit warning takes priority over the
			// gold-shortage warning. With bDecide false, the panel is destroyed and Open runs
			// again to rebuild the list.
			m_WeaponEnhanceDetail.m_OnButton = (d, bDecide) =>
			{
				if (bDecide)
				{
					if (m_WeaponEnhanceDetail.mEnoughCost)
					{
						var message = string.Format(Singleton<MessageManager>.I.GetMessage(Message.Common_msg.WEAPON_ENHANCE_CONFIRM), weapon.name);
						Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.YesNo, message, (sel) =>
						{
							if (sel == Dialog.Result.No)
							{
								return;
							}
							RequestCompoProc(weapon, m_WeaponEnhanceDetail.m_LevelUpCount, onEnhanced);
						}, false);
					}
					else
					{
						string message = string.Empty;
						if (!m_WeaponEnhanceDetail.mEnoughLevel)
						{
							message += Singleton<MessageManager>.I.GetMessage(Message.Common_msg.WEAPON_ENHANCE_WARN_LIMIT);
						}
						else if (!m_WeaponEnhanceDetail.mEnoughGold)
						{
							message += Singleton<MessageManager>.I.GetMessage(Message.Common_msg.WEAPON_GOLD_SHORTAGE);
						}
						Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.OK, message, null, false);
					}
				}
				else
				{
					if (m_WeaponEnhanceDetail != null)
					{
						Destroy(m_WeaponEnhanceDetail.gameObject);
						m_WeaponEnhanceDetail = null;
					}
					this.Open();
				}
			};

			m_WeaponEnhanceDetail.Open();
		}

		/// <summary>
		/// Sends the weapon's uwId with levelUpCount as the number of levels, which defaults to 1.
		/// On success, it stores an animation closure on the owner and switches to
		/// WeaponEnhanceExec. It then destroys the panel and calls onComplete, and onComplete is
		/// not called on failure.
		/// </summary>
		private void RequestCompoProc(WeaponModel.Param weapon, int levelUpCount = 1, System.Action onComplete = null)
		{
			DeckCompoWeaponSendParam sendParam = new DeckCompoWeaponSendParam();
			sendParam.uwId = weapon.uwId;
			sendParam.up = levelUpCount;

			RequestWeaponCompo(sendParam, (bSuccess, weaponOld, weaponNew) =>
			{
				if (bSuccess)
				{
					owner.m_WeaponCreateExecAction = () =>
					{
						// The animation goes from the old weapon to the new one and returns to
						// WeaponEnhance when done. Its second callback calls RequestCompoProc
						// again on weaponNew with the same count and onComplete, so the enhance
						// can repeat without the detail panel.
						owner.m_WeaponShop.PlayEnhance(weaponOld, weaponNew, () =>
						{
							owner.m_StateContext.ChangeState(State.WeaponEnhance);
						}, (oncomp) =>
						{
							RequestCompoProc(weaponNew, levelUpCount, onComplete);
						});
					};
					owner.m_StateContext.ChangeState(State.WeaponEnhanceExec);

					if (m_WeaponEnhanceDetail != null)
					{
						Destroy(m_WeaponEnhanceDetail.gameObject);
						m_WeaponEnhanceDetail = null;
					}

					if (onComplete != null)
						onComplete();
				}
				else
				{
					if (m_WeaponEnhanceDetail != null)
					{
						Destroy(m_WeaponEnhanceDetail.gameObject);
						m_WeaponEnhanceDetail = null;
					}
				}
			});
		}
	}
}
