/*
 * Builds and runs the weapon gacha side of the gacha screen. It lays out the top page of banners
 * and crystal buttons, checks crystals and asks for confirmation before a draw, loads and frees
 * the banner images, and plays the single or multiple draw effect. Entries of
 * m_GachaWeaponInfo.gachaMasterList become UI items in OpenGachaWeaponTopPage. Their buttons call
 * RequestWeaponGacha, and on success they start the effect page chosen by the entry's num.
 * LoadAllGachaWeaponImg must fill m_AssetsGachaWeaponImg before the top page is built, or banners
 * get no texture and no height. The effect pages share m_PathEffect, m_Weapons, m_SubWeapons and
 * the effect object fields, and they read m_GachaWeaponResult, which must hold the drawn weapons
 * before they run.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Linq;
using System.Collections.Generic;

public partial class UI_Gacha : UIController
{
	/// <summary>
	/// ガチャトップページの表示
	/// </summary>
	private void OpenGachaWeaponTopPage()
	{
		// The state goes back to None, which clears the WeaponGacha state that the single effect
		// page sets, and the page type is marked as Weapon.
		m_state = State.None;
		PageType = CurrentPageType.Weapon;

		// NGUI clip regions are (centre x, centre y, width, height), so the list scrolls inside a
		// 960 x 810 area centred 30 units below the panel origin.
		m_PanelGacha.baseClipRegion = new Vector4( 0, -30f, 960, 810 );

		Singleton<OutGameManager>.I.Menu.OpenTopMenu();
		Singleton<OutGameManager>.I.Menu.OpenBottomMenu();

		// BGM再生..
		Singleton<SoundManager>.I.Play( SoundManager.BGM.Gacha, true);

		Singleton<UIManager>.I.CommonUI.FrontalCollider	= false;

		// The top page is shown and the acting page (where the effects play) is hidden, which
		// reverses what the effect pages do.
		m_PageTop.SetActive( true );
		m_PageActing.SetActive( false );

		m_ObjGachaBG.SetActive( false );
		m_ObjGachaWeaponBG.SetActive( true );

		// On the weapon page, its own switch button is hidden and the character button is shown so
		// the player can switch back.
		m_ButtonGachaWeapon.gameObject.SetActive( false );
		m_ButtonGachaChara.gameObject.SetActive( true );

		if( null != m_GachaTop )
		{
			// When m_GachaTop exists, the character button takes the slot of the hidden weapon
			// button, and the fragment button is shown.
			m_ButtonGachaChara.transform.localPosition = m_ButtonGachaWeapon.transform.localPosition;
			m_GachaTop.m_ButtonGachaFragment.gameObject.SetActive( true );
		}

		
		//
		// Weapon ガチャページ
        foreach( GameObject itemObj in m_ObjectListItems )
        {
            // Every item made by an earlier build (banners, crystal buttons, terms, link) is
            // destroyed first, so rebuilding, for example after a story talk, does not stack
            // duplicates.
            Destroy( itemObj );
        }
        // The list must hold only this build's items, because its count later decides between
        // showing the items and the not-found label.
        m_ObjectListItems.Clear();

		var scrollWrapper = topButtonRoot.transform.parent.GetComponent<UIPanel>();
		scrollWrapper.depth = 4;


		// Running y offset for the next item. It starts at 0 and only grows more negative, so
		// items stack downward; for example, two 120-high banners put the next item at -240.
		float height = 0f;
		// Creates one event banner at the current offset, wires its button by link type, and
		// returns minus its height so the caller can add it to height. If the banner image is not
		// loaded, the height stays 0 and the next item lands on the same y.
		Func<GachaWeaponInfoModel.Param.Info, float> createGachaList = (GachaWeaponInfoModel.Param.Info gacha) => {
			float buttonHeight = 0f;

			var obj = Instantiate( Resources.Load( "UI/Prefabs/Gacha/UI_GachaEventBanner" ) ) as GameObject;
			m_ObjectListItems.Add( obj );
			obj.transform.parent		= m_PanelGacha.transform;
			obj.transform.localPosition	= new Vector3( 0, height, 0 );
			obj.transform.localScale	= Vector3.one;

			var gachaEventCtrl = obj.GetComponent<UI_GachaEventBanner>();
			// The banner keeps the link type, URL and master entry, and the button handlers below
			// read these back from the banner passed to them.
			gachaEventCtrl.weaponBannerInfo.LinkType	= gacha.LinkType;
			gachaEventCtrl.weaponBannerInfo.LinkUrl		= gacha.linkUrl;
			gachaEventCtrl.weaponBannerInfo.master		= gacha;

			// Texture and height are set only when the image is in the loaded asset set; otherwise
			// the banner stays blank with zero height.
			if( m_AssetsGachaWeaponImg != null &&
			   m_AssetsGachaWeaponImg.results.ContainsKey( gacha.PathBannerImg ) )
			{
				var assetBanner = m_AssetsGachaWeaponImg.results[ gacha.PathBannerImg ];
				gachaEventCtrl.Setup( assetBanner );
				buttonHeight = gachaEventCtrl.Height;
			}

			// ボタン処理
			switch( gachaEventCtrl.weaponBannerInfo.LinkType )
			{
				case GachaWeaponInfoModel.Param.Info.LINK_TYPE.NEWS:
					// For news links, LinkUrl is overwritten with NewsLinkUrl, so the handler
					// opens the news URL and not linkUrl.
					gachaEventCtrl.weaponBannerInfo.LinkUrl	= gacha.NewsLinkUrl;
					gachaEventCtrl.m_OnButton				=  ( b ) =>
					{
						if( null != b.weaponBannerInfo )
						{
							Singleton<NotificationManager>.I.Open( b.weaponBannerInfo.LinkUrl );
						}
					};
					break;

				case GachaWeaponInfoModel.Param.Info.LINK_TYPE.EXE_GACHA:
					// Runs the banner's own gacha. The effect page follows master.num: 1 plays the
					// single reveal, more than 1 plays the multiple reveal, and 0 or less opens
					// nothing even on success.
					gachaEventCtrl.m_OnButton = ( b ) =>
					{
						if( ( null != b.weaponBannerInfo ) &&
							( null != b.weaponBannerInfo.master ) )
						{
							RequestWeaponGacha( b.weaponBannerInfo.master, ( isSuccess ) =>
								{
									if( isSuccess )
									{
										if( b.weaponBannerInfo.master.num == 1 )
										{
											OpenGachaWeaponEffectPage();
										}
										else if( b.weaponBannerInfo.master.num > 1 )
										{
											OpenGachaWeaponMultiEffectPage();
										}
									}
								} );
						}
					};
					break;

				case GachaWeaponInfoModel.Param.Info.LINK_TYPE.STORY:
					gachaEventCtrl.m_OnButton = ( b ) =>
					{
						if( null != b.weaponBannerInfo )
						{
							// For story links, LinkUrl holds the talk id. The top page and both
							// backgrounds are hidden during the talk, and its close callback
							// rebuilds the whole top page.
							var StoryId	= b.weaponBannerInfo.LinkUrl;
	                        
							m_PageTop.SetActive( false );
							m_ObjGachaBG.SetActive( false );
							m_ObjGachaWeaponBG.SetActive( false );
							Singleton<UIManager>.I.CommonUI.OpenTalk( StoryId, this.gameObject, () => { OpenGachaWeaponTopPage(); } );
						}
					};
					break;

				case GachaWeaponInfoModel.Param.Info.LINK_TYPE.NONE:
				// NONE and any unlisted link type turn off hits, so the banner shows but cannot be
				// pressed.
				default:
					gachaEventCtrl.SetEnableHit( false );
					break;
			}
			// Every item is created hidden and only shown together once the whole list is built.
			obj.SetActive( false );

			return -buttonHeight;
		};

		// First pass: only entries with a banner image and Top placement, stacked at the head of
		// the list in master-list order.
		foreach( var gacha in m_GachaWeaponInfo.gachaMasterList )
		{
			if( string.IsNullOrEmpty( gacha.bannerImg ) ||
				gacha.AdPlacementType != GachaWeaponInfoModel.Param.Info.AD_PLACEMENT_TYPE.Top )
			{
				continue;
			}
			height += createGachaList( gacha );
		}

		// Second pass: every entry except JUWEL_GOD gets a crystal button, preceded by its banner
		// when that banner is placed ImmediatelyAbove.
		foreach( var gacha in m_GachaWeaponInfo.gachaMasterList )
		{
			if( gacha.Id == GachaWeaponInfoModel.Param.Info.GACHA_INDEX.JUWEL_GOD )
			{
				continue;
			}

			if( !string.IsNullOrEmpty( gacha.bannerImg ) &&
				gacha.AdPlacementType == GachaWeaponInfoModel.Param.Info.AD_PLACEMENT_TYPE.ImmediatelyAbove )
			{
				height += createGachaList( gacha );
			}

			string prefab;
			// The _v2 prefab is used when the player has weapon skills enabled. Both prefabs are
			// read through UI_GachaWeaponCrystal.
			if( Singleton<GlobalDataManager>.I.m_Player.IsEnableWeaponSkill )
				prefab = "UI/Prefabs/Gacha/UI_GachaWeaponCrystal_v2";
			else 
				prefab = "UI/Prefabs/Gacha/UI_GachaWeaponCrystal";

			// ガチャ情報生成.
			var obj = ( Instantiate( Resources.Load( prefab ) ) as GameObject );
			var gachaWeaponUICtrl = obj.GetComponent<UI_GachaWeaponCrystal>();
			m_ObjectListItems.Add( obj );
			
			obj.transform.parent		= m_PanelGacha.transform;
			obj.transform.localScale	= Vector3.one;
			obj.transform.localPosition	= new Vector3( 0, height, 0 );
			// The button's callback receives the entry and draws it, then picks the single or
			// multiple effect by num, in the same way as the banner buttons.
			gachaWeaponUICtrl.Setup( gacha, ( info ) => {
				RequestWeaponGacha( info, ( b ) => {
					if( b )
					{
						if( info.num == 1 )
						{
							OpenGachaWeaponEffectPage();
						}
						else if( info.num > 1 )
						{
							OpenGachaWeaponMultiEffectPage();
						}
					}
				} );
			} );

			// ロードしたバナー設定
			if( !string.IsNullOrEmpty( gacha.buttonImg ) )
			{
				// A button image is applied only when the entry names one and it is already in the
				// loaded asset set.
				var key = gacha.PathButtonImg;
				if( m_AssetsGachaWeaponImg != null &&
					m_AssetsGachaWeaponImg.results.ContainsKey( key ) )
				{
					// 読み込み済み.
					var assetBanner = m_AssetsGachaWeaponImg.results[ key ];
					gachaWeaponUICtrl.SetupButtonTexture( assetBanner );
				}
			}
			obj.SetActive( false );

			// A JUWEL_SINGLE or TUTORIAL button becomes weaponGachaUIRoot, which can host the god
			// gacha button; if both are in the list, the later one wins. Every other crystal
			// button has its god button turned off.
			if( gacha.Id == GachaWeaponInfoModel.Param.Info.GACHA_INDEX.JUWEL_SINGLE ||
				gacha.Id == GachaWeaponInfoModel.Param.Info.GACHA_INDEX.TUTORIAL )
			{
				weaponGachaUIRoot = gachaWeaponUICtrl;
			}
			else
			{
				gachaWeaponUICtrl.SetupGodGachaButton( false, null, null );
			}
		}
		// Third pass: each JUWEL_GOD entry is hung on weaponGachaUIRoot as its god button, with
		// the same draw callback. Without a root, these entries show nothing.
		foreach( var gacha in m_GachaWeaponInfo.gachaMasterList )
		{
			if( gacha.Id != GachaWeaponInfoModel.Param.Info.GACHA_INDEX.JUWEL_GOD )
			{
				continue;
			}
			
			if( null != weaponGachaUIRoot )
			{
				weaponGachaUIRoot.SetupGodGachaButton( true, gacha,
				( info) => {
					RequestWeaponGacha(info, ( b) => {
						if( b )
						{
							if( info.num == 1 )
							{
								OpenGachaWeaponEffectPage();
							}
							else if( info.num > 1 )
							{
								OpenGachaWeaponMultiEffectPage();
							}
						}
					} );
				} );
			}
		}

		// If the root still has no m_godGachaInfo after the third pass, its god button is switched
		// off.
		if( ( null != weaponGachaUIRoot ) && ( weaponGachaUIRoot.m_godGachaInfo == null ) )
		{
			weaponGachaUIRoot.SetupGodGachaButton( false, null, null );
		}

		// ガチャ追加情報.
		if( weaponGachaUIRoot != null )
		{
			// Only the root's height, plus a 12-unit gap, moves the offset here, so the terms
			// block is placed below it.
			height -= ( weaponGachaUIRoot.Height );
			height -= 12;
		}
		
		if( m_ObjectListItems.Count > 0 )
		{
			// Every banner and crystal button made above is shown at once. Items added after this
			// line stay as they are created.
			m_ObjectListItems.ForEach ( x => x.SetActive( true ) );

			var weapontermsObj = ( Instantiate( Resources.Load( "UI/Prefabs/Gacha/UI_GachaTermsWeapon" ) ) as GameObject );
			m_ObjectListItems.Add( weapontermsObj );
			weapontermsObj.transform.parent = m_PanelGacha.transform;
			weapontermsObj.transform.localScale = Vector3.one;
			weapontermsObj.transform.localPosition = new Vector3( 0, height, 0 );
            // 神武器ガチャならVIPなんちゃらを表示
            if( ( null != weaponGachaUIRoot )
                && ( weaponGachaUIRoot.m_godGachaInfo != null )
                && ( Singleton<GlobalDataManager>.I.m_Player.status.godGachaEnable > 0 ) )
            {
                // The terms label turns white and parses encoding markup, and its text becomes the
                // VIP terms message with extraNum. This happens only when a god gacha is attached
                // and the player's godGachaEnable is above 0.
                var labelList = weapontermsObj.GetComponentInChildren<UILabel>();
                labelList.color = Color.white;
                labelList.supportEncoding = true;
                // 名前が同じなので展開したくない.
                weapontermsObj.GetComponentInChildren<UILabel>().text
                    = string.Format( Singleton<MessageManager>.I.GetMessage( Message.Common_msg.VIPGACHA_TERMS_WEAPON )
                                        , weaponGachaUIRoot.m_godGachaInfo.extraNum );
            }

			// The terms height is read from a UI_GachaTermsRune component on the weapon terms
			// object, and a 12-unit gap is added before the link.
			height -= weapontermsObj.GetComponent<UI_GachaTermsRune>().Height;
			height -= 12;

			var linkObj = ( Instantiate( Resources.Load( "UI/Prefabs/Gacha/UI_GachaTermsLink" ) ) as GameObject );
			m_ObjectListItems.Add( linkObj );
			linkObj.transform.parent = m_PanelGacha.transform;
			linkObj.transform.localScale = Vector3.one;
			linkObj.transform.localPosition = new Vector3( 0, height, 0 );
			// The link object is placed below the terms but left inactive. The not-found label is
			// hidden because at least one item exists.
			m_LabelNotFound.gameObject.SetActive( false );
			linkObj.SetActive( false );
		}
		else
		{
			// With no banner or crystal button built, only the not-found label is shown.
			m_LabelNotFound.gameObject.SetActive( true );
		}
		// The scroll view is reset after every item has its final position, followed by the event
		// banner setup and the weapon-top tutorial step.
		ResetScrollView();

		SetupEventBanner();


		TutorialGachaWeaponTop();
	}


	/// <summary>
	/// 武器ガチャリクエスト.
	/// </summary>
	/// <param name="gachaInfo">ガチャ情報.</param>
	void RequestWeaponGacha( GachaWeaponInfoModel.Param.Info gachaInfo, Action<bool> onComplete = null )
	{
		// クリスタル不足.
		if( gachaInfo.crystalNum > Singleton<GlobalDataManager>.I.m_Player.status.crystal )
		{
			// If the cost is more than the player's crystals, nothing is sent. A Yes/No dialog
			// offers a purchase: Yes opens UI_Purchase under the system GUI camera, and closing it
			// destroys it and reports false whether or not something was bought; No reports false.
			// For example, a cost of 50 with 30 crystals takes this path.
			Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.YesNo
			                                           , Singleton<MessageManager>.I.GetMessage( Message.Common_msg.CMN_CRYSTAL_SHORTAGE_AND_BUY )
			                                           , ( s ) => {
				if( s == Dialog.Result.Yes ) {
					// 課金誘導.
					var uiPurchase_ = ( Instantiate( Resources.Load( "UI/Prefabs/UI_Purchase" ) ) as GameObject );
					uiPurchase_.transform.parent = Singleton<UIManager>.I.SystemGUICamera.transform;
					uiPurchase_.transform.localScale = Vector3.one;
					uiPurchase_.transform.localPosition = Vector3.zero;
					UI_Purchase purchase = uiPurchase_.GetComponent<UI_Purchase>();
					purchase.m_OnClose = ( bPurchased ) => {
						Destroy( purchase.gameObject );
						if( onComplete != null ) {
							onComplete( false );
						}
					};
				} else {
					if( onComplete != null ) {
						onComplete( false );
					}
				}
			} );
			// The player has to press the button again after buying; the draw never resumes by
			// itself.
			return;
		}

		// ガチャ実行情報.
		var sendParam = new GachaWeaponExeSendParam();
		// The request carries the gacha id and the crystal count as this client sees it at press
		// time.
		sendParam.gId				= gachaInfo.id;
		sendParam.nowCrystal		= Singleton<GlobalDataManager>.I.m_Player.status.crystal;
		// The entry is stored before any confirm dialog, so it also changes when the player then
		// cancels.
		lastWeaponGachaInfo			= gachaInfo;


		// A cost of 0 or less is sent at once with no confirm dialog.
		if( gachaInfo.crystalNum <= 0 )
		{
			RequestExeGachaWeapon( sendParam, onComplete );
		}
		else
		{
			// 確認ダイアログ表示.
			var mesCrystalNum = gachaInfo.crystalNum;

			string str = string.Empty;
			// The JUWEL_GOD message takes three values (cost, extraNum, current crystals); every
			// other gacha takes two (cost, current crystals).
			switch( gachaInfo.Id )
			{
				case GachaWeaponInfoModel.Param.Info.GACHA_INDEX.JUWEL_GOD:
				{
					// VIPガチャは最後の数字変えるのでガチャ一回でも一つ表示する
					str = string.Format(
					                    Singleton<MessageManager>.I.GetMessage( Message.Common_msg.VIPWEAPONGACHA_CONFIRM )
					                    , mesCrystalNum							// 使用神姫石数
					                    , gachaInfo.extraNum					// 最後の数字
						, Singleton<GlobalDataManager>.I.m_Player.status.crystal// 現在の石
					                    );
				}
					break;

				default:
					str = string.Format( Singleton<MessageManager>.I.GetMessage( Message.Common_msg.GACHA_CONFIRM )
					                    , mesCrystalNum							// 使用神姫石数
					                    , Singleton<GlobalDataManager>.I.m_Player.status.crystal// 現在の石
					                    );
					break;
			}

			// Yes sends the request; No reports false. A true result can only come from
			// RequestExeGachaWeapon.
			Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.YesNo
			                                           , str
			                                           , ( sel ) => {
				if( sel == Dialog.Result.Yes )
				{
					RequestExeGachaWeapon( sendParam, onComplete );
				}
				else
				{
					if( onComplete != null ) {
						onComplete( false );
					}
				}
			} );
		}
	}


	/// <summary>
	/// 武器ガチャ画像アセット情報の開放.
	/// </summary>
	void UnloadAssetsGachaWeaponImg()
	{
		// When the ResourceManager singleton is not valid, nothing is released and
		// m_AssetsGachaWeaponImg keeps its value.
		if( !Singleton<ResourceManager>.IsValid() ) {
			return;
		}

		if( m_AssetsGachaWeaponImg != null )
		{
			// Each loaded path is released with this component as owner. The set is then dropped,
			// so the top page's ContainsKey checks fail until the next load.
			foreach( var key in m_AssetsGachaWeaponImg.results.Keys )
			{
				Singleton<ResourceManager>.I.Unload( key, this );
			}
			m_AssetsGachaWeaponImg.results.Clear();
			m_AssetsGachaWeaponImg = null;
		}
	}


	/// <summary>
	/// 全ての武器ガチャバナーを読み込む.
	/// </summary>
	/// <param name="gachaInfo">確認する武器ガチャIDリスト.</param>
	/// <param name="onComplete">戻り値.</param>
	void LoadAllGachaWeaponImg( GachaWeaponInfoModel.Param gachaInfo, Action onComplete )
	{
		// The earlier image set is released first, so reloading does not keep two sets alive.
		UnloadAssetsGachaWeaponImg();

		var assetList = new List<string>();
		// Banner and button images are both collected, for every entry that names them.
		foreach( var gachaItemInfo in gachaInfo.gachaMasterList )
		{
			if( !string.IsNullOrEmpty( gachaItemInfo.bannerImg ) )
			{
				assetList.Add( gachaItemInfo.PathBannerImg );
			} 

			if( !string.IsNullOrEmpty( gachaItemInfo.buttonImg ) )
			{
				assetList.Add( gachaItemInfo.PathButtonImg );
			}
		}

		// m_AssetsGachaWeaponImg is assigned before onComplete runs, so the callback, for example
		// a top-page build, already finds the images.
		Singleton<ResourceManager> .I.LoadAsyncRequest( assetList, this, ( AssetsModel assetsModel ) => {
			m_AssetsGachaWeaponImg = assetsModel;
            onComplete();
		} );
	}

	/// <summary>
	/// 武器ガチャ演出画面を開く
	/// </summary>
	private void OpenGachaWeaponEffectPage()
	{
		// The coroutine is started by its name as a string.
		StartCoroutine( "OpenGachaWeaponEffectPage_Impl" );
	}
	private IEnumerator OpenGachaWeaponEffectPage_Impl()
	{
		// The state stays WeaponGacha until the top page sets it back to None.
		m_state = State.WeaponGacha;

		// Each leftover effect object from an earlier draw is destroyed before new ones are made.
		Action<GameObject> SafeDestroy = ( obj ) =>
		{
			if( obj != null )
			{
				Destroy( obj );
				obj = null;
			}
		};
		SafeDestroy( m_ObjGachaWeaponEffect );
		SafeDestroy( m_ObjGachaWeaponEffectRarity );
		SafeDestroy( m_ObjGachaEffectRarity );
		// Pathがロードし続ける問題が残っているのは、
		// appeared off対策の為に、Pathのクリアをしないように変更していたため.
		// ( clearすると、Highのプレハブがアンロード対象になるので、Pathをクリアしないようにしていた。)
		if( m_PathEffect != null )
		{
			// Assets of the previous effect are released and collected here, not when that effect
			// ended. The list is then refilled with this draw's paths, so they stay loaded until
			// the next effect page opens.
			if( 0 < m_PathEffect.Count )
			{
				Singleton<ResourceManager>.I.Unload( m_PathEffect, this );
				Util.GCCollect();
			}
			m_PathEffect.Clear();
		}
		else
		{
			m_PathEffect = new List<string>();
		}

		// The screen fades out over 0.3 s, and the wait lets the page swap below happen while it
		// is dark.
		float FadeTime = 0.3f;
		Singleton<TransitionManager>.I.FadeOut( 0, FadeTime );
		yield return new WaitForSeconds( FadeTime );

		Singleton<OutGameManager>.I.Menu.CloseTopMenu();
		Singleton<OutGameManager>.I.Menu.CloseBottomMenu();

		m_PageTop.SetActive( false );
		m_PageActing.SetActive( true );

		m_ObjGachaBG.SetActive( false );
		m_ObjGachaWeaponBG.SetActive( false );

		Singleton<UIManager> .I.CommonUI.FrontalCollider	= false;

		// FindIndex returns -1 when no stocked weapon has the first drawn weapon's wId, and that
		// case marks the result as new.
		bool isNew = 0 > Singleton<GlobalDataManager>.I.m_Player.stockWeapons.FindIndex( o => { return o.wId == m_GachaWeaponResult.weapons[ 0 ].wId; } );

		var PathTextureWeaponBG_Silver	= "OutGame/WeaponGacha/Textures/bukigachakamado_silver.png";
		var PathTextureWeaponBG_Gold	= "OutGame/WeaponGacha/Textures/bukigachakamado_gold.png";

		// For JUWEL_GOD, both tier textures move up one step: the silver slot gets gold and the
		// gold slot gets the colourful texture.
		if( LastWeaponGachaId == GachaWeaponInfoModel.Param.Info.GACHA_INDEX.JUWEL_GOD )
		{
			PathTextureWeaponBG_Silver	= "OutGame/WeaponGacha/Textures/bukigachakamado_gold.png";
			PathTextureWeaponBG_Gold	= "OutGame/WeaponGacha/Textures/bukigachakamado_colorful.png";
		}

		var pathBGTextureNormal			= "OutGame/WeaponGacha/Textures/bukigachakamado.png";
		var pathBGTextureSilver			= PathTextureWeaponBG_Silver;
		var pathBGTextureGold			= PathTextureWeaponBG_Gold;
		var pathGachaWeaponEffect		= "OutGame/WeaponGacha/Prefabs/WeaponGacha_v4.prefab";
		var pathGachaEffectRarity		= "OutGame/CharacterGacha/Prefabs/logo_rarity.prefab";
		var pathWeaponModel				= m_GachaWeaponResult.weapons[ 0 ].GetModelPath();
		// Only a DoubleSword has a second model, read with GetModelPath(true). For other types the
		// path is empty and is skipped when loading and building.
		var pathWeaponModelSub			= m_GachaWeaponResult.weapons[ 0 ].WeaponType != Refer.WeaponType.DoubleSword ? string.Empty : m_GachaWeaponResult.weapons[ 0 ].GetModelPath( true );



		// --------------------------------- //
		List<string> paths = new List<string>();
		paths.Add(pathGachaWeaponEffect);
		paths.Add(pathGachaEffectRarity);
		paths.Add(pathBGTextureNormal);
		paths.Add(pathBGTextureSilver);
		paths.Add(pathBGTextureGold);
		paths.Add(pathWeaponModel);
        if (!string.IsNullOrEmpty(pathWeaponModelSub))
            paths.Add(pathWeaponModelSub);

		AssetsModel assets = null;
		// The coroutine waits until LoadAsync finishes; assets is filled by its callback.
		yield return StartCoroutine( Singleton<ResourceManager> .I.LoadAsync( paths, this, ( a ) => assets = a ) );

		// The paths are recorded for release on the next effect page.
		m_PathEffect.AddRange( paths );

		// --------------------------------- //
		m_ObjGachaWeaponEffect = ( Instantiate( assets.results[ pathGachaWeaponEffect ].asset ) as GameObject );
		var weaponGacha = m_ObjGachaWeaponEffect.GetComponent<WeaponGacha>();
		weaponGacha.m_MeshRendererLion.sharedMaterial.mainTexture = assets.results[ pathBGTextureNormal ].asset as Texture;

		// Rarity picks the backlight: 4 or more gets the super rare one, 3 the rare one, and
		// anything lower the normal one. For example, rar 5 gives m_ObjSuperRare.
		if( 4 <= m_GachaWeaponResult.weapons[ 0 ].rar ) {		// SSR.
			m_ObjGachaWeaponEffectRarity = weaponGacha.m_ObjSuperRare;
		} else if( 3 <= m_GachaWeaponResult.weapons[ 0 ].rar ) {	// SR.
			m_ObjGachaWeaponEffectRarity = weaponGacha.m_ObjRare;
		} else {													// N / R
			m_ObjGachaWeaponEffectRarity = weaponGacha.m_ObjNormal;
		}

		// The rarity logo is made hidden. Each child below is looked up by name, so a renamed
		// child throws at .gameObject.
		m_ObjGachaEffectRarity = ( Instantiate( assets.results[ pathGachaEffectRarity ].asset ) as GameObject );
		m_ObjGachaEffectRarity.SetActive( false );

		var objRearityStar1		= m_ObjGachaEffectRarity.transform.FindChild( "star_01" ).gameObject;
		var objRearityStar2		= m_ObjGachaEffectRarity.transform.FindChild( "star_02" ).gameObject;
		var objRearityStar3		= m_ObjGachaEffectRarity.transform.FindChild( "star_03" ).gameObject;
		var objRearityStar4		= m_ObjGachaEffectRarity.transform.FindChild( "star_04" ).gameObject;
		var objRearityStar5		= m_ObjGachaEffectRarity.transform.FindChild( "star_05" ).gameObject;
		var objRearityRainbow1	= m_ObjGachaEffectRarity.transform.FindChild( "rainbow_lune" ).gameObject;
		var objRearityRainbow2	= m_ObjGachaEffectRarity.transform.FindChild( "rainbow_highlune" ).gameObject;
		var objRearityRainbow3	= m_ObjGachaEffectRarity.transform.FindChild( "raobow_starlune" ).gameObject;
		var objRearityNew		= m_ObjGachaEffectRarity.transform.FindChild( "new" ).gameObject;

		// イベントを取得
		foreach( GachaWeaponEvent eventItem in m_ObjGachaWeaponEffect.GetComponentsInChildren<GachaWeaponEvent>() )
		{
			// Each GachaWeaponEvent in the effect gets the rarity, both tier textures, the lion
			// material, the backlight and the logo. Its TextureRandSeed is 50, or 100 for
			// JUWEL_GOD.
			eventItem.Rarity			= m_GachaWeaponResult.weapons[ 0 ].rar;
			eventItem.SilverTexture		= assets.results[ pathBGTextureSilver ].asset as Texture;
			eventItem.GoldTexture		= assets.results[ pathBGTextureGold ].asset as Texture;
			eventItem.TextureRandSeed	= 50;
			if( LastWeaponGachaId == GachaWeaponInfoModel.Param.Info.GACHA_INDEX.JUWEL_GOD )
			{
				eventItem.TextureRandSeed = 100;
			}
			eventItem.RarityMaterial	= weaponGacha.m_MeshRendererLion.sharedMaterial;
			eventItem.ObjBackLight		= m_ObjGachaWeaponEffectRarity;
			eventItem.ObjLogo			= m_ObjGachaEffectRarity;
		}

		// デフォルト実行をふさぐ.
		m_ObjGachaWeaponEffect.SetActive( false );
		// The effect and backlight are disabled so nothing plays before the effect is set up and
		// Play is called.
		m_ObjGachaWeaponEffectRarity.SetActive( false );

		// レアリティ付加.
		objRearityRainbow1.SetActive( false );
		objRearityRainbow2.SetActive( false );
		objRearityRainbow3.SetActive( false );
		objRearityStar1.SetActive( false );
		objRearityStar2.SetActive( false );
		objRearityStar3.SetActive( false );
		objRearityStar4.SetActive( false );
		objRearityStar5.SetActive( false );
		// Star objects: rarities 1 to 4 light the matching star, and any other value, 0 or 5 and
		// up, lights star_05. The rainbow objects stay off.
		switch( m_GachaWeaponResult.weapons[ 0 ].rar ) {
			case 1:	objRearityStar1.SetActive( true );	break;
			case 2:	objRearityStar2.SetActive( true );	break;
			case 3:	objRearityStar3.SetActive( true );	break;
			case 4:	objRearityStar4.SetActive( true );	break;
			default: objRearityStar5.SetActive( true );	break;
		}
		objRearityNew.SetActive( isNew );

		// --------------------------------- //
		// 武器生成.
		GameObject objWeapon = ( Instantiate( assets.results[ pathWeaponModel ].asset ) as GameObject );

		// シェーダ.
		{
			// Every material on every mesh and skinned renderer of the model is switched to the
			// unlit mobile shader. Reading Renderer.materials gives per-renderer material
			// instances, so shared assets are not changed.
			var shader = Shader.Find( "Mobile/Unlit (Supports Lightmap)" );
			var renderers = new List<Renderer>();
			renderers.AddRange( objWeapon.GetComponentsInChildren<MeshRenderer>()
			                   as Renderer[] );
			renderers.AddRange( objWeapon.GetComponentsInChildren<SkinnedMeshRenderer>()
			                   as Renderer[] );
			foreach( var r in renderers )
			{
				foreach( var m in r.materials )
				{
					m.shader = shader;
				}
			}
		}
		if (!string.IsNullOrEmpty(pathWeaponModelSub))
		{
			// The twin-sword second model gets the same shader pass, is parented to the main
			// model, is attached with the sub flag, and then has its local transform reset.
			GameObject objSub = (Instantiate(assets.results[pathWeaponModelSub].asset) as GameObject);
			// シェーダ.
			{
				var shader = Shader.Find("Mobile/Unlit (Supports Lightmap)");
				var renderers = new List<Renderer>();
				renderers.AddRange(objSub.GetComponentsInChildren<MeshRenderer>()
								   as Renderer[]);
				renderers.AddRange(objSub.GetComponentsInChildren<SkinnedMeshRenderer>()
								   as Renderer[]);
				foreach (var r in renderers)
				{
					foreach (var m in r.materials)
					{
						m.shader = shader;
					}
				}
			}
			objSub.transform.parent = objWeapon.transform;
			m_SubWeapons.Add(objSub);
			weaponGacha.AttachWeapon(objSub,
									 m_GachaWeaponResult.weapons[0].WeaponType, true);
			objSub.transform.localPosition = Vector3.zero;
			objSub.transform.localScale = Vector3.one;
			objSub.transform.localRotation = Quaternion.identity;
        }
		else
		{
			// A null placeholder keeps m_SubWeapons aligned with m_Weapons, one entry per weapon.
			m_SubWeapons.Add(null);
		}

		// キャッシュしておく.
		m_Weapons.Add( objWeapon );

		// The main model's local position, scale and rotation are reset after AttachWeapon.
		weaponGacha.AttachWeapon( objWeapon, m_GachaWeaponResult.weapons[ 0 ].WeaponType );

		objWeapon.transform.localPosition	= Vector3.zero;
		objWeapon.transform.localScale		= Vector3.one;
		objWeapon.transform.localRotation	= Quaternion.identity;

		// SE / BGMを鳴らす.
		Singleton<SoundManager> .I.Play( SoundManager.BGM.Gacha_W, false );
		// The weapon gacha BGM is started with false as its second argument, and the reveal sound
		// effect plays with it.
		Singleton<SoundManager> .I.Play( SoundManager.SE.weapongacha );


		// ガチャ演出再生.
		m_ObjGachaWeaponEffect.SetActive( true );
		weaponGacha.Play();

		// The screen fades in over 0.3 s and the coroutine waits 0.225 s (0.75 x 0.3). It then
		// polls the first Animation under the effect each frame until it stops; with no Animation,
		// it ends at once.
		Singleton<TransitionManager>.I.FadeIn( 0, FadeTime );
		yield return new WaitForSeconds( FadeTime * 0.75f );
		var anim = m_ObjGachaWeaponEffect.GetComponentInChildren<Animation>();
		while( null != anim && anim.isPlaying )
		{
			yield return new WaitForEndOfFrame();
		}
	}

	/// <summary>
	/// 武器ガチャ演出画面を開く（複数）: the reveal of five or ten weapons (InitializeWeaponGachaResult),
	/// which ends on the multiple result page.
	/// </summary>
	private void OpenGachaWeaponMultiEffectPage()
	{
		StartCoroutine( "InitializeWeaponGachaResult" );
	}
	private IEnumerator OpenGachaWeaponMultiEffectPage_Impl()
	{
		Action<GameObject> SafeDestroy = ( obj ) =>
		{
			if( obj != null )
			{
				Destroy( obj );
				obj = null;
			}
		};
		// The cleanup and path release are the same as on the single page.
		SafeDestroy( m_ObjGachaWeaponEffect );
		SafeDestroy( m_ObjGachaWeaponEffectRarity );
		SafeDestroy( m_ObjGachaEffectRarity );
		// Pathがロードし続ける問題が残っているのは、
		// appeared off対策の為に、Pathのクリアをしないように変更していたため.
		// ( clearすると、Highのプレハブがアンロード対象になるので、Pathをクリアしないようにしていた。)
		if( m_PathEffect != null )
		{
			if( 0 < m_PathEffect.Count )
			{
				Singleton<ResourceManager>.I.Unload( m_PathEffect, this );
				Util.GCCollect();
			}
			m_PathEffect.Clear();
		}
		else
		{
			m_PathEffect = new List<string>();
		}

		float FadeTime = 0.3f;
		Singleton<TransitionManager>.I.FadeOut( 0, FadeTime );
		yield return new WaitForSeconds( FadeTime );

		Singleton<OutGameManager>.I.Menu.CloseTopMenu();
		Singleton<OutGameManager>.I.Menu.CloseBottomMenu();

		m_PageTop.SetActive( false );
		m_PageActing.SetActive( true );

		m_ObjGachaBG.SetActive( false );
		// Unlike the single page, the weapon background stays visible during the multiple reveal.
		m_ObjGachaWeaponBG.SetActive( true );

		Singleton<UIManager> .I.CommonUI.FrontalCollider	= false;

		var PathTextureWeaponBG_Silver	= "OutGame/WeaponGacha/Textures/bukigachakamado_silver.png";
		var PathTextureWeaponBG_Gold	= "OutGame/WeaponGacha/Textures/bukigachakamado_gold.png";

		if( LastWeaponGachaId == GachaWeaponInfoModel.Param.Info.GACHA_INDEX.JUWEL_GOD )
		{
			PathTextureWeaponBG_Silver	= "OutGame/WeaponGacha/Textures/bukigachakamado_gold.png";
			PathTextureWeaponBG_Gold	= "OutGame/WeaponGacha/Textures/bukigachakamado_colorful.png";
		}

		var pathBGTextureNormal = "OutGame/WeaponGacha/Textures/bukigachakamado.png";
		var pathBGTextureSilver = PathTextureWeaponBG_Silver;
		var pathBGTextureGold = PathTextureWeaponBG_Gold;
		var pathGachaWeaponEffectMulti = "OutGame/WeaponGacha/Prefabs/WeaponGacha_v4_multiple.prefab";
		var pathGachaEffectRarity = "OutGame/CharacterGacha/Prefabs/logo_rarity.prefab";
		// Model paths are read for weapons 0 to 5, so the result must hold at least six weapons.
		string[] arrPathWeaponModel = {
			m_GachaWeaponResult.weapons[ 0 ].GetModelPath(),
			m_GachaWeaponResult.weapons[ 1 ].GetModelPath(),
			m_GachaWeaponResult.weapons[ 2 ].GetModelPath(),
			m_GachaWeaponResult.weapons[ 3 ].GetModelPath(),
			m_GachaWeaponResult.weapons[ 4 ].GetModelPath(),
			m_GachaWeaponResult.weapons[ 5 ].GetModelPath()
		};
		string[] arrPathWeaponModelSub = {
			m_GachaWeaponResult.weapons[ 0 ].WeaponType != Refer.WeaponType.DoubleSword ? string.Empty : m_GachaWeaponResult.weapons[ 0 ].GetModelPath( true ),
			m_GachaWeaponResult.weapons[ 1 ].WeaponType != Refer.WeaponType.DoubleSword ? string.Empty : m_GachaWeaponResult.weapons[ 1 ].GetModelPath( true ),
			m_GachaWeaponResult.weapons[ 2 ].WeaponType != Refer.WeaponType.DoubleSword ? string.Empty : m_GachaWeaponResult.weapons[ 2 ].GetModelPath( true ),
			m_GachaWeaponResult.weapons[ 3 ].WeaponType != Refer.WeaponType.DoubleSword ? string.Empty : m_GachaWeaponResult.weapons[ 3 ].GetModelPath( true ),
			m_GachaWeaponResult.weapons[ 4 ].WeaponType != Refer.WeaponType.DoubleSword ? string.Empty : m_GachaWeaponResult.weapons[ 4 ].GetModelPath( true ),
			m_GachaWeaponResult.weapons[ 5 ].WeaponType != Refer.WeaponType.DoubleSword ? string.Empty : m_GachaWeaponResult.weapons[ 5 ].GetModelPath( true )
		};
		// Duplicate model paths collapse into one entry, so a model two draws share is loaded once;
		// the models are made below from the per-draw arrays.
		var pathWeaponModel = new HashSet<string>( arrPathWeaponModel ).ToList();
		// All non twin-sword draws add an empty string; the set keeps one, so this list only names
		// what to load.
		var pathWeaponModelSub = new HashSet<string>( arrPathWeaponModelSub ).ToList();

		// --------------------------------- //
		List<string> paths = new List<string>();
		paths.Add(pathGachaWeaponEffectMulti);
		paths.Add(pathGachaEffectRarity);
		paths.Add(pathBGTextureNormal);
		paths.Add(pathBGTextureSilver);
		paths.Add(pathBGTextureGold);
		paths.AddRange(pathWeaponModel);
		paths.AddRange(pathWeaponModelSub);
		

		AssetsModel assets = null;
		yield return StartCoroutine( Singleton<ResourceManager> .I.LoadAsync( paths, this, ( a ) => assets = a ) );

		m_PathEffect.AddRange( paths );

		// --------------------------------- //
		m_ObjGachaWeaponEffect = ( Instantiate( assets.results[ pathGachaWeaponEffectMulti ].asset ) as GameObject );
		var weaponGacha = m_ObjGachaWeaponEffect.GetComponent<WeaponGachaMultiple>();
		// Of the two lion renderers, only the first is shown. Both get the normal texture;
		// UpdateRarity later assigns their materials to the events.
		weaponGacha.m_MeshRendererLionList[ 0 ].enabled = true;
		weaponGacha.m_MeshRendererLionList[ 1 ].enabled = false;
		weaponGacha.m_MeshRendererLionList[ 0 ].sharedMaterial.mainTexture = assets.results[ pathBGTextureNormal ].asset as Texture;		
		weaponGacha.m_MeshRendererLionList[ 1 ].sharedMaterial.mainTexture = assets.results[ pathBGTextureNormal ].asset as Texture;

		// イベントを取得
		GachaWeaponEvent weaponGachaEvent = null;
		foreach( GachaWeaponEvent eventItem in m_ObjGachaWeaponEffect.GetComponentsInChildren<GachaWeaponEvent>() )
		{
			weaponGachaEvent					= eventItem;
			// Each call gives this event the next drawn weapon's rarity and alternates the lion
			// material, following the event order of GetComponentsInChildren.
			UpdateRarity( weaponGacha, eventItem );
			eventItem.SilverTexture				= assets.results[ pathBGTextureSilver ].asset as Texture;
			eventItem.GoldTexture				= assets.results[ pathBGTextureGold ].asset as Texture;
			eventItem.TextureRandSeed			= 50;
			if( LastWeaponGachaId == GachaWeaponInfoModel.Param.Info.GACHA_INDEX.JUWEL_GOD )
			{
				eventItem.TextureRandSeed		= 100;
			}
			// Every event gets the rare object as its backlight, whatever the rarity.
			eventItem.ObjBackLight				= weaponGacha.m_ObjRare;
		}

		m_ObjGachaWeaponEffect.SetActive( false );

		// --------------------------------- //
		// 武器生成.
		// 武器関連を先に生成
		for (int i=0;i<2;i++ ) {
			// arrPathWeaponModel always has six entries here, so the null branch is not reached
			// for i below 6.
			GameObject objWeapon
			= ( i < arrPathWeaponModel.Length )?
				( Instantiate( assets.results[ arrPathWeaponModel[ i ] ].asset ) as GameObject ): null;
			if (null != objWeapon)
			{
				// シェーダ.
				{
					var shader = Shader.Find( "Mobile/Unlit (Supports Lightmap)" );
					var renderers = new List<Renderer>();
					renderers.AddRange( objWeapon.GetComponentsInChildren<MeshRenderer>()
									   as Renderer[] );
					renderers.AddRange( objWeapon.GetComponentsInChildren<SkinnedMeshRenderer>()
									   as Renderer[] );
					foreach( var r in renderers )
					{
						foreach( var m in r.materials )
						{
							m.shader = shader;
						}
					}
				}
			}

			// A non-empty sub path means a twin sword, and the second model is built for it.
			var pathModelSub = ( i < arrPathWeaponModelSub.Length ) ? arrPathWeaponModelSub[ i ] : null;
			if (!string.IsNullOrEmpty(pathModelSub))
			{ 
				GameObject objSub = (Instantiate(assets.results[pathModelSub].asset) as GameObject);
				// シェーダ.
				{
					var shader = Shader.Find("Mobile/Unlit (Supports Lightmap)");
					var renderers = new List<Renderer>();
					renderers.AddRange(objSub.GetComponentsInChildren<MeshRenderer>()
									   as Renderer[]);
					renderers.AddRange(objSub.GetComponentsInChildren<SkinnedMeshRenderer>()
									   as Renderer[]);
					foreach (var r in renderers)
					{
						foreach (var m in r.materials)
						{
							m.shader = shader;
						}
					}
				}
				// The sub model is parented to objWeapon, so the main model must have been created
				// above.
				objSub.transform.parent = objWeapon.transform;
				m_SubWeapons.Add(objSub);
				weaponGacha.AttachWeapon(objSub,
										 m_GachaWeaponResult.weapons[i].WeaponType, true );
				objSub.transform.localPosition = Vector3.zero;
				objSub.transform.localScale = Vector3.one;
				objSub.transform.localRotation = Quaternion.identity;
			}
			else
			{
				// A null entry keeps m_SubWeapons index-aligned with m_Weapons.
				m_SubWeapons.Add(null);
			}

			// キャッシュしておく.
			m_Weapons.Add( objWeapon );

			// Besides weapon i's type, AttachWeapon receives weapon i+2's type; for i = 0 that is
			// weapons[2].
			weaponGacha.AttachWeapon( objWeapon, m_GachaWeaponResult.weapons[ i ].WeaponType, m_GachaWeaponResult.weapons[ i+2].WeaponType );

			if( null != objWeapon )
			{
				objWeapon.transform.localPosition	= Vector3.zero;
				objWeapon.transform.localScale		= Vector3.one;
				objWeapon.transform.localRotation	= Quaternion.identity;
			}
		}

		// 同時に生成
		int maxIterate = 4; 
		// arrPathWeaponModel is built with six entries, so maxIterate stays 4 and the second loop
		// covers i = 2 and 3.
		if (arrPathWeaponModel.Length <= 1)
			maxIterate = 2;

		// SE / BGMを鳴らす.
		Singleton<SoundManager> .I.Play( SoundManager.BGM.Gacha_W );
		// Here Gacha_W is played through the overload without the boolean argument used on the
		// single page.
		Singleton<SoundManager> .I.Play( SoundManager.SE.weapongacha );

		// ガチャ演出再生.
		m_ObjGachaWeaponEffect.SetActive( true );
		weaponGacha.Play();

		// The fade-in is 0.2 s and the wait matches it before the coroutine polls the animation.
		float showWait = 0.2f;
		Singleton<TransitionManager>.I.FadeIn( 0, showWait );
		yield return new WaitForSeconds( showWait );
		var anim = m_ObjGachaWeaponEffect.GetComponentInChildren<Animation>();
		while( null != anim && anim.isPlaying )
		{
			yield return new WaitForEndOfFrame();
		}
		{
			// After the first animation ends, weapons 2 and 3 are built. Their AttachWeapon calls
			// pass the types of weapons 4 and 5, so m_Weapons gains four entries from this page.
			for( int i=2; i<maxIterate; i++ ) {
				GameObject objWeapon
				= ( i < arrPathWeaponModel.Length ) ?
					( Instantiate( assets.results[ arrPathWeaponModel[ i ] ].asset ) as GameObject ) : null;
				if( null != objWeapon )
				{
					// シェーダ.
					{
						var shader = Shader.Find( "Mobile/Unlit (Supports Lightmap)" );
						var renderers = new List<Renderer>();
						renderers.AddRange( objWeapon.GetComponentsInChildren<MeshRenderer>()
										   as Renderer[] );
						renderers.AddRange( objWeapon.GetComponentsInChildren<SkinnedMeshRenderer>()
										   as Renderer[] );
						foreach( var r in renderers )
						{
							foreach( var m in r.materials )
							{
								m.shader = shader;
							}
						}
					}
				}

				// The sub model is handled in the same way as in the first loop, with a null
				// placeholder for weapons without one.
				var pathModelSub = ( i < arrPathWeaponModelSub.Length ) ? arrPathWeaponModelSub[ i ] : null;
				if (!string.IsNullOrEmpty(pathModelSub))
				{
					GameObject objSub = (Instantiate(assets.results[pathModelSub].asset) as GameObject);
					// シェーダ.
					{
						var shader = Shader.Find("Mobile/Unlit (Supports Lightmap)");
						var renderers = new List<Renderer>();
						renderers.AddRange(objSub.GetComponentsInChildren<MeshRenderer>()
										   as Renderer[]);
						renderers.AddRange(objSub.GetComponentsInChildren<SkinnedMeshRenderer>()
										   as Renderer[]);
						foreach (var r in renderers)
						{
							foreach (var m in r.materials)
							{
								m.shader = shader;
							}
						}
					}
					objSub.transform.parent = objWeapon.transform;
					m_SubWeapons.Add(objSub);
					weaponGacha.AttachWeapon(objSub,
											 m_GachaWeaponResult.weapons[i].WeaponType, true);
					objSub.transform.localPosition = Vector3.zero;
					objSub.transform.localScale = Vector3.one;
					objSub.transform.localRotation = Quaternion.identity;
				}
				else
				{
					m_SubWeapons.Add(null);
				}

				// キャッシュしておく.
				m_Weapons.Add( objWeapon );

				// For i = 3 this reads weapons[5], the last index the path arrays cover.
				weaponGacha.AttachWeapon( objWeapon, m_GachaWeaponResult.weapons[ i ].WeaponType, m_GachaWeaponResult.weapons[ i+2 ].WeaponType );

				if( null != objWeapon )
				{
					objWeapon.transform.localPosition	= Vector3.zero;
					objWeapon.transform.localScale		= Vector3.one;
					objWeapon.transform.localRotation	= Quaternion.identity;
				}
			}
		}
	}

	/// <summary>
	/// Hands out rarities in draw order. Each call reads weapons[m_IndexRarityList] and then
	/// advances the index; it does nothing once the list is null or the index is past its end.
	/// </summary>
	private void UpdateRarity( WeaponGachaMultiple weaponGacha, GachaWeaponEvent eventItem )
	{
		if( null == m_GachaWeaponResult.weapons ) return;
		if( m_GachaWeaponResult.weapons.Count <= m_IndexRarityList ) return;

		// 1番みたいのだけ見てればいいので
		int Rarity          = m_GachaWeaponResult.weapons[m_IndexRarityList].rar;
		eventItem.Rarity    = Rarity;

		// The lion material alternates by index parity: index 0 gets material 0, index 1 gets
		// material 1, index 2 gets material 0 again.
		int index                   = m_IndexRarityList % 2;
		eventItem.RarityMaterial    = weaponGacha.m_MeshRendererLionList[ index ].sharedMaterial;
        m_IndexRarityList++;
	}

}
