/*
 * Singleton that holds the two UI cameras, the HP bar panel and the effect roots, and converts
 * screen positions into UI coordinates scaled to the root's manual height. Awake creates the
 * common UI under the system GUI camera and exposes it as CommonUI, which other screens use for
 * dialogs. ShowRecommendAdvancedRegister shows the advanced-membership popup when its conditions
 * and the one-time flag allow. It calls onComplete at once when the popup is not shown, otherwise
 * after the popup closes.
 */
using UnityEngine;

public class UIManager : Singleton<UIManager> {
	private UIRoot m_UIRoot;

	[SerializeField] private UICamera m_UICamera;
	[SerializeField] private UICamera m_SystemGUICamera;

	[SerializeField] private GameObject	uiHpBars = null;
	[SerializeField] private UIPanel	uiHpBarsPanel = null;

	[SerializeField] private GameObject	uiEnvironmentScreenEffect;
	[SerializeField] private GameObject	uiScreenEffect;

	[SerializeField] private GameObject	uiLogoRoot = null;

    /// <summary>
    /// Cleared after the recommendation popup closes; while it is false,
    /// ShowRecommendAdvancedRegister skips the popup.
    /// </summary>
    public bool m_IsCheckRecommendRegistOnetime = true;

	/// <summary>
	/// Found among the children on first access and cached.
	/// </summary>
	public UIRoot UIRoot {
		get {
			if (m_UIRoot == null) {
				m_UIRoot = GetComponentInChildren<UIRoot>();
			}

			return m_UIRoot;
		}
	}

	public UI_Common CommonUI { get; private set; }

	public UICamera UICamera {
		get { return m_UICamera; }
	}

	public GameObject UIParent {
		get { return this.m_UICamera.gameObject; }
	}

	public UICamera SystemGUICamera {
		get { return m_SystemGUICamera; }
	}

	public GameObject SystemGUIParent {
		get { return this.m_SystemGUICamera.gameObject; }
	}

	public GameObject	UIHpBars {
		get { return uiHpBars; }
	}

	public UIPanel		UIHpBarsPanel {
		get { return uiHpBarsPanel; }
	}

	public float	HPBarsPanelWidth {
		get;
		private set;
	}

	public float	HPBarsPanelHeight {
		get;
		private set;
	}

	public GameObject UIEnvironmentScreenEffect {
		get { return uiEnvironmentScreenEffect; }
	}

	public GameObject	UIScreenEffect {
		get { return uiScreenEffect; }
	}

	public GameObject UILogoRoot {
		get { return uiLogoRoot; }
	}

	/// <summary>
	/// The common UI is instantiated under the system GUI camera at unit scale and opened with no
	/// callback. The serialized uiHpBarsPanel is replaced by the UIPanel on uiHpBars, and that
	/// panel's size at startup is cached.
	/// </summary>
	protected override void Awake() {
		base.Awake();

		GameObject commonObj = Instantiate(Resources.Load("UI/Prefabs/UI_Common")) as GameObject;
		commonObj.transform.parent = SystemGUIParent.transform;
		commonObj.transform.localScale = Vector3.one;
		this.CommonUI = commonObj.GetComponent<UI_Common>();
		this.CommonUI.Open(null);

		uiHpBarsPanel = uiHpBars.GetComponent<UIPanel>();
		HPBarsPanelWidth = uiHpBarsPanel.width;
		HPBarsPanelHeight = uiHpBarsPanel.height;
	}

	public int ScreenWidth {
		// UI width at the root's manual height, keeping the screen aspect ratio. Example: a manual
		// height of 640 on a 1920x1080 screen gives 1920 × 640 / 1080 ≈ 1137.8, truncated to 1137.
		get { return (int)(Screen.width * ((float)ScreenHeight / Screen.height)); }
	}

	public int ScreenHeight {
		get { return this.UIRoot.manualHeight; }
	}

	/// <summary>
	/// Example on that screen: (1440, 270) becomes (0.75, 0.25), then (0.25, -0.25), then (284.25,
	/// -160) in UI units.
	/// </summary>
	public Vector2 ScreenToUIPos(Vector2 spos) {
		//左下が (0, 0), 右下 (1, 0) の座標系になるように変換する
		spos.x = spos.x / Screen.width;
		spos.y = spos.y / Screen.height;
		//中央に原点が来るように補正
		spos.x -= 0.5f;
		spos.y -= 0.5f;
		//UI の画面サイズを考慮する
		spos.x *= ScreenWidth;
		spos.y *= ScreenHeight;
		return spos;
	}

	/// <summary>
	/// Union of both cameras' layer masks, so a layer drawn by either camera is included.
	/// </summary>
	public int CullingMask {
		get {
			int result = 0;
			result |= this.UICamera.camera.cullingMask;
			result |= this.SystemGUICamera.camera.cullingMask;
			return result;
		}
	}

    /// <summary>
    /// 上級会員登録おすすめ演出再生
    /// </summary>
    public void ShowRecommendAdvancedRegister(System.Action onComplete)
	{
		// When IsSDK is true, the popup is skipped and onComplete is called at once.
		if (WcatSdkObject.IsSDK)
		{
			if (onComplete != null)
			{
				onComplete();
			}

			return;
		}

        ///チュートリアル終了後、上級会員ではない、最終クエスト未達成であれば表示
        if (!Singleton<GlobalDataManager>.I.m_Tutorial.IsTutorial() &&
            !Singleton<GlobalDataManager>.I.m_Player.info.IsAdvanced && 
            !Singleton<GlobalDataManager>.I.m_CommonSaveData.isLastQuestEvent &&
            m_IsCheckRecommendRegistOnetime)
        {
            GameObject recommendObj = Instantiate(Resources.Load("UI/Prefabs/UI_AdvancedRecommend")) as GameObject;
            recommendObj.transform.parent = SystemGUIParent.transform;
            recommendObj.transform.localScale = Vector3.one;
            recommendObj.transform.position = Vector3.zero;
            UI_AdvancedRecommend adcancedRecommend = recommendObj.GetComponent<UI_AdvancedRecommend>();
            // The close callback destroys the popup and clears the flag before onComplete runs.
            adcancedRecommend.Open(delegate()
            {
                //閉じたらポップアップを削除
                Destroy(adcancedRecommend.gameObject);
                adcancedRecommend = null;

                //演出は生涯一回
                m_IsCheckRecommendRegistOnetime = false;

                if (onComplete != null)
                    onComplete();
            });
        }
        else
        {
            //表示演出なし
            if (onComplete != null)
                onComplete();
        }
    }

    /// <summary>
    /// 上級おすすめ出現条件判断
    /// </summary>
    public bool popAdcancedCondition()
    {
        // Uses the same tests as the popup display, minus the last-quest and one-time checks.
        return !WcatSdkObject.IsSDK && !Singleton<GlobalDataManager>.I.m_Tutorial.IsTutorial() && !Singleton<GlobalDataManager>.I.m_Player.info.IsAdvanced;
    }
}
