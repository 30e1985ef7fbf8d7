/*
 * Runs the top view of the inn screen. Open resets cameras, menus and the background, then calls
 * UpdateInnTopView to total the hand units' power, reload characters when the unit id list changes
 * and bind the unit bar to the character at placement 0. When the previous state is one of a set
 * of entry or edit states, Open also slides the widgets in from 960 units off-screen. Close hooks
 * scene changes and starts CloseImp, which can slide the widgets back out and wait one second
 * before clearing the tutorial talk and finger objects and calling the base Close. Button releases
 * rotate or swap character placements, and each swap calls UpdateInnTopView again.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public partial class UI_Inn : UIController
{
	public partial class State_InnTop : UI_Inn.State_Base
	{
		public override void Open()
		{
			// Removes any BlurEffect left on the background camera so the top view is drawn
			// without it.
			BlurEffect blur =this.owner.m_InnBGCamera.gameObject.GetComponent<BlurEffect>();
			if(blur!=null){
				UnityEngine.Object.Destroy(blur);
			}
			// Cleared on every Open; the m_OnChangeScene hook installed by Close sets it back to
			// true.
			this.owner.DidCalledChangeScene = false;
			Singleton<OutGameManager>.I.Menu.OpenTopMenu();
			// Both PvP deck scenes hide the bottom menu; every other scene shows it.
			if (Singleton<OutGameManager>.I.GetCurrentScene() == OutGameManager.Scene.Pvpdeck || Singleton<OutGameManager>.I.GetCurrentScene() == OutGameManager.Scene.Pvp_charts_Deck)
			{
				Singleton<OutGameManager>.I.Menu.CloseBottomMenu();
			}
			else
			{
				Singleton<OutGameManager>.I.Menu.OpenBottomMenu();
			}
			this.owner.m_InnSpriteBG.gameObject.SetActive(true);
			// The background sprite is enabled but starts fully transparent.
			this.owner.m_InnSpriteBG.alpha = 0f;
			this.owner.m_PlaceInn.SetActive(true);
			// Pvp_charts_Deck hides the whole top placement group; other scenes show it.
			if (Singleton<OutGameManager>.I.GetCurrentScene() == OutGameManager.Scene.Pvp_charts_Deck)
			{
				this.owner.m_PlaceInnTop.SetActive(false);
			}
			else
			{
				this.owner.m_PlaceInnTop.SetActive(true);
			}
			this.owner.m_InnBGCamera.gameObject.SetActive(true);
			this.owner.m_InnPlayerCamera.gameObject.SetActive(true);
			this.owner.m_WeaponShop.SetCameraActive(false);
			this.owner.SetOverAll(false);
			// Refreshes the power number, character loading, unit bar and button visibility before
			// the slide-in below moves those widgets.
			this.UpdateInnTopView();
			if (this.owner.MenuInnTop != null)
			{
				this.owner.MenuInnTop.Setup();
			}
			// Moves every character model already loaded, children included, onto the "Player"
			// layer.
			foreach (UI_Inn.CharacterInfo info in this.owner.m_InnCharacterInfos)
			{
				if (info.m_Character != null)
				{
					Util.SetLayerInChildren(info.m_Character.transform, "Player");
				}
			}
			// Duration for the menu pivot slides and the character walks; the other widgets slide
			// over 1 second.
			float slideTime = 0.7f;
			// The slide-in runs only when the previous state is None, InnEnter or one of the edit
			// and trade states listed; coming from any other state leaves the widgets where they
			// are.
			if (this.owner.m_StateContext.m_OldState == UI_Inn.State.None || this.owner.m_StateContext.m_OldState == UI_Inn.State.InnEnter || this.owner.m_StateContext.m_OldState == UI_Inn.State.InnWeaponEdit || this.owner.m_StateContext.m_OldState == UI_Inn.State.CardTrade || this.owner.m_StateContext.m_OldState == UI_Inn.State.CardTradeExec || this.owner.m_StateContext.m_OldState == UI_Inn.State.InnCardEdit || this.owner.m_StateContext.m_OldState == UI_Inn.State.InnFollowerEdit)
			{
				Singleton<OutGameManager>.I.Menu.ScreenInTopMenu(1f);
				// Each widget is placed 960 units to the left (negative x) or right (positive x)
				// so that the tweens to local x = 0 below slide it onto the screen.
				this.owner.m_PlaceInnTopPertyButton.transform.localPosition = new Vector3(-960f, 0f);
				this.owner.m_PlaceInnTopBlacksmithButton.transform.localPosition = new Vector3(960f, 0f);
				this.owner.m_PlaceInnTopPvpbackButton.transform.localPosition = new Vector3(-960f, 0f);
				this.owner.m_PlaceInnPvpCardEditButton.transform.localPosition = new Vector3(960f, 0f);
				this.owner.m_PlaceInnTopUserInfo.transform.localPosition = new Vector3(-960f, 0f);
				this.owner.m_PowerNum.gameObject.transform.localPosition = new Vector3(-960f, 0f);
				int level = Singleton<GlobalDataManager>.I.m_Player.status.level;
				// The follower feature unlocks at player level 20; at level 19 the disabled button
				// is shown instead of the real one.
				bool followerUnlocked = level >= 20;
				this.owner.m_PlaceInnTopFollowerButton.SetActive(followerUnlocked);
				this.owner.m_PlaceInnTopFollowerDisableButton.SetActive(!followerUnlocked);
				// The label's current text serves as the format string, with 20 filling its
				// placeholder.
				this.owner.m_PlaceInnTopFollowerDisableLabel.text = string.Format(this.owner.m_PlaceInnTopFollowerDisableLabel.text, 20);
				if (followerUnlocked)
				{
					// Starts the badge animation only for unlocked followers; NewAnimation also
					// checks the retinue tutorial flag itself.
					this.NewAnimation();
				}
				this.owner.m_PlaceInnTopFollowerButton.transform.localPosition = new Vector3(960f, 0f);
				this.owner.m_PlaceInnTopFollowerDisableButton.transform.localPosition = new Vector3(960f, 0f);
				// PvP deck tutorial: on a first PvP the finger points at the card edit button;
				// otherwise, when the PvP status says tutorial_step is 0, it points at the PvP
				// back button.
				if (Singleton<OutGameManager>.I.GetCurrentScene() == OutGameManager.Scene.Pvpdeck)
				{
					if (Singleton<GlobalDataManager>.I.isFirstPvp)
					{
						UI_Area.CreatePvpTutoFinger(this.owner.m_PlaceInnPvpCardEditButton);
						UI_Area.CreatePvpSimpleTalk(Singleton<MessageManager>.I.GetMessage(Message.Common_msg.PVPTUTOFOUR), 0f);
					}
					else if (UI_Inn.userPvpStatus != null && UI_Inn.userPvpStatus.result.pvp_user_status.tutorial_step == 0)
					{
						UI_Area.CreatePvpTutoFinger(this.owner.m_PlaceInnTopPvpbackButton);
						UI_Area.CreatePvpSimpleTalk(Singleton<MessageManager>.I.GetMessage(Message.Common_msg.PVPTUTOSIX), 0f);
					}
				}
				// SetOverAll is set to true while the slide runs. onComplete, which sets it back
				// to false, is attached to the PvP back button tween in Pvpdeck and to the
				// deck-edit pivot tween when MenuInnTop exists.
				this.owner.SetOverAll(true);
				Action onComplete = delegate()
				{
					this.owner.SetOverAll(false);
				};
				iTween.MoveTo(this.owner.m_PowerNum.gameObject, iTween.Hash(new object[]
				{
					"x",
					0,
					"islocal",
					true,
					"time",
					1f,
					"easetype",
					iTween.EaseType.easeOutQuad
				}));
				// In Pvpdeck the regular inn buttons are hidden, and only the user info, PvP back
				// button and card edit button slide in.
				if (Singleton<OutGameManager>.I.GetCurrentScene() == OutGameManager.Scene.Pvpdeck)
				{
					this.owner.m_PlaceInnTopPertyButton.SetActive(false);
					this.owner.m_PlaceInnTopBlacksmithButton.SetActive(false);
					this.owner.m_PlaceInnTopFollowerButton.SetActive(false);
					this.owner.m_PlaceInnTopFollowerDisableButton.SetActive(false);
					iTween.MoveTo(this.owner.m_PlaceInnTopUserInfo, iTween.Hash(new object[]
					{
						"x",
						0f,
						"islocal",
						true,
						"time",
						1f,
						"easetype",
						iTween.EaseType.easeOutQuad
					}));
					iTween.MoveTo(this.owner.m_PlaceInnTopPvpbackButton, iTween.Hash(new object[]
					{
						"x",
						0f,
						"islocal",
						true,
						"time",
						1f,
						"easetype",
						iTween.EaseType.easeOutQuad,
						"oncomplete",
						onComplete
					}));
					iTween.MoveTo(this.owner.m_PlaceInnPvpCardEditButton, iTween.Hash(new object[]
					{
						"x",
						0f,
						"islocal",
						true,
						"time",
						1f,
						"easetype",
						iTween.EaseType.easeOutQuad
					}));
				}
				else
				{
					iTween.MoveTo(this.owner.m_PlaceInnTopPertyButton.gameObject, iTween.Hash(new object[]
					{
						"x",
						0f,
						"islocal",
						true,
						"time",
						1f,
						"easetype",
						iTween.EaseType.easeOutQuad
					}));
					iTween.MoveTo(this.owner.m_PlaceInnTopBlacksmithButton, iTween.Hash(new object[]
					{
						"x",
						0f,
						"islocal",
						true,
						"time",
						1f,
						"easetype",
						iTween.EaseType.easeOutQuad
					}));
					iTween.MoveTo(this.owner.m_PlaceInnTopUserInfo, iTween.Hash(new object[]
					{
						"x",
						0f,
						"islocal",
						true,
						"time",
						1f,
						"easetype",
						iTween.EaseType.easeOutQuad
					}));
					iTween.MoveTo(this.owner.m_PlaceInnTopFollowerButton, iTween.Hash(new object[]
					{
						"x",
						0f,
						"islocal",
						true,
						"time",
						1f,
						"easetype",
						iTween.EaseType.easeOutQuad
					}));
					iTween.MoveTo(this.owner.m_PlaceInnTopFollowerDisableButton, iTween.Hash(new object[]
					{
						"x",
						0f,
						"islocal",
						true,
						"time",
						1f,
						"easetype",
						iTween.EaseType.easeOutQuad
					}));
				}
				if (this.owner.MenuInnTop != null)
				{
					// The deck-edit pivot starts on the left and arrives over slideTime, which is
					// shorter than the other widgets' 1 second.
					this.owner.MenuInnTop.PivotButtonDeckEdit.transform.localPosition = new Vector3(-960f, 0f);
					iTween.MoveTo(this.owner.MenuInnTop.PivotButtonDeckEdit, iTween.Hash(new object[]
					{
						"x",
						0f,
						"islocal",
						true,
						"time",
						slideTime,
						"easetype",
						iTween.EaseType.easeOutQuad,
						"oncomplete",
						onComplete
					}));
				}
				if (this.owner.MenuWeaponTop != null)
				{
					// The weapon pivot starts on the right and slides to x = 0 over slideTime.
					this.owner.MenuInnTop.PivotButtonWeapon.transform.localPosition = new Vector3(960f, 0f);
					iTween.MoveTo(this.owner.MenuInnTop.PivotButtonWeapon, iTween.Hash(new object[]
					{
						"x",
						0f,
						"islocal",
						true,
						"time",
						slideTime,
						"easetype",
						iTween.EaseType.easeOutQuad
					}));
				}
				foreach (UI_Inn.CharacterInfo info in this.owner.m_InnCharacterInfos)
				{
					if (info.m_Character != null)
					{
						// Each character walks to the stand position listed for its current
						// placement index.
						this.owner.WalkCharacter(info, UI_Inn.CharacterInfo.CharaStandPosTable[info.m_PlacementIndex], slideTime);
					}
				}
			}
			// The tutorial prompts run on every Open, whether or not the slide-in ran.
			this.TutorialInnTopDescription();
			this.TutorialSimpleTalk();
			this.TutorialFinger();
		}

		/// <summary>
		/// Loops the "new" badge only while the retinue tutorial flag is set; otherwise it hides
		/// the badge background.
		/// </summary>
		public void NewAnimation()
		{
			if (Singleton<GlobalDataManager>.I.m_Player.status.IsInRetinueToturial)
			{
				this.NewAnimation(this.owner.m_SpriteNewBG.gameObject, this.owner.m_SpriteNewShine);
			}
			else
			{
				this.owner.m_SpriteNewBG.gameObject.SetActive(false);
			}
		}

		/// <summary>
		/// Each pass stops any tween named "NewAnimation" on obj so repeated calls don't stack. It
		/// squashes obj to (1.25, 0.5, 1) and springs it back to full size over 0.75 s. On
		/// completion it resets the sprite animation and schedules a 0.01 s snap back to the
		/// squashed scale after a 1.75 s delay. That tween's completion calls this method again, so
		/// one cycle takes about 0.75 + 1.75 + 0.01 = 2.51 s.
		/// </summary>
		public void NewAnimation(GameObject obj, UISpriteAnimation spriteAnimation)
		{
			iTween.StopByName(obj, "NewAnimation");
			Vector3 startScale = new Vector3(1.25f, 0.5f, 1f);
			Action onComplete = delegate()
			{
				spriteAnimation.Reset();
				Action restart = delegate()
				{
					this.NewAnimation(obj, spriteAnimation);
				};
				iTween.ScaleTo(obj, iTween.Hash(new object[]
				{
					"name",
					"NewAnimation",
					"scale",
					startScale,
					"islocal",
					true,
					"time",
					0.01f,
					"delay",
					1.75f,
					"oncomplete",
					restart
				}));
			};
			obj.transform.localScale = startScale;
			iTween.ScaleTo(obj, iTween.Hash(new object[]
			{
				"name",
				"NewAnimation",
				"scale",
				Vector3.one,
				"islocal",
				true,
				"time",
				0.75f,
				"easetype",
				iTween.EaseType.easeOutElastic,
				"oncomplete",
				onComplete
			}));
		}

		/// <summary>
		/// Scene changes routed through OutGameManager now set DidCalledChangeScene before calling
		/// their continuation. The close work runs as a coroutine on owner so it can wait for the
		/// slide-out.
		/// </summary>
		public override void Close(UI_Inn.State nextState, Action onComplete)
		{
			Singleton<OutGameManager>.I.m_OnChangeScene = delegate(Action oncomplete)
			{
				this.owner.DidCalledChangeScene = true;
				oncomplete();
			};
			this.owner.StartCoroutine(this.CloseImp(nextState, onComplete));
		}

		private IEnumerator CloseImp(UI_Inn.State nextState, Action onComplete)
		{
			// Slides out only toward the four edit and trade states. For any other next state,
			// nothing is yielded before the cleanup, so it runs straight away when the coroutine
			// starts.
			if (nextState == UI_Inn.State.InnCardEdit || nextState == UI_Inn.State.InnWeaponEdit || nextState == UI_Inn.State.CardTrade || nextState == UI_Inn.State.InnFollowerEdit)
			{
				Singleton<OutGameManager>.I.Menu.ScreenOutTopMenu(1f);
				// Every widget is first snapped to x = 0 so each slide-out starts on-screen, even
				// if a slide-in was still running.
				this.owner.m_PlaceInnTopPertyButton.transform.localPosition = Vector3.zero;
				this.owner.m_PlaceInnTopBlacksmithButton.transform.localPosition = Vector3.zero;
				this.owner.m_PlaceInnTopPvpbackButton.transform.localPosition = Vector3.zero;
				this.owner.m_PlaceInnPvpCardEditButton.transform.localPosition = Vector3.zero;
				this.owner.m_PlaceInnTopUserInfo.transform.localPosition = Vector3.zero;
				this.owner.m_PowerNum.transform.localPosition = Vector3.zero;
				this.owner.m_PlaceInnTopFollowerButton.transform.localPosition = Vector3.zero;
				this.owner.m_PlaceInnTopFollowerDisableButton.transform.localPosition = Vector3.zero;
				iTween.MoveTo(this.owner.m_PowerNum.gameObject, iTween.Hash(new object[]
				{
					"x",
					-960f,
					"islocal",
					true,
					"time",
					1f,
					"easetype",
					iTween.EaseType.easeOutQuad
				}));
				if (Singleton<OutGameManager>.I.GetCurrentScene() == OutGameManager.Scene.Pvpdeck)
				{
					iTween.MoveTo(this.owner.m_PlaceInnTopUserInfo, iTween.Hash(new object[]
					{
						"x",
						-960f,
						"islocal",
						true,
						"time",
						1f,
						"easetype",
						iTween.EaseType.easeOutQuad
					}));
					iTween.MoveTo(this.owner.m_PlaceInnTopPvpbackButton, iTween.Hash(new object[]
					{
						"x",
						-960f,
						"islocal",
						true,
						"time",
						1f,
						"easetype",
						iTween.EaseType.easeOutQuad
					}));
					iTween.MoveTo(this.owner.m_PlaceInnPvpCardEditButton, iTween.Hash(new object[]
					{
						"x",
						960f,
						"islocal",
						true,
						"time",
						1f,
						"easetype",
						iTween.EaseType.easeOutQuad
					}));
				}
				else
				{
					iTween.MoveTo(this.owner.m_PlaceInnTopPertyButton.gameObject, iTween.Hash(new object[]
					{
						"x",
						-960f,
						"islocal",
						true,
						"time",
						1f,
						"easetype",
						iTween.EaseType.easeOutQuad
					}));
					iTween.MoveTo(this.owner.m_PlaceInnTopBlacksmithButton, iTween.Hash(new object[]
					{
						"x",
						960f,
						"islocal",
						true,
						"time",
						1f,
						"easetype",
						iTween.EaseType.easeOutQuad
					}));
					iTween.MoveTo(this.owner.m_PlaceInnTopUserInfo, iTween.Hash(new object[]
					{
						"x",
						-960f,
						"islocal",
						true,
						"time",
						1f,
						"easetype",
						iTween.EaseType.easeOutQuad
					}));
					iTween.MoveTo(this.owner.m_PlaceInnTopFollowerButton, iTween.Hash(new object[]
					{
						"x",
						960f,
						"islocal",
						true,
						"time",
						1f,
						"easetype",
						iTween.EaseType.easeOutQuad
					}));
					iTween.MoveTo(this.owner.m_PlaceInnTopFollowerDisableButton, iTween.Hash(new object[]
					{
						"x",
						960f,
						"islocal",
						true,
						"time",
						1f,
						"easetype",
						iTween.EaseType.easeOutQuad
					}));
				}
				// These checks read MenuInnTop's members directly, so MenuInnTop itself must be
				// non-null here.
				if (this.owner.MenuInnTop.PivotButtonDeckEdit != null)
				{
					this.owner.MenuInnTop.PivotButtonDeckEdit.transform.localPosition = Vector3.zero;
					iTween.MoveTo(this.owner.MenuInnTop.PivotButtonDeckEdit, iTween.Hash(new object[]
					{
						"x",
						-960f,
						"islocal",
						true,
						"time",
						1f,
						"easetype",
						iTween.EaseType.easeOutQuad
					}));
				}
				if (this.owner.MenuInnTop.PivotButtonWeapon != null)
				{
					this.owner.MenuInnTop.PivotButtonWeapon.transform.localPosition = Vector3.zero;
					iTween.MoveTo(this.owner.MenuInnTop.PivotButtonWeapon, iTween.Hash(new object[]
					{
						"x",
						960f,
						"islocal",
						true,
						"time",
						1f,
						"easetype",
						iTween.EaseType.easeOutQuad
					}));
				}
				foreach (UI_Inn.CharacterInfo info in this.owner.m_InnCharacterInfos)
				{
					// Characters walk to the off-screen position over the same 1 second as the
					// widgets.
					this.owner.WalkCharacter(info, UI_Inn.CharacterInfo.PosTopCharaOut, 1f);
				}
				// Matches the 1 second tween time, so the base Close runs only after the slide-out
				// ends.
				yield return new WaitForSeconds(1f);
			}
			// Tutorial fingers and the talk are destroyed before the base Close so they do not
			// outlive this state.
			foreach (GameObject fingerObj in this.m_TutorialFingers)
			{
				UnityEngine.Object.Destroy(fingerObj);
			}
			this.m_TutorialFingers.Clear();
			if (this.m_TutorialFinger != null)
			{
				UnityEngine.Object.Destroy(this.m_TutorialFinger);
				this.m_TutorialFinger = null;
			}
			this.DestroySimpleTalk();
			base.Close(nextState, onComplete);
			yield break;
		}

		public override void OnButton(GameObject buttonObj)
		{
			// Matches by GameObject name; the left button passes true to
			// RotationCharacterPlacement, the right one false.
			if (buttonObj.name == "Button Character Rotation L")
			{
				this.RotationCharacterPlacement(true);
			}
			else if (buttonObj.name == "Button Character Rotation R")
			{
				this.RotationCharacterPlacement(false);
			}
		}

		public override void OnButtonRelease(GameObject buttonObj)
		{
			// Handles a press on one character select button released over another. Each name ends
			// in a placement index, so "Button Character Select 2" parses to 2.
			if (!buttonObj.name.Contains("Button Character Select "))
			{
				return;
			}
			// The target is whatever collider was last hit under the pointer on release, not the
			// button that was pressed.
			RaycastHit lastHit = UICamera.lastHit;
			if (lastHit.collider == null)
			{
				return;
			}
			if (lastHit.collider.gameObject == null)
			{
				return;
			}
			string sourceSuffix = buttonObj.name.Replace("Button Character Select ", string.Empty);
			int sourceIndex = 0;
			if (!int.TryParse(sourceSuffix, out sourceIndex))
			{
				return;
			}
			UI_Inn.CharacterInfo sourceInfo = this.owner.GetCharacterInfoByPlacementIndex(sourceIndex);
			string targetSuffix = lastHit.collider.gameObject.name.Replace("Button Character Select ", string.Empty);
			int targetIndex = 0;
			if (!int.TryParse(targetSuffix, out targetIndex))
			{
				return;
			}
			UI_Inn.CharacterInfo targetInfo = this.owner.GetCharacterInfoByPlacementIndex(targetIndex);
			// A source character that is not idle, or whose parent has a running "walk" tween, is
			// ignored so that moves in progress are not interrupted.
			if (sourceInfo.m_Character != null && !(sourceInfo.m_Character.StateContext.CurrentState is CharacterStateIdle))
			{
				return;
			}
			if (sourceInfo.m_CharacterParent != null && iTween.IsRunningByName(sourceInfo.m_CharacterParent, "walk"))
			{
				return;
			}
			// Releasing on the same slot triggers an emotion for slot 0. For any other valid slot,
			// it swaps that character with slot 0, bringing it to the front.
			if (sourceInfo.m_PlacementIndex == targetInfo.m_PlacementIndex)
			{
				if (sourceInfo.m_PlacementIndex == 0)
				{
					this.owner.CharacterEmotion(0);
				}
				else if (sourceInfo.IsValid())
				{
					this.ReplaceCharacterPlacement(sourceInfo, this.owner.GetCharacterInfoByPlacementIndex(0));
				}
			}
			else
			{
				// Different slots rotate the placements once, with the direction taken from the
				// sign of the x difference between the two stand positions. A target with a larger
				// x than the source gives offset.x > 0, which passes true.
				Vector3 b = UI_Inn.CharacterInfo.CharaStandPosTable[targetInfo.m_PlacementIndex];
				Vector3 a = UI_Inn.CharacterInfo.CharaStandPosTable[sourceInfo.m_PlacementIndex];
				Vector3 offset = b - a;
				this.RotationCharacterPlacement(offset.x > 0f);
			}
		}

		private void TutorialInnTopDescription()
		{
		}

		/// <summary>
		/// Destroys any existing talk first, so m_SimpleTalk holds at most one instance. The prefab
		/// is loaded from Resources, parented under parent and given unit scale.
		/// </summary>
		private UI_SimpleTalk CreateSimpleTalk(GameObject parent)
		{
			this.DestroySimpleTalk();
			GameObject talkObject = UnityEngine.Object.Instantiate(Resources.Load("UI/Prefabs/UI_SimpleTalk")) as GameObject;
			talkObject.transform.parent = parent.transform;
			talkObject.transform.localScale = Vector3.one;
			this.m_SimpleTalk = talkObject.GetComponent<UI_SimpleTalk>();
			return this.m_SimpleTalk;
		}

		private void DestroySimpleTalk()
		{
			if (this.m_SimpleTalk != null)
			{
				UnityEngine.Object.Destroy(this.m_SimpleTalk.gameObject);
				this.m_SimpleTalk = null;
			}
		}

		/// <summary>
		/// Each of the three talks is gated by a tutorial stage and by a save-data flag that its
		/// close callback sets, so each one is shown until it has been closed once. Because
		/// CreateSimpleTalk destroys the previous talk, only the last one created survives if
		/// several conditions hold at once.
		/// </summary>
		private void TutorialSimpleTalk()
		{
			if (Singleton<GlobalDataManager>.I.m_Tutorial.IsDeckEditTutorial() && !Singleton<GlobalDataManager>.I.m_CommonSaveData.read.IsTutorial("goto_deck_edit"))
			{
				UI_SimpleTalk talk = this.CreateSimpleTalk(Singleton<UIManager>.I.SystemGUIParent);
				UI_SimpleTalk.OpenInfo openInfo = new UI_SimpleTalk.OpenInfo();
				UI_SimpleTalk.PageInfo pageInfo = new UI_SimpleTalk.PageInfo();
				pageInfo.m_Body = Singleton<MessageManager>.I.GetMessage(Message.Common_msg.TUTO_TALK_DECK_GOTO_DECK_2);
				pageInfo.SetCharacter(CardModel.Param.NPCIndex.Shefia);
				openInfo.m_PageInfos.Add(pageInfo);
				talk.Open(openInfo, delegate
				{
					Singleton<GlobalDataManager>.I.m_CommonSaveData.read.SetTutorial("goto_deck_edit");
					this.DestroySimpleTalk();
				});
			}
			if (Singleton<GlobalDataManager>.I.m_Tutorial.IsGoToPortalTutorial() && !Singleton<GlobalDataManager>.I.m_CommonSaveData.read.IsTutorial("goto_portal"))
			{
				Singleton<OutGameManager>.I.Menu.OpenBottomMenu();
				UI_SimpleTalk talk = this.CreateSimpleTalk(Singleton<UIManager>.I.SystemGUIParent);
				UI_SimpleTalk.OpenInfo openInfo = new UI_SimpleTalk.OpenInfo();
				UI_SimpleTalk.PageInfo pageInfo = new UI_SimpleTalk.PageInfo();
				pageInfo.m_Body = Singleton<MessageManager>.I.GetMessage(Message.Common_msg.TUTO_TALK_PORTAL_GOTO_PORTAL);
				pageInfo.SetCharacter(CardModel.Param.NPCIndex.Shefia);
				openInfo.m_PageInfos.Add(pageInfo);
				talk.Open(openInfo, delegate
				{
					Singleton<GlobalDataManager>.I.m_CommonSaveData.read.SetTutorial("goto_portal");
					this.DestroySimpleTalk();
				});
			}
			if (Singleton<GlobalDataManager>.I.m_Tutorial.IsWeaponEnhanceTutorial() && !Singleton<GlobalDataManager>.I.m_CommonSaveData.read.IsTutorial("weapon_enhance"))
			{
				Singleton<OutGameManager>.I.Menu.OpenBottomMenu();
				UI_SimpleTalk talk = this.CreateSimpleTalk(Singleton<UIManager>.I.SystemGUIParent);
				UI_SimpleTalk.OpenInfo openInfo = new UI_SimpleTalk.OpenInfo();
				UI_SimpleTalk.PageInfo pageInfo = new UI_SimpleTalk.PageInfo();
				pageInfo.m_Body = Singleton<MessageManager>.I.GetMessage(Message.Common_msg.TUTO_TALK_WEAPON_ENHANCE);
				pageInfo.SetCharacter(CardModel.Param.NPCIndex.Baron);
				openInfo.m_PageInfos.Add(pageInfo);
				talk.Open(openInfo, delegate
				{
					Singleton<GlobalDataManager>.I.m_CommonSaveData.read.SetTutorial("weapon_enhance");
					this.DestroySimpleTalk();
				});
			}
		}

		private void TutorialFinger()
		{
			// Creates a finger prefab under parent with unit scale at its local origin.
			Func<GameObject, GameObject> createFinger = delegate(GameObject parent)
			{
				GameObject finger = UnityEngine.Object.Instantiate(Resources.Load("UI/Prefabs/UI_Finger")) as GameObject;
				finger.transform.parent = parent.transform;
				finger.transform.localScale = Vector3.one;
				finger.transform.localPosition = Vector3.zero;
				return finger;
			};
			if (Singleton<GlobalDataManager>.I.m_Tutorial.IsDeckEditTutorial())
			{
				// The deck-edit finger goes into m_TutorialFingers, which only CloseImp clears.
				this.m_TutorialFingers.Add(createFinger(this.owner.MenuInnTop.ButtonDeckEdit.gameObject));
			}
			if (Singleton<GlobalDataManager>.I.m_Tutorial.IsUnitEnahnaceTutorial())
			{
				// The unit, weapon equip and weapon enhance fingers share the single
				// m_TutorialFinger slot, so a later matching condition replaces the finger an
				// earlier one created.
				if (this.m_TutorialFinger != null)
				{
					UnityEngine.Object.Destroy(this.m_TutorialFinger.gameObject);
					this.m_TutorialFinger = null;
				}
				this.m_TutorialFinger = createFinger(this.owner.m_InnUnitBar.m_ButtonSoulBoard.gameObject);
			}
			if (Singleton<GlobalDataManager>.I.m_Tutorial.IsWeaponEquipTutorial())
			{
				if (this.m_TutorialFinger != null)
				{
					UnityEngine.Object.Destroy(this.m_TutorialFinger.gameObject);
					this.m_TutorialFinger = null;
				}
				this.m_TutorialFinger = createFinger(this.owner.m_InnUnitBar.m_ButtonChangeWeapon.gameObject);
			}
			if (Singleton<GlobalDataManager>.I.m_Tutorial.IsWeaponEnhanceTutorial())
			{
				if (this.m_TutorialFinger != null)
				{
					UnityEngine.Object.Destroy(this.m_TutorialFinger.gameObject);
					this.m_TutorialFinger = null;
				}
				this.m_TutorialFinger = createFinger(this.owner.MenuInnTop.ButtonWeapon.gameObject);
			}
		}

		private void UpdateInnTopView()
		{
			// Defaults to the current deck's hand units.
			List<UnitModel.Param> handUnits = Singleton<GlobalDataManager>.I.m_Player.CurrentDeck.HandUnits;
			if (Singleton<OutGameManager>.I.GetCurrentScene() == OutGameManager.Scene.Pvpdeck)
			{
				// In Pvpdeck the PvP deck is used. If its list is empty, the current deck's first
				// hand unit is added to the list returned by pvp_deck.HandUnits, so this needs a
				// non-empty current deck.
				handUnits = Singleton<GlobalDataManager>.I.m_Player.pvp_deck.HandUnits;
				if (handUnits.Count <= 0)
				{
					handUnits.Add(Singleton<GlobalDataManager>.I.m_Player.CurrentDeck.HandUnits[0]);
				}
			}
			// Sums PowerNum across the hand units; for example, units with 100, 200 and 300
			// display 600.
			int totalPower = 0;
			using (List<UnitModel.Param>.Enumerator enumerator = handUnits.GetEnumerator())
			{
				while (enumerator.MoveNext())
				{
					UnitModel.Param handUnit = enumerator.Current;
					totalPower += handUnit.PowerNum;
				}
			}
			UnitModel.Param.SetPowerNum(this.owner.m_PowerNum, true, totalPower, 0);
			// Counts as a change when the count differs or any ueId differs at the same index, so
			// reordering [5, 7] into [7, 5] also counts as a change.
			bool changed = this.owner.m_LastHandUnitUeIds.Count != handUnits.Count;
			if (!changed)
			{
				var indexedIds = this.owner.m_LastHandUnitUeIds.Select((v, i) => new
				{
					v = v,
					i = i
				});
				foreach (var entry in indexedIds)
				{
					changed |= (handUnits[entry.i].ueId != entry.v);
				}
			}
			if (changed)
			{
				// Loads the characters asynchronously and walks each one to its stand position
				// once loading finishes. FillCharacterPlacementIndex is called right after the
				// load starts, not after it completes.
				this.owner.LoadAsyncCharacter(handUnits, delegate
				{
					foreach (UI_Inn.CharacterInfo info in this.owner.m_InnCharacterInfos)
					{
						if (info.m_Character != null)
						{
							this.owner.WalkCharacter(info, UI_Inn.CharacterInfo.CharaStandPosTable[info.m_PlacementIndex], 1f);
						}
					}
				});
				this.FillCharacterPlacementIndex();
			}
			// The unit at placement 0 drives the unit bar. Both click callbacks are reassigned on
			// every call, replacing the earlier ones.
			UnitModel.Param unit = this.owner.GetCharacterInfoByPlacementIndex(0).m_Unit;
			if (unit != null)
			{
				this.owner.m_InnCurrentUnitUeId = unit.ueId;
				this.owner.m_InnUnitBar.Open(unit);
				this.owner.m_InnUnitBar.m_OnClickWeaponChange = delegate(UI_UnitBar item)
				{
					this.owner.m_StateContext.ChangeState(UI_Inn.State.InnWeaponEdit);
				};
				this.owner.m_InnUnitBar.m_OnClickShowEnhanceTree = delegate(UI_UnitBar item)
				{
					// The enhance tree is shown for whichever character is at placement 0 when the
					// button is clicked, not when the callback was bound.
					this.owner.ShowEnhanceTree(this.owner.GetCharacterInfoByPlacementIndex(0).m_Character, item.m_Unit, delegate
					{
						// Once the unit enhance tutorial is no longer active, closing the enhance
						// tree removes the finger.
						if (!Singleton<GlobalDataManager>.I.m_Tutorial.IsUnitEnahnaceTutorial() && this.m_TutorialFinger != null)
						{
							UnityEngine.Object.Destroy(this.m_TutorialFinger);
							this.m_TutorialFinger = null;
						}
					});
				};
			}
			// Pvpdeck shows only the PvP button group. Elsewhere each inn button follows its
			// tutorial unlock, and the retinue group needs both deck edit and weapon shop
			// unlocked.
			if (Singleton<OutGameManager>.I.GetCurrentScene() == OutGameManager.Scene.Pvpdeck)
			{
				this.owner.m_PlaceInnTopPertyButton.SetActive(false);
				this.owner.m_PlaceInnTopBlacksmithButton.SetActive(false);
				this.owner.m_PlaceInnRetinueBtnsParent.SetActive(false);
				this.owner.m_PlaceInnPvpBtnsParent.SetActive(true);
			}
			else
			{
				this.owner.m_PlaceInnTopPertyButton.SetActive(Singleton<GlobalDataManager>.I.m_Tutorial.IsEnableInnDeckEdit());
				this.owner.m_PlaceInnTopBlacksmithButton.SetActive(Singleton<GlobalDataManager>.I.m_Tutorial.IsEnableInnWeaponShop());
				this.owner.m_PlaceInnRetinueBtnsParent.SetActive(Singleton<GlobalDataManager>.I.m_Tutorial.IsEnableInnDeckEdit() && Singleton<GlobalDataManager>.I.m_Tutorial.IsEnableInnWeaponShop());
				this.owner.m_PlaceInnPvpBtnsParent.SetActive(false);
			}
			this.owner.MenuInnTop.ButtonDeckEdit.gameObject.SetActive(Singleton<GlobalDataManager>.I.m_Tutorial.IsEnableInnDeckEdit());
			this.owner.MenuInnTop.ButtonWeapon.gameObject.SetActive(Singleton<GlobalDataManager>.I.m_Tutorial.IsEnableInnWeaponShop());
		}

		/// <summary>
		/// Swaps the two placement indices and walks both characters to their new stand positions
		/// with a time of 0. UpdateInnTopView then rebinds the unit bar to the new placement-0
		/// character. A null argument or equal indices leave everything unchanged.
		/// </summary>
		private void ReplaceCharacterPlacement(UI_Inn.CharacterInfo startInfo, UI_Inn.CharacterInfo endInfo)
		{
			if (startInfo == null || endInfo == null)
			{
				return;
			}
			if (startInfo.m_PlacementIndex == endInfo.m_PlacementIndex)
			{
				return;
			}
			int placementIndex = startInfo.m_PlacementIndex;
			startInfo.m_PlacementIndex = endInfo.m_PlacementIndex;
			endInfo.m_PlacementIndex = placementIndex;
			this.owner.WalkCharacter(startInfo, UI_Inn.CharacterInfo.CharaStandPosTable[startInfo.m_PlacementIndex], 0f);
			this.owner.WalkCharacter(endInfo, UI_Inn.CharacterInfo.CharaStandPosTable[endInfo.m_PlacementIndex], 0f);
			this.UpdateInnTopView();
		}
	}

}
