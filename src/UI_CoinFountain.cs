/*
 * Runs a town screen where the player spends crystals at a coin-fountain building to get gold.
 * Open starts a coroutine that hides the outer menus, stores the building, fills the header text,
 * sets up the buttons, clones the fountain model and slides the panels in over 0.5 seconds. Wish
 * sends the building id and current crystal count to the server. On success it copies back the
 * status and wish counts, plays an effect and shows a result dialog. A crystal shortage offers a
 * purchase screen, and other errors offer a retry or fall to a fatal scene. The dialog is closed
 * by a single touch-up, which is guarded by m_IsTaped, and its close handler re-enables the
 * buttons.
 */
using System;
using System.IO;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using App;
using Message;

public class UI_CoinFountain : FeatureBase
{
   public const string UI_PATH = "Town/UI_CoinFountain";
   /// <summary>
   /// Resting local scale of the cloned model. Open tweens it from zero up to Vector3.one * 10, and
   /// Close_Imp tweens it back to zero.
   /// </summary>
   protected const float ModelScale = 10.0f;

   [SerializeField] UILabel				m_WishInfoTitle;
   [SerializeField] UILabel				m_WishInfoContent;
   [SerializeField] GameObject			m_WishResultDialog;
   [SerializeField] UILabel				m_WishResultNum;
   [SerializeField] GameObject			m_FountainPlaceObject;

   [SerializeField] UIButton			m_WishButton;
   [SerializeField] UISprite			m_WishButtonSprite;
   [SerializeField] UIButton			m_BackButton;
   [SerializeField] GameObject			m_TopRoot;
   [SerializeField] GameObject			m_BottomRoot;

   [SerializeField] UISprite			m_EventIcon;
   [SerializeField] UILabel				m_OpenHint;
   [SerializeField] UILabel				m_WishResultTitle;
   UI_VipLogo							m_VipLogo;

   UITweener							m_TweenOpen;
   UITweener							m_TweenClose;

   /// <summary>
   /// While true, OnTouchUp does nothing. Open_Imp holds it true through the 0.5 second intro,
   /// PopRewardDialog clears it, and the first touch-up sets it again so the close tween starts
   /// only once per dialog.
   /// </summary>
   bool									m_IsTaped = false;
   
   /// <summary>
   /// Taken from the server result on each successful wish. OnDialogCloseComplete reads it to
   /// decide whether to show the follow-up notice dialog.
   /// </summary>
   bool									m_IsSentByPresent = false;
   
   // component value
   GameObject 							m_ModelObject;
   /// <summary>
   /// Texture scroll offsets advanced by UpdateFountainModelShader, which wraps them back below
   /// 5.0.
   /// </summary>
   Vector2								m_WaterColOffset = Vector2.zero;
   Vector2								m_WaterPoolOffset = Vector2.zero;
   Building				m_Target;

   // material
   Material								m_WaterColMaterial;
   Material								m_WaterPoolMaterial;

