/*
 * Shows one gacha entry's panel. It has two layouts: a simple one with just the purchase button
 * and description, and a detailed one that cycles through the entry's advertised cards, renders
 * each card's character into a texture and shows its stats. Setup picks the layout, then Update
 * walks a step machine. That machine loads a character, builds it, turns it for ten seconds, plays
 * an idle motion and moves to the next card, wrapping to the first. Button handlers check tutorial
 * locks before calling m_OnButton or m_OnGodButton. SetupGachaButton must run before the god-gacha
 * methods, which use the button layer it creates.
 */
using UnityEngine;

public class UI_GachaCharaCrystal : MonoBehaviour {
	/// <summary>
	/// Background heights per layout, also returned by Height; the normal value also sets the gap
	/// between the information panel and the bottom sprite.
	/// </summary>
	private const int BG_HEIGHT_SIMPLE = 300;
	private const int BG_HEIGHT_NORMAL = 895;

	enum Step {
		Load,
		Loading,
		Start,
		Open,
		Idle,
		Close,
	}
	/// <summary>
	/// Update reads this every frame; Loading and Close do no work of their own and are left only
	/// through asynchronous callbacks.
	/// </summary>
	Step step = Step.Load;

	[SerializeField] UISprite		m_SpriteBG;
	[SerializeField] UISprite		m_SpriteCost;
	[SerializeField] UIButton		m_ButtonExec;
	[SerializeField] UISprite		m_ButtonExecIconSprite;
	[SerializeField] UISprite		m_ButtonExecBaseSprite;
	[SerializeField] UISprite		m_ButtonExecTextSprite;
	[SerializeField] UI_GachaCharaInformation	information;
	[SerializeField] GameObject		modelRoot;
	[SerializeField] Camera			modelCamera;
	[SerializeField] GameObject		buttonRoot;
	[SerializeField] UISprite		m_SpriteRenzokuEleven;
	[SerializeField] UITexture		m_TextureButtonOverlay;
	[SerializeField] GameObject		m_objTapCollider;
	[SerializeField] UISprite		m_SpriteTop;

	// 表示内容
	[SerializeField] UISprite				m_SpriteBottom;
	[SerializeField] UILabel				m_LabelDescription;
	[SerializeField] UI_GachaWeaponResultMulti.NumSprite	m_NumJewel;


	public System.Action<UI_GachaCharaCrystal> m_OnButton;

	public System.Action<UI_GachaCharaCrystal> m_OnGodButton;
	public GachaMaster m_godGachaInfo { get; set; }
	private UI_GachaCharaButtons			m_gachaButtonLayer;

	private Player				player;
	private int					playerWeaponType;
	private RenderTexture		m_RenderTextureChara;

	private float	timer;
	
	public GachaMaster m_GachaMaster {get; set;}
	
	/// <summary>
	/// Index into m_GachaMaster.cardAds of the card on show; the idle-motion callback in Update
	/// advances it and wraps it to 0.
	/// </summary>
	private int	dispCharaInfoId;
	
	// 1体かどうか
	private bool	isSimple = false;

	public bool IsPlayVoice;

	private bool	m_IsSeparated;

	/// <summary>
	/// Must be called before the first Update, which reads m_GachaMaster without a null check.
	/// </summary>
	public void Setup (GachaMaster gm){
		m_GachaMaster = gm;
		
		dispCharaInfoId = 0;

		// Only a single-pull entry with at least one card gets the detailed layout; e.g. num 1
		// with two cards is detailed, while num 11 is always simple whatever its cards.
		if (m_GachaMaster.num == 1) {
			if (m_GachaMaster.cardAds.Count > 0) {
				isSimple = false;
			} else {
				isSimple = true;
			}
		} else {
			isSimple = true;
		}


	}

	/// <summary>
	/// The overlay is hidden first, so a null asset leaves it hidden rather than showing an earlier
	/// texture.
	/// </summary>
	public void SetupButtonTexture (AssetModel asset){
		if (m_TextureButtonOverlay != null) {
			m_TextureButtonOverlay.gameObject.SetActive(false);
			
			if (asset != null) {
				m_TextureButtonOverlay.gameObject.SetActive(true);
				m_TextureButtonOverlay.mainTexture = asset.asset as Texture2D;
			}
		}
	}

