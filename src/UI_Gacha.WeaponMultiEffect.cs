/*
 * Stages the animated reveal of a multi-weapon draw on the UI_Gacha controller, and declares the
 * page and state enums it uses. The coroutine destroys the previous run's effect objects and
 * unloads its assets, fades out, hides the regular pages, then loads the effect prefab, the logo
 * prefab, the textures and every weapon model in one async batch keyed by path. For each drawn
 * weapon it builds a hidden rarity logo and a hidden weapon model, plus a second model for
 * DoubleSword or a null slot otherwise. It wires GachaWeaponEvent callbacks to UpdateWeaponModel,
 * UpdateRarity and UpdateRarityLogo. It then fades in, waits for the effect's Animation to stop
 * and opens the result page.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

public partial class UI_Gacha : UIController
{
	/// <summary>
	/// Weapon is 1 and Fragment is 2 by implicit numbering, while Character shares the value 0 with
	/// Chara.
	/// </summary>
	public enum CurrentPageType : int
	{
		Chara = 0,
		Weapon,
		Fragment,
		// The task screen's name for the character page.
		Character = Chara,
	}

	/// <summary>
	/// Implicit numbering runs from None = 0 to CharacterGachaStart = 6.
	/// </summary>
	public enum State : int
	{
		None = 0,
		CharacterGacha,
		WeaponGacha,
		FragmentGacha,
		CrystalGacha,
		GodGacha,
		CharacterGachaStart,
	}

	/// <summary>
	/// Must run through StartCoroutine. m_GachaWeaponResult must hold at least one weapon, because
	/// weapons[0] is read when the events are set up.
	/// </summary>
	public IEnumerator InitializeWeaponGachaResult()
	{
		m_state = State.WeaponGacha;
		// Assigning null inside the lambda only changes its own parameter, not the field that was
		// passed in.
		System.Action<GameObject> DestroyObject = (obj) =>
		{
			if (obj != null)
			{
				GameObject.Destroy(obj);
				obj = null;
			}
		};

		DestroyObject(m_ObjGachaWeaponEffect);
		DestroyObject(m_ObjGachaWeaponEffectRarity);
		DestroyObject(m_ObjGachaEffectRarity);

		// Logos from the previous run are destroyed one by one before the list is replaced.
		if (m_ObjGachaWeaponEffectRarities != null )
		{
			foreach (GameObject obj in m_ObjGachaWeaponEffectRarities)
			{
				if (obj != null)	GameObject.Destroy(obj);	
			}
			m_ObjGachaWeaponEffectRarities.Clear();
			m_ObjGachaWeaponEffectRarities = new List<GameObject>();
		}
		else
		{
			m_ObjGachaWeaponEffectRarities = new List<GameObject>();
		}

		// Assets recorded by the previous run are unloaded with this controller as owner, followed
		// by a forced collection. An empty list skips both steps.
		if (m_PathEffect != null)
		{
			if( m_PathEffect.Count > 0 )
			{
				Singleton<ResourceManager>.I.Unload(m_PathEffect, this);
				Util.GCCollect();
			}
			m_PathEffect.Clear();
		}
		else
		{
			m_PathEffect = new List<string>();
		}

			
		// One duration drives the fade-out, the fade-in and the 0.75 factor wait after it, which
		// is 0.225 s.
		float time = 0.3f;
		Singleton<TransitionManager>.I.FadeOut(0.0f, time);
		yield return new WaitForSeconds(time);

		// The menus and pages are switched while the screen is faded out, so the swap is hidden.
		Singleton<OutGameManager>.I.Menu.CloseTopMenu();
		Singleton<OutGameManager>.I.Menu.CloseBottomMenu();
		m_PageTop.SetActive(false);
		m_PageActing.SetActive(true);
		m_ObjGachaBG.SetActive(false);
		m_ObjGachaWeaponBG.SetActive(false);
		Singleton<UIManager>.I.CommonUI.FrontalCollider = false;

		//新規か確認
		var stockCheckDic = new Dictionary<int,bool>();
		// Each distinct wId maps to true when the player's stockWeapons has no entry with that id.
		// For example, two draws of an unowned wId 7 give one entry, 7 → true, and both logos show
		// "new".
		foreach( var weaponData in m_GachaWeaponResult.weapons )
		{
			int weaponId = weaponData.wId;
			if( !stockCheckDic.ContainsKey(weaponId) )
			{
				bool bStock = ( Singleton<GlobalDataManager>.I.m_Player.stockWeapons.FindIndex( o => o.wId == weaponData.wId ) < 0 );
				stockCheckDic.Add( weaponId, bStock );
			}
		}

		string pathTexLion = "OutGame/WeaponGacha/Textures/bukigachakamado_silver.png";
		string pathTexGold = "OutGame/WeaponGacha/Textures/bukigachakamado_gold.png";

		// For JUWEL_GOD the texture pair shifts up one step: silver becomes gold and gold becomes
		// colorful.
		if( this.LastWeaponGachaId == GachaWeaponInfoModel.Param.Info.GACHA_INDEX.JUWEL_GOD )
		{
			pathTexLion = "OutGame/WeaponGacha/Textures/bukigachakamado_gold.png";
			pathTexGold = "OutGame/WeaponGacha/Textures/bukigachakamado_colorful.png";
		}

		string pathTexDoor = "OutGame/WeaponGacha/Textures/bukigachakamado.png";
		string pathTexRarity = pathTexLion;
		string pathTexRarityGold = pathTexGold;
		string pathPrefabEffect = "OutGame/WeaponGacha/Prefabs/WeaponGacha_v4.prefab";

		// Only counts of 5 or 10 get their own prefab; any other count uses WeaponGacha_v4. The
		// sound switch below branches on the same counts.
		if ( this.m_GachaWeaponResult.weapons.Count() == 5 )
		{
			pathPrefabEffect = "OutGame/WeaponGacha/Prefabs/WeaponGachaFive_v3.prefab";
		}
		else if ( this.m_GachaWeaponResult.weapons.Count() == 10 )
		{
			pathPrefabEffect = "OutGame/WeaponGacha/Prefabs/WeaponGachaTen_v3.prefab";
		}
		string pathPrefabEffectLogoRarity = "OutGame/CharacterGacha/Prefabs/logo_rarity_fast.prefab";
		List<string> listPathModel = new List<string>();

		// Model paths are de-duplicated so the load list has no repeats. DoubleSword weapons also
		// need the GetModelPath(true) model.
		foreach (var data in m_GachaWeaponResult.weapons)
		{
			string path = data.GetModelPath();
			if( !listPathModel.Contains(path) )
			{
				listPathModel.Add( path );
			}

			if( data.WeaponType == Refer.WeaponType.DoubleSword )
			{
				path = data.GetModelPath(true);
				if( !listPathModel.Contains(path) )
				{
					listPathModel.Add( path );
				}
			}
		}
		
		var loadlist = new List<string>();

		loadlist.Add( pathPrefabEffect );
		loadlist.Add( pathPrefabEffectLogoRarity );
		loadlist.Add( pathTexDoor );
		loadlist.Add( pathTexRarity );
		loadlist.Add( pathTexRarityGold );

		loadlist.AddRange( listPathModel );

		AssetsModel loadobjects = null;
		// loadobjects is filled by the callback, and every later lookup indexes its results by the
		// same path strings.
		yield return StartCoroutine(Singleton<ResourceManager>.I.LoadAsync (loadlist, this, (a) => loadobjects = a));

		// Recording the paths here lets the next run unload them at its start.
		m_PathEffect.AddRange(loadlist);

		// ------------------------------
		// エフェクト生成
		// ------------------------------
		m_ObjGachaWeaponEffect = GameObject.Instantiate( loadobjects.results[pathPrefabEffect].asset ) as GameObject;
		
		// 扉にテクスチャ登録
		var weaponGacha = m_ObjGachaWeaponEffect.GetComponent<WeaponGachaMultiple>();
		var tex = loadobjects.results[pathTexDoor].asset as Texture;
		weaponGacha.SetLionTexture(tex);

		// ------------------------------
		// 排出される武器パーツの事前評価
		// ------------------------------
		
		foreach( var temp in m_GachaWeaponResult.weapons )
		{
			var moduleWeapon = temp;

			// One logo per weapon is created, kept in draw order and left inactive. Each named
			// child must exist in the prefab, or the .gameObject access throws.
			var objEffect = GameObject.Instantiate( loadobjects.results[pathPrefabEffectLogoRarity].asset ) as GameObject;
			objEffect.SetActive(false);

			var objStarR1 = objEffect.transform.FindChild("star_01").gameObject;
			var objStarR2 = objEffect.transform.FindChild("star_02").gameObject;
			var objStarR3 = objEffect.transform.FindChild("star_03").gameObject;
			var objStarR4 = objEffect.transform.FindChild("star_04").gameObject;
			var objStarR5 = objEffect.transform.FindChild("star_05").gameObject;

			var objStarRainbowLune = objEffect.transform.FindChild("rainbow_lune").gameObject;
			var objStarRainbowHighLune = objEffect.transform.FindChild("rainbow_highlune").gameObject;
			var objStarRainbowStarLune = objEffect.transform.FindChild("raobow_starlune").gameObject;

			var objNew = objEffect.transform.FindChild("new").gameObject;

			objEffect.SetActive(false);
			objStarRainbowLune.SetActive(false);
			objStarRainbowHighLune.SetActive(false);
			objStarRainbowStarLune.SetActive(false);

			objStarR1.SetActive(false);
			objStarR2.SetActive(false);	
			objStarR3.SetActive(false);
			objStarR4.SetActive(false);
			objStarR5.SetActive(false);
			// Only rar 1 to 4 pick their own star. Any other value, such as 0 or 6, shows star_05.
			switch (moduleWeapon.rar)
			{
			case 1: objStarR1.SetActive(true); break;
			case 2: objStarR2.SetActive(true); break;
			case 3: objStarR3.SetActive(true); break;
			case 4: objStarR4.SetActive(true); break;
			default: objStarR5.SetActive(true); break;
			}

			// The key is always present, because the dictionary was built from this same weapon
			// list.
			var stock = stockCheckDic.ContainsKey( moduleWeapon.wId ) ? stockCheckDic[moduleWeapon.wId] : false;
			objNew.SetActive(stock);

			m_ObjGachaWeaponEffectRarities.Add(objEffect);

			// 武器の作成
			GameObject objWeapon = GameObject.Instantiate( loadobjects.results[moduleWeapon.GetModelPath()].asset ) as GameObject;

			// ShaderをUnlitに変更
			var shaderUnlit = Shader.Find("Mobile/Unlit (Supports Lightmap)");
			// Assigning through .materials changes per-renderer material instances, not the loaded
			// asset's shared materials.
			List<Renderer> listReRenderer = new List<Renderer>();
			listReRenderer.AddRange( objWeapon.GetComponentsInChildren<MeshRenderer>() );
			listReRenderer.AddRange( objWeapon.GetComponentsInChildren<SkinnedMeshRenderer>() );
			foreach( Renderer re in listReRenderer )
				foreach( Material w in re.materials )
					w.shader = shaderUnlit;

			// m_Weapons and m_SubWeapons gain one entry each per weapon, so their indexes stay
			// aligned.
			objWeapon.SetActive(false);
			m_Weapons.Add(objWeapon);

			if( moduleWeapon.WeaponType == Refer.WeaponType.DoubleSword )
			{
				string path = moduleWeapon.GetModelPath(true);
				GameObject objSubWeapon = GameObject.Instantiate( loadobjects.results[path].asset ) as GameObject;

				// ShaderをUnlitに変更
				var shaderUnlit2 = Shader.Find("Mobile/Unlit (Supports Lightmap)");
				List<Renderer> listReRenderer2 = new List<Renderer>();
				listReRenderer2.AddRange( objSubWeapon.GetComponentsInChildren<MeshRenderer>() );
				listReRenderer2.AddRange( objSubWeapon.GetComponentsInChildren<SkinnedMeshRenderer>() );
				foreach( Renderer re2 in listReRenderer2 )
					foreach( Material w2 in re2.materials )
						w2.shader = shaderUnlit2;

				objSubWeapon.SetActive(false);
				m_SubWeapons.Add(objSubWeapon);
			}
			else
			{
				// The null entry keeps m_SubWeapons aligned with m_Weapons for weapons that are
				// not DoubleSword.
				m_SubWeapons.Add(null);
			}
		}

		// Every GachaWeaponEvent gets the same setup, with Rarity taken from the first drawn
		// weapon only.
		var lionEffectList = m_ObjGachaWeaponEffect.GetComponentsInChildren<GachaWeaponEvent>();
		for (int i = 0; i < lionEffectList.Length; i++)
		{
			var lionEffect = lionEffectList[i];
			lionEffect.Rarity					= m_GachaWeaponResult.weapons[0].rar;
			lionEffect.SilverTexture			= loadobjects.results[pathTexRarity].asset as Texture;
			lionEffect.GoldTexture				= loadobjects.results[pathTexRarityGold].asset as Texture;

			// The seed is 50, or 100 for JUWEL_GOD.
			lionEffect.TextureRandSeed 			= 50;
			if( this.LastWeaponGachaId == GachaWeaponInfoModel.Param.Info.GACHA_INDEX.JUWEL_GOD )
			{
				lionEffect.TextureRandSeed = 100;
			} 

			// RarityMaterial is the shared material of the first renderer in
			// m_MeshRendererLionList.
			lionEffect.RarityMaterial			= weaponGacha.m_MeshRendererLionList[0].sharedMaterial;

			lionEffect.ObjBackLight				= null;
			lionEffect.ObjLogo					= null;

			lionEffect.OnChangeModelAction		= (item) => UpdateWeaponModel(weaponGacha);
			lionEffect.OnChangeTexturePreAction = (item) => UpdateRarity(weaponGacha, item);
			// This callback stops the effect and opens the result page, the same two steps that
			// end this coroutine.
			lionEffect.OnFadeOutAction			= (item) => {weaponGacha.Stop();OpenGachaWeaponResultMultiPage();};
			lionEffect.OnRareryLogoPreAction	= (item) => UpdateRarityLogo(weaponGacha, item);
		}

		// The three index fields are reset to 0 before the effect starts playing.
		m_IndexRarityList		= 0;
		m_IndexLogoList			= 0;
		m_IndexWeaponModel		= 0;
		switch ( this.m_GachaWeaponResult.weapons.Count() )
		{
			case 5:
				Singleton<SoundManager>.I.Play(SoundManager.BGM.Gacha_W_Five, false, null);
				Singleton<SoundManager>.I.Play(SoundManager.SE.weapongacha_five, false, 0f); 
				break;
			case 10:
				Singleton<SoundManager>.I.Play(SoundManager.BGM.Gacha_W_Ten, false, null);
				Singleton<SoundManager>.I.Play(SoundManager.SE.weapongacha_ten, false, 0f);
				break;
			default:
				Singleton<SoundManager>.I.Play(SoundManager.BGM.Gacha_W, false, null);
				Singleton<SoundManager>.I.Play(SoundManager.SE.weapongacha, false, 0f);
				break;
		}

		// The effect is activated before Play is called on it.
		m_ObjGachaWeaponEffect.SetActive(true);
		weaponGacha.Play();
	
		m_bInPlayGachaWeaponMultiEffect = true;

		Singleton<TransitionManager>.I.FadeIn(0.0f, time);
		yield return new WaitForSeconds(time * 0.75f);

		// Only the first Animation found in the effect is watched. If there is none, the loop is
		// skipped and the page opens right after the 0.225 s wait.
		Animation animation = m_ObjGachaWeaponEffect.GetComponentInChildren<Animation>();
		while ( null != animation && animation.isPlaying )
		{
			yield return new WaitForEndOfFrame();
		}
		weaponGacha.Stop();

		OpenGachaWeaponResultMultiPage();
	}
}
