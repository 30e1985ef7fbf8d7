/*
 * Builds the panel for one weapon crystal gacha. Setup chooses between two layouts: a single-play
 * gacha with featured weapons gets a 3D preview, and every other gacha gets a compact layout. The
 * preview renders a weapon model through modelCamera into a render texture shown by the
 * information view. Update spins the model and, every ten seconds, moves on to the next featured
 * weapon by calling CloseCharaInfo and then SetupWeaponInfo. When CNFuncSwitch is on, the original
 * buttons are hidden and a UI_GachaWeaponButtons layer takes over; its normal and god gacha
 * presses reach callbacks through OnButton and OnGodButton. Close frees the model and the render
 * texture.
 */
using System.Linq;
using UnityEngine;

//------------------------------------------------------------------------------.
/// <summary>
/// ガチャ：水晶
/// </summary>
public class UI_GachaWeaponCrystal : MonoBehaviour
{
	/// <summary>
	/// 状態種別
	/// </summary>
	private enum Step
	{
		Open,		// 開始
		Idle,		// 動作中
		Close,		// 初期化中
	}

	// 状態管理
	private Step	step;

	[SerializeField]
	private UISprite		bg;

	// 上部コンテンツのパネル
	[SerializeField]
	private UIPanel			panel;

	// 価格スプライト
	[SerializeField]
	private UISprite		m_SpriteCost;

	// 実行ボタン
	[SerializeField]
	private UIButton					m_ButtonExec;

	[SerializeField]
	private UI_GachaWeaponInformation	information;

	[SerializeField]
	private GameObject		modelRoot;

	[SerializeField]
	private GameObject		buttonRoot;

	[SerializeField]
	private GameObject		rotateNode;

	[SerializeField]
	private Camera			modelCamera;

	// 画面上部の装飾スプライト
	[SerializeField]
	private UISprite		m_SpriteTop;

	// 画面下部の装飾スプライト
	[SerializeField]
	private UISprite		m_SpriteBottom;

	// 説明ラベル
	[SerializeField]
	private UILabel			m_LabelDescription;

	// UI_GachaWeaponResultMulti.NumSpriteを使いまわすか、完全別物を作るか迷ったので、流用しました
	[SerializeField]
	private UI_GachaWeaponResultMulti.NumSprite m_NumJewel;

	// 連続なし
	[SerializeField]
	private UISprite			m_SpriteRenzoku;

	// ボタンの画像
	[SerializeField]
	private UITexture		m_TextureButtonOverlay;

	// 押下検知
	public System.Action<UI_GachaWeaponCrystal>		m_OnButton;

	/// <summary>
	/// The model currently shown in the preview; it is null in the compact layout and after
	/// cleanup.
	/// </summary>
	private Weapon weapon;
	/// <summary>
	/// Created on the first preview and reused for each later weapon; only Close releases it.
	/// </summary>
	private RenderTexture m_RenderTexWeaponModel;
	/// <summary>
	/// Seconds the current weapon has been shown; Update uses it both to spin the model and to
	/// switch weapons.
	/// </summary>
	private float timer;

	public GachaWeaponInfoModel.Param.Info WeaponInfo { get; set; }

	/// <summary>
	/// Index into WeaponInfo.weaponAds of the weapon being shown.
	/// </summary>
	private int dispWeaponInfoId;
	/// <summary>
	/// True when the compact layout is used; it stops the rotation in Update and changes what
	/// Height reports.
	/// </summary>
	private bool isSimple;

	public System.Action<UI_GachaWeaponCrystal> m_OnGodButton; // 神ガチャを引く
	public GachaWeaponInfoModel.Param.Info m_godGachaInfo { get; set; } // 神ガチャマスターデータ.1回
	private UI_GachaWeaponButtons m_gachaButtonLayer;

