/*
 * Opens the weapon-debris synthesis page. It moves the given weapon model and optional sub-model
 * under a shared parent, flies them in from where they stood, slides the detail panel up, and
 * fills in the weapon stats and the debris and gold costs. The OK button is live only when both
 * costs are met; pressing it hands the debris to the caller's callback. Back hides the page and
 * calls the close callback, and Update keeps rotating the shared parent through UI_Debris.
 */
using UnityEngine;

public class UI_WeaponDebrisSynthesis : MonoBehaviour
{
	//==============================
	//	メソッド
	//==============================
	//---------------------
	//	public
	//---------------------
	public void Open(
		DebrisWeaponModel weaponDebris,
		GameObject weaponModel,
		GameObject weaponSubModel,
		System.Action<DebrisWeaponModel> onDebrisSysthesis = null,
		System.Action onClose = null
	)
	{
		// Open needs a non-null weaponDebris, because SetupSynthesisParam reads it without a
		// check; a null model or sub-model only skips its move.
		m_WeaponDebris = weaponDebris;
		// weaponModel is null while the page has no model loaded; ShowWeaponModel then moves none.
		m_WeaponModel = weaponModel != null ? weaponModel.transform : null;

		if( weaponSubModel != null )
		{
			m_WeaponSubModel = weaponSubModel.transform;
		}
		else
		{
			m_WeaponSubModel = null;
		}
		m_OnClose = onClose;
		m_OnDebrisSynthesis = onDebrisSysthesis;

		// Callbacks and models are stored before the view is built, and the page is activated
		// last.
		ShowWeaponModel();
		ShowSynthesisDetail();
		gameObject.SetActive( true );
	}

	//---------------------
	//	private
	//---------------------
	private void ShowWeaponModel()
	{
		if( m_WeaponDebris == null || m_WeaponModel == null )
		{
			return;
		}

		// 装備武器モデルをレベルアップ用の親オブジェクトに移動
		m_WeaponModel.parent = m_WeaponModelParent;
		// The parent setter keeps world position, so this is where the model stood on screen.
		// MoveFrom then animates it from there into the per-weapon-type layout over 0.5 seconds.
		Vector3 positionTemp = m_WeaponModel.position;
		m_WeaponModel.localPosition = UI_Debris.GetWeaponPosition( m_WeaponDebris.WeaponType );
		m_WeaponModel.localScale = UI_Debris.GetWeaponScale( m_WeaponDebris.WeaponType );
		m_WeaponModel.localRotation = UI_Debris.GetWeaponRotation( m_WeaponDebris.WeaponType );
		iTween.MoveFrom (
			m_WeaponModel.gameObject,
			iTween.Hash(
				"position", positionTemp,
				"time", 0.5f
			)
		);
		
		if( m_WeaponSubModel != null )
		{
			// 装備武器モデルをレベルアップ用の親オブジェクトに移動
			m_WeaponSubModel.parent = m_WeaponModelParent;
			// Same move for the sub-model, using the sub variants of the UI_Debris layout values.
			Vector3 positionTempSubL = m_WeaponSubModel.position;
			m_WeaponSubModel.localPosition = UI_Debris.GetWeaponSubPosition( m_WeaponDebris.WeaponType );
			m_WeaponSubModel.localScale = UI_Debris.GetWeaponSubScale( m_WeaponDebris.WeaponType );
			m_WeaponSubModel.localRotation = UI_Debris.GetWeaponSubRotation( m_WeaponDebris.WeaponType );
			iTween.MoveFrom (
				m_WeaponSubModel.gameObject,
				iTween.Hash(
					"position", positionTempSubL,
					"time", 0.5f
				)
			);
		}
	}

	private void ShowSynthesisDetail()
	{
		// Slides the panel from local y -900 up to its placed position over 0.5 seconds.
		iTween.MoveFrom( m_SynthesisMain.gameObject, iTween.Hash(
				"position", new Vector3( 0, -900, 0 ), "islocal", true, "time", 0.5f
		) );

		SetupWeaponParam( m_WeaponDebris );
		SetupSynthesisParam();
	}

	private void Update()
	{
		// Runs every frame while the page is active, so models under m_WeaponModelParent keep the
		// rotation that UI_Debris applies.
		UI_Debris.PlaceWeaponRotation( m_WeaponModelParent.gameObject );
	}

