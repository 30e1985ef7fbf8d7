/*
 * Plays the animated reveal for a single god or fragment gacha result, then opens the result
 * screen. OpenGodGachaEffectPage_Impl first clears whatever the previous run left behind. It then
 * loads the cut prefabs and rarity textures, resolves which unit to show, spawns two gacha
 * characters, and turns on the rarity badges. After that it plays three cuts in order, watching
 * m_bSkipChara, and finally raises m_bEndCharaGachaEffect. OpenGodGachaResultPage fades out and
 * destroys the effect objects and characters. It unloads the asset paths recorded in
 * m_PathFragmentEffect and appends UI_GachaFragmentResult, whose callback either requests another
 * fragment draw or refreshes gacha info and returns to the fragment gacha page. The two coroutines
 * share the effect object fields, m_Players and m_PathFragmentEffect, so each one cleans up what
 * the other may have created.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public partial class UI_Gacha : UIController
{
    /// <summary>
    /// Coroutine, so it only runs through StartCoroutine. It reads m_GodGachaResult, which must
    /// already hold at least one card or item, or the method throws at the unit lookup below.
    /// </summary>
    private IEnumerator OpenGodGachaEffectPage_Impl()
    {
        Singleton<OutGameManager>.I.Menu.CloseTopMenu();
        Singleton<OutGameManager>.I.Menu.CloseBottomMenu();
        m_PageTop.SetActive(false);
        m_ObjGachaWeaponBG.SetActive(false);
        // Turned off for the length of the effect. The result page sets it back to true, and its
        // callback acts only while it is false.
        Singleton<UIManager>.I.CommonUI.FrontalCollider = false;
        // Destroys each effect object a previous run created, so a repeated draw does not stack a
        // second copy of the prefabs. A null field is skipped.
        Action<GameObject> SafeDestroy = delegate(GameObject obj) {
            if (obj != null) {
                GameObject.Destroy(obj);
                obj = null;
            }
        };
        SafeDestroy(m_ObjGachaEffectCut01);
        SafeDestroy(m_ObjGachaEffectCut02);
        SafeDestroy(m_ObjGachaEffectCut03);
        SafeDestroy(m_ObjGachaEffectRarity);
        SafeDestroy(m_ObjRainbowRune);
        // These paths were loaded with this controller as owner by an earlier run, so they are
        // unloaded before the same paths are loaded again. When the list was never created it is
        // made here, because AddRange below needs it.
        if (m_PathFragmentEffect != null) {
            if (m_PathFragmentEffect.Count > 0) {
                Singleton<ResourceManager>.I.Unload(m_PathFragmentEffect, this);
                Util.GCCollect();
            }
            m_PathFragmentEffect.Clear();
        }
        else {
            m_PathFragmentEffect = new List<string>();   
        }
        // The ball zoom plays only when entering from the GodGacha state. The state becomes
        // FragmentGacha below, so a repeated draw that re-enters this method skips straight to the
        // fade.
        if (m_state == State.GodGacha){
            // ガチャボールの爆発アニメを流す
            m_AnimGachaBG.Play("zoom");
            while (m_AnimGachaBG.isPlaying) {
                yield return new WaitForFixedUpdate();   
            }   
        }
        // One duration drives every fade in this method: a 0.3 s fade out now, and later a fade in
        // followed by a 0.225 s wait (time * 0.75).
        float time = 0.3f;
        Singleton<TransitionManager>.I.FadeOut(0f, time, null, null);
        yield return new WaitForSeconds(time);
        m_state = State.FragmentGacha;

        m_ObjGachaBG.SetActive(false);
        string pathGachaEffectCut01      = "OutGame/CharacterGacha/Prefabs/CharacterGacha_Cut01.prefab";
        string pathGachaEffectCut02      = "OutGame/CharacterGacha/Prefabs/CharacterGacha_Cut02.prefab";
        string pathGachaEffectCut03      = "OutGame/CharacterGacha/Prefabs/CharacterGacha_Cut03.prefab";
        string pathGachaEffectRarity     = "OutGame/CharacterGacha/Prefabs/logo_rarity.prefab";
        string pathGachaEffectRarityAdd  = "OutGame/CharacterGacha/Prefabs/logo_rarity_added.prefab";
        string pathGachaSilverTexture    = "OutGame/CharacterGacha/Texture/courtcol_gold.png";
        string pathGachaGoldTexture      = "OutGame/CharacterGacha/Texture/courtcol_colorful.png";
    
        // All seven assets load in one batch. The results are read back by these same path
        // strings, so a path changed in one place must also change where it is looked up.
        List<string> paths = new List<string>();
        paths.Add(pathGachaEffectCut01);
        paths.Add(pathGachaEffectCut02);
        paths.Add(pathGachaEffectCut03);
        paths.Add(pathGachaEffectRarity);
        paths.Add(pathGachaEffectRarityAdd);
        paths.Add(pathGachaSilverTexture);
        paths.Add(pathGachaGoldTexture);
    
        AssetsModel assets = null;
        // assets is assigned by the callback. It is read right after this yield without a null
        // check, so the code relies on the callback having run before the load coroutine ends.
        yield return StartCoroutine(Singleton<ResourceManager>.I.LoadAsync(paths, this, (AssetsModel a) => assets = a));
        // Recorded only after the load, so the next run of this method and the result page both
        // unload exactly these seven paths.
        m_PathFragmentEffect.AddRange(paths);
    
        m_TextureGachaRaritySilver = null;
        m_TextureGachaRarityGold   = null;
    
        // Child objects are found by exact name. If a name is missing, FindChild returns null and
        // the following .gameObject throws.
        m_ObjGachaEffectCut01 = GameObject.Instantiate(assets.results[pathGachaEffectCut01].asset) as GameObject;
        //これでオブジェクトを取得して置きたかったので、
        //名前替えもせずに何をしても取れなかったので、
        //直打ち。
        GameObject objCourtModel01 = m_ObjGachaEffectCut01.transform.FindChild("ply_courtmodel").gameObject;
    
        m_ObjGachaEffectCut02 = GameObject.Instantiate(assets.results[pathGachaEffectCut02].asset) as GameObject;
        GameObject objCourtModel02 = m_ObjGachaEffectCut02.transform.FindChild("ply_courtmodel").gameObject;
    
        m_ObjGachaEffectCut03 = GameObject.Instantiate(assets.results[pathGachaEffectCut03].asset) as GameObject;
        Animation camAnimaiton03 = m_ObjGachaEffectCut03.transform.FindChild("gacha_cut03_camera").GetComponent<Animation>();
        
        m_ObjGachaEffectRarity = GameObject.Instantiate(assets.results[pathGachaEffectRarity].asset) as GameObject;
        m_ObjGachaEffectRarityAdd = GameObject.Instantiate(assets.results[pathGachaEffectRarityAdd].asset) as GameObject;
        // The added-rarity logo is shown at 90% of its prefab scale.
        m_ObjGachaEffectRarityAdd.transform.localScale = Vector3.one * 0.9f;
        
        GameObject objLightBack03Star2 = m_ObjGachaEffectCut03.transform.FindChild("light_back_star02").gameObject;
        GameObject objLightBack03Star3 = m_ObjGachaEffectCut03.transform.FindChild("light_back_star03").gameObject;
        GameObject objLightBack03Star4 = m_ObjGachaEffectCut03.transform.FindChild("light_back_star04").gameObject;
    
        GameObject objRarityDaily   = m_ObjGachaEffectRarityAdd.transform.FindChild("rarity_dally").gameObject;
        GameObject objRarityWeekly  = m_ObjGachaEffectRarityAdd.transform.FindChild("rarity_weekly").gameObject;
        GameObject objRarityGetDaily  = m_ObjGachaEffectRarityAdd.transform.FindChild("rainbow_dally").gameObject;
        GameObject objRarityGetWeekly = m_ObjGachaEffectRarityAdd.transform.FindChild("rainbow_weekly").gameObject;

        GameObject objRearityStar1   = m_ObjGachaEffectRarity.transform.FindChild("star_01").gameObject;
        GameObject objRearityStar2   = m_ObjGachaEffectRarity.transform.FindChild("star_02").gameObject;
        GameObject objRearityStar3   = m_ObjGachaEffectRarity.transform.FindChild("star_03").gameObject;
        GameObject objRearityStar4   = m_ObjGachaEffectRarity.transform.FindChild("star_04").gameObject;
        GameObject objRearityStar5   = m_ObjGachaEffectRarity.transform.FindChild("star_05").gameObject;
        GameObject objRearityRainbow1 = m_ObjGachaEffectRarity.transform.FindChild("rainbow_lune").gameObject;
        GameObject objRearityRainbow2 = m_ObjGachaEffectRarity.transform.FindChild("rainbow_highlune").gameObject;
        GameObject objRearityRainbow3 = m_ObjGachaEffectRarity.transform.FindChild("raobow_starlune").gameObject;
        GameObject objRearityNew      = m_ObjGachaEffectRarity.transform.FindChild("new").gameObject;
        GameObject objRearityGet      = m_ObjGachaEffectRarity.transform.FindChild("get").gameObject;

        m_TextureGachaRaritySilver = assets.results[pathGachaSilverTexture].asset as Texture;
        m_TextureGachaRarityGold   = assets.results[pathGachaGoldTexture].asset as Texture;
    
        // Everything starts inactive. The cuts are switched on one at a time during playback, and
        // the light and badge children are switched on by the rarity switch.
        objLightBack03Star2.gameObject.SetActive(false);
        objLightBack03Star3.gameObject.SetActive(false);
        objLightBack03Star4.gameObject.SetActive(false);
        m_ObjGachaEffectCut01.gameObject.SetActive(false);
        m_ObjGachaEffectCut02.gameObject.SetActive(false);
        m_ObjGachaEffectCut03.gameObject.SetActive(false);
        m_ObjGachaEffectRarity.gameObject.SetActive(false);
        m_ObjGachaEffectRarityAdd.gameObject.SetActive(false);
    
        UnitModel.Param unit = null;

        // A drawn card supplies its unit directly. For an item, the unit is looked up in the
        // player's decks. When no deck unit matches, a placeholder unit is built: from the debris
        // data for a fragment, else from the item's card. If there are no cards and no items, the
        // result cannot be shown, so the method throws.
        if (0 < m_GodGachaResult.cards.Count) {
            // Only the first card is shown, even if the result holds more.
            unit = m_GodGachaResult.cards[0].unit;
        }
        else if (0 < m_GodGachaResult.items.Count) {
            // Searches every deck in turn and stops at the first unit whose card id equals the
            // first item's cardId. When nothing matches, unit stays null and one of the fallbacks
            // below builds it.
            foreach(DeckModel.Param deck in Singleton<GlobalDataManager>.I.m_Player.decks) {
                unit = deck.units.Find(o => o.Card.cId == m_GodGachaResult.items[0].cardId);
                if (unit != null) {
                    break;
                }
            }
            
            // Fragment fallback. The unit comes from the debris data for the item's iId and num,
            // and its card id, motion type and model id are overwritten from the item. It gets the
            // default weapon for the card's weapon type.
            if (unit == null && m_GodGachaResult.IsFragment()) {
                DebrisCardModel debrisInfo = GAME_GLOBAL.I.CachedDebrisData.GetCharaDebrisSimple(m_GodGachaResult.items[0].iId, m_GodGachaResult.items[0].num);
                unit = debrisInfo.Unit;
                unit.Card.cId = m_GodGachaResult.items[0].cardId;
                unit.Card.motionType = m_GodGachaResult.items[0].cMotionType;
                unit.Card.modelId = m_GodGachaResult.items[0].cModelId;
                unit.Weapon = WeaponModel.GetDefaultWeapon(unit.Card.WeaponType);
            }
            else if (unit == null) {
                // Plain item fallback. A bare unit is built with a new card carrying only the
                // item's id, motion type and model id, plus the default weapon for that card's
                // weapon type.
                unit = new UnitModel.Param();
                unit.Card = new CardModel.Param();
                unit.Card.cId = m_GodGachaResult.items[0].cardId;
                unit.Card.motionType = m_GodGachaResult.items[0].cMotionType;
                unit.Card.modelId = m_GodGachaResult.items[0].cModelId;
                unit.Weapon = WeaponModel.GetDefaultWeapon(unit.Card.WeaponType);
            }
        }
        else {
            throw new Exception();
        }
        
        // The character loader takes a list, so the single unit is wrapped in one.
        List<UnitModel.Param> units = new List<UnitModel.Param>();
        units.Add(unit);
        
        // Characters spawned by an earlier run are despawned before new ones are loaded, so
        // m_Players only ever holds this run's two characters.
        m_Players.ForEach(delegate(Player player) {
            Singleton<CharacterManager>.I.DePopCharacter(player, true);
        });
        m_Players.Clear();

        int rarity = 0;
        string animation2Name  = string.Empty;

        // The cut 2 pose clip name depends only on the weapon type. Cards and items get the same
        // pose.
        animation2Name = Motion.GetAnimationNameByCommon(6, 0, (int)unit.Weapon.WeaponType, CardModel.Param.JobStyleScene.Gacha);

        string  animation3SName = string.Empty;
        string  animation3LName = string.Empty;
        string  animation3CName = string.Empty;

        // Cut 3 uses one base clip name with three suffixes: _s for the short clip, _l for the
        // long clip queued after it, and _cam for the camera. Cards derive it from their motion
        // type and take rarity from the card. Items use the common set and take rarity from the
        // first item's rar. For items the camera name passes weapon type 0, so it is the same for
        // every weapon.
        if (0 < m_GodGachaResult.cards.Count) {
            animation3SName = Motion.GetAnimationNameByType(3, (int)unit.Card.motionType, (int)unit.Weapon.WeaponType, CardModel.Param.JobStyleScene.Gacha) + "_s";
            animation3LName = Motion.GetAnimationNameByType(3, (int)unit.Card.motionType, (int)unit.Weapon.WeaponType, CardModel.Param.JobStyleScene.Gacha) + "_l";
            animation3CName = Motion.GetAnimationNameByType(3, (int)unit.Card.motionType, (int)unit.Weapon.WeaponType, CardModel.Param.JobStyleScene.Gacha) + "_cam";
            rarity = unit.Card.rarity;
        }
        else {
            animation3SName = Motion.GetAnimationNameByCommon(7, 0, (int)unit.Weapon.WeaponType, CardModel.Param.JobStyleScene.Gacha) + "_s";
            animation3LName = Motion.GetAnimationNameByCommon(7, 0, (int)unit.Weapon.WeaponType, CardModel.Param.JobStyleScene.Gacha) + "_l";
            animation3CName = Motion.GetAnimationNameByCommon(7, 0, 0, CardModel.Param.JobStyleScene.Gacha) + "_cam";
            rarity = m_GodGachaResult.items[0].rar;
        
            // Fragments always use the fixed fragment prefab, and other items use their own model
            // path. The async load fills the cache first, so the synchronous Load below can return
            // the loaded object.
            string runePath = !m_GodGachaResult.IsFragment() ? ItemModel.GetModelPath(m_GodGachaResult.items[0].iId) : "Item/Prefabs/item_fragment.prefab";
        
            List<string> path = new List<string>();
            path.Add(runePath);
            yield return StartCoroutine(Singleton<ResourceManager>.I.LoadAsync(path, this));
        
            m_ObjRainbowRune = GameObject.Instantiate(Singleton<ResourceManager>.I.Load(runePath)) as GameObject;
        }
        
        // Init runs only after the unit's resources have loaded, and both characters below are
        // spawned from that loaded unit.
        yield return StartCoroutine(Singleton<CharacterManager>.I.LoadUnitsCharaGacha(units, false));
        Singleton<CharacterManager>.I.Init();

        //ここからキャラ表示。


        //動きまわるの
        objCourtModel01.gameObject.AddComponent<GachaCharacterEvent>();

        //決めポーズして見つめるとこ（近いとこ）
        Player playerCut02 = Singleton<CharacterManager>.I.PopGachaCharacter(unit, Vector3.zero, Quaternion.identity, m_ObjGachaEffectCut02.layer);
        playerCut02.StateContext.SetState(null, true);
        m_Players.Add(playerCut02);
        // Parented under cut 2 and reset to the local origin with unit scale, so the character
        // stands where the cut's camera and court expect it.
        playerCut02.transform.parent = m_ObjGachaEffectCut02.transform;
        playerCut02.transform.localPosition = Vector3.zero;
        playerCut02.transform.localScale    = Vector3.one;
        playerCut02.transform.localRotation = Quaternion.identity;
        
        GachaCharacterEvent event2 = objCourtModel02.gameObject.AddComponent<GachaCharacterEvent>();
        // The court effect never goes below 3: rarity 0 or 1 gives 3, and rarity 5 stays 5. The
        // texture seed is fixed at 100.
        event2.Rarity             = Mathf.Max(3, rarity);
        // Renderer.material returns this renderer's own material instance, so the event can change
        // it without touching the shared asset.
        event2.RarityMaterial     = objCourtModel02.transform.Find("body").GetComponent<SkinnedMeshRenderer>().material;
        event2.SilverTexture      = m_TextureGachaRaritySilver;
        event2.GoldTexture        = m_TextureGachaRarityGold;
        event2.TextureRandSeed    = 100;
        // The clip is added under its own name so Play(animation2Name) during cut 2 finds it.
        playerCut02.animation.AddClip(Singleton<CharacterManager>.I.LoadCharacterAnimation(animation2Name), animation2Name);
        playerCut02.gameObject.SetActive(false);

        //決めポーズして見つめるとこ（遠いとこ）
        Player playerCut03 = Singleton<CharacterManager>.I.PopGachaCharacter(unit, Vector3.zero, Quaternion.identity, m_ObjGachaEffectCut03.layer);
        playerCut03.StateContext.SetState(null, true);
        m_Players.Add(playerCut03);
        playerCut03.transform.parent = m_ObjGachaEffectCut03.transform;
        playerCut03.transform.localPosition = Vector3.zero;
        playerCut03.transform.localScale    = Vector3.one;
        playerCut03.transform.localRotation = Quaternion.identity;
        
        // The rune exists only after an item draw. The character's weapon is removed and the rune
        // goes into the right-hand attach point. A fragment sits at a small fixed offset, while
        // any other item sits at the hand origin.
        if (null != m_ObjRainbowRune) {
            playerCut03.CleanupWeapon();

            m_ObjRainbowRune.transform.parent = playerCut03.AttachHandR;

            m_ObjRainbowRune.transform.localPosition = !m_GodGachaResult.IsFragment() ? Vector3.zero : new Vector3(0.05f, -0.06f, -0.15f);
            m_ObjRainbowRune.transform.localScale    = Vector3.one;
            m_ObjRainbowRune.transform.localRotation = Quaternion.identity;
        }

        GachaCharacterEvent event3 = playerCut03.gameObject.AddComponent<GachaCharacterEvent>();
        // The fragment draw shows the added-rarity logo, and every other draw shows the star logo.
        // The back light is filled in by the rarity switch.
        event3.ObjLogo             = !m_GodGachaResult.IsFragment() ? m_ObjGachaEffectRarity : m_ObjGachaEffectRarityAdd;
        event3.CId                 = unit.Card.cId;
        playerCut03.animation.AddClip(Singleton<CharacterManager>.I.LoadCharacterAnimation(animation3SName), animation3SName);
        playerCut03.animation.AddClip(Singleton<CharacterManager>.I.LoadCharacterAnimation(animation3LName), animation3LName);
        playerCut03.gameObject.SetActive(false);

        // Every badge starts off, so exactly the set chosen by the switch below is visible.
        objRearityStar1.SetActive(false);
        objRearityStar2.SetActive(false);
        objRearityStar3.SetActive(false);
        objRearityStar4.SetActive(false);
        objRearityStar5.SetActive(false);
        objRearityRainbow1.SetActive(false);
        objRearityRainbow2.SetActive(false);
        objRearityRainbow3.SetActive(false);
        objRarityDaily.SetActive(false);
        objRarityWeekly.SetActive(false);
        objRarityGetDaily.SetActive(false);
        objRarityGetWeekly.SetActive(false);
        objRearityNew.SetActive(false);
        objRearityGet.SetActive(false);
        
        // True when the current master has a WEEK pickup pool and that pool contains an item whose
        // cId equals the first drawn item's cardId. Otherwise the badge falls back to daily.
        Func<bool> IsWeekCard = () => {
            if (CurrentGodGachaMaster.pools.Find(o => o.type == GodGachaMaster.PickupType.WEEK) != null &&
                CurrentGodGachaMaster.pools.Find(o => o.type == GodGachaMaster.PickupType.WEEK).items.Find(o => o.item.cId == m_GodGachaResult.items[0].cardId) != null) {
                return true;
            }
            return false;
        };

        // Rarities 1 to 4 choose the back light and the badge by draw kind: a card gets stars with
        // new and get, a plain item gets a rainbow rune, and a fragment gets the daily or weekly
        // mark. Rarity 1 uses the star2 light. Any other rarity, including 0 and values above 4,
        // gets the star4 light; a card then gets star5 with new and get, anything else only the
        // daily or weekly mark.
        switch (rarity) {
        case 1:
            {
                event3.ObjBackLight = objLightBack03Star2;
                
                if (0 < m_GodGachaResult.cards.Count) {
                    objRearityStar1.SetActive(true);
                    objRearityNew.SetActive(true);
                    objRearityGet.SetActive(true);
                }
                else if (!m_GodGachaResult.IsFragment()) {
                    objRearityRainbow1.SetActive(true);              
                }
                else {
                    if (IsWeekCard()) { objRarityWeekly.SetActive(true); objRarityGetWeekly.SetActive(true); }
                    else { objRarityDaily.SetActive(true); objRarityGetDaily.SetActive(true); }           
                }
            }
            break;
        case 2:
            {
                event3.ObjBackLight = objLightBack03Star2;
                
                if (0 < m_GodGachaResult.cards.Count) {
                    objRearityStar2.SetActive(true);
                    objRearityNew.SetActive(true);
                    objRearityGet.SetActive(true);
                }
                else if (!m_GodGachaResult.IsFragment()) {
                    objRearityRainbow1.SetActive(true);                
                }
                else {
                    if (IsWeekCard()) { objRarityWeekly.SetActive(true); objRarityGetWeekly.SetActive(true); }
                    else { objRarityDaily.SetActive(true); objRarityGetDaily.SetActive(true); }                        
                }
            }
            break;
        // Example: a rarity 3 fragment whose card is not in the WEEK pool gets the star3 back
        // light plus the daily and daily-rainbow marks.
        case 3:
            {
                event3.ObjBackLight = objLightBack03Star3;
                
                if (0 < m_GodGachaResult.cards.Count) {
                    objRearityStar3.SetActive(true);
                    objRearityNew.SetActive(true);
                    objRearityGet.SetActive(true);
                }
                else if (!m_GodGachaResult.IsFragment()) {
                    objRearityRainbow2.SetActive(true);                
                }
                else {
                    if (IsWeekCard()) { objRarityWeekly.SetActive(true); objRarityGetWeekly.SetActive(true); }
                    else { objRarityDaily.SetActive(true); objRarityGetDaily.SetActive(true); }                        
                }
            }
            break;
        case 4:
            {
                event3.ObjBackLight = objLightBack03Star4;
                
                if (0 < m_GodGachaResult.cards.Count) {
                    objRearityStar4.SetActive(true);
                    objRearityNew.SetActive(true);
                    objRearityGet.SetActive(true);
                }
                else if (!m_GodGachaResult.IsFragment()) {
                    objRearityRainbow3.SetActive(true);                
                }
                else {
                    if (IsWeekCard()) { objRarityWeekly.SetActive(true); objRarityGetWeekly.SetActive(true); }
                    else { objRarityDaily.SetActive(true); objRarityGetDaily.SetActive(true); }                        
                }
            }
            break;
        default:
            {
                event3.ObjBackLight = objLightBack03Star4;
            
                if (0 < m_GodGachaResult.cards.Count) {
                    objRearityStar5.SetActive(true);
                    objRearityNew.SetActive(true);
                    objRearityGet.SetActive(true);
                }
                else if (IsWeekCard()) { objRarityWeekly.SetActive(true); objRarityGetWeekly.SetActive(true); }
                else { objRarityDaily.SetActive(true); objRarityGetDaily.SetActive(true); }                        
            }
            break;
        }
        
        // Both flags are cleared before playback. m_bSkipChara is polled during cuts 1 and 2, and
        // m_bEndCharaGachaEffect is raised only at the very end of this method.
        m_bSkipChara           = false;
        m_bEndCharaGachaEffect = false;    
    
        // ガチャ演出画面表示
        m_PageActing.SetActive(true);
        Singleton<SoundManager>.I.Play(SoundManager.BGM.Gacha_C, false, null);
        // Fade in over 0.3 s, then wait only 0.225 s, so cut 1 starts while the fade is still
        // finishing.
        Singleton<TransitionManager>.I.FadeIn(0f, time, null, null);
        yield return new WaitForSeconds(time * 0.75f);
    
        // The characters stay hidden while cut 1 plays. Cut 2's character is shown only once its
        // cut starts.
        m_ObjGachaEffectCut01.gameObject.SetActive(true);
        // キャラレンダリングはエフェクトの画面効果的に、エフェクト表示後の表示にする
        playerCut02.gameObject.SetActive(false);
        playerCut03.gameObject.SetActive(false);
    
        // 演出する
        Animation anim01 = m_ObjGachaEffectCut01.GetComponentInChildren<Animation>();
        // Waits for cut 1 to finish or for a skip. If the cut has no Animation component, playback
        // moves straight on.
        if (anim01 != null) {
            anim01.Play();
            while (anim01.isPlaying && (m_bSkipChara == false)) {
                yield return new WaitForFixedUpdate();
            }
        }
        m_ObjGachaEffectCut01.gameObject.SetActive(false);
        m_ObjGachaEffectCut02.gameObject.SetActive(true);
    
        // After a skip, cut 2 and its character pose are never shown.
        if (m_bSkipChara == false) {
            playerCut02.gameObject.SetActive(true);
            playerCut02.animation.Stop();
            playerCut02.animation.Play(animation2Name);
            
            Animation anim02 = m_ObjGachaEffectCut02.GetComponentInChildren<Animation>();
            if (anim02 != null) {
                anim02.Play();
                while (anim02.isPlaying && (m_bSkipChara == false)) {
                    yield return new WaitForFixedUpdate();
                }
            }
        }
        
        // On a skip, the screen fades to black for 0.3 s. The fade in is started without waiting,
        // so cut 3 is swapped in behind it.
        if (m_bSkipChara) {
            Singleton<TransitionManager>.I.FadeOut(0f, time, null, null);
            yield return new WaitForSeconds(time);
            Singleton<TransitionManager>.I.FadeIn(0f, time, null, null);
        }
    
        m_ObjGachaEffectCut01.gameObject.SetActive(false);
        m_ObjGachaEffectCut02.gameObject.SetActive(false);
        m_ObjGachaEffectCut03.gameObject.SetActive(true);
    
        playerCut02.gameObject.SetActive(false);
        // Cut 3 always plays in full: its wait loop below does not check m_bSkipChara.
        playerCut03.gameObject.SetActive(true);
        playerCut03.animation.Stop();
        playerCut03.animation.Play(animation3SName);
        // The long clip is queued to cross-fade in after the short clip ends.
        playerCut03.animation.CrossFadeQueued(animation3LName);
        // Runs when the character's OnStart fires. It swaps every material on the rune to the
        // named shader, and MeshRenderer.materials returns per-renderer instances.
        playerCut03.OnStart = delegate() {
            // かっこよくするために、特殊シェーダーをつける
            if (null != m_ObjRainbowRune) {
                foreach (MeshRenderer mr in m_ObjRainbowRune.GetComponentsInChildren<MeshRenderer>()) {
                    foreach (Material m in mr.materials) {
                        m.shader = Shader.Find("Custom/DropItems/RainbowRune");
                    }
                }
            }
        };
    
        // The camera in cut 3 plays the _cam clip that matches the character's clips.
        camAnimaiton03.Stop();
        camAnimaiton03.Play(animation3CName);
        
        // The method waits here until cut 3's animation ends. If there is none, it finishes
        // immediately.
        Animation anim03 = m_ObjGachaEffectCut03.GetComponentInChildren<Animation>();
        if (anim03 != null) {
            anim03.Play();
            while (anim03.isPlaying)
            {
                yield return new WaitForFixedUpdate();   
            }
        }
    
        // The cut objects stay alive with their animations stopped. The result page destroys them.
        Action<GameObject> stopAnim = delegate(GameObject go) {
            Animation a = go.GetComponentInChildren<Animation>();
            if (a != null) {
                a.Stop();   
            }
        };
        stopAnim(m_ObjGachaEffectCut01);
        stopAnim(m_ObjGachaEffectCut02);
        stopAnim(m_ObjGachaEffectCut03);
    
        // ガチャ演出を終了
        m_bEndCharaGachaEffect = true;
    }
    
    /// <summary>
    /// ガチャ結果画面を開く
    /// </summary>
    private void OpenGodGachaResultPage()
    {
        // Runs as a coroutine because the teardown waits for the fade out.
        StartCoroutine(OpenGodGachaResultPage_Impl());
    }
    private IEnumerator OpenGodGachaResultPage_Impl()
    {
        // Set to true at the start of the fade. The result callback below reacts only once it is
        // false again.
        Singleton<UIManager>.I.CommonUI.FrontalCollider = true;
        m_PageActing.SetActive(false); // ガチャコートを非表示
        float time = 0.3f;
        Singleton<TransitionManager>.I.FadeOut(0f, time, null, null);
        yield return new WaitForSeconds(time);
        // StopCoroutine with a string stops only coroutines that were started through the same
        // string name.
        StopCoroutine("OpenGodGachaEffectPage_Impl");
        // Each effect object is destroyed and its field cleared, so the next effect run finds
        // nothing left to destroy.
        if (m_ObjGachaEffectCut01 != null) { GameObject.Destroy(m_ObjGachaEffectCut01); m_ObjGachaEffectCut01 = null; }
        if (m_ObjGachaEffectCut02 != null) { GameObject.Destroy(m_ObjGachaEffectCut02); m_ObjGachaEffectCut02 = null; }
        if (m_ObjGachaEffectCut03 != null) { GameObject.Destroy(m_ObjGachaEffectCut03); m_ObjGachaEffectCut03 = null; }
        if (m_ObjGachaEffectRarity != null) { GameObject.Destroy(m_ObjGachaEffectRarity); m_ObjGachaEffectRarity = null; }
        if (m_ObjGachaEffectRarityAdd != null) { GameObject.Destroy(m_ObjGachaEffectRarityAdd); m_ObjGachaEffectRarityAdd = null; }

        // Both gacha characters are despawned and every weapon object in m_Weapons is destroyed,
        // leaving both lists empty.
        m_Players.ForEach(x => Singleton<CharacterManager>.I.DePopCharacter(x, true));
        m_Players.Clear();
        foreach (GameObject weapon in m_Weapons) {
            GameObject.Destroy(weapon.gameObject);
        }
        m_Weapons.Clear();
        
        // The paths recorded by the effect are unloaded. The garbage collection call runs even
        // when the list was empty or missing.
        if (m_PathFragmentEffect != null) {
            if (m_PathFragmentEffect.Count > 0) {
                Singleton<ResourceManager>.I.Unload(m_PathFragmentEffect, this);
            }
            
            m_PathFragmentEffect.Clear();
        }
        Util.GCCollect();

       
        // ガチャ結果
        m_ObjGachaBG.SetActive(true);
        Singleton<OutGameManager>.I.Menu.CloseBottomMenu();
        m_AnimGachaBG.Play("loop");

        // The result UI is appended under this controller. Its GameObject is captured so the
        // callbacks can destroy it once the player leaves the screen.
        UI_GachaFragmentResult fragmentResult = CNFeatureManager.I.AppendUI<UI_GachaFragmentResult>("UI_GachaFragmentResult", transform);
        GameObject resultObject = fragmentResult.gameObject;
        fragmentResult.Owner = this;
        fragmentResult.Open(m_GodGachaResult, (bool ret)=>
        {
            // The callback acts only while FrontalCollider is false and sets it true at once, so a
            // second press during a pending request is ignored until a branch below sets it false
            // again.
            if (Singleton<UIManager>.I.CommonUI.FrontalCollider == false){
                Singleton<UIManager>.I.CommonUI.FrontalCollider = true;
                if (ret) {
                    // A true result requests another fragment draw. On failure the result screen
                    // stays; on success it is destroyed. In both cases the collider is released
                    // and the crystal count refreshed.
                    RequestFragmentGacha(CurrentGodGachaMaster,delegate(bool b){
                        if (b == false) {
                            Singleton<UIManager>.I.CommonUI.FrontalCollider = false;
                        }
                        else{
                            GameObject.Destroy(resultObject);
                            Singleton<UIManager>.I.CommonUI.FrontalCollider = false;
                        }
                        fragmentResult.RefreshCrystalNum();
                    });
                }
                else{
                    // A false result reloads god gacha info, then removes the result screen,
                    // releases the collider and returns to the fragment gacha page.
                    RequestGodGachaInfo(() =>
                    {
                        GameObject.Destroy(resultObject);
                        Singleton<UIManager>.I.CommonUI.FrontalCollider = false;
                        OpenFragmentGachaPage();
                    });
                }
            }
        });                
    }
    
    /// <summary>
    /// Serializable, so its object and label references can be assigned in the Unity inspector. It
    /// pairs a followed character object with the labels that show its name and stats.
    /// </summary>
    [Serializable]
    public class CharacterInfo
    {
        /// <summary>
        /// 追跡中のキャラ
        /// </summary>
        public GameObject obj;
        
        /// <summary>
        /// ステータス表示の表示用ラベル
        /// </summary>
        public UILabel name;
        public UILabel hp;
        public UILabel sp;
        public UILabel atk;
        public UILabel def;
        public UILabel hit;
        public UILabel agi;
        public UILabel cost;
    }
}