	//------------------------------------------------------------------------------.
	/// <summary>
	/// セットアップ
	/// </summary>
	public void Setup(
		GachaWeaponInfoModel.Param.Info gm,
		System.Action<GachaWeaponInfoModel.Param.Info> onComplete)
	{
		// Setup starts with the first featured weapon.
		WeaponInfo = gm;
		dispWeaponInfoId = 0;

		// This runs first because, on the CNFuncSwitch path, it points m_SpriteRenzoku and
		// m_ButtonExec at the new button layer's children, which SetupInfoSprite then uses.
		SetupGachaButton(true);
		
		// Only a single-play gacha that has at least one featured weapon gets the 3D preview. For
		// example, a gacha with num 10 always takes the compact layout.
		if (WeaponInfo.num == 1 )
		{
			if (WeaponInfo.weaponAds.Count > 0)
			{
				SetupWeaponInfo(dispWeaponInfoId);
			}
			else
			{
				SetupSimple();
			}
		}
		else
		{
			SetupSimple();
		}
		SetupInfoSprite();

		// ボタンを押した時のコールバック
		m_OnButton = (item)=>
		{
			// Each Setup call replaces m_OnButton, and the callback passes WeaponInfo as it is at
			// the moment of the press.
			if( onComplete != null)
				onComplete( WeaponInfo);
		};
	}

	//------------------------------------------------------------------------------.
	/// <summary>
	/// セットアップ
	/// </summary>
	public void SetupButtonTexture( AssetModel asset)
	{
		// 背景付き画像
		if( m_TextureButtonOverlay != null)
		{
			// The overlay is hidden first, so a null asset leaves the button without an overlay
			// image.
			m_TextureButtonOverlay.gameObject.SetActive( false);

			if( asset != null)
			{
				m_TextureButtonOverlay.gameObject.SetActive( true);
				m_TextureButtonOverlay.mainTexture	= asset.asset as Texture2D;
			}
		}
	}
	