   /// <summary>
   /// With quickly set, skips every animation and destroys the screen in the same frame. The top,
   /// bottom and extra menus are restored only if they are currently hidden.
   /// </summary>
   public void Close(bool quickly = false)
   {
      if(quickly == true)
      {
         CancelGesture();

         if(OutGameManager.IsValid() == true && Singleton<OutGameManager>.I.Menu.isInScreenTopMenu == false)
         {
            OutGameManager.I.Menu.ScreenInTopMenu(1.0f);
            OutGameManager.I.Menu.ScreenInBottomMenu(1.0f);
            OutGameManager.I.ExtraMenu.gameObject.SetActive(true);
         }
         GameObject.Destroy(this.gameObject);
      }
      else StartCoroutine(Close_Imp());
   }
   /// <summary>
   /// Gestures are cancelled first, so a touch during the 0.5 second exit cannot start the
   /// result-dialog close tween on an object about to be destroyed. Panels move to ±1280, out of
   /// view, and the wait matches the tween time before the menus come back and the top menu is
   /// refreshed.
   /// </summary>
   protected IEnumerator Close_Imp()
   {
      CancelGesture();
      // controll
      SetWishButtonDisable();
      m_EventIcon.gameObject.SetActive(false);

      // start close anim
      iTween.ScaleTo(m_ModelObject, iTween.Hash("scale", Vector3.zero, "islocal", true, "time", 0.5f, "easetype", iTween.EaseType.easeInOutQuart));
      iTween.MoveTo(m_TopRoot, iTween.Hash("y", 1280f, "islocal", true, "time", 0.5f, "easetype", iTween.EaseType.easeInOutQuart));
      iTween.MoveTo(m_BottomRoot, iTween.Hash("y", -1280f, "islocal", true, "time", 0.5f, "easetype", iTween.EaseType.easeInOutQuart));

      yield return new WaitForSeconds(0.5f);

      if(OutGameManager.IsValid() == true && Singleton<OutGameManager>.I.Menu.isInScreenTopMenu == false)
      {
         OutGameManager.I.Menu.ScreenInTopMenu(1.0f);
         OutGameManager.I.Menu.ScreenInBottomMenu(1.0f);
         OutGameManager.I.ExtraMenu.gameObject.SetActive(true);
         OutGameManager.I.Menu.RefreshTopMenu();
      }
      GameObject.Destroy(this.gameObject);
   }

   /// <summary>
   /// Dispatches on the clicked GameObject's name; any name other than the two handled ones is
   /// ignored.
   /// </summary>
   private void OnButton(GameObject buttonObj)
   {
      switch (buttonObj.name)
      {
      case "BackBtn":
         Close();
         break;
      case "WishBtn":
         Wish();
         break;
      default:
         break;
      }
   }

   public void Wish()
   {
      StartCoroutine(Wish_Imp());
   }