	private void SetupWeaponParam( DebrisWeaponModel weaponDebris )
	{
		if( weaponDebris == null )
		{
			return;
		}
		
		m_LabelWeaponName.text = weaponDebris.m_Weapon.name;
		m_LabelAtkValue.text = weaponDebris.m_Weapon.atk.ToString();
		m_LabelDefValue.text = weaponDebris.m_Weapon.def.ToString();
		m_LabelHitValue.text = weaponDebris.m_Weapon.hit.ToString();
		m_LabelLevel.text = weaponDebris.m_Weapon.level+"/"+weaponDebris.m_Weapon.levelMax;
		// A weapon without a bad status shows the none message and hides the icon background.
		if( weaponDebris.m_Weapon.HasBadStatus() )
		{
			m_LabelDebuffValue.text = string.Format( "{0}{1}", Singleton<MessageManager>.I.GetMessage( Message.Common_msg.CMN_LV ),
				weaponDebris.m_Weapon.statLv );
			m_SpriteDebuff.spriteName = weaponDebris.m_Weapon.GetSpriteBadStatusName();
			m_DebuffSpriteBg.gameObject.SetActive( true );
		}
		else
		{
			m_LabelDebuffValue.text = Singleton<MessageManager>.I.GetMessage( Message.Common_msg.WEAPON_ADDEFFECT_NONE );
			m_DebuffSpriteBg.gameObject.SetActive( false );
		}
		if( weaponDebris.m_Weapon.HasElementDamage() )
		{
			// The "#,0" format groups thousands, so 12345 shows as 12,345 under comma grouping.
			m_LabelElmValue.text = weaponDebris.m_Weapon.elemAtk.ToString( "#,0" );
			m_SpriteElm.spriteName = weaponDebris.m_Weapon.GetSpriteElementName();
			m_ElmSpriteBg.gameObject.SetActive( true );
		}
		else
		{
			m_LabelElmValue.text = Singleton<MessageManager>.I.GetMessage( Message.Common_msg.WEAPON_ATTRIBUTE_EFFECT_NONE );
			m_ElmSpriteBg.gameObject.SetActive( false );
		}

		// The number of rarity sprites caps the stars shown: with 5 sprites and rarity 3, indices
		// 0 to 2 show and 3 and 4 hide.
		for( int index = 0; index < m_RaritySprites.Length; index++ )
		{
			UISprite raritySprite = m_RaritySprites[ index ];
			if( index < weaponDebris.rarity )
			{
				raritySprite.spriteName = CNFeatureManager.I.GetRarityStarSpriteName( weaponDebris.rarity, false );
				raritySprite.gameObject.SetActive( true );
			}
			else
			{
				raritySprite.gameObject.SetActive( false );
			}
		}
	}

	private void SetupSynthesisParam()
	{
		// The debris row compares the synthesis limit number against the debris held, and the gold
		// row compares the gold cost against the player's gold.
		m_LabelDebrisCost.UpdateEffect( m_WeaponDebris.synthesisLimitNum, m_WeaponDebris.num, UI_SynthesisCost.Type.Gold );
		m_LabelGoldCost.UpdateEffect( m_WeaponDebris.m_SythesisCost.GoldCost, Singleton<GlobalDataManager>.I.m_Player.status.gold, UI_SynthesisCost.Type.Gold );

		// OK and its disabled twin are toggled as a pair, so exactly one of them is visible.
		bool isEnough = ( m_LabelDebrisCost.IsEnough() && m_LabelGoldCost.IsEnough() );
		m_ButtonOK.SetActive( isEnough );
		m_ButtonOKDisable.SetActive( !isEnough );
	}
	
	public void Close()
	{
		// The page is hidden before onClose runs, so the callback sees it inactive.
		gameObject.SetActive( false );

		if( m_OnClose != null )
		{
			m_OnClose();
		}
	}

	public void OnButton( GameObject buttonObj )
	{
		// Buttons are told apart by GameObject name; any other name does nothing.
		switch( buttonObj.name )
		{
		case "Button Back":
			Close();
			break;
		case "Button OK":
			PlaceDebrisSynthesis();
			break;
		}
	}

	/// <summary>
	/// The page does not synthesize or refresh anything itself; it only passes the debris to the
	/// callback given to Open.
	/// </summary>
	private void PlaceDebrisSynthesis()
	{
		if( m_OnDebrisSynthesis != null )
		{
			m_OnDebrisSynthesis( m_WeaponDebris );
		}
	}
	
	//==============================
	//	変数
	//==============================
	//---------------------
	//	SerializeField
	//---------------------
	[SerializeField] private Transform m_SynthesisMain = null;
	/// <summary>
	/// Parent that the weapon models are moved under and that Update rotates.
	/// </summary>
	[SerializeField] private Transform m_WeaponModelParent = null;
	
	[SerializeField] private UILabel m_LabelWeaponName = null;
	[SerializeField] private UILabel m_LabelLevel = null;
	[SerializeField] private UISprite[] m_RaritySprites = null;
	[SerializeField] private UILabel m_LabelAtkValue = null;
	[SerializeField] private UILabel m_LabelDefValue = null;
	[SerializeField] private UILabel m_LabelHitValue = null;
	[SerializeField] private UISprite m_SpriteElm = null;
	[SerializeField] private UILabel m_LabelElmValue = null;
	[SerializeField] private UISprite m_ElmSpriteBg = null;
	[SerializeField] private UISprite m_SpriteDebuff = null;
	[SerializeField] private UILabel m_LabelDebuffValue = null;
	[SerializeField] private UISprite m_DebuffSpriteBg = null;
	
	[SerializeField] private UI_SynthesisCost m_LabelGoldCost;
	[SerializeField] private UI_SynthesisCost m_LabelDebrisCost;

	[SerializeField] private GameObject m_ButtonOK = null;
	[SerializeField] private GameObject m_ButtonOKDisable = null;

	//----------------------
	//	private
	//----------------------
	DebrisWeaponModel m_WeaponDebris = null;
	Transform m_WeaponModel = null;
	Transform m_WeaponSubModel = null;		// 武器の補助モデル
	System.Action m_OnClose = null;
	System.Action< DebrisWeaponModel > m_OnDebrisSynthesis = null;
}