	//------------------------------------------------------------------------------.
	/// <summary>
	/// セットアップ
	/// </summary>
	private void SetupWeaponInfo( int id)
	{
		// Open keeps Update from rotating or advancing while the model is being built.
		step = Step.Open;

		if (m_RenderTexWeaponModel == null)
		{
			m_RenderTexWeaponModel = new RenderTexture(512, 512, 24, RenderTextureFormat.ARGB32);
			modelCamera.targetTexture = m_RenderTexWeaponModel;
			information.modelView.mainTexture = m_RenderTexWeaponModel;
		}
		
		// A new Weapon is made for each featured entry. On a rotation, CloseCharaInfo has already
		// cleaned up the previous one.
		weapon = new Weapon();
		weapon.SetupModel(WeaponInfo.weaponAds[id].wId);
		weapon.model.transform.parent = rotateNode.transform;
		weapon.model.transform.localScale = Vector3.one * 100.0f;

		// The weapon type is the fifth digit from the right of wId. For example, wId 123456 gives
		// 123456 / 10000 = 12, then 12 % 10 = 2, which is cast to WeaponType.
		switch ((Refer.WeaponType)(WeaponInfo.weaponAds[id].wId/10000%10))
		{
		case Refer.WeaponType.Sword:
			rotateNode.transform.localPosition = new Vector3( 0.0f, 65.8f, 5.0f);
			weapon.model.transform.rotation = Quaternion.Euler( 300.0f, 0.0f, 15.0f);
			weapon.model.transform.localPosition = new Vector3( 0.0f, -43.0f, 0.0f);
			break;
		case Refer.WeaponType.Glove:
			rotateNode.transform.localPosition = new Vector3(0.0f, 0.0f, -50.0f );
			weapon.model.transform.localPosition = new Vector3(-18.0f, 62.0f, -8.0f);
			weapon.model.transform.localRotation = Quaternion.Euler(288.0f, 246.5f, 128.6f);
			// The second model is parented under the same rotating node, so both spin together.
			weapon.model2.transform.parent = rotateNode.transform;
			// The negative y scale mirrors the second model.
			weapon.model2.transform.localScale = new Vector3( 100.0f, -100.0f, 100.0f);
			weapon.model2.transform.localRotation = Quaternion.Euler(309.0f, 246.7f, 122.8f);
			weapon.model2.transform.localPosition = new Vector3(-13.0f, 44.1f, 9.2f);
			// 右手だけSetupmodelしたので保険をかける
			weapon.model2.layer = UnityEngine.LayerMask.NameToLayer("Player");
			break;
		case Refer.WeaponType.Axe:
			rotateNode.transform.localPosition = new Vector3(0.0f, 0.0f, 5.0f );
			weapon.model.transform.rotation = Quaternion.Euler( 300.0f, 0.0f, 15.0f);
			weapon.model.transform.localPosition = new Vector3( 0.0f, 30.0f, 0.0f);
			break;
		case Refer.WeaponType.Bow:
			rotateNode.transform.localPosition = new Vector3(0.0f, 0.0f, 5.0f );
			weapon.model.transform.rotation = Quaternion.Euler( 300.0f, 0.0f, 15.0f);
			weapon.model.transform.localPosition = new Vector3( 0.0f, 55f, 0.0f);
			break;
		case Refer.WeaponType.Spear:
			rotateNode.transform.localPosition = new Vector3(0.0f, -17.6f, 36.0f );
			weapon.model.transform.rotation = Quaternion.Euler( 281.0f, 185.0f, 350.0f);
			weapon.model.transform.localPosition = new Vector3( 0.0f, 30.0f, 0.0f);
			break;
		case Refer.WeaponType.Rod:
			rotateNode.transform.localPosition = new Vector3(0.0f, 75.0f, -23.0f );
			weapon.model.transform.rotation = Quaternion.Euler( 300.0f, 0.0f, 15.0f);
			weapon.model.transform.localPosition = new Vector3( 0.0f, -26.0f, 0.0f);
			break;
		case Refer.WeaponType.DoubleSword:
			rotateNode.transform.localPosition = new Vector3(-4.0f, 27.0f, 10f );
			weapon.model.transform.localPosition = new Vector3(3.0f, -12.0f, 0.0f);
			weapon.model.transform.localRotation = Quaternion.Euler(36.0f, 90.0f, 270.0f);
			weapon.model.transform.localScale = Vector3.one*150.0f;
			weapon.model2.transform.parent = rotateNode.transform;
			weapon.model2.transform.localPosition = new Vector3(15.0f, 24.0f, 12.0f);
			weapon.model2.transform.localRotation = Quaternion.Euler(60.0f, 90.0f, 270.0f);
			weapon.model2.transform.localScale = Vector3.one*150.0f;
			// 右手だけSetupmodelしたので保険をかける
			weapon.model2.layer = UnityEngine.LayerMask.NameToLayer("Player");
			break;
		case Refer.WeaponType.RiderLance:
			rotateNode.transform.localPosition = new Vector3(0.0f, -30.0f, 120.0f );
			weapon.model.transform.rotation = Quaternion.Euler( 300.0f, 0.0f, 15.0f);
			weapon.model.transform.localPosition = new Vector3( 0.0f, 30.0f, 0.0f);
			break;
		default:
			rotateNode.transform.localPosition = new Vector3(0.0f, 0.0f, 5.0f );
			weapon.model.transform.rotation = Quaternion.Euler( 300.0f, 0.0f, 15.0f);
			weapon.model.transform.localPosition = new Vector3( 0.0f, 0.0f, 0.0f);
			break;
		}
		// Both models in the glove and double sword cases end up on the same "Player" layer.
		weapon.model.layer = UnityEngine.LayerMask.NameToLayer("Player");

		information.Setup(WeaponInfo.weaponAds[id]);
		step = Step.Idle;
		isSimple = false;

		// パネルのサイズを修正
		Vector4 c = information.panel.baseClipRegion;
		// The clip height is fixed at 830 for the preview layout.
		c.w = 830;
		information.panel.baseClipRegion = c;
		// 画面下部の装飾位置修正
		Vector3 p = m_SpriteBottom.transform.localPosition;
		// The bottom decoration is placed at minus the information block's height. For example, a
		// Height of 830 puts it at y -830.
		p.y = -information.Height;
		m_SpriteBottom.transform.localPosition = p;
	}
	
	//------------------------------------------------------------------------------.
	/// <summary>
	/// セットアップシンプル表示
	/// </summary>
	private void SetupSimple()
	{
		// The compact layout hides the model, the information block and the decorations, and moves
		// the buttons up.
		weapon = null;
		step = Step.Idle;
		modelRoot.gameObject.SetActive( false);
		information.gameObject.SetActive( false);
		m_SpriteTop.gameObject.SetActive( false);
		isSimple = true;

		buttonRoot.transform.localPosition = new Vector3(0,-120,0);
		m_SpriteBottom.transform.localPosition = new Vector3(0,-210,0);
		m_SpriteBottom.gameObject.SetActive(false);
		bg.gameObject.SetActive(false);
		m_SpriteTop.gameObject.SetActive(false);
		// bg is hidden, but its height of 272 is still what Height reports in the compact layout.
		bg.height = 272;
	}
	
