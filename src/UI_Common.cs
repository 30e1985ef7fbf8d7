/*
 * Builds and drives the shared overlay UI: Awake instantiates the dialog, talk and sweep prefabs
 * under the layer parents in m_ObjectLayer, and Open then resets and hides them, so Awake must
 * have run before Open. Every frame, Update advances four serializable helpers that fade the
 * download gauge, the connecting label, the loading label and the waiting animation in and out on
 * real time, reading global manager flags. The remaining public methods open and close those
 * dialogs and a sliding line banner, show a hint bubble chosen from the static HintTable (with an
 * image loaded by coroutine), and turn network error codes into message text.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using App.Network;
using UnityEngine;
using Message;
public class UI_Common : UIController
{
    /// <summary>
    /// Parents for instantiated UI, indexed by the Layer enum values. Awake indexes 0, 2, 4 and 6,
    /// so the list needs at least seven entries.
    /// </summary>
    [SerializeField]
    public List<GameObject> m_ObjectLayer;

    // Fade関連
    [SerializeField]
    private GameObject m_Fade;
    [SerializeField]
    private UITexture m_FadeTexture;
    [SerializeField]
    private UITexture m_CrossFadeTexture;
    [SerializeField]
    private Collider m_FadeCollider;

    /// <summary>
    /// WaitingInfo reads this texture's alpha: a value of 1 or more counts as a fully dark screen
    /// and shows the waiting animation.
    /// </summary>
    public UITexture FadeTexture   { get { return m_FadeTexture;   } }
    public UITexture CrossFadeTexture { get { return m_CrossFadeTexture; } }

    public Collider FadeCollider { get { return m_FadeCollider; } }




    // ローディング表示フラグ: Waiting表示ダイアログがFinishedする前にデータをいじったりしないフラグ
    public bool IsShowWaiting;

    // ダウンロード中表示
    [SerializeField]
    public DownloadingInfo m_DownloadingInfo;
    // 通信中表示
    [SerializeField]
    private ConnectingInfo m_ConnectingInfo;
    // Loading中表示
    [SerializeField]
    private LoadingInfo m_LoadingInfo;
    // 待機アニメ表示
    [SerializeField]
    private WaitingInfo m_WaitingInfo;


    //ダウンロード接続中の進捗表示を止める
    public void downloadingInfoStopFlagSetTrue()
    {
        // Arms the DownloadingInfo flag. The next Pop, WailProgress or PopOut frame clears it and
        // starts one extra tween.
        m_DownloadingInfo.setDownloadingInfoFlag(true);
    }

    /// <summary>
    /// Download overlay driven as a state machine: None, then Pop (fade in), then UpdateGauge
    /// (gauge and text), then WailProgress (hold at full), then PopOut (fade out), then None again.
    /// A show ramp in m_ShowValue decides whether it should be visible at all.
    /// </summary>
    [System.Serializable]
    public class DownloadingInfo
    {
        enum State
        {
            None,

            Pop,
            UpdateGauge,
            /// <summary>
            /// Hold state entered when progress reaches 1. A 3-second timer tween leads to PopOut,
            /// unless progress drops below 1 first.
            /// </summary>
            WailProgress,
            PopOut,
        }

        public GameObject m_SpriteRoot;
        public UISprite m_SpriteBG;
        public UISprite m_SpriteParts;
        public UISprite m_SpriteGauge;
        public UILabel m_LabelMessage;
        public UILabel m_LabelProgress;

        /// <summary>
        /// Visibility ramp clamped to 0..1. It rises by m_ShowValueAdd and falls by m_ShowValueSub
        /// (negative) per real second. With the defaults, it goes from 0 to 1 in one second of
        /// unscaled time.
        /// </summary>
        public float m_ShowValue;
        public float m_ShowValueAdd = 1f;
        public float m_ShowValueSub = -1f;

        /// <summary>
        /// Current phase. Tween callbacks can change it outside Update.
        /// </summary>
        private State mState = State.None;
        /// <summary>
        /// Set when a state's main tween has been started, so later frames do not start it again.
        /// Each tween's completion callback clears it.
        /// </summary>
        private bool mInTween = false;

        /// <summary>
        /// One-shot request set through setDownloadingInfoFlag. The case that consumes it resets it
        /// to false before starting its tween.
        /// </summary>
        public bool m_iTweenStoppedFlag = false;
        public void setDownloadingInfoFlag(bool setFlag)
        {
            m_iTweenStoppedFlag = setFlag;
        }


        public void Update()
        {
			// A negative value is treated as "no download in progress"; zero or more counts as
			// active.
			float progress = Singleton<NetworkManager>.I.GetDownloadProgress();
            bool bInProgress = (0f <= progress);

            // Example: while a download is active and RealTimeSpan is 0.02, the ramp gains 0.02
            // per frame with the default add rate. Once progress turns negative, it loses the same
            // amount per frame.
            m_ShowValue += bInProgress ? m_ShowValueAdd * Singleton<TimeManager>.I.RealTimeSpan : m_ShowValueSub * Singleton<TimeManager>.I.RealTimeSpan;
            m_ShowValue = Mathf.Clamp01(m_ShowValue);

            // The overlay only counts as shown while the ramp is above zero and NetworkManager
            // reports a non-preload state.
            bool isShow = (0 < m_ShowValue) && Singleton<NetworkManager>.I.IsNotPreload();

            // While a file download or unzip is flagged, visibility is forced on and the state is
            // reset to UpdateGauge before the switch. This repeats every frame, so in that time
            // the machine stays on the gauge; WailProgress and PopOut are not reached.
            if( Singleton<GlobalDataManager>.I.DL_IsDownLoadFile || Singleton<GlobalDataManager>.I.DL_IsUzipFile )
            {
                isShow = true;
                mState = State.UpdateGauge;
            }
           

            // While the background is inactive, an iTween component on it whose id is empty is
            // destroyed.
            if ( ! m_SpriteBG.gameObject.activeSelf)
              {
                if( null != m_SpriteBG.transform.GetComponent<iTween>() )
                {
                  if( String.IsNullOrEmpty( m_SpriteBG.transform.GetComponent<iTween>().id ) )
                    {
                      UnityEngine.Object.Destroy( m_SpriteBG.GetComponent<iTween>() );            
                    }
                }
              }
            if ( ! m_SpriteBG.gameObject.activeSelf)
            {
              if( null != m_SpriteBG.transform.GetComponent<iTween>() )
                  {
                    if( String.IsNullOrEmpty( m_SpriteBG.transform.GetComponent<iTween>().id ) )
                      {
                        UnityEngine.Object.Destroy( m_SpriteBG.GetComponent<iTween>() );            
                        
                      }
                  }
            }


            // Applies this frame's visibility before the switch. Pop re-activates the object
            // itself when it starts its fade.
            if( m_SpriteBG )
            {
                m_SpriteBG.gameObject.SetActive(isShow);
            }

            // Resets the overlay to its idle look: alpha 0, active state from the isShow of the
            // frame that built this delegate, tweens stopped, state None and the tween guard
            // cleared. It runs every hidden frame in None and at the end of PopOut.
            System.Action onCompleteLoading = () =>
            {
                // 処理終了:オリジナルの値に戻す
                m_SpriteBG.alpha = 0f;
                m_SpriteBG.gameObject.SetActive(isShow);

                // ダウンロード中ダイアログのサイズ修正のため
                m_SpriteBG = m_SpriteBG;
                iTween.Stop( m_SpriteBG.gameObject );
                mState = State.None;
                mInTween = false;
            };

            switch (mState)
            {
                case State.None:
                    // 停止状態: 再開するなら演出ON
                    if (isShow)
                    {
                        // Visibility returned: start the fade-in from alpha 0 next frame.
                        mState = State.Pop;
                        // 演出ON:一旦0
                        m_SpriteBG.alpha = 0f;
                        mInTween = false;
                    }
                    else
                    {
                        // 処理終了:オリジナルの値に戻す
                        onCompleteLoading();
                    }
                    break;

                // Fade-in phase. onComplete snaps alpha and scale to full and moves to
                // UpdateGauge; onUpdate copies the tween value into alpha.
                case State.Pop:
                    {
                        // ポップインが終了したら
                        System.Action onComplete = () =>
                        {
                            m_SpriteBG.alpha = 1f;
                            m_SpriteBG.transform.localScale = Vector3.one;
                            mInTween = false;
                            mState = State.UpdateGauge;
                            iTween.Stop( m_SpriteBG.gameObject );
                        };

                        System.Action<float> onUpdate = (float val) =>
                        {
                            m_SpriteBG.alpha = val;
                        };

                        // The armed flag adds a fade from the current alpha to 1, in addition to
                        // the guarded fade below.
                        if( m_iTweenStoppedFlag )
                            {
                                m_iTweenStoppedFlag = false;
                           // ポップイン
                           iTween.ValueTo( m_SpriteBG.gameObject, iTween.Hash(
                                                                              "from", m_SpriteBG.alpha,
                                                                              "to", 1,
                                                                              "time", 0.5f,
                                                                              "ignoretimescale", true,
                                                                              "onupdate", onUpdate,
                                                                              "oncomplete", onComplete,
                                                                              "easetype", iTween.EaseType.easeOutSine));
                            }

                        // 実行中は早期リターン
                        if (mInTween)
                            {
                                // A fade is already running; wait for its callback.
                                break;
                            }
                        mInTween = true;

                        // 演出開始:アクティブにしておいて
                        m_SpriteBG.gameObject.SetActive(true);
                        // Stops every iTween on the background before starting the fade, so
                        // earlier tweens do not fight over alpha.
                        iTween.Stop( m_SpriteBG.gameObject );
                        // ポップイン
                        iTween.ValueTo(m_SpriteBG.gameObject, iTween.Hash(
                                                                 "from", 0,
                                                                 "to", 1,
                                                                 "time", 0.5f,
                                                                 "ignoretimescale", true,
                                                                 "onupdate", onUpdate,
                                                                 "oncomplete", onComplete,
                                                                 "easetype", iTween.EaseType.easeOutSine));
                        break;
                    }

                // Gauge phase. Losing visibility jumps to PopOut with the gauge drawn full;
                // otherwise the gauge, message and percentage are refreshed.
                case State.UpdateGauge:
                    // 表示終了
                    if (!isShow)
                    {
                        mState = State.PopOut;
                        
                        // 演出終了
                        m_SpriteGauge.fillAmount = 1f;

                        mInTween = false;
                    }
                    else
                    {
                        // During unzip, the network progress is replaced by decompressed count
                        // over total count. Example: 30 of 120 gives 0.25. A total of zero or less
                        // gives 0, which avoids dividing by zero.
                        if( Singleton< GlobalDataManager >.I.DL_IsUzipFile)
                        {
                            if( ZipManager.sInstance.m_cCurrentZip.m_totalCount <= 0.0)
                            {
                                progress = 0f;
                            }
                            else
                            {
                                progress  = (ZipManager.sInstance.m_cCurrentZip.m_decomplessCount * 1.0f) / (ZipManager.sInstance.m_cCurrentZip.m_totalCount * 1.0f);
                            }
                        }
                        // A negative value (no network download) is shown as complete. That makes
                        // the check below move to WailProgress.
                        if( progress < 0f)
                        {
                            progress = 1.0f;
                        }

                        // 進捗表示
                        m_SpriteGauge.fillAmount = progress;
                        string str = String.Empty;
                        if ( Singleton<GlobalDataManager>.I.DL_LoadingVersion)
                        {
                                // A flagged version load forces the background fully opaque.
                                m_SpriteBG.alpha = 1f;
                                str       = Singleton<MessageManager>.I.GetMessage(Common_msg.DL_LOADVERSION);
                        }
                        // Unzip wins over download. When neither flag is set, the generic loading
                        // text is used.
                        if ( Singleton<GlobalDataManager>.I.DL_IsUzipFile)
                        {
                            m_SpriteBG.alpha = 1f;
                            str       = Singleton<MessageManager>.I.GetMessage(Common_msg.DL_UNZIPING);
                        }
                        else  if ( Singleton<GlobalDataManager>.I.DL_IsDownLoadFile)
                        {
                            m_SpriteBG.alpha = 1f;
                            str       = Singleton<MessageManager>.I.GetMessage(Common_msg.DL_LOADING2);
                            // Fills the message with two values. The first is the percent of
                            // completed requests: 3 of 12 gives 25. The second is (remaining total
                            // minus current size times progress) divided by 1024 twice, then
                            // truncated to one decimal. Example: 52428800 − 10485760×0.5 =
                            // 47185920, which becomes 45 after the divisions, then 450 after ×10
                            // and int, then 45.0.
                            str       = String.Format(str, (int)(Singleton<NetworkManager>.I.DL_requestCompleteNum * 100f/ Singleton<NetworkManager>.I.DL_requestMaxNum), (int)((Singleton<GlobalDataManager>.I.DL_RemainTotalSize  - Singleton<GlobalDataManager>.I.DL_NowSize * progress)/1024f/1024f*10f)/10f);
                        }
                        else
                        {
                            str       = Singleton<MessageManager>.I.GetMessage(Common_msg.DL_LOADING1);
                        }
                        m_LabelMessage.text = str;

                        // 処理終了確認
                        m_LabelProgress.text = string.Format(Singleton<MessageManager>.I.GetMessage(Common_msg.SYS_DOWNLOAD_PROGRESS),
                            (int)(progress * 100f));

                        // 処理が終了したら
                        if (1f <= progress)
                        {
                            // Full progress moves to the hold state, with the guard cleared so the
                            // hold tween can start.
                            mState = State.WailProgress;
                            mInTween = false;
                        }
                    }
                    break;

                // Hold phase. progress here is the raw network value from the top of Update; the
                // unzip ratio and the negative-to-full mapping of UpdateGauge are not applied.
                case State.WailProgress:
                    {
                        // POPOUTに移るコールバック
                        System.Action onComplete = () =>
                        {
                            // ポップアウト
                            mState = State.PopOut;
                            mInTween = false;
                          // Stops the timer tween once it completes, so nothing keeps running into
                          // PopOut.
                          iTween.Stop( m_SpriteBG.gameObject );
                        };

                        // 無理やり3秒まわしてみる（再DL時の挙動調整）
                        System.Action<float> onUpdate = (float v) =>
                        {
                        };



                        // 処理が終了したら再び動かす
                        if (progress < 1f)
                        {
                            // 終了
                            iTween.Stop( m_SpriteBG.gameObject );
                            // ポップイン
                            mState = State.UpdateGauge;
                            mInTween = false;
                        }
                        else
                        {
                            // The armed flag adds a second 3-second timer whose completion also
                            // leads to PopOut.
                            if( m_iTweenStoppedFlag )
                                {
                                    m_iTweenStoppedFlag = false;
                            // ポップアウト
                            iTween.ValueTo(m_SpriteBG.gameObject, iTween.Hash(
                                                                      "from", 0,
                                                                      "to", 1,
                                                                      "time", 3f,
                                                                      "onupdate", onUpdate,
                                                                      "oncomplete", onComplete,
                                                                      "ignoretimescale", true));
                                }
                            

                            // 呼ばれなかったら待つ
                            if (mInTween)
                                {
                                    // The timer is already running; keep waiting.
                                    break;
                                }
                            mInTween = true;

                            // ポップアウト
                            iTween.ValueTo(m_SpriteBG.gameObject, iTween.Hash(
                                                                      "from", 0,
                                                                      "to", 1,
                                                                      "time", 3f,
                                                                      "onupdate", onUpdate,
                                                                      "oncomplete", onComplete,
                                                                      "ignoretimescale", true));
                        }
                        break;
                    }


                // Fade-out phase, from alpha 1 to 0 over 0.4 s. On completion, the background is
                // deactivated, the state machine is reset to None and the flag is cleared.
                case State.PopOut:
                    {
                        // POPOUTに移るコールバック
                        System.Action onCompleteOut = () =>
                        {
                            m_SpriteBG.gameObject.SetActive(false);
                            mInTween = false;
                            mState = State.None;
                            iTween.Stop( m_SpriteBG.gameObject );
                            m_iTweenStoppedFlag = false;
                            // Calls the reset delegate captured in the frame that started this
                            // fade, using that frame's isShow.
                            onCompleteLoading();
                        };

                        System.Action<float> onUpdate = (float val) =>
                        {
                            m_SpriteBG.alpha = val;
                        };



                        if( m_iTweenStoppedFlag )
                            {
                                m_iTweenStoppedFlag = false;
                                // ポップアウト
                                iTween.ValueTo(m_SpriteBG.gameObject, iTween.Hash(
                                                                          "from", 1,
                                                                          "to", 0,
                                                                          "time", 0.4f,
                                                                          "ignoretimescale", true,
                                                                          "onupdate", onUpdate,
                                                                          "oncomplete", onCompleteOut,
                                                                          "easetype", iTween.EaseType.easeOutSine));
                            }
                        // 呼ばれなかったら待つ
                        if (mInTween)
                            {
                                break;
                            }
                        mInTween = true;

                        // ポップアウト
                        iTween.Stop( m_SpriteBG.gameObject );
                        iTween.ValueTo(m_SpriteBG.gameObject, iTween.Hash(
                                                                  "from", 1,
                                                                  "to", 0,
                                                                  "time", 0.4f,
                                                                  "ignoretimescale", true,
                                                                  "onupdate", onUpdate,
                                                                  "oncomplete", onCompleteOut,
                                                                  "easetype", iTween.EaseType.easeOutSine));
                        break;
                    }
            }
        }
    }

    // 通信中
    [System.Serializable]
    public class ConnectingInfo
    {
        public UILabel m_LabelMessage;

        public float m_ShowValue;
        public float m_ShowValueAdd = 1f;
        public float m_ShowValueSub = -1f;

        /// <summary>
        /// Fades the connecting label with its own ramp, driven by NetworkManager.IsConnecting and
        /// using the same add and subtract rates as the download overlay.
        /// </summary>
        public void Update()
        {
            m_ShowValue += Singleton<NetworkManager>.I.IsConnecting() ? m_ShowValueAdd * Singleton<TimeManager>.I.RealTimeSpan : m_ShowValueSub * Singleton<TimeManager>.I.RealTimeSpan;
            m_ShowValue = Mathf.Clamp01(m_ShowValue);

            //DL画面にいるときは表示を止める
            if( Singleton<GlobalDataManager>.I.DL_IsDownLoadFile )
            {
                // While a file download is flagged, the ramp is forced to zero. The label stays
                // hidden and fades in from scratch once the flag clears.
                m_ShowValue = 0f;
            }
            

            bool isShow = (0 < m_ShowValue) && Singleton<NetworkManager>.I.IsNotPreload();
            m_LabelMessage.gameObject.SetActive(isShow);
            if (isShow)
            {
                // The label's alpha follows the ramp directly. Example: after 0.5 s of connecting
                // at the default rate, alpha is 0.5.
                m_LabelMessage.alpha = m_ShowValue;
            }
        }
    }

    // Loading中
    [System.Serializable]
    public class LoadingInfo
    {
        public UILabel m_LabelMessage;

        public float m_ShowValue;
        public float m_ShowValueAdd = 1f;
        public float m_ShowValueSub = -1f;

        /// <summary>
        /// Does nothing. The loading label's visibility and alpha are set by WaitingInfo.Update.
        /// </summary>
        public void Update()
        {
        }
    }

    //=================================================================
    // ●LoadingInfo,ConnectingInfoを別クラスに切り出す
    //=================================================================
    [System.Serializable]
    public class WaitingInfo
    {
        // アニメ
        public UISprite m_SpriteAnimation;

        public float m_ShowValue;
        public float m_SpriteAnimationDir = 1f;
        public float m_ShowValueAdd = 1f;
        public float m_ShowValueSub = -1f;

        /// <summary>
        /// Takes the loading and connecting helpers because it drives the loading label and reads
        /// the connecting ramp. UI_Common.Update calls ConnectingInfo first, so the value read here
        /// is from the current frame.
        /// </summary>
        public void Update( UI_Common.LoadingInfo loadingInfo,  UI_Common.ConnectingInfo connectingInfo )
        {
            // In a playing stage with a file download flagged, the animation and loading label are
            // hidden and the method returns. The ramp is left untouched, so it resumes from its
            // old value later.
            if (Singleton<GlobalDataManager>.I.DL_IsDownLoadFile && Singleton<InGameManager>.IsValid() && Singleton<StageManager>.IsValid() && Singleton<StageManager>.I.GetStageStateId() == StageManager.StateID.Playing)
            {
                this.m_SpriteAnimation.gameObject.SetActive(false);
                loadingInfo.m_LabelMessage.gameObject.SetActive(false);
                return;
            }
            // Counts as loading when the fade texture is fully opaque or the frontal collider is
            // active, but only while the common dialog is not open.
            bool isLoading  = ((Singleton<UIManager>.I.CommonUI.FadeTexture.color.a >= 1f) || Singleton<UIManager>.I.CommonUI.FrontalCollider) && !Singleton<UIManager>.I.CommonUI.CurrentDialog.IsEnable(); // 暗転中 or コリジョン
            if (Singleton<TransitionManager>.IsValid() && Singleton<TransitionManager>.I.crossFadePlane != null)
            {
                // An active cross-fade plane also counts as loading.
                isLoading |= Singleton<TransitionManager>.I.crossFadePlane.gameObject.activeSelf;
            }
            // Also visible on explicit request via IsShowWaiting, or during a non-preload network
            // connection.
            bool bVisible = isLoading || Singleton<UIManager>.I.CommonUI.IsShowWaiting || (Singleton<NetworkManager>.I.IsConnecting() && Singleton<NetworkManager>.I.IsNotPreload()); // 通信ローカル強制

            m_ShowValue += bVisible ? m_ShowValueAdd * Singleton<TimeManager>.I.RealTimeSpan : m_ShowValueSub * Singleton<TimeManager>.I.RealTimeSpan;
            m_ShowValue = Mathf.Clamp01(m_ShowValue);

            bool isShow = (0 < m_ShowValue);
            m_SpriteAnimation.gameObject.SetActive(isShow);
            // Alpha is set every frame, including when the ramp is zero and the object has just
            // been hidden.
            m_SpriteAnimation.alpha = m_ShowValue;

            //ロードして表示中
            bool isLocalLoading = isShow && !( Singleton<NetworkManager>.I.IsConnecting() && Singleton<NetworkManager>.I.IsNotPreload() );
            //接続中
            if ( isLocalLoading && connectingInfo.m_ShowValue <= 0f )
            {
                loadingInfo.m_LabelMessage.gameObject.SetActive(true);
            }
            else
            {
                loadingInfo.m_LabelMessage.gameObject.SetActive(false);
            }
            //value設定
            loadingInfo.m_LabelMessage.alpha = m_ShowValue;
        }
    }

    /// <summary>
    /// Slide settings for OpenLineDialog. The banner moves in from m_BeginPosition to
    /// m_TargetPosition at m_ScrollSpeed, waits m_ShowTimeSec, then moves out to m_EndPosition. All
    /// positions are local.
    /// </summary>
    public class LineDialogOpenInfo
    {
	    //移動スピード
	    public float m_ScrollSpeed = 		2000.0f;
	    //停止してる時間
	    public float m_ShowTimeSec = 		2.0f;

	    /// <summary>
	    /// Start point above the screen; the banner is snapped here each time it opens.
	    /// </summary>
	    public Vector3 m_BeginPosition = 	Vector3.up * 1300.0f;
	    public Vector3 m_TargetPosition = 	Vector3.down * 250.0f;
	    public Vector3 m_EndPosition = 		Vector3.down * 1300.0f;

	    /// <summary>
	    /// Easing for the slide in. m_OutEaseType is used for the slide out.
	    /// </summary>
	    public iTween.EaseType m_InEaseType = 	iTween.EaseType.easeOutExpo;
	    public iTween.EaseType m_OutEaseType = 	iTween.EaseType.easeInExpo;
    }

    // システム
    // ダイアログ
    private UI_Dialog m_Dialog;

    private UI_DialogEvent m_DialogEvent;

    // ゲーム
    // コンティニューダイアログ
    private UI_Dialog m_ContinueDialog;

    /// <summary>
    /// Single line banner instance shared by OpenWaitForContinueDialog and OpenNoContinueDialog.
    /// </summary>
    private UI_LineDialog m_WaitForContinueDialog;

    // 協力プレイ
    // コンティニューダイアログ
    private UI_CoopContinueDialog m_CoopContinueDialog;

    // 撤退ダイアログ
    private UI_CoopRetireDialog m_CoopRetireDialog;

    // コーステータス
    private UI_CoopStatus m_CoopStatusDialog;

    // スイープ
    private UI_SweepDialog m_SweepDialog;

    // キャラセリフ
    private UI_Talk m_Talk;

    // ボイスアイコン
    [SerializeField]
    private GameObject m_VoiceIcon;

    // ライン・ダイアログ
    [SerializeField]
    private GameObject m_LineDialog;
    // Hitメッセージを表示するラベル
    [SerializeField]
    private UILabel m_LineDialogText;


    // 全画面コリジョン

    [SerializeField]
    private Collider m_FrontalCollider;
    [SerializeField]
    private UISprite m_SpriteFrontalCollider;


    // ゲーム内ヘルプ
    [SerializeField]
    private UITexture m_WindowHint;
    /// <summary>
    /// Last visibility requested through ShowHintWindow. The image coroutine checks it before
    /// laying out the window, so a hint closed during loading is not reopened.
    /// </summary>
    private bool m_bHint;

    // 現在のHint番号
    private int m_HintId;

    // Hintテキスト
    [SerializeField]
    private UILabel m_LabelHint;

    // Hintテクスチャ
    [SerializeField]
    private UITexture m_TextureHint;

    [SerializeField]
    private UI_TouchEffect m_TouchEffect;


    /// <summary>
    /// Shared default slide settings, used by the text-only OpenLineDialog overload.
    /// </summary>
    private LineDialogOpenInfo m_GlobalLineDialogOpenInfo = new LineDialogOpenInfo();


    public UI_Dialog CurrentDialog { get { return m_Dialog; } }

    public UI_DialogEvent CurrentDialogEvent { get { return m_DialogEvent; } }

    public UI_Dialog ContinueDialog { get { return m_ContinueDialog; } }

    public UI_LineDialog WaitForContinueDialog { get { return m_WaitForContinueDialog; } }

    public UI_CoopContinueDialog CoopContinueDialog { get { return m_CoopContinueDialog; } }

    public UI_CoopRetireDialog CoopRetireDialog { get { return m_CoopRetireDialog; } }

    public UI_CoopStatus CoopStatusDialog { get { return m_CoopStatusDialog; } }

    public UI_SweepDialog SweepDialog { get { return m_SweepDialog; } }

    public UI_Talk Talk { get { return m_Talk; } }

    /// <summary>
    /// Null-safe in both directions: reads false and ignores writes when no voice icon is assigned.
    /// </summary>
    public bool VoiceIcon { get { return m_VoiceIcon != null ? m_VoiceIcon.activeSelf : false; } set { if( m_VoiceIcon != null ) m_VoiceIcon.gameObject.SetActive( value ); } }

    /// <summary>
    /// The getter uses activeInHierarchy but the setter sets the object's own active flag. Setting
    /// true still reads false while a parent is inactive.
    /// </summary>
    public bool FrontalCollider{ get{ return m_FrontalCollider.gameObject.activeInHierarchy; } set{m_FrontalCollider.gameObject.SetActive(value); } }
    public bool FrontalColliderSpriteVisible{ get{ return m_SpriteFrontalCollider.enabled; } set{m_SpriteFrontalCollider.enabled = value; } }
    /// <summary>
    /// Values are indices into m_ObjectLayer. Awake's literal 6 is PriorityHigh. Max equals the
    /// number of members before it.
    /// </summary>
    public enum Layer
	{
		NotSystemGUI,
        Filter_Collider,

	 	WallText,

        dummy3,

		PriorityLow,
		PriorityMiddle,
		PriorityHigh,

		dummy7, 
		dummy8, 

		Overlay,

		Max,
	}

    #region commonGUI

    //PVPC_用ヒント表示
    public void setPvpHint( string content)
    {
        // Shows the hint window with text only; the picture is hidden and its texture cleared
        // before the layout pass. m_bHint is not changed here.
        m_WindowHint.gameObject.SetActive(true); // ヒントウィンドウそのものの表示
        m_TextureHint.gameObject.SetActive(false);
        

        m_LabelHint.text = content;

        m_TextureHint.mainTexture = null;
        
        UpdateTipsWindowSizePosition();
    }

    public void ShowHintWindow( bool isShow, bool isText = false )
    {
        // Recorded before the early return, so a request that matches the current state still
        // updates the flag the image coroutine checks.
        m_bHint = isShow;
        // 何かおかしい場合は戻してしまおう
        if (m_WindowHint.gameObject.activeSelf == isShow)
        {
            // The window is already in the requested state; a new hint is not picked.
            return;
        }

        // 停止する場合は閉じてしまう
        if (!isShow)
        {
            // Hiding also unloads the hint's loaded resources.
            CloseHintWindow();
            return;
        }
        // ヒント表示
        PutNewHint(isText);
    }

    // ヒントウィンドウを閉じる
    private void CloseHintWindow()
    {
        if (m_WindowHint != null)
        {
            // Releases resources loaded against m_WindowHint, then hides the window.
            Singleton<ResourceManager>.I.Unload(m_WindowHint);
            m_WindowHint.gameObject.SetActive(false);
        }
      
    }
    // ヒント新規入力
    private void PutNewHint(bool isText)
    {
        // The hint shown is HintTable[qhid]. The saved counter showParam.hint is only wrapped into
        // range and stepped past qhid. Example with the 67 entries: HintIfQuestHas 70 gives qhid
        // 3; a saved counter of 3 becomes 4. C# % keeps the sign, so HintIfQuestHas must be
        // non-negative for the index to be valid.
        int qhid = Singleton<GlobalDataManager>.I.m_CommonSaveData.showParam.HintIfQuestHas % HintTable.Length;
        // 乱数範囲
        if (Singleton<GlobalDataManager>.I.m_CommonSaveData.showParam.hint >= HintTable.Length )
        {
            Singleton<GlobalDataManager>.I.m_CommonSaveData.showParam.hint = 0;
        }
        // クエスト依存のヒントが出たら、次のものをDLしにいく。
        if (Singleton<GlobalDataManager>.I.m_CommonSaveData.showParam.hint == qhid)
        {
            Singleton<GlobalDataManager>.I.m_CommonSaveData.showParam.hint = (Singleton<GlobalDataManager>.I.m_CommonSaveData.showParam.hint + 1) % HintTable.Length;
        }
        Common_msg hint = HintTable[qhid].msgId;
        bool bFlag = false;
        if (!isText)
        {
            // Text-only requests never load an image, even for entries that have one.
            bFlag = HintTable[qhid].isImageDownLoad;
        }
        if( string.IsNullOrEmpty(Singleton<GlobalDataManager>.I.m_Account.token) || Singleton<GlobalDataManager>.I.m_Tutorial.IsQuestDream()  )
        {
         // Without an account token, or in the tutorial's dream quest, a fixed hint is shown with
         // no image.
         hint = Message.Common_msg.HINT_31;
          bFlag = false;
        }

        // テキスト設定
        m_LabelHint.text = Singleton<MessageManager>.I.GetMessage(hint);

        // 読込リソースの削除
        Singleton<ResourceManager>.I.Unload(m_WindowHint);
        // The previous picture is cleared before a new one may load, so the layout cannot show a
        // stale texture.
        m_TextureHint.mainTexture = null;

        // 画像が必要なら
        if ( bFlag )
        {
            // 画像ロードするまで、画像表示を行わない
            LoadHintImage(qhid);
        }
        else
        {
            // Text-only hints are laid out immediately. Image hints are laid out by the coroutine
            // once the picture arrives.
            UpdateTipsWindowSizePosition();
        }
    }

    // ヘルプ画像をロード
    private void LoadHintImage(int index)
    {
        // Image files are numbered from 1, so table index 4 loads img_hint005.
        m_HintId = index + 1;

        string funcName = "LoadHintImageAsync";

        // Unity only stops a coroutine by name when it was started by that name, which is why both
        // calls use the same string. A newer request cancels the one still loading.
        StopCoroutine(funcName);
        StartCoroutine(funcName);
    }

    // ヘルプ画像をロード
    private IEnumerator LoadHintImageAsync()
    {
        bool bSuccess = false;
        bool bError = false;

        // ToString("000") pads to three digits: id 5 gives "img_hint005.png", id 12 gives
        // "img_hint012.png".
        string path = "TexturesDL/Tips2/img_hint" + m_HintId.ToString("000") + ".png";


        // The callback sets one of the two flags: success when the asset is a Texture2D, otherwise
        // error. The texture is only assigned if the hint texture widget still exists.
        Singleton<ResourceManager>.I.LoadAsyncRequest(path, m_WindowHint, (r) =>
        {
            var texture = r.asset as Texture2D;
            if (texture != null)
            {
                bSuccess = true;
                if (m_TextureHint != null)
                {
                    m_TextureHint.mainTexture = texture;
                }
            }
            else
            {
                bError = true;
            }
        }, true, false, false);

        // Polls once per frame until the callback has set a flag.
        while (!bSuccess && !bError)
        {
            yield return new WaitForEndOfFrame();
        }

        if (bError)
        {
            // On failure the window is not laid out, and the texture stays null from PutNewHint.
            yield break;
        }
        if ( m_bHint )
        {
            UpdateTipsWindowSizePosition();
        }
    }

    // 次に表示するHintが画像データの無いヒントならスキップする
    public void SetNextNoImageHint()
    {
        // Clamps the saved counter into the table first, so the index below is valid.
        Singleton<GlobalDataManager>.I.m_CommonSaveData.showParam.hint = Mathf.Clamp(Singleton<GlobalDataManager>.I.m_CommonSaveData.showParam.hint, 0, HintTable.Length - 1);

        // Advances past entries that need an image, up to HintTable.Length steps. If every entry
        // needs an image, the counter comes back to where it started.
        for (int i = 0; HintTable[Singleton<GlobalDataManager>.I.m_CommonSaveData.showParam.hint].isImageDownLoad; i++)
        {
            if (i >= HintTable.Length)
                break;
            Singleton<GlobalDataManager>.I.m_CommonSaveData.showParam.hint = (Singleton<GlobalDataManager>.I.m_CommonSaveData.showParam.hint + 1) % HintTable.Length;
        }
    }

    /// <summary>
    /// One hint: the message id to show and whether a picture exists for it.
    /// </summary>
    public class Tips
    {
        public Message.Common_msg msgId;
        public bool isImageDownLoad;

        public Tips( Message.Common_msg msgId, bool isImageDownLoad )
        {
            this.msgId = msgId;
            this.isImageDownLoad = isImageDownLoad;         
        }
    }

    /// <summary>
    /// Order matters: position i pairs with the image img_hint(i+1), and HintIfQuestHas and the
    /// saved counter are taken modulo this length.
    /// </summary>
    public static Tips[] HintTable = 
    {
        new Tips( Message.Common_msg.HINT2_01, true ),
        new Tips( Message.Common_msg.HINT2_02, true ),
        new Tips( Message.Common_msg.HINT2_03, true ),
        new Tips( Message.Common_msg.HINT2_04, true ),
        new Tips( Message.Common_msg.HINT2_05, true ),
        new Tips( Message.Common_msg.HINT2_06, true ),
        new Tips( Message.Common_msg.HINT2_07, true ),
        new Tips( Message.Common_msg.HINT2_08, true ),
        new Tips( Message.Common_msg.HINT2_09, true ),
        new Tips( Message.Common_msg.HINT2_10, true ),
        new Tips( Message.Common_msg.HINT2_11, true ),
        new Tips( Message.Common_msg.HINT2_12, true ),
        new Tips( Message.Common_msg.HINT2_13, true ),
        new Tips( Message.Common_msg.HINT2_14, true ),
        new Tips( Message.Common_msg.HINT2_15, true ),
        new Tips( Message.Common_msg.HINT2_16, true ),
        new Tips( Message.Common_msg.HINT2_17, true ),
        new Tips( Message.Common_msg.HINT2_18, true ),
        new Tips( Message.Common_msg.HINT2_19, true ),
        new Tips( Message.Common_msg.HINT2_20, true ),
        new Tips( Message.Common_msg.HINT2_21, true ),
        new Tips( Message.Common_msg.HINT2_22, true ),
        new Tips( Message.Common_msg.HINT2_23, true ),
        new Tips( Message.Common_msg.HINT2_24, true ),
        new Tips( Message.Common_msg.HINT2_25, true ),
        new Tips( Message.Common_msg.HINT2_26, true ),
        new Tips( Message.Common_msg.HINT2_27, true ),
        new Tips( Message.Common_msg.HINT2_28, true ),
        new Tips( Message.Common_msg.HINT2_29, true ),
        new Tips( Message.Common_msg.HINT2_30, true ),
        new Tips( Message.Common_msg.HINT2_31, true ),
        new Tips( Message.Common_msg.HINT2_32, true ),
        new Tips( Message.Common_msg.HINT2_33, true ),
        new Tips( Message.Common_msg.HINT2_34, true ),
        new Tips( Message.Common_msg.HINT2_35, true ),
        new Tips( Message.Common_msg.HINT2_36, true ),
        new Tips( Message.Common_msg.HINT2_37, true ),
        new Tips( Message.Common_msg.HINT2_38, true ),
        new Tips( Message.Common_msg.HINT2_39, true ),
        new Tips( Message.Common_msg.HINT2_40, true ),
        new Tips( Message.Common_msg.HINT2_41, true ),
        new Tips( Message.Common_msg.HINT2_42, true ),
        new Tips( Message.Common_msg.HINT2_43, true ),
        new Tips( Message.Common_msg.HINT2_44, true ),
        new Tips( Message.Common_msg.HINT2_45, true ),
        new Tips( Message.Common_msg.HINT2_46, true ),
        new Tips( Message.Common_msg.HINT2_47, true ),
        new Tips( Message.Common_msg.HINT2_48, true ),
        new Tips( Message.Common_msg.HINT2_49, true ),
        new Tips( Message.Common_msg.HINT2_50, true ),
        new Tips( Message.Common_msg.HINT2_51, true ),
        new Tips( Message.Common_msg.HINT2_52, true ),
        new Tips( Message.Common_msg.HINT2_53, true ),
        new Tips( Message.Common_msg.HINT2_54, true ),
        new Tips( Message.Common_msg.HINT2_55, true ),
        new Tips( Message.Common_msg.HINT2_56, true ),
        new Tips( Message.Common_msg.HINT2_57, true ),
        new Tips( Message.Common_msg.HINT2_58, true ),
        new Tips( Message.Common_msg.HINT2_59, true ),
        new Tips( Message.Common_msg.HINT2_60, true ),
        new Tips( Message.Common_msg.HINT2_61, true ),
        new Tips( Message.Common_msg.HINT2_62, true ),
        new Tips( Message.Common_msg.HINT_65, true ),
        new Tips( Message.Common_msg.HINT_66, true ),       
        new Tips( Message.Common_msg.HINT_67, true ),
        new Tips( Message.Common_msg.HINT_68, true ),
        new Tips( Message.Common_msg.HINT_69, true ),
    };

    //吹き出しの表示更新
    private void UpdateTipsWindowSizePosition()
    {
        // Shows the window, then stacks the picture (if any) and the label from the top, then
        // sizes the base to fit.
        if (m_WindowHint != null)
        {
            m_WindowHint.gameObject.SetActive(true);
        }

        //吹き出し画像
        if (m_TextureHint != null)
        {
            if (null != m_TextureHint.mainTexture)
            {
                m_TextureHint.gameObject.SetActive(true);
                m_TextureHint.MakePixelPerfect();
                // With a picture, the texture is sized pixel-perfect and pinned at y −49, and the
                // label sits 24 units below its bottom edge.
                m_TextureHint.transform.localPosition = new UnityEngine.Vector3( 0f, -49f, 0f);
                //文字
                m_LabelHint.transform.localPosition = m_TextureHint.transform.localPosition + new UnityEngine.Vector3(0f, - m_TextureHint.height - 24f, 0f);
            }
            else
            {
                m_TextureHint.gameObject.SetActive(false);
                // Without a picture, the label takes the picture's spot at y −49.
                m_LabelHint.transform.localPosition = new UnityEngine.Vector3(0f, - 49f, 0f);
            }
        }

        //ベース部分
        if (m_WindowHint != null)
        {
            // The base height is the distance from the label's y down to its height plus 48; the
            // base is centred at half that. Example without a picture: label at −49 with height 30
            // gives |−49 − 78| = 127, so height 127 at y 63.5. With a 200-high picture the label
            // is at −273, giving 351 and y 175.5.
            float dmove = Mathf.Abs(m_LabelHint.transform.localPosition.y - (m_LabelHint.height + 48f));
            m_WindowHint.height = (int)dmove;
            m_WindowHint.transform.localPosition = new Vector3(0f, dmove * 0.5f, 0f);
        }

        






    }
    #endregion
    
    private void Awake()
    {
        // Starts with no explicit waiting request.
        IsShowWaiting = false;

        // コモン・プレハブ読み込み
        GameObject obj = null;
        // Chooses the HD or SD talk prefab.
        if (GAME_GLOBAL.IsHD())
        {
            obj = Instantiate(Resources.Load(@"UI/Prefabs/UI_Talk")) as GameObject;
        }
        else
        {
            obj = Instantiate(Resources.Load(@"UI/Prefabs/UI_Talk_SD")) as GameObject;
        }
        // Re-parenting keeps world placement, so scale and local position are reset right after to
        // align with the layer.
        obj.transform.parent = m_ObjectLayer[(int)Layer.NotSystemGUI].transform;
        obj.transform.localScale = Vector3.one;
        obj.transform.localPosition = Vector3.zero;
        m_Talk = obj.GetComponent<UI_Talk>();



        //会話Widgetが全てを覆う
        // システム
        // ダイアログ
        obj = Instantiate(Resources.Load(@"UI/Prefabs/UI_Dialog")) as GameObject;
        // Index 6 is Layer.PriorityHigh, so the main dialog and event dialog sit above the
        // PriorityLow dialogs.
        obj.transform.parent = m_ObjectLayer[6].transform;
        obj.transform.localScale = Vector3.one;
        obj.transform.localPosition = Vector3.zero;
        m_Dialog = obj.GetComponent<UI_Dialog>();

        obj = Instantiate(Resources.Load(@"UI/Prefabs/UI_DialogEvent")) as GameObject;
        obj.transform.parent = m_ObjectLayer[6].transform;
        obj.transform.localScale = Vector3.one;
        obj.transform.localPosition = Vector3.zero;
        m_DialogEvent = obj.GetComponent<UI_DialogEvent>();

        
        // ゲーム
        // コンティニューダイアログ
        obj = Instantiate(Resources.Load(@"UI/Prefabs/UI_Dialog")) as GameObject;
        obj.transform.parent = m_ObjectLayer[(int)Layer.PriorityLow].transform;
        obj.transform.localScale = Vector3.one;
        obj.transform.localPosition = Vector3.zero;
        m_ContinueDialog = obj.GetComponent<UI_Dialog>();

        // ライン型
        // コンティニューダイアログ
        obj = Instantiate(Resources.Load(@"UI/Prefabs/UI_LineDialog")) as GameObject;
        obj.transform.parent = m_ObjectLayer[(int)Layer.PriorityLow].transform;
        obj.transform.localScale = Vector3.one;
        obj.transform.localPosition = Vector3.zero;
        m_WaitForContinueDialog = obj.GetComponent<UI_LineDialog>();




        //================ CO-OP
        // コンティニューダイアログ
        obj = Instantiate(Resources.Load(@"UI/Prefabs/UI_CoopContinueDialog")) as GameObject;
        obj.transform.parent = m_ObjectLayer[(int)Layer.PriorityLow].transform;
        obj.transform.localScale = Vector3.one;
        obj.transform.localPosition = Vector3.zero;
        m_CoopContinueDialog = obj.GetComponent<UI_CoopContinueDialog>();

        // 撤退ダイアログ
        obj = Instantiate(Resources.Load(@"UI/Prefabs/UI_CoopRetireDialog")) as GameObject;
        obj.transform.parent = m_ObjectLayer[(int)Layer.PriorityLow].transform;
        obj.transform.localScale = Vector3.one;
        obj.transform.localPosition = Vector3.zero;
        m_CoopRetireDialog = obj.GetComponent<UI_CoopRetireDialog>();

        // ステータスダイアログ
        obj = Instantiate(Resources.Load(@"UI/Prefabs/UI_CoopStatus")) as GameObject;
        obj.transform.parent = m_ObjectLayer[(int)Layer.WallText].transform;
        obj.transform.localScale = Vector3.one;
        obj.transform.localPosition = Vector3.zero;
        m_CoopStatusDialog = obj.GetComponent<UI_CoopStatus>();

        // スイープダイアログ
        GameObject temp = CNFeatureManager.I.InstantiateWithParent("Resources_CN/UI/Prefabs/UI_SweepDialog",  m_ObjectLayer[6].transform);
        m_SweepDialog = temp.GetComponent<UI_SweepDialog>();

      // Makes sure a GameCommunication object exists as a sibling of GlobalDataManager's object,
      // creating it if the lookup fails. Any exception, such as GlobalDataManager having no
      // parent, is swallowed.
      try{
        string parentName = "GameCommunication";
        Transform t = Singleton<GlobalDataManager>.I.gameObject.transform.parent.transform.FindChild( parentName);
        if(  t != null )
        {
            GameObject st = t.gameObject;
           GameCommunication ga = st.GetComponent<GameCommunication>();
        }
        else
        {
            GameObject st = new GameObject( parentName);
            st.transform.parent = Singleton<GlobalDataManager>.I.gameObject.transform.parent;
           GameCommunication ga = st.AddComponent<GameCommunication>();
        }
      }catch( Exception )
        {
        }

      // Same lookup-or-create for a UserActivitySdk sibling, with exceptions swallowed the same
      // way.
      try{
        string parentName = "UserActivitySdk";
        Transform t = Singleton<GlobalDataManager>.I.gameObject.transform.parent.transform.FindChild( parentName);
        if(  t != null )
        {
            GameObject st = t.gameObject;
           UserActivitySdk ga = st.GetComponent<UserActivitySdk>();
        }
        else
        {
            GameObject st = new GameObject( parentName);
            st.transform.parent = Singleton<GlobalDataManager>.I.gameObject.transform.parent;
           UserActivitySdk ga = st.AddComponent<UserActivitySdk>();
        }
      }catch( Exception )
        {
        }
    }

    // Update is called once per frame
    private void Update()
    {
        // ダウンロード情報更新
        m_DownloadingInfo.Update();
        // Must run before WaitingInfo.Update, which reads the connecting ramp updated here.
        m_ConnectingInfo.Update();
        m_LoadingInfo.Update();
        m_WaitingInfo.Update(m_LoadingInfo, m_ConnectingInfo);
    }

    /// <summary>
    /// Relies on Awake having created every dialog it calls Init on. The callback runs
    /// synchronously with true.
    /// </summary>
    public override void Open(System.Action<bool> onComplete)
    {
        gameObject.SetActive(true);

        // フェード
        m_Fade.SetActive(false);

        // Each prefab created in Awake is initialised or hidden here, so every open begins from a
        // closed state.
        m_Dialog.Init();
        m_DialogEvent.Init();
        m_ContinueDialog.Init();
        m_WaitForContinueDialog.Init();
        m_CoopContinueDialog.Init();
        m_CoopRetireDialog.Init();

        m_Talk.gameObject.SetActive(false);

        // ライン・ダイアログ
        m_LineDialog.gameObject.SetActive(false);

        // 協力プレイ・ステータス
        m_CoopStatusDialog.gameObject.SetActive(false);

        // 全画面コリジョン
        m_FrontalCollider.gameObject.SetActive(false);

        // ゲーム内ヘルプ
        m_WindowHint.gameObject.SetActive(false);
        
        // タッチエフェクトなど
        m_TouchEffect.gameObject.SetActive(false);

        // ボイスアイコン
        m_VoiceIcon.gameObject.SetActive(false);

        m_SweepDialog.gameObject.SetActive(false);

        if (onComplete != null)
        {
            onComplete(true);
        }
    }

    public void CloseAll()
    {
        // Closes the main dialog with No, the line banner, the coop status window and the talk
        // window.
        CloseDialog(Dialog.Result.No);

        CloseLineDialog();

        CloseCoopStatusDialog();

        CloseTalk();
    }

    // 通信エラー用
    public void OpenDialog( Dialog.Type type, Error errorCode, System.Action<Dialog.Result> onComplete = null )
    {
        // Body is the mapped error text plus the code as eight zero-padded digits (42 gives
        // "00000042"); Yes/No dialogs also get the retry suffix.
        string body = GetNetworkErrorMessage( errorCode );
        body += string.Format( Singleton<MessageManager>.I.GetMessage( Common_msg.SYS_DIALOG_ERROR_CODE ) , ( ( int )errorCode ).ToString("D8") );
        if( type == Dialog.Type.YesNo )
        {
            body += Singleton<MessageManager>.I.GetMessage( Common_msg.SYS_DIALOG_SUFFIX_RETRY );
        }

        OpenDialog( type, body, onComplete );
    }

    // 使用中チェック
    public bool IsOpenDialog()
    {
        return m_Dialog.IsEnable();
    }

    // 通常用
    public void OpenDialog( Dialog.Type type, string body, System.Action<Dialog.Result> onComplete = null, bool isEncoding = false)
    {
        // Font settings are reset first, so colour or size set through another overload does not
        // carry over.
        m_Dialog.resetFontParam();
        m_Dialog.Open( type, body, onComplete, false );
    }
    public void OpenDialog( Dialog.Type type, string body, Color color, int size, int spaceX, int spaceY, System.Action<Dialog.Result> onComplete = null )
    {
        m_Dialog.setFontColor(color);            
        m_Dialog.setFontSize(size);
        m_Dialog.setFontSpaces(spaceX, spaceY);

        m_Dialog.Open( type, body, onComplete, false );
    }

    // color指定用
    public void OpenDialog(Dialog.Type type, Color color, string body, System.Action<Dialog.Result> onComplete = null)
    {
        //Fontパラメータ設定
        m_Dialog.resetFontParam();

        m_Dialog.setFontColor(color);
        m_Dialog.Open(type, body, onComplete);
    }

    
    public void OpenSweepDialog( int ticketOwn, int ticketNeed, int ticketTime, int crystal, System.Action<Dialog.Result> onComplete = null)
    {
        // Opens an empty Yes/No common dialog, then fills it with a sweep panel instantiated under
        // its background sprite.
        Singleton<UIManager>.I.CommonUI.OpenDialog( Dialog.Type.YesNo, string.Empty, onComplete );

        UI_Dialog tud = Singleton<UIManager>.I.CommonUI.CurrentDialog;

        Transform anchorbottom = tud.transform.Find("Anchor/Sprite BG"  );
        if( null != anchorbottom )
        {
            GameObject tmp = anchorbottom.gameObject;
            UISprite tus = tmp.GetComponent<UISprite>();

            if( null != tus )
            {
                // The panel's widget depths are offset from the background depth plus one, so it
                // draws above it. Example: background depth 10 and a panel label at 3 gives 14.
                int depth = tus.depth;
               GameObject s = Instantiate(Resources.Load(@"Resources_CN/UI/Prefabs/UI_SweepDialog")) as GameObject;
                
                if( null != s )
                {
                    Transform e = tud.transform.Find("Anchor/Button OK"  );
                    if( null != e )
                    {
                    // Hides the dialog's OK button.
                    e.gameObject.SetActive( false);
                    }
            
                    s.transform.parent = anchorbottom;
                    s.transform.localPosition = Vector3.zero;
                    s.transform.localScale    = Vector3.one;

                    RecursivelyDepth( s, depth + 1 );



                    UI_SweepDialog auds = s.GetComponent<UI_SweepDialog>();
                    auds.Open( ticketOwn, ticketNeed, ticketTime, crystal, tud );
                }
            }
        }
    }

    public void CloseDialog(Dialog.Result result)
    {
        // Only closes when open, so repeated calls are harmless.
        if (m_Dialog.IsEnable())
        {
            m_Dialog.Close(result);
        }
    }


    // リバースリザルトのダイアログ
    public void OpenRebirthDialog( System.Action<Dialog.Result> onComplete  )
    {
        // Creates a new instance under the PriorityHigh layer on every call. onComplete must be
        // non-null, because the wrapper invokes it directly.
        GameObject s = Instantiate(Resources.Load(@"Resources_CN/UI/Prefabs/UI_RebirthResult")) as GameObject;
        s.transform.parent = m_ObjectLayer[6].transform;
        s.transform.localScale = Vector3.one;
        s.transform.localPosition = Vector3.zero;

        UI_RebirthResult cs = s.GetComponent<UI_RebirthResult>();
        cs.Open( delegate( Dialog.Result res ){   onComplete( res ); } );

    }
    // フォロワー機能拡充リザルトのダイアログ
    public void OpenFollowerUpgradeSlotDialog( System.Action onOk  )
    {
        // Like OpenRebirthDialog, creates a fresh instance each call under the PriorityHigh layer
        // and hands onOk to it.
        GameObject s = Instantiate(Resources.Load(@"Resources_CN/UI/Prefabs/UI_FollowerUpgradeSlotDialog")) as GameObject;
        s.transform.parent = m_ObjectLayer[6].transform;
        s.transform.localScale = Vector3.one;
        s.transform.localPosition = Vector3.zero;

        UI_FollowerUpgradeSlotDialog cs = s.GetComponent<UI_FollowerUpgradeSlotDialog>();
        cs.Open( onOk );

    }



    public bool IsOpenDialogEvent()
    {
        return m_DialogEvent.IsEnable();
    }

    // 通常用
    /// <summary>
    /// ダイアログイベント
    /// </summary>
    /// <param name="type"></param>
    /// <param name="body"></param>
    /// <param name="onComplete"></param> 
    public void OpenDialogEvent(Dialog.Type type, string body, System.Action<Dialog.Result> onComplete = null)
    {
        int windowType = Singleton<InGameManager>.I.dialogWindowType; //Log付きタイプ == 1

        m_DialogEvent.Open(type, body, onComplete, windowType);
    }

    public void CloseDialogEvent(Dialog.Result result)
    {
        if (m_DialogEvent.IsEnable())
        {
            m_DialogEvent.Close(result);
        }
    }


    // ゲーム
    // コンティニューダイアログ
    public void OpenContinueDialog(string body, System.Action<Dialog.Result> onComplete = null)
    {
        // Always a Yes/No dialog, on the PriorityLow layer created in Awake.
        m_ContinueDialog.Open(Dialog.Type.YesNo, body, onComplete);
    }

    public void CloseContinueDialog()
    {
        if (m_ContinueDialog.IsEnable())
        {

            m_ContinueDialog.m_CompleteHandle = null;
            m_ContinueDialog.Close(Dialog.Result.No);
        }
    }

    public void OpenWaitForContinueDialog()
    {
        // Hold time float.MaxValue keeps the banner waiting until it is closed. The positions
        // equal the LineDialogOpenInfo defaults.
        LineDialogOpenInfo info = new LineDialogOpenInfo();
        info.m_ShowTimeSec = float.MaxValue;
        info.m_BeginPosition = Vector3.up * 1300.0f;
        info.m_TargetPosition = Vector3.down * 250.0f;
        info.m_EndPosition = Vector3.down * 1300.0f;

        string body = Singleton<MessageManager>.I.GetMessage(Common_msg.COOP_WAIT_FOR_CONTINUE);
        m_WaitForContinueDialog.Open( body, info, null );
    }

    public void OpenNoContinueDialog()
    {
        LineDialogOpenInfo info = new LineDialogOpenInfo();
        info.m_ShowTimeSec = float.MaxValue;
        info.m_BeginPosition = Vector3.up * 1300.0f;
        info.m_TargetPosition = Vector3.down * 250.0f;
        info.m_EndPosition = Vector3.down * 1300.0f;

        // Same banner and settings as the wait message, with a different text.
        string body = Singleton<MessageManager>.I.GetMessage(Common_msg.COOP_NO_CONTINUE);
        m_WaitForContinueDialog.Open( body, info, null );
    }

    public void CloseWaitForContinueDialog()
    {
        if (m_WaitForContinueDialog.IsEnable())
        {
            m_WaitForContinueDialog.Close();
        }
    }


    // 協力プレイ
    public void OpenCoopContinueDialog(string userName, int jewelNum, int remainContinueCount, System.Action<UI_CoopContinueDialog.ButtonType> onButton = null, System.Action onComplete = null)

    {
        m_CoopContinueDialog.Open(userName, jewelNum, remainContinueCount, onButton, onComplete);
    }

    public void CloseCoopContinueDialog()
    {
        if (m_CoopContinueDialog.IsEnable())
        {

            m_CoopContinueDialog.Close();
        }
    }



    public void OpenCoopRetireDialog(System.Action onButton = null, System.Action onComplete = null)
    {
        m_CoopRetireDialog.Open(onButton,onComplete);
    }
    public void CloseCoopRetireDialog()
    {
        if (m_CoopRetireDialog.IsEnable())
        {
            m_CoopRetireDialog.Close();
        }
    }

    public void OpenCoopStatusDialog()
    {
        m_CoopStatusDialog.Open();
    }

    public void CloseCoopStatusDialog()
    {
        if (m_CoopStatusDialog.IsEnable())
        {
            m_CoopStatusDialog.Close();
        }
    }

    //会話XML：キャラクター目線（カメラサーチ）
    public UI_Talk OpenTalk(string fileName, GameObject owner, System.Action onComplete = null)
    {
        // Reuses the single talk instance. It is activated before Open, and auto-destroy is
        // requested on every open.
        m_Talk.gameObject.SetActive(true);
        m_Talk.m_OnComplete = onComplete;
        m_Talk.m_AutoDestroy = true;

        m_Talk.Open(fileName, owner);

        return m_Talk;
    }

    //会話XML：キーキャラクターの呼び出し（強制目線）
    public UI_Talk OpenTalk(string fileName, GameObject owner, System.Action<bool> onComplete)
    {
        m_Talk.gameObject.SetActive(true);
        // This overload fills the bool completion field. The plain field from the other overload
        // is not cleared here.
        m_Talk.m_OnCompleteSkipCheck = onComplete;
        m_Talk.m_AutoDestroy = true;

        m_Talk.Open(fileName, owner);

        return m_Talk;
    }

    //会話XML：会話等を出さないパターン
    public void CloseTalk()
    {
        // Clears both completion fields the OpenTalk overloads may have set, then closes and
        // deactivates the talk.
        m_Talk.m_OnComplete = null;
        m_Talk.m_OnCompleteSkipCheck = null;
        m_Talk.Close();
        m_Talk.gameObject.SetActive(false);
    }


    // コモン

    // ライン・ダイアログ
    public void OpenLineDialog(string text, System.Action onComplete = null)
    {
        OpenLineDialog(text, m_GlobalLineDialogOpenInfo, onComplete);
    }

    public void OpenLineDialog(string text, LineDialogOpenInfo info, System.Action onComplete = null)
    {

        // Ends any slide still running under this name before restarting from m_BeginPosition.
        iTween.StopAndCompleteByName(m_LineDialog.gameObject, "OpenLineDialog");

        // 再生開始:エフェクト初期位置へ進捗リセット
        m_LineDialog.gameObject.SetActive(true);
        m_LineDialog.transform.localPosition = info.m_BeginPosition;
        m_LineDialogText.text = text;


        // Two chained moves share the tween name, so CloseLineDialog reaches either phase. Speed
        // is in units per second: the default 1550-unit drop from 1300 to −250 at 2000 takes about
        // 0.78 s.
        iTween.MoveTo(m_LineDialog.gameObject, iTween.Hash(
            "name", "OpenLineDialog",
            "position", info.m_TargetPosition,
            "speed", info.m_ScrollSpeed,
            "islocal", true,

            "easetype", info.m_InEaseType,
            "oncomplete", new System.Action(() =>
            {
                iTween.MoveTo(m_LineDialog.gameObject, iTween.Hash(
                    "name", "OpenLineDialog",
                    "position", info.m_EndPosition,
                    "delay",    info.m_ShowTimeSec,
                    "speed",    info.m_ScrollSpeed,
                    "islocal",  true,

                    "easetype", info.m_OutEaseType,
                    "oncomplete", new System.Action(() =>
                      {
                        // 終了コールバック
                        if (onComplete != null)
                        {
                            // The caller's callback runs before the banner is deactivated.
                            onComplete();
                        }
                        // 終了:アクティブを切る
                        m_LineDialog.gameObject.SetActive(false);
                      }
                    )
                ));
            }
            )
        ));
    }

    // 終了
    public void CloseLineDialog()
    {
        iTween.StopAndCompleteByName(m_LineDialog.gameObject, "OpenLineDialog");
    }

    // 表示切替
    public void SetActiveLineDialog(bool value)
    {
        if (m_LineDialog != null)
        {
            // Toggles visibility only; running tweens and the text are left as they are.
            m_LineDialog.SetActive(value);
        }
    }
    // タッチエフェクト
    public void OpenTouchEffect()
    {
        m_TouchEffect.gameObject.SetActive(true);
    }

    public void CloseTouchEffect()
    {
        m_TouchEffect.gameObject.SetActive(false);
    }



    #region モーダル用汎用メソッド
    // Dialog

    public void OnClick(GameObject buttonObj)
    {
        // Maps dialog buttons by GameObject name; OK and Yes both close with Yes. Renaming a
        // button in the prefab breaks the match silently.
        string buttonName = buttonObj.name;
        switch (buttonName)
        {
            case "Button (OK) Dialog":
                CloseDialog(Dialog.Result.Yes);
                break;
            case "Button (Yes) Dialog":
                CloseDialog(Dialog.Result.Yes);
                break;
            case "Button (No) Dialog":
                CloseDialog(Dialog.Result.No);
                break;
            default:
                break;
        }
    }
    #endregion



    // HttpからErrorCode(Message)に変換する
    public static string GetNetworkErrorMessage( Error errorCode )
    {
        // Groups error codes into message keys; any other code uses its own enum name as the key.
        string stringMessage = string.Empty;

        switch (errorCode)
        {
            case Error.SignatureIsNull:
            case Error.VerifySignatureFailed:
            case Error.InvalidSignature:

            case Error.Unknown:
            case Error.InvalidURL:

            case Error.NullRequest:
            case Error.DecodeFailed:

            case Error.EmptyRecord:
            case Error.AssetNotFound:

            case Error.AssetLoadFailed:
            case Error.DecryptFailed:
            case Error.DecryptResponceIsNull:
                stringMessage = "ERR_COMUNICATION";
                break;

            case Error.TimeOut:
                stringMessage = "ERR_TIMEOUT";
                break;

            case Error.ERR_NGWORD:
                stringMessage = "ERR_NG_WORD";
                break;

            //変に謝られる可能性があるので下謝りのメッセージを普通の接続エラーに変える。
            case Error.UncompressFailed:
            case Error.DebugForceError:
            case Error.DetectHttpError:
            case Error.DetectAssetHttpError:
                stringMessage = "ERR_COMUNICATION";
                break;

            default:
                stringMessage = errorCode.ToString();
                break;
        }

        // 説明文言取得
        Common_msg code = Common_msg.ERR_UNKNOWN;
        try
        {
            // The key is parsed as a Common_msg name. An unknown name throws and falls back to
            // ERR_UNKNOWN. Example: TimeOut maps to the ERR_TIMEOUT key.
            code = (Common_msg)Enum.Parse( typeof( Common_msg ),  stringMessage);
        }
        catch
        {
            code = Common_msg.ERR_UNKNOWN;
        }
        string message = Singleton<MessageManager>.I.GetMessage( code );

        // An empty or missing text also falls back to the unknown-error message.
        if( string.IsNullOrEmpty( message ) )
        {
            return Singleton<MessageManager>.I.GetMessage( Common_msg.ERR_UNKNOWN );
        }

        return message;
    }

    /// <summary>
    /// Depth-first pre-order walk: func runs on a parent before its children. The child count is
    /// read once per level.
    /// </summary>
    public static void TravelGameObject(GameObject o, System.Action<GameObject> func)
    {
        func(o);
        for (int i = 0, childCount = o.transform.childCount; i < childCount; ++i)
        {
            Transform cht = o.transform.GetChild(i);
            if (cht != null)
            {
                GameObject go = cht.gameObject;
                if (go != null)
                {
                    TravelGameObject(go, func);
                }
            }
        }
    }

    // setActiveでは再起処理が終わらないので depth処理だけ先にできるように
    public static void RecursivelyDepth( GameObject o, int rootDepth  )
    {
           // Adds rootDepth to every UISprite, UILabel and UITexture depth on the object and all
           // its descendants. The same offset is used at every level, not a cumulative one.
           // Example: rootDepth 11 and a child label at 2 gives 13. Calling it twice adds the
           // offset twice.
           UISprite[]   uss = o.GetComponents<UISprite>();
           foreach( UISprite trs in uss )
           {
              int depth = trs.depth;
              trs.depth = rootDepth + depth;
           }

           UILabel[]    ulb = o.GetComponents<UILabel>();
           foreach( UILabel trs in ulb )
           {
              int depth = trs.depth;
              trs.depth = rootDepth + depth;
           }

           UITexture[]  utx = o.GetComponents<UITexture>();
           foreach( UITexture trs in utx )
           {
              int depth = trs.depth;
              trs.depth = rootDepth + depth;
           }

           // 子オブジェクトにも再帰的に適用する
            int childCount = o.transform.childCount;
            for (int i = 0; i < childCount; ++i)
            {
                Transform cht = o.transform.GetChild(i);
                if (cht != null)
                {
                    GameObject go = cht.gameObject;
                    if ( go != null )
                    {
                        RecursivelyDepth( go, rootDepth );
                    }
                }
            }
    }
}