	public void SetupSpriteBottom(bool isDisplay)
	{
		m_IsSeparated = isDisplay;
		if( m_SpriteBottom != null ) {
			m_SpriteBottom.gameObject.SetActive(m_IsSeparated);
		}
	}

	private void setupChara () {
		if (m_GachaMaster == null) {
			return;
		}

		// The render texture is created once and shared by the model camera and the information
		// panel's model view; later calls reuse it.
		if (m_RenderTextureChara == null) {
			m_RenderTextureChara = new RenderTexture(512,512,24,RenderTextureFormat.ARGB32);
			modelCamera.targetTexture = m_RenderTextureChara;
			information.modelView.mainTexture = m_RenderTextureChara;
		}

		// The purchase button switches to its disabled art while the tutorial has not unlocked
		// character gacha; OnButton makes the same check before acting.
		if (Singleton<GlobalDataManager>.I.m_Tutorial.IsEnableGachaChara()) {
			m_ButtonExecBaseSprite.spriteName = "btn_gacha";
			m_ButtonExecIconSprite.spriteName = "icn_chara";
			m_ButtonExecTextSprite.spriteName = "txt_gacha";
		} else {
			m_ButtonExecBaseSprite.spriteName = "btn_gacha_disable";
			m_ButtonExecIconSprite.spriteName = "icn_chara_disable";
			m_ButtonExecTextSprite.spriteName = "txt_gacha_disable";
		}

		// The previous card's character is destroyed before a new one is built, so only one
		// preview model exists at a time.
		if (player != null) {
			Destroy (player.gameObject);
			player = null;
		}

		if (isSimple) {
			SetupSimple();
		} else {
			SetupCharaInfo (dispCharaInfoId);
		}

		SetupInfoSprite ();
	}

	// キャラ情報のセット
	void SetupCharaInfo(int id) {
        // An index past the card list falls back to the simple information layout with no
        // character; e.g. with three cards, ids 0 to 2 are shown and 3 is not.
        if (id >= m_GachaMaster.cardAds.Count) {
            information.SetupSimple();
            return;
        }

        GachaMaster.CardAd cardAd = m_GachaMaster.cardAds[id];	
		// If this returns null the model setup is skipped, but the information panel is still
		// filled for the card.
		player = Singleton<CharacterManager>.I.PopGachaPreviewPlayer(cardAd.cId, cardAd.motionType);
	
		if (player != null) {

			playerWeaponType = (int)cardAd.WeaponType();

			// The weapon type is a 1-based index into CameraPosTable, so it must be 1 to 8; the
			// eighth entry puts the camera higher and farther back.
			modelCamera.transform.localPosition = CameraPosTable[playerWeaponType-1];

			player.dispCamera = modelCamera;

			player.transform.parent = modelRoot.transform;
			player.transform.localScale = Vector3.one * 100;
			player.transform.localPosition = Vector3.forward;
			// Rotation and TargetRotate both start at the 135-degree yaw that Update's idle
			// turning also starts from.
			player.TargetRotate = player.transform.localRotation = Quaternion.Euler(0, 135, 0);

			player.HideWeapon();

			string name = Motion.GetActionNameByCommon(Refer.MotionParts.CrystalCharacterOpen,0,playerWeaponType, CardModel.Param.JobStyleScene.Gacha);

			CharacterStateAction action = player.PlayActionPath(name, Character.ActingActionMode.Normal, false);
			
			// キャラクターのオープンボイスを再生
			action.onCompleteAction = ()=>{if (player != null){if (IsPlayVoice){player.PlayVoice(cardAd.cId, SoundManager.VoiceType.Appear);} player.SetShadowRootVisible(false);}};
			action.ApplyFirstMotion();
		}

		information.Setup (cardAd);

		// 設定追加
		Vector3 pos = m_SpriteBottom.transform.localPosition;
		// The bottom sprite is placed BG_HEIGHT_NORMAL (895) units below the information panel's
		// y.
		pos.y = information.transform.localPosition.y-BG_HEIGHT_NORMAL;
		m_SpriteBottom.transform.localPosition = pos;
	}