	//------------------------------------------------------------------------------.
	/// <summary>
	/// セットアップ
	/// </summary>
	private void SetupInfoSprite()
	{
		var gm = WeaponInfo;
		if( gm != null)
		{
			// 回数指定確認
			if( m_SpriteRenzoku != null)
			{
				m_SpriteRenzoku.gameObject.SetActive( true);

				// A five-play or ten-play gacha shows the matching count icon; any other count
				// hides it.
				switch( gm.num)
				{
					case 5:
					{
						m_SpriteRenzoku.spriteName	= "gacha_icn_5ren";
						m_SpriteRenzoku.MakePixelPerfect();
						break;
					}

					case 10:
					{
						m_SpriteRenzoku.spriteName	= "gacha_icn_10ren";
						m_SpriteRenzoku.MakePixelPerfect();
						break;
					}

					default:
						m_SpriteRenzoku.gameObject.SetActive( false);
						break;
				}
			}
				
			
			// 1回引きか
			if (WeaponInfo.Id == GachaWeaponInfoModel.Param.Info.GACHA_INDEX.JUWEL_SINGLE ||
				WeaponInfo.Id == GachaWeaponInfoModel.Param.Info.GACHA_INDEX.TUTORIAL )
			{
				// 終了
				return;
			}

			// 水晶表示
			if (m_NumJewel != null)
			{
				m_NumJewel.Num = gm.crystalNum;
			}
		}

		// 日中韓
		if (UI_GachaBaseButtons.CNFuncSwitch)
		{
			// 日中韓では、このテキストを非表示
			return;
		}

		// 説明
		if (m_LabelDescription != null)
		{
			m_LabelDescription.text = gm.description;
		}
	}

	//------------------------------------------------------------------------------.
	/// <summary>
	/// セットアップの解放
	/// </summary>
	private void CloseCharaInfo( System.Action onComplete)
	{
		// The model is freed before the information block closes.
		if (weapon != null)
		{
			weapon.CleanupModel();
			weapon = null;
		}

		// information.Close calls its callback straight away, so onComplete runs during this call.
		information.Close( ()=>
		{
			if (onComplete != null)
				onComplete();
		});
	}

	//------------------------------------------------------------------------------.
	/// <summary>
	/// 更新処理
	/// </summary>
	void Update()
	{
		// Only Idle does any work; Open and Close wait for SetupWeaponInfo to bring the state back
		// to Idle.
		switch (step)
		{
		case Step.Open:
			break;
			
		case Step.Idle:
			// シンプル表示だったら動かない
			if (isSimple)
				break;

			// The model turns 90 degrees per second, so ten seconds gives 900 degrees, or two and
			// a half turns, before the next weapon appears.
			rotateNode.transform.localRotation = Quaternion.Euler(0.0f, timer * 90.0f, 0.0f);
			// The index wraps around. For example, with three featured weapons, index 2 goes to 3,
			// which resets to 0.
			if (timer > 10.0f)
			{
				step = Step.Close;
				dispWeaponInfoId++;
				if (dispWeaponInfoId >= WeaponInfo.weaponAds.Count)
					dispWeaponInfoId = 0;
				// Because the close completes at once, SetupWeaponInfo sets the state back to Idle
				// and timer to zero within this call. The line below then adds one frame's delta,
				// so the next weapon starts at one delta rather than zero.
				CloseCharaInfo(() =>
				{
					SetupWeaponInfo(dispWeaponInfoId);
					timer = 0.0f;
				});
			}
			timer += TimeManager.I.DeltaTime3D;
			break;
			
		case Step.Close:
			break;
		}
	}

	//------------------------------------------------------------------------------.
	/// <summary>
	/// 閉じる
	/// </summary>
	public void Close()
	{
		// Safe to call in either layout, because each resource is freed only if it exists.
		if (weapon != null)
		{
			weapon.CleanupModel();
			weapon = null;
		}
		if (m_RenderTexWeaponModel != null)
		{
			// The camera and the view are unbound before the texture is released and destroyed, so
			// neither keeps pointing at it.
			modelCamera.targetTexture = null;
			information.modelView.mainTexture = null;
			m_RenderTexWeaponModel.Release();
			Destroy(m_RenderTexWeaponModel);
			m_RenderTexWeaponModel = null;
		}
	}

