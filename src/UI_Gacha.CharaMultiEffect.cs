/*
 * Runs the multi-pull character gacha presentation as a coroutine: it closes the menus, fades out,
 * unloads the effect assets from the previous run, and loads the two cut prefabs plus the silver
 * and gold rarity textures. It then rebuilds the pulled characters from m_GachaResult, fades in,
 * and plays cut 1 and then cut 2. Each cut tints its court models by rarity and can be ended early
 * through m_bSkipChara. Once the descent cut scene finishes, it sets m_bEndCharaGachaEffect and
 * opens the multi-result page.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public partial class UI_Gacha : UIController {
	/// <summary>
	/// Other code in the class can read the skip and end flags reset below while this runs.
	/// m_bEndCharaGachaEffect turns true only at the very end.
	/// </summary>
	private IEnumerator OpenGachaMultiEffectPage_Impl()
	{
		m_IndexRarityList = 0;

		Singleton<OutGameManager>.I.Menu.CloseTopMenu();
		Singleton<OutGameManager>.I.Menu.CloseBottomMenu();
		
		m_PageTop.SetActive(false);
		m_ObjGachaWeaponBG.SetActive(false);
        Singleton<UIManager>.I.CommonUI.FrontalCollider = false;

		m_bSkipChara = false;
		m_bSkipCharaLast = false;
		m_bEndCharaGachaEffect = false;

		Action<GameObject> destroyObj = (obj) => 
		{
			if( null != obj ) { Destroy( obj ); obj = null;	};
		};
		destroyObj( m_ObjGachaEffectCut01 );
			
		// リソースを開放する
		{
			// Paths recorded by the previous run are unloaded here and the list is emptied. On the
			// first run the list is created instead, so the AddRange after loading always has a
			// list to fill.
			if( m_PathCharaEffect != null )
			{
				if( m_PathCharaEffect.Count > 0 )
				{
					Singleton<ResourceManager>.I.Unload( m_PathCharaEffect, this );
					Util.GCCollect();
				}
				m_PathCharaEffect.Clear();
			}
			else
			{
				m_PathCharaEffect = new List<string>();
			}
		}

		// Only CharacterGachaStart waits for the background "zoom" animation; any other state goes
		// straight to the fade.
		switch( m_state )
		{
			case State.CharacterGachaStart:
			{
				m_AnimGachaBG.Play( "zoom" );

				while( m_AnimGachaBG.isPlaying )
				{
					yield return new WaitForFixedUpdate();
				}
			}
			break;
		}

		// The fade-out lasts 0.4s. The 0.3s wait plus the 0.1s wait below add up to the same 0.4s,
		// so the state changes only once the screen is fully covered.
		float fadeTime = 0.3f;
		Singleton<TransitionManager>.I.FadeOut(0.0f, (fadeTime + 0.1f));
		yield return new WaitForSeconds(fadeTime);

        Singleton<UIManager>.I.CommonUI.FrontalCollider = true;
		yield return new WaitForSeconds(0.1f);
		m_state = State.CharacterGacha;

		m_ObjGachaBG.SetActive( false );

		CleanBeforeGachaAnim();

		yield return new WaitForEndOfFrame();	// ドロップ内容から情報が飛んでるので見えない一瞬があるので待つ
		yield return new WaitForEndOfFrame();
		yield return new WaitForEndOfFrame();		
		Util.GCCollect();
		yield return new WaitForEndOfFrame();	// 内容から情報が飛んでるので見えない一瞬があるので待つ
		yield return new WaitForEndOfFrame();
		yield return new WaitForEndOfFrame();

///////////////////////////////////////
		// エフェクトのロード
///////////////////////////////////////
		string path_ObjGachaEffectCut01 = "OutGame/CharacterGacha/Prefabs/CharacterGacha_eleven_Cut01.prefab";			// 5体目 終了ムービー
		string path_ObjGachaEffectCut02 = "OutGame/CharacterGacha/Prefabs/CharacterGacha_eleven_Cut02.prefab";			// 5体目 終了ムービー
		string path_ObjGachaEffectCut03 = "OutGame/CharacterGacha/Prefabs/CharacterGacha_eleven_Cut03.prefab";			// 最後のムービー
		string path_ObjGachaRarity = "OutGame/CharacterGacha/Prefabs/logo_rarity.prefab";								// ロゴRarity
		string path_TextureGachaRaritySilver = "OutGame/CharacterGacha/Texture/courtcol_silver.png";					// シルバーホルダー
		string path_TextureGachaRarityGold = "OutGame/CharacterGacha/Texture/courtcol_gold.png";						// ゴールドホルダー

		List<string> path = new List<string>();
		path.Add( path_ObjGachaEffectCut01 );
		path.Add( path_ObjGachaEffectCut02 );
		path.Add( path_ObjGachaEffectCut03 );
		path.Add( path_ObjGachaRarity );
		path.Add( path_TextureGachaRaritySilver );
		path.Add( path_TextureGachaRarityGold );
		m_assets = null;
		// m_assets is cleared just before loading, so the lookups below see only what this load's
		// callback stored.
		yield return this.StartCoroutine( Singleton<ResourceManager>.I.LoadAsync( path, this, (AssetsModel a)=>{m_assets = a;}, true, false, true ) );	// isCacheがfalseだと一生止まる
		// Recording the paths lets the next run of this method unload exactly these assets.
		m_PathCharaEffect.AddRange( path );

///////////////////////////////////////
		// ここから
		// リソースのロード系
///////////////////////////////////////
		yield return new WaitForSeconds(0.1f);

		// プレハブ類生成
		m_TextureGachaRaritySilver = m_assets.results[path_TextureGachaRaritySilver].asset as Texture;
		// Results are keyed by the same path strings passed to LoadAsync.
		m_TextureGachaRarityGold = m_assets.results[path_TextureGachaRarityGold].asset as Texture;
		m_ObjGachaEffectCut01 = Instantiate( m_assets.results[path_ObjGachaEffectCut01].asset ) as GameObject;
		// Both cuts are created hidden and are shown only when their turn comes.
		m_ObjGachaEffectCut01.gameObject.SetActive( false );
		m_ObjGachaEffectCut02 = Instantiate( m_assets.results[path_ObjGachaEffectCut02].asset ) as GameObject;
		m_ObjGachaEffectCut02.gameObject.SetActive( false );

		// ※キャラクターのロード
		// この結果結果を見ながらコンテンツを始めます(ドロップキャラクタの物もデータでとる)
		{
			List<UnitModel.Param> deckItems = new List<UnitModel.Param>();	// ドロップ内容

			// カウボーイキャラハイドの為にキャラクターリストを削除する
			m_Players.ForEach( i => Singleton<CharacterManager>.I.DePopCharacter(i) );	// キャラクタの削除						
			m_Players.Clear();

			// One entry is added per order item, in order, so deckItems[i] matches order[i]. If an
			// item is neither a present item nor in any deck, a null entry is added.
			foreach( GachaExeModel.OrderItem items_temp in m_GachaResult.order )
			{
				/////////////////////////////////////////////////////////////////////
				// 武器ズキかキャラなのか
				/////////////////////////////////////////////////////////////////////
				GachaExeModel.PresentItem ojbj_present = null;
				ojbj_present = m_GachaResult.presentItems.Find( o => o.iId == items_temp.iId );
				
				bool undiscovered = (null == ojbj_present);
				UnitModel.Param deckItem = null;
				if( undiscovered )
				{
					foreach( DeckModel.Param deckTemp in Singleton<GlobalDataManager>.I.m_Player.decks )
					{
						// A later deck's match replaces an earlier one, and a miss in a later deck
						// keeps the match already found.
						deckItem = deckTemp.units.Find( o => (o.Card.cId == items_temp.cId) ) ?? deckItem;
					}
				}
				else
				{
					// For a present item the unit is built from the card on the order item,
					// together with the default weapon for that card's weapon type.
					deckItem = new UnitModel.Param();
					deckItem.Card = items_temp.card;
					deckItem.Weapon = WeaponModel.GetDefaultWeapon( deckItem.Card.WeaponType );
				}

				deckItems.Add( deckItem );
			}

			// 11体分キャラの生成とキャラクリアップ
			yield return this.StartCoroutine( Singleton<CharacterManager>.I.LoadUnitsCharaGacha( deckItems, true ) );
			// Init runs only after LoadUnitsCharaGacha has finished.
			Singleton<CharacterManager>.I.Init();

			yield return new WaitForSeconds(0.1f);
		}
			
		// キャラガチャ上のテクスチャにレア度を入れる
		// 必ずキャラ入れた後で
		Singleton<SoundManager>.I.Play( SoundManager.BGM.Gacha11_C );	// Data/Sounds/BGM/out/Gacha11のC

		// FrontalCollider was switched on during the dark screen and is switched off again here,
		// as the scene fades in.
		m_PageActing.SetActive( true );
        Singleton<UIManager>.I.CommonUI.FrontalCollider = false;

		Singleton<TransitionManager>.I.FadeIn( 0.0f, (fadeTime), null, null );
		// The wait is 0.3 * 0.75 = 0.225s, so cut 1 becomes visible while the fade-in is still
		// running.
		yield return new WaitForSeconds( fadeTime * 0.75f );

		m_ObjGachaEffectCut01.gameObject.SetActive( true );
		// At most 11 models are handled, named ply_courtmodel_1 to ply_courtmodel_11. With 5 order
		// items, for example, the loop stops at i = 5, and models 6 to 11 keep their prefab
		// texture.
		for( int i=0; i<11; i++ )
		{
			if( null == m_GachaResult.order ){ break;} 
			if( m_GachaResult.order.Count <= i ){ break;}

			// A missing model child is skipped without error.
			Transform charcterTransform = m_ObjGachaEffectCut01.transform.FindChild( "ply_courtmodel_" + (i+1).ToString() );
			if( null != charcterTransform )
			{
				GameObject objCharacter = charcterTransform.gameObject;
				Material material = objCharacter.transform.FindChild( "body" ).GetComponent<SkinnedMeshRenderer>().material;
				if( null != material )
				{
					//==============================================================
					// やっぱり、実際にガチャを回す方からリアルタイムでテクスチャを作った方がはいい

					GachaExeModel.OrderItem orderItem = m_GachaResult.order[ i ];

					GachaExeModel.PresentItem ojbj_present = m_GachaResult.presentItems.Find( o => o.iId == orderItem.iId );
					bool undiscovered = (null == ojbj_present);
					UnitModel.Param deckItem = null;
					if( undiscovered )
					{
						foreach( DeckModel.Param deckTemp in Singleton<GlobalDataManager>.I.m_Player.decks )
						{
							deckItem = deckTemp.units.Find( o => (o.Card.cId == orderItem.cId) ) ?? deckItem;
						}
					}
					else
					{
						deckItem = new UnitModel.Param();
						deckItem.Card = orderItem.card;
						deckItem.Weapon = WeaponModel.GetDefaultWeapon( deckItem.Card.WeaponType );
					}
					// 銀か金を判定するコード
					int cardRarity = deckItem.Card.rarity;
					if ( 3 <= cardRarity ) {
						material.mainTexture = m_TextureGachaRarityGold;
					}else{
						material.mainTexture = m_TextureGachaRaritySilver;
					}
					//===========================================================
				}
			}
		}
                
        // The cut lasts as long as its camera animation plays.
        Animation anim = m_ObjGachaEffectCut01.transform.FindChild("CharaGacha_10ren_cut1_cam").GetComponent<Animation>();
		if( anim != null )
		{
			anim.Play();
			// The wait ends either when the camera animation stops or when m_bSkipChara becomes
			// true.
			while( anim.isPlaying && m_bSkipChara == false )
			{
				yield return new WaitForFixedUpdate();		// 終了や途中で抜けるのが先かボイスが鳴りやむか判定しているのはココ
			}
		}

		// On a skip, a quick fade out and back in hides the cut being cut short.
		if( m_bSkipChara == true )
		{
			Singleton<TransitionManager>.I.FadeOut(0f, fadeTime );
			yield return new WaitForSeconds( fadeTime );

			Singleton<TransitionManager>.I.FadeIn(0f, fadeTime );
		}

		m_ObjGachaEffectCut01.gameObject.SetActive( false );
		destroyObj( m_ObjGachaEffectCut01 );

		// Clearing the flag here means a skip during cut 1 does not also skip cut 2.
		m_bSkipChara = false;

		m_ObjGachaEffectCut02.gameObject.SetActive( true );

		// 最後の展開が終わったら
		// 終了ボタンを押され終了演出に移る
		for( int i=0; i<11; i++ )
		{
			if( null == m_GachaResult.order ){ break;} 
			if( m_GachaResult.order.Count <= i ){ break;}

			Transform charcterTransform = m_ObjGachaEffectCut02.transform.FindChild( "ply_courtmodel_" + (i+1).ToString() );
			if( null != charcterTransform )
			{
				GameObject objCharacter = charcterTransform.gameObject;
				Material material = objCharacter.transform.FindChild( "body" ).GetComponent<SkinnedMeshRenderer>().material;
				if( null != material )
				{
					//==============================================================
					// やっぱり、実際にガチャを回す方からリアルタイムでテクスチャを作った方がはいい

					GachaExeModel.OrderItem orderItem = m_GachaResult.order[ i ];

					GachaExeModel.PresentItem ojbj_present = m_GachaResult.presentItems.Find( o => o.iId == orderItem.iId );
					bool undiscovered = (null == ojbj_present);
					UnitModel.Param deckItem = null;
					if( undiscovered )
					{
						foreach( DeckModel.Param deckTemp in Singleton<GlobalDataManager>.I.m_Player.decks )
						{
							deckItem = deckTemp.units.Find( o => (o.Card.cId == orderItem.cId) ) ?? deckItem;
						}
					}
					else
					{
						deckItem = new UnitModel.Param();
						deckItem.Card = orderItem.card;
						deckItem.Weapon = WeaponModel.GetDefaultWeapon( deckItem.Card.WeaponType );
					}
					// 銀か金を判定するコード
					int cardRarity = deckItem.Card.rarity;
					if ( 3 <= cardRarity ) {
						material.mainTexture = m_TextureGachaRarityGold;
					}else{
						material.mainTexture = m_TextureGachaRaritySilver;
					}
					//===========================================================
				}
			}

		}

		// Cut 2 waits on its own camera animation and skip flag in the same way as cut 1.
		Animation anim2 = m_ObjGachaEffectCut02.transform.FindChild("CharaGacha_10ren_cut2_cam").GetComponent<Animation>();
        if( anim2 != null )
		{
			anim2.Play();
			while( anim2.isPlaying && m_bSkipChara == false )
			{
				yield return new WaitForFixedUpdate();		// 終了や途中で抜けるのが先かボイスが鳴りやむか判定しているのはココ
			}
		}

		if( m_bSkipChara == true )
		{
			Singleton<TransitionManager>.I.FadeOut(0f, fadeTime );
			yield return new WaitForSeconds( fadeTime );

			Singleton<TransitionManager>.I.FadeIn(0f, fadeTime );
		}

		m_ObjGachaEffectCut02.gameObject.SetActive( false );
		destroyObj( m_ObjGachaEffectCut02 );

		// ※下記リソースを開放するためにガチャのキャラ終了後にしているので、各所うまく作ってるが、順序はほどほどに
        yield return this.StartCoroutine( "OpenGachaMultiEffectPage_CutScene_Desent" );

		// The flag is raised only after both cuts and the cut scene have ended.
		m_bEndCharaGachaEffect = true;

        m_PageActing.SetActive(false);

        Singleton<SoundManager>.I.StopSELoop();

		// The result page opens only after the acting page is hidden and the looping sound effects
		// are stopped.
		OpenGachaResultMultiPage();
	}
}