	static Vector3[] CameraPosTable = {
		new Vector3(0,45,-140),
		new Vector3(0,45,-140),
		new Vector3(0,45,-140),
		new Vector3(0,45,-140),
		new Vector3(0,45,-140),
		new Vector3(0,45,-140),
		new Vector3(0,45,-140),
		new Vector3(0,60,-180),

	};

	void SetupSimple() {
		player = null;

		// The step is set straight to Idle, and the Idle case returns at once in the simple
		// layout, so no timer or turning runs.
		step = Step.Idle;

		modelRoot.gameObject.SetActive(false);
		information.gameObject.SetActive(false);
		m_SpriteTop.gameObject.SetActive(false);

		m_objTapCollider.SetActive(false);

		// Fixed positions that fit the compact 300-unit background.
		buttonRoot.transform.localPosition = new Vector3(0, -160, 0);
		m_SpriteBottom.transform.localPosition = new Vector3(0, -310, 0);
		m_SpriteBG.height = BG_HEIGHT_SIMPLE;
	}

	void SetupInfoSprite() {
		if (m_GachaMaster == null) {
			return;
		}

		// 演出設定
		if(m_SpriteRenzokuEleven != null) {
			// The eleven-pull banner stays visible only when num is 11; every other count hides it
			// again.
			m_SpriteRenzokuEleven.gameObject.SetActive(true);

			switch (m_GachaMaster.num) {
			case	1:
				m_SpriteRenzokuEleven.gameObject.SetActive(false);
				break;
			case 	11:
				break;
			default:
				m_SpriteRenzokuEleven.gameObject.SetActive(false);
				break;
			}
		}
				
		if(m_LabelDescription != null) {
			m_LabelDescription.text = m_GachaMaster.description;
		}
		
		if(m_NumJewel != null) {
			m_NumJewel.Num = m_GachaMaster.crystalNum;
		}
	}

	// 色々を閉じる処理
	void CloseCharaInfo (System.Action onComplete) {
		// キャラクター情報を閉じる
		information.Close (()=>{if (onComplete != null) { onComplete(); }});
	}

	void Update () {


		switch (step) {
		case Step.Load:
			// Hides the previous card's bust-up and model view while the next character loads.
			information.Hide();

			step = Step.Loading;
			// With no card at this index nothing is requested and the step moves straight to
			// Start, which sets up the simple layout.
			if (m_GachaMaster.cardAds.Count > dispCharaInfoId) {
				// The load callback moves the step to Start; until it fires, the Loading case only
				// waits.
				Singleton<CharacterManager>.I.RequestLoadGachaChara(
					m_GachaMaster.cardAds[dispCharaInfoId].cId, 
					(AssetsModel assets)=>
					{
						step = Step.Start;
					}
				);
			} else {
				step = Step.Start;
			}
			break;

		case Step.Loading:
			// 読み込み待ち
			break;
		
		case Step.Start:
			setupChara ();

			// Starts loading the next card's character while this one is shown; the last card has
			// no next, so nothing is requested before the wrap to the first.
			if (dispCharaInfoId < m_GachaMaster.cardAds.Count - 1) {
				Singleton<CharacterManager>.I.RequestLoadGachaChara(
					m_GachaMaster.cardAds[dispCharaInfoId + 1].cId,
					(AssetsModel assets) => { }
				);
			}

			step = Step.Open;
			break;

		case Step.Open:
			step = Step.Idle;
			// Resets the ten-second display timer.
			timer = 0;
			break;

		case Step.Idle:
			if(isSimple)  {break;}
			
			// After more than 10 seconds the character plays its idle motion. When that motion
			// completes, the step returns to Load with the next index (0 after the last card) and
			// the character is destroyed.
			if (timer > 10f) {
				step = Step.Close;
			
				if (null != player) {
					string name = Motion.GetActionNameByCommon(Refer.MotionParts.CrystalCharacterIdle,0,playerWeaponType, CardModel.Param.JobStyleScene.Gacha);

					CharacterStateAction action = player.PlayActionPath(name, Character.ActingActionMode.Normal, false);

					action.onCompleteAction = ()=>{step = Step.Load; dispCharaInfoId++;
													if(dispCharaInfoId >= m_GachaMaster.cardAds.Count){
														dispCharaInfoId=0;
													}
													if (player != null) {Destroy (player.gameObject);player = null;}};
					// The information panel closes at the same moment the idle motion starts.
					CloseCharaInfo (()=>{});
				}
			} else {
				if (player != null) {
					// The yaw sweeps a quarter turn from 135 degrees over ten seconds; e.g. timer
					// 5 gives 135 + 5/10 × 90 = 180.
					player.TargetRotate = Quaternion.Euler(0,135 + timer/10.0f*(360.0f/4.0f),0);
				}
			}
			// TimeManager's DeltaTime3D drives the display timer.
			timer += Singleton<TimeManager>.I.DeltaTime3D;
			break;
		}
	}