	//------------------------------------------------------------------------------.
	/// <summary>
	/// ボタン押下
	/// </summary>
	private void OnButton( GameObject buttonObj)
	{
		switch( buttonObj.name)
		{
		}

		// The empty switch above has no effect; every press is forwarded to m_OnButton.
		if( m_OnButton != null)
			m_OnButton( this);
	}

	//------------------------------------------------------------------------------.
	/// <summary>
	/// ボタン押下
	/// </summary>
	private void OnGodButton( GameObject buttonObj)
	{
		switch( buttonObj.name)
		{
		}

		// Forwards every god gacha press to m_OnGodButton.
		if( m_OnGodButton != null)
			m_OnGodButton( this);
	}

	//------------------------------------------------------------------------------.
	/// <summary>
	/// 水晶金額表示の有効無効
	/// </summary>
	public void SetFreeGacha(bool isFree)
	{
		// Hides the crystal cost when the gacha is free.
		m_SpriteCost.gameObject.SetActive(!isFree);
	}
	
	//------------------------------------------------------------------------------.
	/// <summary>
	/// 指アイコンの生成
	/// </summary>
	public void CreateFinger()
	{
		// Each call loads the finger prefab from Resources and adds another instance under the
		// current exec button, at its origin and with unit scale.
		GameObject finger	= Instantiate( Resources.Load( "UI/Prefabs/UI_Finger")) as GameObject;
		finger.transform.parent			= m_ButtonExec.transform;
		finger.transform.localScale		= Vector3.one;
		finger.transform.localPosition	= Vector3.zero;
	}
	
	// コンテンツ連動できるように設定
	public float Height
	{
		get
		{
			// The compact layout reports the fixed bg height; the preview layout reports the
			// information block's height plus the bottom decoration's height.
			if (isSimple)
				return bg.height;
			return information.Height + m_SpriteBottom.height;
		}
	}

	/// <summary>
	/// ガチャボタン情報をセットする
	/// </summary>
	public void SetupGachaButton(bool displayGod)
	{
		// 日中韓以外はスルー
		if (!UI_GachaBaseButtons.CNFuncSwitch)
		{
			// Without CNFuncSwitch, the original buttons and references are left untouched.
			return;
		}

		// 一度buttonRoot配下を非表示。爆速でボタンを連打してガチャを引くと、戻らないバグがよく見るので
		foreach (Transform t in buttonRoot.transform)
		{	
			// Every child of buttonRoot except BG is hidden, so only the appended layer's buttons
			// can be pressed.
			if (!t.name.Equals("BG"))
			{
				t.gameObject.SetActive( false); // だから不可視にして、連打対策しました
			}
		}

		// 限定ガチャを引くことも出来るかもね
		try {
			// The layer's normal button is bound to OnButton, so its presses follow the same path
			// as the original button.
			m_gachaButtonLayer = CNFeatureManager.I.AppendUI<UI_GachaWeaponButtons>("UI_GachaWeaponButtons", buttonRoot.transform, null);
			m_gachaButtonLayer.Setup(UI_GachaBaseButtons.ButtonType.Normal, WeaponInfo, OnButton);
			// m_ButtonExec and m_SpriteRenzoku are re-pointed into the layer, so later calls to
			// SetupInfoSprite, CreateFinger and SetupMultiGacha act on the layer's widgets.
			m_ButtonExec = m_gachaButtonLayer.gameObject.transform.FindChild("NorBtn").GetComponent<UIButton>();
			m_SpriteRenzoku = m_gachaButtonLayer.gameObject.transform.FindChild("NorBtn").FindChild("Sprite Renzoku").GetComponent<UISprite>();
			// The default offset is (0, 20, 0). A five-weapon crystal gacha moves it to (250,
			// -595), and a ten-weapon one to (430, -595).
			var pos = new Vector3(0.0f, 20.0f, 0.0f);

			if (WeaponInfo.Id == GachaWeaponInfoModel.Param.Info.GACHA_INDEX.JUWEL_WEAPON_5)
			{
				pos.x = 250;
				pos.y = -595;
			}
			else if (WeaponInfo.Id == GachaWeaponInfoModel.Param.Info.GACHA_INDEX.JUWEL_WEAPON_10)
			{
				pos.x = 430;
				pos.y = -595;
			}
			m_gachaButtonLayer.gameObject.transform.localPosition = pos;
			// 神ガチャ非表示
			if (!displayGod)
			{
				m_gachaButtonLayer.HideGodGacha();
			}
		}
		catch (System.Exception)
		{
		
		}
	}