   /// <summary>
   /// Disables the wish button, the back button and its key binding before the request, so neither
   /// a second request nor leaving the screen can happen while one is in flight. When the response
   /// is null the coroutine simply ends without touching the UI again.
   /// </summary>
   System.Collections.IEnumerator Wish_Imp()
   {
      m_IsSentByPresent = false;
		SetWishButtonDisable();
      m_BackButton.collider.enabled = m_BackButton.isEnabled = false;
      m_BackButton.GetComponent<UIKeyBinding>().enabled = false;

      // request
      CoinFountainModel.RequestParam request = new CoinFountainModel.RequestParam();
      request.ubId       = m_Target.Info.ubId;
      request.nowCrystal = Singleton<GlobalDataManager>.I.m_Player.status.crystal;
      CoinFountainModel response = null;
      // The callback stores the result in the local, and the outer coroutine waits on the inner
      // one before reading it.
      yield return StartCoroutine(Singleton<NetworkManager>.I.RequestCoroutine<CoinFountainModel.RequestParam, CoinFountainModel>(CoinFountainModel.path, request, (ret) => { response = ret; })); 
      if (response == null )
      {
         yield break;
      }

      switch (response.Error)
      {
      case App.Network.Error.None:         
         // Replaces the whole status object, then overwrites presentNum separately from the
         // result.
         Singleton<GlobalDataManager>.I.m_Player.status = response.result.userStatus;
		 Singleton<GlobalDataManager>.I.m_Player.status.presentNum = response.result.presentNum;
         m_Target.Info.wishLeft          = response.result.wishleft;
         m_Target.Info.wishTotal         = response.result.wishmax;
         m_IsSentByPresent               = response.result.sentByPresent;

         // Runs before the result text is built so the header already shows the new wishLeft and
         // wishTotal.
         UpdateHeaderInfo();
         
         m_WishResultNum.text = string.Format(Singleton<MessageManager>.I.GetMessage(Common_msg.COINFOUNTAIN_RESULT_NUM), response.result.addmoney.ToString()); 
         // Picks the plain title when the gold added is at most CoinFountainGoldBase, and
         // otherwise the critical title formatted with CoinFountainCriticalEffect. With base 1000,
         // an addmoney of 1000 gives 0 ≥ 0 and the plain title, while 1500 gives -500 and the
         // critical title.
         m_WishResultTitle.text = m_Target.Info.CoinFountainGoldBase - response.result.addmoney >= 0 ? Singleton<MessageManager>.I.GetMessage(Common_msg.COINFOUNTAIN_RESULT) : string.Format(Singleton<MessageManager>.I.GetMessage(Common_msg.COINFOUNTAIN_CRI_RESULT), m_Target.Info.CoinFountainCriticalEffect);

         if (OutGameManager.IsValid())
			{
				OutGameManager.I.Menu.RefreshTopMenu();
			}

			PlayEffect();

			// Short pause so the effect starts before the result dialog appears.
			yield return new WaitForSeconds(0.1f);

         PopRewardDialog();
      break;
		// Both shortage errors leave the buttons disabled until the user answers. Yes builds the
		// purchase prefab under the system GUI camera, and its close callback destroys it and then
		// refreshes the header and buttons, since crystals may have changed. No just restores the
		// buttons.
		case App.Network.Error.ERR_CRYSTAL_NOT_ENOUGH:
      case App.Network.Error.ERR_USER_CRYSTAL_EMPTY:
         Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.YesNo, 
                                                    Singleton<MessageManager>.I.GetMessage(Common_msg.CMN_CRYSTAL_SHORTAGE_AND_BUY), 
                                                    (Dialog.Result result) =>
                                                    {
                                                       if (result == Dialog.Result.Yes)
                                                       {
                                                          GameObject purchaseObj = Instantiate(Resources.Load("UI/Prefabs/UI_Purchase")) as GameObject;
                                                          purchaseObj.transform.parent = Singleton<UIManager>.I.SystemGUICamera.transform;
                                                          purchaseObj.transform.localScale = Vector3.one;
                                                          purchaseObj.transform.localPosition = Vector3.zero;

                                                          UI_Purchase purchase = purchaseObj.GetComponent<UI_Purchase>();
                                                          purchase.m_OnClose = (bPurchased) =>
                                                          {
                                                             Destroy(purchase.gameObject);

                                                             UpdateHeaderInfo();
                                                             CheckButtonEnable();
                                                          };
                                                       }
                                                       else 
                                                       {
                                                          CheckButtonEnable(); 
                                                       }
                                                    });
      break;
      default:
         // For any other error, Yes runs Wish again as a new coroutine, while No destroys the
         // screen immediately and switches to the Fatal scene.
         Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.YesNo, response.Error, (Dialog.Result sel) =>
                                                                                       {
                                                                                          if (sel == Dialog.Result.Yes) 
                                                                                          {
                                                                                             Wish();
                                                                                          }
                                                                                          else 
                                                                                          {
                                                                                             Close(true);
                                                                                             SceneManager.ChangeOutGame(OutGameManager.Scene.Fatal);
                                                                                          }
                                                                                       });
			break;
      }
   }

   /// <summary>
   /// Creates the VIP logo only when none is assigned, placing it under the top panel at a fixed
   /// offset and 0.8 scale. The first two UITweener components on the result dialog are taken as
   /// the open and close tweens in component order, so that order on the object matters. The wish
   /// button, dialog, event icon and hint stay off until Open runs.
   /// </summary>
   public void Awake()
   {
      if(null == m_VipLogo)
      {
         m_VipLogo = CNFeatureManager.I.AppendUI<UI_VipLogo>("UI_VipLogo", m_TopRoot.transform);
         m_VipLogo.gameObject.transform.localPosition = new Vector3(-180, 348, 0);
         m_VipLogo.gameObject.transform.localScale = new Vector3(0.8f, 0.8f, 0);
      }

      // tween setup
      UITweener[] tweens = m_WishResultDialog.gameObject.GetComponents<UITweener>();
      m_TweenOpen = tweens[0];
      m_TweenClose = tweens[1];

      // button will be enable later
      SetWishButtonDisable();
      m_WishResultDialog.SetActive(false);
      m_EventIcon.gameObject.SetActive(false);
      m_OpenHint.gameObject.SetActive(false);
   }

   /// <summary>
   /// Touch handlers are registered only here, after the open tween finishes, so a tap during the
   /// opening animation cannot close the dialog.
   /// </summary>
   public void OnDialogOpenComplete()
   {
      m_TweenOpen.enabled = false;
      SetupGesture();
   }
   /// <summary>
   /// Hides the dialog, restores the buttons and re-evaluates the event icon, since the event state
   /// may differ after a wish.
   /// </summary>
   public void OnDialogCloseComplete()
   {
      m_TweenClose.enabled = false;
      m_WishResultDialog.SetActive(false);
      CheckButtonEnable();

      m_EventIcon.gameObject.SetActive(m_Target.Info.IsGoldFountainWishEventOpen());

      if (m_IsSentByPresent)
      {
         // FrontalCollider stays on while the notice is shown and is switched off in its OK
         // callback.
         Singleton<UIManager>.I.CommonUI.FrontalCollider = true;
         Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.OK, Singleton<MessageManager>.I.GetMessage(Common_msg.REWARD_SENT_TO_BOX),
                                                    (Dialog.Result sel) =>
                                                    {
                                                       Singleton<UIManager>.I.CommonUI.FrontalCollider = false;
                                                    });
      }
   }

   /// <summary>
   /// The VIP check only toggles the hint label; for example, a required level of 3 against a
   /// player at 2 shows the hint. Whether the wish button is normal or grey depends on wishLeft
   /// alone. The back button is always re-enabled here.
   /// </summary>
   public void CheckButtonEnable()
   {
      if (m_Target.Info.leastVipLevel > Singleton<GlobalDataManager>.I.m_Player.status.vipLevel)
      {
         m_OpenHint.gameObject.SetActive(true);
         m_OpenHint.text = string.Format(Singleton<MessageManager>.I.GetMessage(Common_msg.VIP_LV_OPEN), m_Target.Info.leastVipLevel);
      }
      else 
      {
         m_OpenHint.gameObject.SetActive(false);
      }

      m_BackButton.collider.enabled = m_BackButton.isEnabled = true;
      m_BackButton.GetComponent<UIKeyBinding>().enabled = true;

      if (m_Target.Info.wishLeft <= 0)
      {
         SetWishButtonGrey();
         return;
      }

      ResetWishButton();
   }

   /// <summary>
   /// Restores the normal sprite and turns the collider, the button and its message, sound and
   /// scale components back on. This undoes both SetWishButtonDisable and SetWishButtonGrey.
   /// </summary>
   public void ResetWishButton()
   {
      m_WishButtonSprite.spriteName = "wish_button";
      m_WishButton.collider.enabled = m_WishButton.isEnabled = true; 
      m_WishButton.enabled = true;
      m_WishButton.GetComponent<UIButtonMessage>().enabled = true;
      m_WishButton.GetComponent<UIPlaySound>().enabled = true;
      m_WishButton.GetComponent<UIButtonScale>().enabled = true;
   }

   /// <summary>
   /// Only blocks input through the collider and isEnabled; the sprite and helper components are
   /// left as they are.
   /// </summary>
   public void SetWishButtonDisable()
   {
      m_WishButton.collider.enabled = m_WishButton.isEnabled = false;
   }

   /// <summary>
   /// Swaps to the grey sprite and turns off the button and its message, sound and scale
   /// components, so a tap produces no action, sound or scale feedback. The collider state is left
   /// unchanged.
   /// </summary>
   public void SetWishButtonGrey()
   {
      m_WishButtonSprite.spriteName = "wish_button_grey";
      m_WishButton.enabled = false;
      m_WishButton.GetComponent<UIButtonMessage>().enabled = false;
      m_WishButton.GetComponent<UIPlaySound>().enabled = false;
      m_WishButton.GetComponent<UIButtonScale>().enabled = false;
   }

   /// <summary>
   /// The sound plays only when the effect manager returns a controller, and the effect is parented
   /// and positioned at the fountain anchor.
   /// </summary>
   protected void PlayEffect()
   {
      EffectController effectController = Singleton<EffectManager>.I.Create(100200, m_FountainPlaceObject.transform);
      if (effectController != null)
      {
         effectController.Parent   = m_FountainPlaceObject.transform;
         effectController.Position = m_FountainPlaceObject.transform.position;
         effectController.PlayDefault();

         Singleton<SoundManager>.I.Play(SoundManager.SE.sell, false);
      }
   }

   public void OnTouchDown(Vector2 pos)
   {
   }

   /// <summary>
   /// A touch-up anywhere on screen plays the close tween from its start, and gestures are then
   /// unregistered until the next open.
   /// </summary>
   public void OnTouchUp(Vector2 pos)
   {
      if (m_IsTaped == false)
      {
         m_IsTaped = true;
         m_TweenClose.enabled = true;
         m_TweenClose.ResetToBeginning();
         m_TweenClose.PlayForward();
         CancelGesture();
      }
   }

   /// <summary>
   /// Clears m_IsTaped so the next touch-up counts, and rewinds the open tween so it replays for
   /// every wish.
   /// </summary>
   protected void PopRewardDialog()
   {
      m_WishResultDialog.SetActive(true);        
      m_IsTaped = false;
      m_TweenOpen.enabled = true;
      m_TweenOpen.ResetToBeginning();
      m_TweenOpen.PlayForward();
   }

   /// <summary>
   /// When no wishes remain, shows the "over" texts and moves the title to x = 75. Otherwise it
   /// shows the formatted remaining and total counts at x = 45, along with the crystal cost and
   /// base gold.
   /// </summary>
   protected void UpdateHeaderInfo()
   {
      m_VipLogo.Open(Singleton<GlobalDataManager>.I.m_Player.status.vipLevel, true, false, "SystemGUI", false);

      m_WishInfoTitle.text   = m_Target.Info.wishLeft <= 0 ? Singleton<MessageManager>.I.GetMessage(Common_msg.COINFOUNTAIN_TIMES_OVER) :
                                                             string.Format(Singleton<MessageManager>.I.GetMessage(Common_msg.COINFOUNTAIN_TIMES), m_Target.Info.wishLeft, m_Target.Info.wishTotal);
      Vector3 pos = m_WishInfoTitle.transform.localPosition;
      pos.x = m_Target.Info.wishLeft <= 0 ? 75 : 45;
      m_WishInfoTitle.transform.localPosition = pos;

      m_WishInfoContent.text = m_Target.Info.wishLeft <= 0 ? Singleton<MessageManager>.I.GetMessage(Common_msg.COINFOUNTAIN_TITLE_OVER) :
                                                             string.Format(Singleton<MessageManager>.I.GetMessage(Common_msg.COINFOUNTAIN_TITLE), 
                                                                           m_Target.Info.CoinFountainCrystal, m_Target.Info.CoinFountainGoldBase);
   }

   public void Open(GameObject obj, Building building)
   {
      StartCoroutine(Open_Imp(obj, building));
   }
   
   /// <summary>
   /// The outer menus are hidden instantly, and only if they are shown. m_Target must be set before
   /// UpdateHeaderInfo and CheckButtonEnable, because both read it.
   /// </summary>
   public System.Collections.IEnumerator Open_Imp(GameObject obj, Building building)
   {
      if(OutGameManager.IsValid() == true && OutGameManager.I.Menu.isInScreenTopMenu == true)
      {
         OutGameManager.I.Menu.ScreenOutTopMenu(0.0f);
         OutGameManager.I.Menu.ScreenOutBottomMenu(0.0f);
         OutGameManager.I.ExtraMenu.gameObject.SetActive(false);
      }

      m_IsTaped = true;
      m_IsSentByPresent = false;
      m_Target = building;
      UpdateHeaderInfo();
      CheckButtonEnable();
      SetupFountainModel(obj);

      m_ModelObject.transform.localScale = Vector3.zero;
      iTween.ScaleTo(m_ModelObject, iTween.Hash("scale", Vector3.one * ModelScale, "islocal", true, "time", 0.5f, "easetype", iTween.EaseType.easeInOutQuart));

      // Panels start 1280 units off-screen above and below, then slide to 0 in step with the model
      // scale tween.
      m_TopRoot.transform.localPosition = new Vector3(0, 1280);
      iTween.MoveTo(m_TopRoot, iTween.Hash("y", 0f, "islocal", true, "time", 0.5f, "easetype", iTween.EaseType.easeInOutQuart));
      m_BottomRoot.transform.localPosition = new Vector3(0, -1280);
      iTween.MoveTo(m_BottomRoot, iTween.Hash("y", 0f, "islocal", true, "time", 0.5f, "easetype", iTween.EaseType.easeInOutQuart));

      yield return new WaitForSeconds(0.5f);

      if(m_Target.Info.IsGoldFountainWishEventOpen())
      {
         var data = m_Target.Info.GetCoinFountainEventData();
      }
      // The event icon appears only after the intro wait, and only while the building reports its
      // event as open.
      m_EventIcon.gameObject.SetActive(m_Target.Info.IsGoldFountainWishEventOpen());

      m_IsTaped = false;
   }

   public void Update()
   {
   }

   /// <summary>
   /// Destroys any earlier clone so repeated opens keep a single model. The local position (1,1,1)
   /// overrides the world-zero position set just before it, and the layer is applied to all
   /// children so the UI 3D camera draws them.
   /// </summary>
   private void SetupFountainModel(GameObject obj)
   {
      if(null != m_ModelObject)
      {
         Destroy(m_ModelObject);
         m_ModelObject = null;
      }

      m_ModelObject = (GameObject)Instantiate(obj);
      m_ModelObject.transform.parent        = m_FountainPlaceObject.transform;
      m_ModelObject.transform.position      = Vector3.zero;
      m_ModelObject.transform.localPosition = new Vector3(1.0f, 1.0f, 1.0f);
      m_ModelObject.transform.localScale    = Vector3.one * ModelScale;
      m_ModelObject.transform.localRotation = Quaternion.identity;
      Util.SetLayerInChildren(m_ModelObject.transform, "WCAT_UI (3D)");
      m_WaterPoolMaterial = m_WaterColMaterial = null;
   }

   /// <summary>
   /// Scrolls the pool texture horizontally and the column texture vertically by 0.3 per
   /// DeltaTime3D. Each offset is wrapped by subtracting 5 once it passes 5.0; for example, 4.9
   /// plus 0.3 gives 5.2, which becomes 0.2. A null material skips its part.
   /// </summary>
   private void UpdateFountainModelShader()
   {
      //  waterpool
      if(null != m_WaterPoolMaterial)
      {
         m_WaterPoolOffset.x += 0.3f * Singleton<TimeManager>.I.DeltaTime3D;
         if(m_WaterPoolOffset.x > 5.0f)
         {
            m_WaterPoolOffset.x -= 5.0f;
         }

         m_WaterPoolMaterial.SetTextureOffset("_MainTex", m_WaterPoolOffset);
      }

      // watercol
      if(null != m_WaterColMaterial)
      {
         m_WaterColOffset.y += 0.3f * Singleton<TimeManager>.I.DeltaTime3D;
         if(m_WaterColOffset.y > 5.0f)
         {
            m_WaterColOffset.y -= 5.0f;
         }

         m_WaterColMaterial.SetTextureOffset("_MainTex", m_WaterColOffset);
      }
   }

   /// <summary>
   /// Removing first means repeated calls never leave the handlers subscribed twice; removing a
   /// handler that is not subscribed has no effect on a C# event.
   /// </summary>
   public void SetupGesture()
   {
      CancelGesture();
      Gesture.onTouchDownE += OnTouchDown;
      Gesture.onTouchUpE   += OnTouchUp;
   }

   public void CancelGesture()
   {
      Gesture.onTouchDownE -= OnTouchDown;
      Gesture.onTouchUpE   -= OnTouchUp;
   }
}
