/*
 * Plays the single-draw character gacha reveal, then tears it down and opens the result screen.
 * The effect coroutine clears any previous reveal, fades out and loads three cut prefabs, a rarity
 * logo and two textures. It spawns the drawn character once for cut 2 and once for cut 3, then
 * plays cut 1, cut 2 and cut 3 in order, and sets m_bEndCharaGachaEffect when done. The result
 * coroutine fades out, stops the effect coroutine and destroys what it built before showing the
 * result UI. The two coroutines share m_PathCharaEffect, which lists loaded asset paths to unload,
 * and m_Players, which lists spawned characters to de-pop.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public partial class UI_Gacha : UIController
{
    private IEnumerator OpenGachaEffectPage_Impl()
    {
        // Hides the top and bottom menus so the full-screen reveal has the screen to itself.
        Singleton<OutGameManager>.I.Menu.CloseTopMenu();
        Singleton<OutGameManager>.I.Menu.CloseBottomMenu();

        m_PageTop.SetActive(false);
        m_ObjGachaWeaponBG.SetActive(false);
        // Switches the frontal collider off for the length of the reveal; OpenGachaResultPage_Impl
        // switches it back on first.
        Singleton<UIManager>.I.CommonUI.FrontalCollider = false;

        // Resets all three progress flags so a reveal started after an earlier one doesn't inherit
        // its skip or end state.
        m_bSkipChara = false;
        m_bSkipCharaLast = false;
        m_bEndCharaGachaEffect = false;

        // Destroys a cut object only if it exists, so a first run with nothing built yet passes
        // through without error.
        Action<GameObject> SafeDestroy = obj =>
        {
            if (null != obj)
            {
                UnityEngine.Object.Destroy(obj);
                obj = null;
            }
        };

        SafeDestroy(m_ObjGachaEffectCut01);
        SafeDestroy(m_ObjGachaEffectCut02);
        SafeDestroy(m_ObjGachaEffectCut03);
        SafeDestroy(m_ObjGachaEffectRarity);
        SafeDestroy(m_ObjRainbowRune);
        // Unloads the character assets held by the character manager, so the unit loaded below
        // starts from a cleared set.
        Singleton<ResourceManager>.I.Unload(Singleton<CharacterManager>.I);

        // Paths from an earlier reveal are unloaded and the list emptied; on the first run the
        // list is created so AddRange below always has a target.
        if (null != m_PathCharaEffect)
        {
            if (m_PathCharaEffect.Count > 0)
            {
                Singleton<ResourceManager>.I.Unload(m_PathCharaEffect, this);
                Util.GCCollect();
            }
            m_PathCharaEffect.Clear();
        }
        else
        {
            m_PathCharaEffect = new List<string>();
        }
        // When coming from the crystal gacha screen, lets the background "zoom" clip finish before
        // fading, polling once per fixed update.
        if (m_state == State.CrystalGacha)
        {
            m_AnimGachaBG.Play("zoom");
            while (m_AnimGachaBG.isPlaying)
            {
                yield return new WaitForFixedUpdate();
            }
        }
        // One duration drives every fade here: 0.3 s out, 0.3 s in, and the shortened wait after
        // the fade-in.
        float time = 0.3f;
        Singleton<TransitionManager>.I.FadeOut(0f, time, null, null);
        yield return new WaitForSeconds(time);

        
        // The state changes only after the screen is fully faded out, so the old background is
        // never seen being switched off.
        m_state = UI_Gacha.State.CharacterGacha;
        this.m_ObjGachaBG.SetActive(false);
        string pathGachaEffectCut01 = "OutGame/CharacterGacha/Prefabs/CharacterGacha_Cut01.prefab";
        string pathGachaEffectCut02 = "OutGame/CharacterGacha/Prefabs/CharacterGacha_Cut02.prefab";
        string pathGachaEffectCut03 = "OutGame/CharacterGacha/Prefabs/CharacterGacha_Cut03.prefab";
        string pathGachaEffectRarity = "OutGame/CharacterGacha/Prefabs/logo_rarity.prefab";
        string pathGachaSilverTexture = "OutGame/CharacterGacha/Texture/courtcol_silver.png";
        string pathGachaGoldTexture = "OutGame/CharacterGacha/Texture/courtcol_gold.png";
        // The order here doesn't matter to the lookups below, which go through assets.results
        // keyed by these same path strings.
        List<string> paths = new List<string>();
        paths.Add(pathGachaEffectCut01);
        paths.Add(pathGachaEffectCut02);
        paths.Add(pathGachaEffectCut03);
        paths.Add(pathGachaEffectRarity);
        paths.Add(pathGachaSilverTexture);
        paths.Add(pathGachaGoldTexture);

        AssetsModel assets = null;
        // Waits for the async load; the callback stores the loaded set in assets, which every
        // lookup below then reads by path.
        yield return StartCoroutine(Singleton<ResourceManager>.I.LoadAsync(paths, this, delegate (AssetsModel a) {
            assets = a;
        }, true, false, true));

        // Recording the paths lets the next reveal, or the result page, unload this set.
        m_PathCharaEffect.AddRange(paths);
        m_TextureGachaRaritySilver = null;
        m_TextureGachaRarityGold = null;

        // Each cut prefab is instantiated and its needed children are found by name; a missing
        // child name fails at the .gameObject access.
        m_ObjGachaEffectCut01 = GameObject.Instantiate(assets.results[pathGachaEffectCut01].asset) as GameObject;
        GameObject objCourtModel01 = m_ObjGachaEffectCut01.transform.FindChild("ply_courtmodel").gameObject;
        m_ObjGachaEffectCut02 = GameObject.Instantiate(assets.results[pathGachaEffectCut02].asset) as GameObject;
        GameObject objCourtModel02 = m_ObjGachaEffectCut02.transform.FindChild("ply_courtmodel").gameObject;
        m_ObjGachaEffectCut03 = GameObject.Instantiate(assets.results[pathGachaEffectCut03].asset) as GameObject;
        Animation camAnimaiton03 = m_ObjGachaEffectCut03.transform.FindChild("gacha_cut03_camera").GetComponent<Animation>();
        m_ObjGachaEffectRarity = GameObject.Instantiate(assets.results[pathGachaEffectRarity].asset) as GameObject;
        GameObject objLightBack03Star2 = m_ObjGachaEffectCut03.transform.FindChild("light_back_star02").gameObject;
        GameObject objLightBack03Star3 = m_ObjGachaEffectCut03.transform.FindChild("light_back_star03").gameObject;
        GameObject objLightBack03Star4 = m_ObjGachaEffectCut03.transform.FindChild("light_back_star04").gameObject;

        GameObject objRearityStar1 = m_ObjGachaEffectRarity.transform.FindChild("star_01").gameObject;
        GameObject objRearityStar2 = m_ObjGachaEffectRarity.transform.FindChild("star_02").gameObject;
        GameObject objRearityStar3 = m_ObjGachaEffectRarity.transform.FindChild("star_03").gameObject;
        GameObject objRearityStar4 = m_ObjGachaEffectRarity.transform.FindChild("star_04").gameObject;
        GameObject objRearityStar5 = m_ObjGachaEffectRarity.transform.FindChild("star_05").gameObject;
        GameObject objRearityRainbow1 = m_ObjGachaEffectRarity.transform.FindChild("rainbow_lune").gameObject;
        GameObject objRearityRainbow2 = m_ObjGachaEffectRarity.transform.FindChild("rainbow_highlune").gameObject;
        GameObject objRearityRainbow3 = m_ObjGachaEffectRarity.transform.FindChild("raobow_starlune").gameObject;
        GameObject objRearityNew = m_ObjGachaEffectRarity.transform.FindChild("new").gameObject;
        GameObject objRearityGet = m_ObjGachaEffectRarity.transform.FindChild("get").gameObject;

        m_TextureGachaRaritySilver = assets.results[pathGachaSilverTexture].asset as Texture;
        m_TextureGachaRarityGold = assets.results[pathGachaGoldTexture].asset as Texture;

        // The cut 3 back lights start hidden; the rarity switch below hands one of them to event3
        // as ObjBackLight.
        objLightBack03Star2.gameObject.SetActive(false);
        objLightBack03Star3.gameObject.SetActive(false);
        objLightBack03Star4.gameObject.SetActive(false);

        // Everything starts inactive so nothing is seen until the fade-in and the cut sequence
        // turn each piece on in turn.
        m_ObjGachaEffectCut01.gameObject.SetActive(false);
        m_ObjGachaEffectCut02.gameObject.SetActive(false);
        m_ObjGachaEffectCut03.gameObject.SetActive(false);
        m_ObjGachaEffectRarity.gameObject.SetActive(false);

        // A drawn unit is used as is; otherwise a unit is built from the first ordered card with
        // that card's default weapon, so the same character pipeline can show it.
        UnitModel.Param unit = null;
        if (0 < m_GachaResult.units.Count)
        {
            unit = m_GachaResult.units[0];
        }
        else if (0 < m_GachaResult.order.Count)
        {
            unit = new UnitModel.Param();
            unit.Card = m_GachaResult.order[0].card;
            unit.Weapon = WeaponModel.GetDefaultWeapon(unit.Card.WeaponType);
        }
        else
        {
            // With no unit and no order there is nothing to show, so the coroutine stops by
            // throwing.
            throw new System.Exception();
        }

        // LoadUnitsCharaGacha takes a list, so the single unit is wrapped in one.
        List<UnitModel.Param> units = new List<UnitModel.Param>();
        units.Add(unit);

        // Characters spawned by an earlier reveal are de-popped before new ones are made, so
        // m_Players only ever holds this reveal's two.
        m_Players.ForEach((player) =>
        {
            Singleton<CharacterManager>.I.DePopCharacter(player, true);
        });
        m_Players.Clear();

        int rarity = 0;

        string animation2Name = Motion.GetAnimationNameByCommon((int)(Motion.COMMON_2_MOTION.WIN), 0,  (int)unit.Weapon.WeaponType, CardModel.Param.JobStyleScene.Gacha);
        string animation3SName = string.Empty;
        string animation3LName = string.Empty;
        string animation3CName = string.Empty;
        // Only a draw that returned units counts as new; this later decides whether cut 3 sets
        // m_bSkipCharaLast.
        bool isNewChara = 0 < m_GachaResult.units.Count; 
        // A unit draw uses the card's own gacha motion and the card rarity. Otherwise the common
        // dark-gacha motion is used, with rarity from the first present item and a rune model
        // loaded for the hand.
        if (0 < m_GachaResult.units.Count)
        {
            animation3SName = Motion.GetAnimationNameByType((int)(Motion.TYPE_3_MOTION.GACHA), (int)unit.Card.motionType, (int)unit.Weapon.WeaponType, CardModel.Param.JobStyleScene.Gacha) + "_s";
            animation3LName = Motion.GetAnimationNameByType((int)(Motion.TYPE_3_MOTION.GACHA), (int)unit.Card.motionType, (int)unit.Weapon.WeaponType, CardModel.Param.JobStyleScene.Gacha) + "_l";
            animation3CName = Motion.GetAnimationNameByType((int)(Motion.TYPE_3_MOTION.GACHA), (int)unit.Card.motionType, (int)unit.Weapon.WeaponType, CardModel.Param.JobStyleScene.Gacha) + "_cam";
            rarity = unit.Card.rarity;
        }
        else
        {
            animation3SName = Motion.GetAnimationNameByCommon((int)(Motion.COMMON_3_MOTION.DARK_GACHA), 0, (int)unit.Weapon.WeaponType, CardModel.Param.JobStyleScene.Gacha) + "_s";
            animation3LName = Motion.GetAnimationNameByCommon((int)(Motion.COMMON_3_MOTION.DARK_GACHA), 0, (int)unit.Weapon.WeaponType, CardModel.Param.JobStyleScene.Gacha) + "_l";
            // Unlike the _s and _l names, the camera clip name here is built with weapon type 0,
            // so it is the same for every weapon.
            animation3CName = Motion.GetAnimationNameByCommon((int)(Motion.COMMON_3_MOTION.DARK_GACHA), 0, 0, CardModel.Param.JobStyleScene.Gacha) + "_cam";
            rarity = m_GachaResult.presentItems[0].rar;
            string runePath = ItemModel.GetModelPath(m_GachaResult.presentItems[0].iId);
            List<string> path = new List<string>();
            path.Add(runePath);
            // This load passes no callback; the rune is then fetched with the synchronous Load,
            // which expects the path just loaded.
            yield return StartCoroutine(Singleton<ResourceManager>.I.LoadAsync(path, this, null, true, false, true));
            m_ObjRainbowRune = GameObject.Instantiate(Singleton<ResourceManager>.I.Load(runePath)) as GameObject;
        }
        yield return StartCoroutine(Singleton<CharacterManager>.I.LoadUnitsCharaGacha(units, false));

        // Init runs after the units are loaded and before the PopGachaCharacter calls below.
        Singleton<CharacterManager>.I.Init();

        objCourtModel01.gameObject.AddComponent<GachaCharacterEvent>();

        // The character is spawned on the cut 2 root's layer so that cut's camera renders it, then
        // parented under that root with local transform reset so it stands at the cut origin.
        Player playerCut02 = Singleton<CharacterManager>.I.PopGachaCharacter(unit, Vector3.zero, Quaternion.identity, m_ObjGachaEffectCut02.layer);
        playerCut02.StateContext.SetState(null, true);
        m_Players.Add(playerCut02);
        playerCut02.transform.parent = m_ObjGachaEffectCut02.gameObject.transform;
        playerCut02.transform.localPosition = Vector3.zero;
        playerCut02.transform.localScale = Vector3.one;
        playerCut02.transform.localRotation = Quaternion.identity;
        // The event on the cut 2 court model gets the rarity, the body material and both textures.
        GachaCharacterEvent event2 = objCourtModel02.gameObject.AddComponent<GachaCharacterEvent>();
        event2.Rarity = rarity;
        event2.RarityMaterial = (objCourtModel02.transform.Find("body").GetComponent<SkinnedMeshRenderer>()).material;
        event2.SilverTexture = m_TextureGachaRaritySilver;
        event2.GoldTexture = m_TextureGachaRarityGold;
        event2.TextureRandSeed = 50;
        // The win clip is registered under its own name so Play(animation2Name) can find it later.
        playerCut02.animation.AddClip(Singleton<CharacterManager>.I.LoadCharacterAnimation(animation2Name), animation2Name);

        playerCut02.gameObject.SetActive(false);

        // A second copy of the same unit is spawned for cut 3 on that cut's layer, set up the same
        // way as the cut 2 copy.
        Player playerCut03 = Singleton<CharacterManager>.I.PopGachaCharacter(unit, Vector3.zero, Quaternion.identity, m_ObjGachaEffectCut03.layer);
        playerCut03.StateContext.SetState(null, true);
        m_Players.Add(playerCut03);
        playerCut03.transform.parent = m_ObjGachaEffectCut03.gameObject.transform;
        playerCut03.transform.localPosition = Vector3.zero;
        playerCut03.transform.localScale = Vector3.one;
        playerCut03.transform.localRotation = Quaternion.identity;

        // For a rune reveal the character's weapon is removed and the rune is put in the
        // right-hand attach point in its place.
        if (null != m_ObjRainbowRune)
        {
            playerCut03.CleanupWeapon();
            m_ObjRainbowRune.transform.parent = playerCut03.AttachHandR;
            m_ObjRainbowRune.transform.localPosition = Vector3.zero;
            m_ObjRainbowRune.transform.localScale = Vector3.one;
            m_ObjRainbowRune.transform.localRotation = Quaternion.identity;
        }

        // The cut 3 event gets the rarity logo object and the card id, and the rarity switch below
        // gives it a back light.
        var event3 = playerCut03.gameObject.AddComponent<GachaCharacterEvent>();
        event3.ObjLogo = m_ObjGachaEffectRarity;
        event3.CId = unit.Card.cId;
        // Only the _s and _l clips are added to the character; the _cam clip is played on the cut
        // 3 camera's own Animation.
        playerCut03.animation.AddClip(Singleton<CharacterManager>.I.LoadCharacterAnimation(animation3SName), animation3SName);
        playerCut03.animation.AddClip(Singleton<CharacterManager>.I.LoadCharacterAnimation(animation3LName), animation3LName);

        playerCut03.gameObject.SetActive(false);


        // All star and rainbow markers are hidden first so exactly one shows after the switch.
        objRearityStar1.SetActive(false);
        objRearityStar2.SetActive(false);
        objRearityStar3.SetActive(false);
        objRearityStar4.SetActive(false);
        objRearityStar5.SetActive(false);
        objRearityRainbow1.SetActive(false);
        objRearityRainbow2.SetActive(false);
        objRearityRainbow3.SetActive(false);

        // Picks the back light and one marker from the rarity. Unit draws show a star count plus
        // "new" and "get"; rune draws show a rainbow marker and hide both. For example, an R unit
        // shows star_03 with light_back_star03.
        switch (rarity)
        {
            // Default is placed on the SSR case, so any rarity value not listed is shown like SSR.
            default:
            case (int)GachaMasterModel.Param.Rarity.SSR:
                {
                    event3.ObjBackLight = objLightBack03Star4;
                    if (0 < m_GachaResult.units.Count)
                    {
                        objRearityStar5.SetActive(true);
                        objRearityNew.SetActive(true);
                        objRearityGet.SetActive(true);
                    }
                    else
                    {
                        objRearityRainbow3.SetActive(true);
                        objRearityNew.SetActive(false);
                        objRearityGet.SetActive(false);
                    }
                }
                break;
            case (int)GachaMasterModel.Param.Rarity.SR:
                {
                    event3.ObjBackLight = objLightBack03Star4;
                    if (0 < m_GachaResult.units.Count)
                    {
                        objRearityStar4.SetActive(true);
                        objRearityNew.SetActive(true);
                        objRearityGet.SetActive(true);
                    }
                    else
                    {
                        objRearityRainbow3.SetActive(true);
                        objRearityNew.SetActive(false);
                        objRearityGet.SetActive(false);
                    }
                }
                break;
            case (int)GachaMasterModel.Param.Rarity.R:
                {
                    event3.ObjBackLight = objLightBack03Star3;
                    if (0 < m_GachaResult.units.Count)
                    {
                        objRearityStar3.SetActive(true);
                        objRearityNew.SetActive(true);
                        objRearityGet.SetActive(true);
                    }
                    else
                    {
                        objRearityRainbow2.SetActive(true);
                        objRearityNew.SetActive(false);
                        objRearityGet.SetActive(false);
                    }
                }
                break;
            case (int)GachaMasterModel.Param.Rarity.N:
                {
                    event3.ObjBackLight = objLightBack03Star2;
                    if (0 < m_GachaResult.units.Count)
                    {
                        objRearityStar2.SetActive(true);
                        objRearityNew.SetActive(true);
                        objRearityGet.SetActive(true);
                    }
                    else
                    {
                        objRearityRainbow1.SetActive(true);
                        objRearityNew.SetActive(false);
                        objRearityGet.SetActive(false);
                    }
                }
                break;
            case (int)GachaMasterModel.Param.Rarity.C:
                {
                    event3.ObjBackLight = objLightBack03Star2;
                    if (0 < m_GachaResult.units.Count)
                    {
                        objRearityStar1.SetActive(true);
                        objRearityNew.SetActive(true);
                        objRearityGet.SetActive(true);
                    }
                    else
                    {
                        objRearityRainbow1.SetActive(true);
                        objRearityNew.SetActive(false);
                        objRearityGet.SetActive(false);
                    }
                }
                break;
        }

        // The acting page is shown while the screen is still faded out, so it appears under the
        // fade-in.
        m_PageActing.SetActive(true);

        Singleton<SoundManager>.I.Play(SoundManager.BGM.Gacha_C, false, null, false);

        Singleton<TransitionManager>.I.FadeIn(0f, time, null, null);
        // Waits 0.225 s (0.3 − 0.075), so cut 1 starts before the 0.3 s fade-in has finished.
        yield return new WaitForSeconds(time - (time * 0.25f));

        m_ObjGachaEffectCut01.gameObject.SetActive(true);
        playerCut02.gameObject.SetActive(false);
        playerCut03.gameObject.SetActive(false);
        // If the cut has no Animation in its children, the wait is skipped and the sequence moves
        // straight on.
        Animation anim01 = m_ObjGachaEffectCut01.GetComponentInChildren<Animation>();
        if (null != anim01)
        {
            anim01.Play();
            // The loop ends when the clip stops or when m_bSkipChara turns true, which skips the
            // rest of cut 1.
            while (anim01.isPlaying && false == m_bSkipChara)
            {
                yield return new WaitForFixedUpdate();
            }
        }

        m_ObjGachaEffectCut01.gameObject.SetActive(false);
        m_ObjGachaEffectCut02.gameObject.SetActive(true);
        // Cut 2's root is turned on either way, but its character and clip play only when not
        // skipping, and a skip that comes mid-cut also ends this wait.
        if (false == m_bSkipChara)
        {
            playerCut02.gameObject.SetActive(true);
            playerCut02.animation.Stop();
            playerCut02.animation.Play(animation2Name);
            Animation anim02 = m_ObjGachaEffectCut02.GetComponentInChildren<Animation>();
            if (null != anim02)
            {
                anim02.Play();
                while (anim02.isPlaying && false == m_bSkipChara)
                {
                    yield return new WaitForFixedUpdate();
                }
            }
        }

        // After a skip, a full fade-out then fade-in hides the jump to cut 3. Only the fade-out is
        // waited for; the fade-in runs while cut 3 starts.
        if (m_bSkipChara)
        {
            Singleton<TransitionManager>.I.FadeOut(0f, time, null, null);
            yield return new WaitForSeconds(time);
            Singleton<TransitionManager>.I.FadeIn(0f, time, null, null);
        }

        m_ObjGachaEffectCut01.gameObject.SetActive(false);
        m_ObjGachaEffectCut02.gameObject.SetActive(false);
        m_ObjGachaEffectCut03.gameObject.SetActive(true);
        playerCut02.gameObject.SetActive(false);
        playerCut03.gameObject.SetActive(true);
        playerCut03.animation.Stop();
        playerCut03.animation.Play(animation3SName);
        // The long clip is queued to cross-fade in once the short one ends, so the pose runs on
        // without a gap.
        playerCut03.animation.CrossFadeQueued(animation3LName);
        // When the character's OnStart fires, every material on the rune's mesh renderers gets the
        // rainbow rune shader; without a rune it does nothing.
        playerCut03.OnStart = delegate()
        {
            if (null != m_ObjRainbowRune)
            {
                MeshRenderer[] meshRenderers = m_ObjRainbowRune.GetComponentsInChildren<MeshRenderer>();
                foreach (var meshRenderer in meshRenderers)
                {
                    foreach (var material in meshRenderer.materials)
                    {
                        material.shader = Shader.Find("Custom/DropItems/RainbowRune");
                    }
                }
            }
        };

        // Stop first so the camera clip always starts from its beginning.
        camAnimaiton03.Stop();
        camAnimaiton03.Play(animation3CName);
        Animation anim03 = m_ObjGachaEffectCut03.GetComponentInChildren<Animation>();
        if (null != anim03)
        {
            anim03.Play();
            // m_bSkipCharaLast is set only for a draw with no new unit, and only once cut 3 has
            // started playing.
            if (false == isNewChara)
            {
                m_bSkipCharaLast = true;
            }
            // Unlike cuts 1 and 2, this wait ignores m_bSkipChara, so cut 3 always plays to its
            // end.
            while (anim03.isPlaying)
            {
                yield return new WaitForFixedUpdate();
            }
        }

        // Stops any Animation left running on a cut root, so nothing keeps playing after the
        // sequence ends.
        Action<GameObject> stopAnim = go =>
        {
            Animation a = go.GetComponentInChildren<Animation>();
            if (null != a)
            {
                a.Stop();
            }
        };

        stopAnim(m_ObjGachaEffectCut01);
        stopAnim(m_ObjGachaEffectCut02);
        stopAnim(m_ObjGachaEffectCut03);

        // The end flag is set only here, after all three cuts have finished and their animations
        // are stopped.
        m_bEndCharaGachaEffect = true;
    }

    private void OpenGachaResultPage()
    {
        StartCoroutine(OpenGachaResultPage_Impl());
    }

    private IEnumerator OpenGachaResultPage_Impl()
    {
        // The frontal collider is switched back on at once; the result screen's callback later
        // tests it to decide whether to act.
        Singleton<UIManager>.I.CommonUI.FrontalCollider = true;
        m_PageActing.SetActive(false);

        float time = 0.3f;
        Singleton<TransitionManager>.I.FadeOut(0f, time, null, null);
        yield return new WaitForSeconds(time);

        // Stops an effect coroutine started under this name, so it can't go on using the objects
        // destroyed below.
        StopCoroutine("OpenGachaEffectPage_Impl");

        // Each cut root and the logo are destroyed and their fields nulled, so the next reveal's
        // SafeDestroy calls find nothing left to remove.
        if (null != m_ObjGachaEffectCut01)
        {
            UnityEngine.Object.Destroy(m_ObjGachaEffectCut01);
            m_ObjGachaEffectCut01 = null;
        }

        if (null != m_ObjGachaEffectCut02)
        {
            UnityEngine.Object.Destroy(m_ObjGachaEffectCut02);
            m_ObjGachaEffectCut02 = null;
        }

        if (null != m_ObjGachaEffectCut03)
        {
            UnityEngine.Object.Destroy(m_ObjGachaEffectCut03);
            m_ObjGachaEffectCut03 = null;
        }

        if (null != m_ObjGachaEffectRarity)
        {
            UnityEngine.Object.Destroy(m_ObjGachaEffectRarity);
            m_ObjGachaEffectRarity = null;
        }

        // Both characters spawned by the reveal are de-popped through the character manager, not
        // destroyed directly.
        m_Players.ForEach(x => {
            Singleton<CharacterManager>.I.DePopCharacter(x, true);
        });
        m_Players.Clear();

        foreach (var weapon in m_Weapons)
        {
            GameObject.Destroy(weapon.gameObject);
        }
        m_Weapons.Clear();

        foreach (var weapon in m_SubWeapons)
        {
            // Entries in m_SubWeapons are null-checked before Destroy; entries in m_Weapons are
            // destroyed without a check.
            if (null != weapon)
            {
                GameObject.Destroy(weapon);
            }
        }
        m_SubWeapons.Clear();

        // The reveal's asset paths are released and the list emptied, so a later reveal won't
        // unload them a second time; garbage collection then runs whether or not anything was
        // unloaded.
        if (null != m_PathCharaEffect)
        {
            if (m_PathCharaEffect.Count > 0)
            {
                Singleton<ResourceManager>.I.Unload(m_PathCharaEffect, this);
            }
            m_PathCharaEffect.Clear();
        }
        Util.GCCollect();

        m_ObjGachaBG.SetActive(true);
        Singleton<OutGameManager>.I.Menu.CloseBottomMenu();
        m_AnimGachaBG.Play("loop");

        // The result screen is loaded from Resources, parented to this UI with its local transform
        // reset, and given this controller as its owner.
        GameObject resultObject = GameObject.Instantiate(Resources.Load("UI/Prefabs/Gacha/UI_GachaCharaResult")) as GameObject;
        resultObject.transform.parent = this.transform;
        resultObject.transform.localPosition = Vector3.zero;
        resultObject.transform.localScale = Vector3.one;
        resultObject.transform.localRotation = Quaternion.identity;
        UI_GachaCharaResult charaResult = resultObject.GetComponent<UI_GachaCharaResult>();
        charaResult.Owner = this;
        charaResult.Open(m_GachaResult, delegate(bool ret) {
            // The callback acts only while the collider is off, then turns it on for the length of
            // the request so the result screen can't start a second request meanwhile.
            if (false == Singleton<UIManager>.I.CommonUI.FrontalCollider)
            {
                Singleton<UIManager>.I.CommonUI.FrontalCollider = true;
                if (ret)
                {
                    // ret true asks for another draw. On failure the collider is turned off so the
                    // result screen can be used again; on success the screen is destroyed first.
                    // The crystal count is refreshed either way.
                    RequestCharaGacha(CurrentGachaMaster, delegate (bool b) {
                        if (false == b)
                        {
                            Singleton<UIManager>.I.CommonUI.FrontalCollider = false;
                        }
                        else
                        {
                            GameObject.Destroy(resultObject);
                            Singleton<UIManager>.I.CommonUI.FrontalCollider = false;
                        }
                        charaResult.RefreshCrystalNum();
                    });
                }
                else
                {
                    // ret false refreshes the gacha info, then removes the result screen and goes
                    // back to the character gacha page.
                    RequestGachaInfo(delegate() {
                        GameObject.Destroy(resultObject);
                        Singleton<UIManager>.I.CommonUI.FrontalCollider = false;
                        OpenCharaGachaPage();
                    });
                }
            }
        });
    }


    private void OpenGachaMultiEffectPage()
    {
        // The coroutine is started by its name string, so StopCoroutine with the same name can
        // stop it.
        StartCoroutine("OpenGachaMultiEffectPage_Impl");
    }
}