	/// <summary>
	/// 神ガチャボタン情報をセットする
	/// </summary>
	public void SetupGodGachaButton(bool display, GachaWeaponInfoModel.Param.Info gacha = null, System.Action<GachaWeaponInfoModel.Param.Info> onComplete = null)
	{
		// 日中韓以外はスルー
		if (!UI_GachaBaseButtons.CNFuncSwitch)
		{
			// This needs m_gachaButtonLayer, which SetupGachaButton creates on the same
			// CNFuncSwitch path.
			return;
		}

		// 神ガチャを引けるように
		if (display && gacha != null)
		{
			m_godGachaInfo = gacha;

			// The callback reads m_godGachaInfo from the pressed item at press time, so a later
			// SetupGodGachaButton call changes what gets passed on.
			m_OnGodButton = (item) =>
			{
				if (onComplete != null)
				{
					onComplete(item.m_godGachaInfo);
				}
			};

			// The same layer is set up again as the god gacha button, bound to OnGodButton.
			m_gachaButtonLayer.Setup(UI_GachaBaseButtons.ButtonType.God, gacha, OnGodButton);
		}
		else
		{
			// Passing display false, or a null gacha, hides the god gacha button without clearing
			// the stored info or callback.
			m_gachaButtonLayer.HideGodGacha();
		}
	}

	/// <summary>
	/// 期間限定ガチャの配置をガチャボタンに合わせる
	/// </summary>
	public void SetupMultiGacha()
	{
		// 国支：gacha_icn_5tn10th_btn　国服だけ１０までのスプライトとボタンを合わせてもらう
	    var sprite = buttonRoot.transform.FindChild("Sprite (txt_crystal5)");
		// On the CNFuncSwitch path, this is the layer's NorBtn, assigned in SetupGachaButton.
		var button = m_ButtonExec.gameObject;
		button.GetComponent<UISprite>().spriteName = "gacha_icn_5tn10th_btn";

		// 手動の為、ガチャボタンの「ガチャ」文字スプライトを非表示に
		button.transform.FindChild("Sprite (txt_gacha)").gameObject.SetActive(false);
		// 上記を実施した為、下記のラベルを修正開始
		var label = button.transform.FindChild("Text");
		// The label is moved and resized because the button's "gacha" text sprite has just been
		// hidden.
		label.localPosition = new Vector3(0, 8, 0);
		var labelSprite = label.gameObject.GetComponent<UISprite>();
		labelSprite.spriteName = "gacha_icn_5tn_btn_label";
		labelSprite.width = 296;
		labelSprite.height = 112;
		
		// A separate crystal count UI is placed where the original count sprite was, and that
		// sprite is then hidden.
		var pickable = CNFeatureManager.I.AppendUI<UI_WeaponGachaCrystal>("UI_WeaponGachaCrystal", buttonRoot.transform, null);
		pickable.transform.localPosition = sprite.localPosition;

		// 存在する「X＊５」スプライトを非表示
		sprite.gameObject.SetActive(false);
		// From here on, crystal counts go to the new UI's number sprite instead of the original
		// one.
		m_NumJewel = pickable.getNumSprite();
	}

	/// <summary>
	/// 神ガチャボタン情報をリロードする
	/// </summary>
	public void RefreshGodGachaButton()
	{
		// Reapplies the god gacha button only when SetupGodGachaButton has stored both the info
		// and the callback.
		if (m_godGachaInfo != null && m_OnGodButton != null)
		{
			// リロード
			m_gachaButtonLayer.Setup(UI_GachaBaseButtons.ButtonType.God, m_godGachaInfo, OnGodButton);
		}
	}
}