	// 強制的にキャラクターを非表示にする
	public void Close () {
		// Destroys only the preview character; the step machine and information panel are left as
		// they are.
		if (player != null) {Destroy (player.gameObject);player = null;}
	}


	/// <summary>
	/// Each lock check opens an OK dialog and returns before the delegate runs. While the
	/// character-gacha execution tutorial is active, only single pulls pass, and any num above 1 is
	/// blocked.
	/// </summary>
	private void OnButton(GameObject buttonObj) {
		// 購入ボタンが押された
		if (Singleton<GlobalDataManager>.I.m_Tutorial.IsEnableGachaChara() == false) {
			Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.OK, Singleton<MessageManager>.I.GetMessage(Message.Common_msg.MENU_WARN_LOCKED), null, false);
			return;
		}
		// チュートリアル中なので、ガチャできない。
		if (Singleton<GlobalDataManager>.I.m_Tutorial.IsGachaCharaExecTutorial() == true &&
		    m_GachaMaster.num > 1) {
			Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.OK, Singleton<MessageManager>.I.GetMessage(Message.Common_msg.MENU_WARN_LOCKED), null, false);
			return;
		}
			
		string name = buttonObj.name;
		switch(name) {
		case "NorBtn":
			break;
		}
		
		// Delegateがあれば処理する
		if(m_OnButton != null) {
			m_OnButton(this);
		}
	}
	
	/// <summary>
	/// Unlike OnButton, only the unlock check applies here; the tutorial's single-pull rule is not
	/// checked.
	/// </summary>
	private void OnGodButton(GameObject buttonObj) {
		// 購入ボタンが押された
		if( Singleton<GlobalDataManager>.I.m_Tutorial.IsEnableGachaChara() == false ) {
			Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.OK, Singleton<MessageManager>.I.GetMessage(Message.Common_msg.MENU_WARN_LOCKED), null, false );
			return;
		}
		
		string name = buttonObj.name;
		switch(name) {
		case "GodBtn":
			break;
		}
		
		// Delegateがあれば処理する
		if(m_OnGodButton != null) {
			m_OnGodButton(this);
		}
	}

	private void OnClickModeChange (GameObject buttonObj) {
		if (null != information) {
			information.ChangeDispMode ();
		}
	}

	public void SetFreeGacha (bool isFree) {
		// The cost sprite is hidden for a free pull and shown otherwise.
		this.m_SpriteCost.gameObject.SetActive (!isFree);
	}

	public void CreateFinger()
	{
		// The finger is parented to m_ButtonExec, which SetupGachaButton replaces with the layer's
		// NorBtn button, so the order of those two calls decides where the finger appears.
		GameObject finger = Object.Instantiate(Resources.Load("UI/Prefabs/UI_Finger")) as GameObject;
		finger.transform.parent = m_ButtonExec.transform;

		finger.transform.localScale = Vector3.one;
		finger.transform.localPosition = Vector3.zero;
	}

	// シンプル時かどうか
	public float Height
	{
		// 895 for the detailed layout, 300 for the simple one, matching the background that
		// SetupSimple sets.
		get { return !isSimple ? UI_GachaCharaCrystal.BG_HEIGHT_NORMAL : UI_GachaCharaCrystal.BG_HEIGHT_SIMPLE; }
	}

	// 生成・表示処理の開始
	public void SetupGachaButton()
	{
		// 期間限定ガチャのチェック
		if(!UI_GachaBaseButtons.CNFuncSwitch) {
			// With the switch off, m_gachaButtonLayer stays unset and SetupGodGachaButton returns
			// early.
			return;
		}

		// Hides every child of the information panel's button except the one named BG; for
		// multi-pull entries BG is hidden too.
		foreach(Transform t in information.button.transform){
			if(t.name!="BG" || m_GachaMaster.num > 1) t.gameObject.SetActive(false);
		}


		// If any step in the try block throws, the rest is skipped and m_gachaButtonLayer may
		// still be unset, in which case SetupGodGachaButton returns without effect.
		try 
		{
			// 期間限定・通常ガチャに対応したコンポーネントの追加
			m_gachaButtonLayer = CNFeatureManager.I.AppendUI<UI_GachaCharaButtons>("UI_GachaCharaButtons", information.button.transform);
			// Clicks on the normal button go to OnButton, so the tutorial locks still apply.
			m_gachaButtonLayer.Setup(UI_GachaBaseButtons.ButtonType.Normal, m_GachaMaster, OnButton);

			// 購入IFの再設定
			m_ButtonExec = m_gachaButtonLayer.gameObject.transform.FindChild("NorBtn").GetComponent<UIButton>();
			
			// 高々、位置調整
			var newPos = (m_GachaMaster.num > 1) ? new Vector3(170.0f, 20.0f, 0.0f) : new Vector3(-170.0f, 20.0f, 0.0f);
			// Multi-pull entries place the layer at x 170, single pulls at x −170.
			m_gachaButtonLayer.gameObject.transform.localPosition = newPos;
		}
		catch (System.Exception) 
		{
			// HACK ゲーム側のリリースオぺに影響しないように、例外キャッチ,「動的にコンポーネントの追加」が原因の可能性があり、封じ込め
		}
	}

	/// <summary>
	/// The god button is shown only when display is true and a gacha is given; otherwise the layer
	/// hides it.
	/// </summary>
	public void SetupGodGachaButton(bool display, GachaMaster gacha = null, System.Action<GachaMaster> onComplete = null)
	{
		// 期間限定ガチャのチェック
		if(!UI_GachaBaseButtons.CNFuncSwitch) {
			return;
		}

		if(null == m_gachaButtonLayer) {
			return;
		}
		
		if( display && (gacha != null)) {
			m_godGachaInfo = gacha;

			// A click reports the stored god gacha, read from the component passed in rather than
			// from this call's gacha argument.
			m_OnGodButton = (item) => 
			{
				if(onComplete != null) {
					onComplete(item.m_godGachaInfo);
				}
			};
			
			// 期間限定・通常ガチャ共用ボタンの初期化
			m_gachaButtonLayer.Setup(UI_GachaBaseButtons.ButtonType.God, gacha, OnGodButton);
		}
		else {
			m_gachaButtonLayer.HideGodGacha();
		}
	}
	public void DisableBottomSprite() {
		m_SpriteBottom.gameObject.SetActive(false);
	}
	public void RefreshGodGachaButton()
	{
		// Re-runs the god-button setup with the stored gacha only after SetupGodGachaButton has
		// shown it once.
		if(m_godGachaInfo != null && m_OnGodButton != null) {
			// 期間限定・通常ガチャ共用ボタンの初期化
			m_gachaButtonLayer.Setup(UI_GachaBaseButtons.ButtonType.God, m_godGachaInfo, OnGodButton);
		}
	}
}
