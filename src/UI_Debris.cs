/*
 * Runs the debris screen. Open_Imp loads the cached debris data and two prefabs one after another,
 * then enters the top state. From there StateContext switches between the top menu and the weapon,
 * character and rune pages. Each switch first runs the current state's Close, whose callback
 * installs the next state, so an exit animation ends before the next OnEnter starts. States reach
 * the screen's buttons, pages, cameras and prefab instances through their owner field. Static
 * tables give placement, scale and rotation per weapon type, and badge counts refresh on return to
 * the top state or when the cached data raises its upgrade flag.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using static ConfigModel;

/// <summary>
/// 欠片画面のベースクラス
/// </summary>
public class UI_Debris : UIController
{    
    #region プロパティ
    
    // ソートタイプ
    protected virtual Param.SortTypeCharacter SortType { get; set; }
      
    // ソートオーダー
    protected virtual Param.SortOrder SortOrder { get; set; }
    
    // フィルター条件
    // 絞り込みで削除する条件を設定する.
    protected virtual List<Param.FilterTypeCharacter> FilterTypes { get; set; }
    #endregion
    #region ステート
    
    /// <summary>
    /// Each member name is joined to "State_" by reflection in ChangeState to find its nested
    /// class, so a member and its class must be renamed together.
    /// </summary>
    public enum State
    {
        None,
        DebrisMain,
        DebrisWeapon,
        DebrisCharacter,
        DebrisRune,
    }
    
    // 状態管理
    private StateContext m_StateContext = new StateContext();
    
    // ステートコンテキスト
    public class StateContext : UIStateContext<State_Base>
    {
        /// <summary>
        /// Set in Awake and copied into every state by SetState, so states can reach the screen's
        /// private fields.
        /// </summary>
        public UI_Debris owner;
        /// <summary>
        /// Both state fields are assigned at the start of ChangeState, before the old state's Close
        /// runs.
        /// </summary>
        public State m_OldState;
        public State m_CurrentState;
        
        /// <summary>
        /// For example, State.DebrisWeapon builds the type name "UI_Debris+State_DebrisWeapon" and
        /// creates a fresh instance. If a state is active, the swap is deferred until its Close
        /// calls back. Otherwise the new state is installed at once.
        /// </summary>
        public void ChangeState(State state)
        {
            // m_CurrentState already names the incoming state while the outgoing state is still
            // closing, which AnimateToForWard and the top state's camera check depend on.
            m_OldState = m_CurrentState;
            m_CurrentState = state;
            Type t;
            try
            {
                // Any exception thrown while resolving or creating the type is caught and dropped
                // below, so callers get no error.
                t = Type.GetType("UI_Debris+State_" + state);
                var nextState = Activator.CreateInstance(t) as State_Base;
                if (CurrentState != null)
                {
                    CurrentState.Close(() =>
                    {
                        SetState(nextState);
                    });
                    return;
                }
                SetState(nextState);
            }
            catch (Exception) { }
        }
        
        /// <summary>
        /// All three pages are hidden before any state is installed, so each state's OnEnter must
        /// activate the page it shows.
        /// </summary>
        public override void SetState(State_Base state)
        {
            owner.m_WeaponDebrisPage.gameObject.SetActive(false);
            owner.m_CharaDebrisPage.gameObject.SetActive(false);
            owner.m_RuneDebrisPage.gameObject.SetActive(false);
            // The owner is assigned before the state is handed to the base context.
            state.owner = owner;
            base.SetState(state);
        }
    }
    
    // ステートの派生クラス基底.
    public abstract class State_Base : UIStateBase<UI_Debris>
    {
        public UI_Debris owner;
        
        /// <summary>
        /// Converts the IState enter and exit callbacks into the parameterless hooks the concrete
        /// states override.
        /// </summary>
        public override void OnEnter(IState prevState)
        {
            OnEnter();
        }
        
        public override void OnExit(IState nextState)
        {
            OnExit();
        }
        
        protected virtual void OnEnter() { }
        
        protected virtual void OnExit() { }
        
        /// <summary>
        /// By default this completes at once, so a state without an exit animation switches
        /// immediately.
        /// </summary>
        public virtual void Close(Action onComplete)
        {
            if (onComplete != null)
            {
                onComplete();
            }
        }
    }
    
    // 欠片トップ.
    private class State_DebrisMain : State_Base
    {
        protected override void OnEnter()
        {
            owner.m_ButtonCharacter.gameObject.SetActive(true);
            owner.m_ButtonWeapon.gameObject.SetActive(true);
            owner.m_ButtonRune.gameObject.SetActive(true);
            owner.m_ButtonTopBack.SetActive(true);
            // Colliders stay off while the slide-in runs and are turned back on in
            // completeCallback, so a tap cannot start another switch mid-animation.
            owner.DisableButtons();
            var leftPos = new Vector3(-960.0f, 0.0f);
            var startPos = Vector3.zero;
            var rightPos = new Vector3(960.0f, 0.0f);
            var rotationFrom = Quaternion.Euler(3.0f, -180.0f, 0.0f);
            var rotationEnd = Quaternion.Euler(0.0f, -180.0f, 0.0f);
            // factor goes from 0 to 1 over 0.5 s. Each button moves during its own window of 0.8
            // of that range, and each window starts 0.1 later than the one before. At factor 0.5,
            // Weapon is at (0.5)/0.8 = 0.625, so x = -360. Character is at 0.4/0.8 = 0.5, so x =
            // -480. Rune is at 0.3/0.8 = 0.375, so x = -600.
            Action<float> updateCallback = (factor) =>
            {
                float margin = 0.0f;
                // Before its window opens, a button keeps the position it already had, because
                // nothing resets it to leftPos first.
                if (factor <= 0.8f)
                {
                    owner.m_ButtonWeapon.localPosition = Vector3.Lerp(leftPos, startPos, (factor - margin) / 0.8f);
                }
                margin = 0.1f;
                if (factor <= 0.9f && factor >= margin)
                {
                    owner.m_ButtonCharacter.localPosition = Vector3.Lerp(leftPos, startPos, (factor - margin) / 0.8f);
                }
                margin = 0.2f;
                if (factor <= 1.0f && factor >= margin)
                {
                    owner.m_ButtonRune.localPosition = Vector3.Lerp(leftPos, startPos, (factor - margin) / 0.8f);
                }
                // The background camera tilts back only when returning from a sub page. The first
                // entry, where the old state is None, and a re-entry of the top state leave it as
                // it is.
                if (owner.m_StateContext.m_OldState != State.None && owner.m_StateContext.m_OldState != State.DebrisMain)
                {
                    owner.m_BgCamera.transform.localRotation = Quaternion.Lerp(rotationFrom, rotationEnd, factor);
                }
            };
            // Pins every button to the exact origin, because the last update frame inside each
            // window may not reach t = 1.
            Action completeCallback = () =>
            {
                owner.m_ButtonCharacter.localPosition = Vector3.zero;
                owner.m_ButtonWeapon.localPosition = Vector3.zero;
                owner.m_ButtonRune.localPosition = Vector3.zero;
                owner.EnableButtons();
            };
            
            iTween.ValueTo(owner.gameObject,
                          iTween.Hash(
                              "from"      , 0,
                              "to"        , 1,
                              "time"      , 0.5f,
                              "onupdate"  , updateCallback,
                              "oncomplete", completeCallback,
                              "easetype"  , iTween.EaseType.linear));
            // The top menu opens right away, alongside the button slide-in.
            OutGameManager.I.Menu.OpenTopMenu();
        }
        
        /// <summary>
        /// Reverses the entry animation: the buttons slide out to the left in the same staggered
        /// windows and the camera always tilts from 0 to 3 degrees. Only when the tween ends are
        /// the buttons hidden and onComplete called, and that call lets ChangeState install the
        /// next state.
        /// </summary>
        public override void Close(Action onComplete)
        {
            OutGameManager.I.Menu.CloseTopMenu();
            owner.DisableButtons();
            var closeComplete = new Action(() =>
            {
                owner.m_ButtonCharacter.gameObject.SetActive(false);
                owner.m_ButtonWeapon.gameObject.SetActive(false);
                owner.m_ButtonRune.gameObject.SetActive(false);
                owner.m_ButtonTopBack.SetActive(false);
                owner.EnableButtons();
                if (onComplete != null)
                {
                    onComplete();
                }
            });
            var leftPos = new Vector3(-960.0f, 0.0f);
            var startPos = Vector3.zero;
            var rightPos = new Vector3(960.0f, 0.0f);
            var characterIconWidget = owner.m_ButtonCharacter.GetComponentInChildren<UIWidget>();
            var rotationFrom = Quaternion.Euler(0.0f, -180.0f, 0.0f);
            var rotationEnd = Quaternion.Euler(3.0f, -180.0f, 0.0f);
            Action<float> updateCallback = (factor) =>
            {
                float margin = 0.0f;
                if (factor <= 0.8f)
                {
                    owner.m_ButtonWeapon.localPosition = Vector3.Lerp(startPos, leftPos, (factor - margin) / 0.8f);
                }
                margin = 0.1f;
                if (factor <= 0.9f && factor >= margin)
                {
                    owner.m_ButtonCharacter.localPosition = Vector3.Lerp(startPos, leftPos, (factor - margin) / 0.8f);
                }
                margin = 0.2f;
                if (factor <= 1.0f && factor >= margin)
                {
                    owner.m_ButtonRune.localPosition = Vector3.Lerp(startPos, leftPos, (factor - margin) / 0.8f);
                }
                // Unlike the entry animation, this tilt runs for every exit, whatever the next
                // state is.
                owner.m_BgCamera.transform.localRotation = Quaternion.Lerp(rotationFrom, rotationEnd, factor);
            };
            iTween.ValueTo(owner.gameObject,
                           iTween.Hash(
                               "from"      , 0,
                               "to"        , 1,
                               "time"      , 0.5f,
                               "onupdate"  , updateCallback,
                               "oncomplete", closeComplete,
                               "easetype"  , iTween.EaseType.linear));
            OutGameManager.I.Menu.CloseTopMenu();
        }
    }
    
    /// <summary>
    /// Shows the weapon page over the weapon shop model. The counter background is hidden while the
    /// shop is visible.
    /// </summary>
    private class State_DebrisWeapon : State_Base
    {
        protected override void OnEnter()
        {
            owner.m_WeaponDebrisPage.gameObject.SetActive(true);
            owner.m_WeaponShop.gameObject.SetActive(true);
            owner.m_WeaponShop.SetCameraActive(true);
            owner.m_BgCounter.gameObject.SetActive(false);
            // The page opens only after the shop's In animation ends. It gets PlaceDebrisSynthesis
            // so it can start the synthesis sequence.
            owner.m_WeaponShop.Play(UI_WeaponShop.Anim.In, () =>
            {
                owner.m_WeaponDebrisPage.Open(GAME_GLOBAL.I.CachedDebrisData.m_WeaponDebris, owner.PlaceDebrisSynthesis);
            });
        }
        
        /// <summary>
        /// Hides the shop, restores the counter and its camera, and then completes at once through
        /// the base Close.
        /// </summary>
        public override void Close(Action onComplete)
        {
            owner.m_WeaponShop.gameObject.SetActive(false);
            owner.m_BgCounter.gameObject.SetActive(true);
            owner.m_BgCounter.SetCameraActive(true);
            base.Close(onComplete);
        }
    }
    
    /// <summary>
    /// The entries are indexed by (int)weaponType - 1 in GetWeaponPosition, so the order must
    /// follow the weapon type enum starting at value 1.
    /// </summary>
    public static Vector3[] WeaponPositionTable = new Vector3[]
    {
        new Vector3( -80,  -40, 0.0f), // 剣.
        new Vector3(   0,  120, 0.0f), // 大剣.
        new Vector3( -30,   20, 0.0f), // 槍.
        new Vector3(-110,  -20, 0.0f), // 弓.
        new Vector3(   0,    0, 0.0f), // 魔導書.
        new Vector3(   0,    0, 0.0f), // なし.
        new Vector3( -70,  120, -20f), // ハンマー.
    };
    
    public static Vector3[] WeaponScaleTable = new Vector3[]
    {
        new Vector3(400, 400, 400), // 剣.
        new Vector3(750, 750, 750), // 大剣.
        new Vector3(250, 250, 250), // 槍.
        new Vector3(250, 250, 250), // 弓.
        new Vector3(440, 440, 440), // 魔導書.
        new Vector3(400, 400, 400), // なし.
        new Vector3(500, 500, 500), // ハンマー.
    };
    
    /// <summary>
    /// Each entry composes an X rotation with a Y rotation. Applied to a vector, the Y rotation
    /// acts first.
    /// </summary>
    public static Quaternion[] WeaponRotationTable = new Quaternion[]
    {
        Quaternion.AngleAxis(-90, Vector3.right) * Quaternion.AngleAxis( 60, Vector3.up), // 剣.
        Quaternion.AngleAxis(-90, Vector3.right) * Quaternion.AngleAxis(-50, Vector3.up), // 大剣.
        Quaternion.AngleAxis(-90, Vector3.right) * Quaternion.AngleAxis( 60, Vector3.up), // 槍.
        Quaternion.AngleAxis(-90, Vector3.right) * Quaternion.AngleAxis( 50, Vector3.up), // 弓.
        Quaternion.AngleAxis( 90, Vector3.right) * Quaternion.AngleAxis( 120, Vector3.up), // 魔導書.
        Quaternion.AngleAxis(-90, Vector3.right) * Quaternion.AngleAxis( 40, Vector3.up), // なし.
        Quaternion.AngleAxis(-90, Vector3.right) * Quaternion.AngleAxis(-42, Vector3.up), // ハンマー.
    };
    
    /// <summary>
    /// All entries but the last hold neutral values (zero offset, unit scale, identity rotation),
    /// and the same holds for the two sub tables below.
    /// </summary>
    private static Vector3[] SubWeaponPositionTable = new Vector3[]
    {
        new Vector3(  0,   0, 0.0f), // 剣.
        new Vector3(  0,   0, 0.0f), // 大剣.
        new Vector3(  0,   0, 0.0f), // 槍.
        new Vector3(  0,   0, 0.0f), // 弓.
        new Vector3(  0,   0, 0.0f), // 魔導書.
        new Vector3(  0,   0, 0.0f), // なし.
        new Vector3( 70, 120, 20f),  // ハンマー.
    };
    
    private static Vector3[] SubWeaponScaleTable = new Vector3[]
    {
        new Vector3( 1,   1, 1), // 剣.
        new Vector3( 1,   1, 1), // 大剣.
        new Vector3( 1,   1, 1), // 槍.
        new Vector3( 1,   1, 1), // 弓.
        new Vector3( 1,   1, 1), // 魔導書.
        new Vector3( 1,   1, 1), // なし.
        new Vector3(500, 500, 500), // ハンマー.
    };
    
    private static Quaternion[] SubWeaponRotationTable = new Quaternion[]
    {
        Quaternion.AngleAxis(0, Vector3.right) * Quaternion.AngleAxis( 0, Vector3.up), // 剣.
        Quaternion.AngleAxis(0, Vector3.right) * Quaternion.AngleAxis( 0, Vector3.up), // 大剣.
        Quaternion.AngleAxis(0, Vector3.right) * Quaternion.AngleAxis( 0, Vector3.up), // 槍.
        Quaternion.AngleAxis(0, Vector3.right) * Quaternion.AngleAxis( 0, Vector3.up), // 弓.
        Quaternion.AngleAxis(0, Vector3.right) * Quaternion.AngleAxis( 0, Vector3.up), // 魔導書.
        Quaternion.AngleAxis(0, Vector3.right) * Quaternion.AngleAxis( 0, Vector3.up), // なし.
        Quaternion.AngleAxis(-90, Vector3.right) * Quaternion.AngleAxis(42, Vector3.up), // ハンマー.
    };
    #endregion
    #region メソッド
    
    // Callbacks
    /// <summary>Awake</summary>
    private void Awake()
    {
        // The pages' close callbacks are wired here, before Open runs, so any page can return to
        // the top state.
        m_StateContext.owner = this;
        m_CharaDebrisPage.m_OnClose = BackToDebrisMain;
        m_WeaponDebrisPage.m_OnClose = BackToDebrisMain;
        m_RuneDebrisPage.m_OnClose = BackToDebrisMain;
    }
    
    /// <summary>Open</summary>
    /// <param name="onComplete">終了時にコールするメソッド</param>
    public override void Open(Action<bool> onComplete)
    {
        // Runs as a coroutine because loading must wait for the data setup and the two prefab
        // loads. onComplete(true) is called only after all of them.
        StartCoroutine(Open_Imp(onComplete));
    }
    
    /// <summary>Close</summary>
    public override void Close()
    {
        // Destroy counter.
        if (m_BgCounter != null)
        {
            // The counter and shop instances are parented to OutGameManager rather than to this
            // screen, so they are destroyed here explicitly.
            Destroy(m_BgCounter.gameObject);
        }
        
        // Destroy weaponShop.
        if (m_WeaponShop != null)
        {
            Destroy(m_WeaponShop.gameObject);
        }
    }

    /// <summary>
    /// The order matters. The data is set up before the pages use it. The counter must exist before
    /// m_BgCamera and the blur target are set. The shop must exist before the weapon state or
    /// PlaceDebrisSynthesis can use it.
    /// </summary>
    private IEnumerator Open_Imp(Action<bool> onComplete)
    {
        // 欠片の情報を更新する
        yield return StartCoroutine(GAME_GLOBAL.I.CachedDebrisData.Setup(this));
        
        // Instance counter.
        yield return StartCoroutine(Singleton<ResourceManager>.I.LoadAsync("OutGame/Debris/DebrisCounter.prefab",this, asset =>
        { 
            // The instance starts inactive and is switched on only when the screen is ready to
            // show.
            var go = Instantiate(asset.asset) as GameObject;
            Transform tran = go.transform;
            tran.parent        = OutGameManager.I.transform;
            tran.localScale    = Vector3.one;
            tran.localPosition = Vector3.right * 50;
            m_BgCounter = go.GetComponent<UI_DebrisCounter>();
            go.SetActive(false);
            // Inactive children are searched too, because the counter was just deactivated. The
            // first camera found becomes the background camera that the top state tilts.
            var cameras = tran.GetComponentsInChildren<Camera>(true);
            if(cameras != null && cameras.Length > 0)
            {
                m_BgCamera = cameras[0];
            }
            // The blur camera follows the background camera's transform.
            m_BlurCamera.TargetTransform = m_BgCamera.transform;
        }));
        
        // create weapon.
        yield return StartCoroutine(Singleton<ResourceManager>.I.LoadAsync("OutGame/WeaponShop/weaponshop_v2.prefab", this, asset =>
        {
            GameObject go = Instantiate(asset.asset) as GameObject;
            go.transform.parent        = OutGameManager.I.transform;
            go.transform.localScale    = Vector3.one;
            go.transform.localPosition = Vector3.right*50;
            m_WeaponShop = go.GetComponent<UI_WeaponShop>();
            m_WeaponShop.gameObject.SetActive(false);
            
        }));
        
        // 下部メニュー表示.
        OutGameManager.I.Menu.OpenBottomMenu();
        
        // 欠片トップ画面へ切り替える.
        this.gameObject.SetActive(true);
        // No state is active yet, so ChangeState installs the top state at once without a close
        // animation.
        m_BgCounter.gameObject.SetActive(true);
        m_StateContext.ChangeState(State.DebrisMain);
        
        // ユーザーにわかりやすいようにフリップを持たせる.
        CheckDisplayAlert();
        
        // 釜から飛んできた場合は武器のかけらの画面に移行.
        if (Singleton<GlobalDataManager>.I.m_Environment.autoOpenWeaponFragment)
        {
            // The flag is cleared before switching, so the jump to the weapon page happens only
            // for this one open.
            Singleton<GlobalDataManager>.I.m_Environment.autoOpenWeaponFragment = false;
            m_StateContext.ChangeState(State.DebrisWeapon);
        }
        
        if(onComplete != null)
        {
            onComplete(true);
        }
    }
    
    /// <summary>
    /// Switches to the weapon page in the same way the weapon button does.
    /// </summary>
    public void GotoDebrisWeapon()
    {
        m_StateContext.ChangeState(State.DebrisWeapon);
    }
    
    /// <summary>
    /// 欠片の合成入手演出.
    /// </summary>
    /// <param name="weaponDebris">入手した欠片の情報.</param>
    /// <param name="acceptAsPresent">合成受取中のときはtrue.</param>
    /// <param name="onComplete">Action Complete.</param>
    public void PlaceDebrisSynthesis(DebrisWeaponModel weaponDebris, bool acceptAsPresent, Action onComplete)
    {
        // The screen and the bottom menu are hidden while the shop plays the synthesis, and both
        // are restored in the completion callback.
        this.gameObject.SetActive(false);
        OutGameManager.I.Menu.CloseBottomMenu();
        m_WeaponShop.PlaySynthesis(weaponDebris.m_Weapon, () =>
        {
            gameObject.SetActive(true);
            // The refresh coroutine is started but not awaited, so onComplete runs before the
            // cached data has finished updating.
            StartCoroutine(GAME_GLOBAL.I.CachedDebrisData.Setup(this));
            OutGameManager.I.Menu.OpenBottomMenu();
            if (onComplete != null)
            {
                onComplete();
            };
        },
        action =>
        {
            // The argument passed to this callback is not used. The dialog appears only when the
            // synthesis is being received as a present.
            if (acceptAsPresent)
            {
                Singleton<UIManager>.I.CommonUI.OpenDialog(
                    Dialog.Type.OK,
                    Singleton<MessageManager>.I.GetMessage(Message.Common_msg.GACHA_WEAPON_OVER),
                    null);
            }
        });
    }
    
    /// <summary>
    /// Assigned to each page's m_OnClose in Awake. It returns to the top state and refreshes the
    /// badges.
    /// </summary>
    private void BackToDebrisMain()
    {
        m_StateContext.ChangeState(State.DebrisMain);
        CheckDisplayAlert();
    }
    
    // ユーザーにわかりやすいアラートを表示する.
    public void CheckDisplayAlert()
    {
        // All badges are hidden first, so a count of 0 leaves a badge hidden. With weapon_count 3,
        // the weapon badge is shown with 3, and with 0 it stays hidden.
        m_CardBadge.SetBadgeVisible(false);
        m_WeaponBadge.SetBadgeVisible(false);
        m_RuneBadge.SetBadgeVisible(false);
        
        // 合成数が0以上ならアラートを表示する.
        var cardCount = Singleton<GlobalDataManager>.I.m_Player.status.fragment_info.card_count;
        if (cardCount > 0)
        {
            m_CardBadge.SetBadgeVisible(true);
            m_CardBadge.SetNum(cardCount);
        }
        
        // 武器
        var weaponNum = Singleton<GlobalDataManager>.I.m_Player.status.fragment_info.weapon_count;
        if (weaponNum > 0)
        {
            m_WeaponBadge.SetBadgeVisible(true);
            m_WeaponBadge.SetNum(weaponNum);
        }
    }
    
    /// <summary>
    /// Polls the cached data's flag every frame. When the flag is set, the badges refresh once and
    /// the flag is cleared.
    /// </summary>
    void Update()
    {
        if (GAME_GLOBAL.I.CachedDebrisData.m_Upgrade)
        {
            // 欠片から人が合成された時にフリップする
            CheckDisplayAlert();
            GAME_GLOBAL.I.CachedDebrisData.m_Upgrade = false;
        }
    }
    
    /// <summary>
    /// ボタンクリック時に呼ばれるメソッド
    /// </summary>
    public void OnButton(GameObject buttonObj)
    {
        // Buttons are told apart by GameObject name, so renaming a button in the scene changes
        // which branch it takes.
        var buttonName = buttonObj.name;
        switch (buttonName)
        {
        case "Button Weapon":
            m_StateContext.ChangeState(State.DebrisWeapon);
            break;
        case "Button Character":
            m_StateContext.ChangeState(State.DebrisCharacter);
            break;
        case "Button Rune":
            m_StateContext.ChangeState(State.DebrisRune);
            break;
        case "Button Top Back":
            // Leaves the debris screen for the area scene instead of changing state.
            SceneManager.ChangeOutGame(OutGameManager.Scene.Area);
            break;
        // Any other name falls back to the top state.
        default:
            m_StateContext.ChangeState(State.DebrisMain);
            break;
        }
    }
    
    /// <summary>
    /// Only the colliders change, so the buttons stay visible but stop receiving taps.
    /// </summary>
    public void DisableButtons()
    {
        m_ButtonCharacter.collider.enabled = false;
        m_ButtonWeapon.collider.enabled    = false;
        m_ButtonRune.collider.enabled      = false;
    }
    
    public void EnableButtons()
    {
        m_ButtonCharacter.collider.enabled = true;
        m_ButtonWeapon.collider.enabled    = true;
        m_ButtonRune.collider.enabled      = true;
    }
    
    // blur the background when moving to a sub page
    public void AnimateToForWard(Action onComplete = null)
    {
        // Fades the blur in over 0.3 s. A single tween value from 0 to 1 drives both the blur
        // spread and the alpha of the chosen render texture.
        float moveTime = 0.30f;
        BlurEffect blur3d = m_BlurCamera.gameObject.GetComponent<BlurEffect>();
        m_BlurCamera.gameObject.SetActive(true);
        blur3d.enabled = true;
        // Called from the entering state's OnEnter, where m_CurrentState already names the new
        // state. The character state uses the character texture, and any other state uses the rune
        // texture.
        UITexture blurRT =  (m_StateContext.m_CurrentState == State.DebrisCharacter) ? m_CharaBlurRT : m_RuneBlurRT;
        blurRT.alpha = 0;
        Action<float> updateCallback = (float val) =>
        {
            blur3d.blurSpread = val;
            blurRT.alpha = val;
        };
        Action completeCallback = () =>
        {
            // The blur camera is turned off when the fade ends, and the alpha is pinned to 1 so
            // the texture stays fully visible.
            m_BlurCamera.gameObject.SetActive(false);
            blurRT.alpha = 1;
            if(onComplete != null){onComplete();}
        };
        iTween.ValueTo(blur3d.gameObject,
                        iTween.Hash(
                            "from"      , 0,
                            "to"        , 1,
                            "time"      , moveTime,
                            "easeType"  , iTween.EaseType.linear,
                            "oncomplete", completeCallback,
                            "onupdate"  , updateCallback));
    }
    
    public static void PlaceWeaponRotation(GameObject weaponParent)
    {
        // Spins the weapon about its local Y axis by 20 degrees per unit of DeltaTime3D. It is
        // meant to be called each frame.
        weaponParent.transform.Rotate(0, 20 * Singleton<TimeManager>.I.DeltaTime3D, 0);
    }
    
    // 指定の武器について座標を取得する.
    public static Vector3 GetWeaponPosition(Refer.WeaponType weaponType)
    {
        // Weapon type values start at 1, so value 1 maps to index 0. A value below 1 or above 7
        // falls outside the seven entries and throws IndexOutOfRangeException, and the same
        // applies to every lookup below.
        return WeaponPositionTable[(int)weaponType-1];
    }
    
    // 指定の武器について大きさを取得する.
    public static Vector3 GetWeaponScale(Refer.WeaponType weaponType)
    {
        return WeaponScaleTable[(int)weaponType -1];
    }
    
    // 指定の武器について画面中央のときの回転値を取得する.
    public static Quaternion GetWeaponRotation(Refer.WeaponType weaponType)
    {
        return WeaponRotationTable[(int)weaponType -1];
    }
    
    // 指定の武器について座標を再設定して取得する.
    public static Vector3 GetWeaponSubPosition(Refer.WeaponType weaponType)
    {
        return SubWeaponPositionTable[(int)weaponType -1];
    }
    
    // 指定の武器について大きさを再設定して取得する.
    public static Vector3 GetWeaponSubScale(Refer.WeaponType weaponType)
    {
        return SubWeaponScaleTable[(int)weaponType -1];
    }
    
    // 指定の武器について回転地を再設定して取得する.
    /// <param name="weaponType">武器タイプ</param>
    public static Quaternion GetWeaponSubRotation(Refer.WeaponType weaponType)
    {
        return SubWeaponRotationTable[(int)weaponType -1];
    }
    #endregion
    #region テンポラリ
    
    // - ステートへ移行 -
    
    
    private class State_DebrisCharacter : State_Base
    {
        protected override void OnEnter()
        {
            // The page is reactivated here because SetState hid all pages before this state was
            // installed.
            owner.m_CharaDebrisPage.gameObject.SetActive(true);
            owner.m_CharaDebrisPage.Open(GAME_GLOBAL.I.CachedDebrisData.m_CardDebris);
            // The blur fade runs at the same time as the page opens.
            owner.AnimateToForWard();
        }
        
        public override void Close(Action onComplete)
        {
            base.Close(onComplete);
        }
    }
    
    private class State_DebrisRune : State_Base
    {
        protected override void OnEnter()
        {
            // Opens the rune page and fades in the blur, in the same way as the character state.
            owner.m_RuneDebrisPage.Open();
            owner.AnimateToForWard();
        }
        
        public override void Close(Action onComplete)
        {
            base.Close(onComplete);
        }
    }
    #endregion
    #region SerializeField
    
    [SerializeField]
    private Transform m_ButtonWeapon;   // 武器の欠片部分へswitching.
    
    [SerializeField]
    private Transform m_ButtonCharacter; // 人物の欠片部分へswitching.
    
    [SerializeField]
    private Transform m_ButtonRune;      // ルーンの欠片部分へswitching.
    
    [SerializeField]
    private GameObject m_ButtonTopBack;  // 戻るボタン.
    #endregion
    [SerializeField] 
    private CopyTransformW m_BlurCamera;

    [SerializeField]
    private UITexture m_CharaBlurRT;
    [SerializeField]
    private UITexture m_RuneBlurRT;
    //--------------------------
    // 人物の欠片表示用のページ
    //--------------------------
    [SerializeField]
    private UI_CharaDebrisPage m_CharaDebrisPage = null;
    
    //--------------------------
    // カウンター.
    //--------------------------
    private UI_DebrisCounter  m_BgCounter;    
    /// <summary>
    /// Comes from the loaded counter prefab, so it is unset until Open_Imp has run.
    /// </summary>
    private UnityEngine.Camera m_BgCamera;
    
    //--------------------------
    // WeaponShop.
    //--------------------------
    private UI_WeaponShop  m_WeaponShop;
    
    //--------------------------
    // 武器の欠片
    //--------------------------
    [SerializeField]
    private UI_WeaponDebrisPage m_WeaponDebrisPage = null;
    
    //--------------------------
    // ルネ石の欠片表示用のページ
    //--------------------------
    [SerializeField]
    private UI_RuneDebrisPage m_RuneDebrisPage = null;
    
    //--------------------------
    // アラート
    //--------------------------
    [SerializeField]
    private UIBadge m_CardBadge = null;
    
    [SerializeField]
    private UIBadge m_WeaponBadge = null;
    
    [SerializeField]
    private UIBadge m_RuneBadge = null;
}
