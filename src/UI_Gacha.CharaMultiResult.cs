/*
 * Plays the character cut scene for each entry of a multi-draw character gacha, then clears that
 * scene away and opens the multi-draw result screen. The cut-scene coroutine walks
 * m_GachaResult.order and rebuilds the cut-03 effect and rarity logo for each entry. For each
 * entry it spawns a character, picks its animations and chooses rarity visuals, then waits for the
 * animation, a one-second hold or a skip. m_bSkipChara is cleared at its start, and once it turns
 * true the loop ends early. OpenGachaResultMultiPage_Impl fades out, stops both effect coroutines
 * by name, destroys the shared effect objects, characters and weapons, and shows a result view
 * whose callback either draws again or returns to the character gacha page. Two properties expose
 * the last weapon gacha info, with a tutorial fallback for its id.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public partial class UI_Gacha : UIController
{
    #region CharaGachaEffect

    IEnumerator OpenGachaMultiEffectPage_CutScene_Desent()
    {
        // Cleared here so a skip from an earlier run does not cut this run short; the waits below
        // poll it.
        m_bSkipChara = false;
        string pathGachaEffectCut03 = "OutGame/CharacterGacha/Prefabs/CharacterGacha_eleven_Cut03.prefab";
        string pathGachaEffectRarity = "OutGame/CharacterGacha/Prefabs/logo_rarity.prefab";
        int elem_count = 0;
        foreach (var order in m_GachaResult.order)
        {
            elem_count++;
            GachaExeModel.PresentItem item = null;
            // An entry counts as a "new character" only when no present item has the same iId.
            // Otherwise it is treated as a rune present and shown with a default-weapon body.
            item = m_GachaResult.presentItems.Find(o => o.iId == order.iId);
            bool isNewChara = (null == item);
            UnitModel.Param unit = null;
            if (isNewChara)
            {
                // Searches every deck. The `?? unit` keeps an earlier match when a later deck
                // lacks the card, so the last deck containing it wins.
                foreach (var deck in Singleton<GlobalDataManager>.I.m_Player.decks)
                {
                    unit = deck.units.Find(o => o.Card.cId == order.cId) ?? unit;
                }
            }
            else
            {
                // Present entries build a throwaway unit from the order's card, with the default
                // weapon for its weapon type, so the spawn and animation lookups below have a
                // weapon type to use.
                unit = new UnitModel.Param();
                unit.Card = order.card;
                unit.Weapon = WeaponModel.GetDefaultWeapon(unit.Card.WeaponType);
            }
            
            int rarity = 0;

            string animation2Name = Motion.GetAnimationNameByType(6, 0, 0, CardModel.Param.JobStyleScene.Gacha);
            string animation3SName = string.Empty;
            string animation3LName = string.Empty;
            string animation3CName = string.Empty;
            
            // The three effect objects are reused across loop iterations, so the previous entry's
            // instances are destroyed before new ones are made.
            if (m_ObjGachaEffectCut03 != null)
            {
                GameObject.Destroy(m_ObjGachaEffectCut03);
                m_ObjGachaEffectCut03 = null;
            }
            
            if (m_ObjGachaEffectRarity != null)
            {
                GameObject.Destroy(m_ObjGachaEffectRarity);
                m_ObjGachaEffectRarity = null;
            }

            if (m_ObjRainbowRune != null)
            {
                GameObject.Destroy(m_ObjRainbowRune);
                m_ObjRainbowRune = null;
            }
            
            // Both prefabs must already be in m_assets.results under these exact paths. A missing
            // key makes the dictionary lookup throw.
            m_ObjGachaEffectCut03 = GameObject.Instantiate(m_assets.results[pathGachaEffectCut03].asset as GameObject) as GameObject;
            m_ObjGachaEffectRarity = GameObject.Instantiate(m_assets.results[pathGachaEffectRarity].asset as GameObject) as GameObject;

            Animation camAnimaiton03 = m_ObjGachaEffectCut03.transform.FindChild("gacha_cut03_camera").GetComponent<Animation>();
            Animation bgAnimaiton03 = m_ObjGachaEffectCut03.transform.FindChild("gacha_cut03_sakaba").GetComponent<Animation>();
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

            // Everything starts hidden so the whole scene can be set up and then shown at once.
            objLightBack03Star2.gameObject.SetActive(false);
            objLightBack03Star3.gameObject.SetActive(false);
            objLightBack03Star4.gameObject.SetActive(false);
            m_ObjGachaEffectCut03.gameObject.SetActive(false);
            m_ObjGachaEffectRarity.gameObject.SetActive(false);
            
            if (isNewChara)
            {
                // The three names share one base from the character's motion and weapon type. Only
                // the suffix differs: _s is the start clip, _l the loop queued after it, and _cam
                // the camera clip.
                animation3SName = Motion.GetAnimationNameByType(3, (int)unit.Card.motionType, (int)unit.Weapon.WeaponType, CardModel.Param.JobStyleScene.Gacha) + "_s";
                animation3LName = Motion.GetAnimationNameByType(3, (int)unit.Card.motionType, (int)unit.Weapon.WeaponType, CardModel.Param.JobStyleScene.Gacha) + "_l";
                animation3CName = Motion.GetAnimationNameByType(3, (int)unit.Card.motionType, (int)unit.Weapon.WeaponType, CardModel.Param.JobStyleScene.Gacha) + "_cam";
                rarity = unit.Card.rarity;
            }
            else
            {
                // Present entries use the common motion 12 instead of the character's own. The
                // camera clip ignores the weapon type (passes 0).
                animation3SName = Motion.GetAnimationNameByCommon(12, 0, (int)unit.Weapon.WeaponType, CardModel.Param.JobStyleScene.Gacha) + "_s";
                animation3LName = Motion.GetAnimationNameByCommon(12, 0, (int)unit.Weapon.WeaponType, CardModel.Param.JobStyleScene.Gacha) + "_l";
                animation3CName = Motion.GetAnimationNameByCommon(12, 0, 0, CardModel.Param.JobStyleScene.Gacha) + "_cam";
                rarity = item.rar;

                // 回転するルーンをロード.
                string runePath = ItemModel.GetModelPath(order.iId);
                List<string> path = new List<string>();
                path.Add(runePath);
                // Waits for the async load to finish before the synchronous Load below, so the
                // rune model is in memory when it is instantiated.
                yield return StartCoroutine(Singleton<ResourceManager>.I.LoadAsync(path, this, null, true, false, true));
                m_ObjRainbowRune = GameObject.Instantiate(Singleton<ResourceManager>.I.Load(runePath)) as GameObject;
            }
            
            // The character is spawned on the effect's layer and parented at the cut-03 root with
            // an identity local transform, so the cut-03 camera frames it.
            Player playerCut03 = Singleton<CharacterManager>.I.PopGachaCharacter(unit, Vector3.zero, Quaternion.identity, m_ObjGachaEffectCut03.layer);
            playerCut03.StateContext.SetState(null, true);
            playerCut03.transform.parent = m_ObjGachaEffectCut03.transform;
            playerCut03.transform.localPosition = Vector3.zero;
            playerCut03.transform.localScale = Vector3.one;
            playerCut03.transform.localRotation = Quaternion.identity;
            
            // ルーンのガチャは武器を外してルーンをくっつける.
            if (null != m_ObjRainbowRune && !isNewChara)
            {
                playerCut03.CleanupWeapon();
                m_ObjRainbowRune.transform.parent = playerCut03.AttachHandR;
                m_ObjRainbowRune.transform.localPosition = Vector3.zero;
                m_ObjRainbowRune.transform.localScale = Vector3.one;
                m_ObjRainbowRune.transform.localRotation = Quaternion.identity;
            }

            // The event component gets the rarity logo and, in the switch below, the back-light
            // object for this rarity.
            var event3 = playerCut03.gameObject.AddComponent<GachaCharacterEvent>();
            event3.ObjLogo = m_ObjGachaEffectRarity;
            event3.CId = unit.Card.cId;

            playerCut03.animation.AddClip(Singleton<CharacterManager>.I.LoadCharacterAnimation(animation3SName), animation3SName);
            playerCut03.animation.AddClip(Singleton<CharacterManager>.I.LoadCharacterAnimation(animation3LName), animation3LName);

            // Kept inactive until the rarity objects are configured.
            playerCut03.gameObject.SetActive(false);

            // 演出用レアリティ準備
            objRearityStar1.SetActive(false);
            objRearityStar2.SetActive(false);
            objRearityStar3.SetActive(false);
            objRearityStar4.SetActive(false);
            objRearityStar5.SetActive(false);
            objRearityRainbow1.SetActive(false);
            objRearityRainbow2.SetActive(false);
            objRearityRainbow3.SetActive(false);

            //レアリティごとの演出用オブジェクトを生成
            switch (rarity)
            {
                case 1:
                    {
                        event3.ObjBackLight = objLightBack03Star2;
                        if (isNewChara)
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
                        break;
                    }
                case 2:
                    {
                        event3.ObjBackLight = objLightBack03Star2;
                        if (isNewChara)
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
                        break;
                    }
                case 3:
                    {
                        event3.ObjBackLight = objLightBack03Star3;
                        if (isNewChara)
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
                        break;
                    }
                case 4:
                    {
                        event3.ObjBackLight = objLightBack03Star4;
                        if (isNewChara)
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
                        break;
                    }
                // Catches every other value, including 0 and anything above 4, and shows the
                // five-star or top rainbow logo.
                default:
                    {
                        event3.ObjBackLight = objLightBack03Star4;
                        if (isNewChara)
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
                        break;
                    }
            }

            m_ObjGachaEffectCut03.gameObject.SetActive(true);
            playerCut03.gameObject.SetActive(true);

            // Stopping first resets any clip from spawn. The start clip then plays once and the
            // loop clip cross-fades in after it ends.
            playerCut03.animation.Stop();
            playerCut03.animation.Play(animation3SName);
            playerCut03.animation.CrossFadeQueued(animation3LName);

            // アニメーションイベントを検知出来ないので開始されたタイミングで処理
            playerCut03.OnStart = () =>
            {
                // Replaces the shader on every material of every mesh in the rune with the rainbow
                // rune shader. It runs in the character's start callback, so the swap happens when
                // the character starts and not while it is hidden.
                if (null != m_ObjRainbowRune)
                {
                    MeshRenderer[] renders = m_ObjRainbowRune.GetComponentsInChildren<MeshRenderer>();
                    foreach (var render in renders)
                    {
                        foreach(var mat in render.materials)
                        {
                            mat.shader = Shader.Find("Custom/DropItems/RainbowRune");
                        }
                    }
                }
            };
            
            camAnimaiton03.Stop();
            camAnimaiton03.Play(animation3CName);

            // Takes the first Animation found on the cut-03 object or its children. That one
            // drives the wait below.
            Animation anim03 = m_ObjGachaEffectCut03.GetComponentInChildren<Animation>();

            if (anim03 != null)
            {
                anim03.Play();
                // Polls each fixed update until that animation stops or a skip is requested.
                while (anim03.isPlaying && !m_bSkipChara)
                    yield return new WaitForFixedUpdate();
            }
            // After a full play, holds the finished shot for one second. On skip, breaks out of
            // the loop and leaves the current effect objects in place for the result page to
            // destroy.
            if (!m_bSkipChara)
            {
                yield return new WaitForSeconds(1.0f);
            }
            else
            {
                break;
            }

            // Stops the cut's driving animation before the next entry destroys and rebuilds the
            // cut-03 object.
            Action<GameObject> stopAnim = go => 
            {
                Animation anim = go.GetComponentInChildren<Animation>();
                if (anim != null)
                {
                    anim.Stop();
                }
            };
            stopAnim(m_ObjGachaEffectCut03);
        }
        // One extra second after the last entry unless the run was skipped; a skip jumps past it.
        if (!m_bSkipChara)
        {
            yield return new WaitForSeconds(1.0f);
        }
    }

    private void OpenGachaResultMultiPage()
    {
        // Starts the page build as a coroutine because it waits for the fade-out.
        StartCoroutine(OpenGachaResultMultiPage_Impl());
    }
   
    private IEnumerator OpenGachaResultMultiPage_Impl()
    {
        // Set true here and kept true through the transition. The result callback below only acts
        // while it is false.
        Singleton<UIManager>.I.CommonUI.FrontalCollider = true;
        m_PageActing.SetActive(false);

        // Fades out over 0.3 seconds and waits that long, so the teardown below happens behind the
        // faded screen.
        float time = 0.3f;
        Singleton<TransitionManager>.I.FadeOut(0.0f, time, null, null);
        yield return new WaitForSeconds(time);

        // The effect coroutines are stopped by name before their objects are destroyed, so they
        // are not left working on destroyed objects.
        StopCoroutine("OpenGachaMultiEffectPage_Impl");
        StopCoroutine("OpenGachaMultiEffectPage_CutScene_Desent");
        if (m_ObjGachaEffectCut01 != null)
        {
            GameObject.Destroy(m_ObjGachaEffectCut01);
            m_ObjGachaEffectCut01 = null;
        }
        if (m_ObjGachaEffectCut02 != null)
        {
            GameObject.Destroy(m_ObjGachaEffectCut02);
            m_ObjGachaEffectCut02 = null;
        }
        if (m_ObjGachaEffectCut03 != null)
        {
            GameObject.Destroy(m_ObjGachaEffectCut03);
            m_ObjGachaEffectCut03 = null;
        }
        if (m_ObjGachaEffectRarity != null)
        {
            GameObject.Destroy(m_ObjGachaEffectRarity);
            m_ObjGachaEffectRarity = null;
        }
        // Each spawned character goes back through the character manager before the list is
        // emptied.
        m_Players.ForEach((Player x) => {
            Singleton<CharacterManager>.I.DePopCharacter(x, true);
        });
        m_Players.Clear();
        foreach (var weapon in m_Weapons)
        {
            Destroy(weapon.gameObject);
        }
        m_Weapons.Clear();
        // Sub-weapon entries may already be gone, so each is null-checked before Destroy.
        foreach (var weapon in m_SubWeapons)
        {
            if (weapon != null)
            {
                Destroy(weapon);
            }
        }
        m_SubWeapons.Clear();
        // Effect resources are unloaded only when some paths are recorded; the list is cleared
        // either way so a later run starts empty.
        if (m_PathCharaEffect != null)
        {
            if (m_PathCharaEffect.Count > 0)
            {
                Singleton<ResourceManager>.I.Unload(m_PathCharaEffect, this);
            }
            m_PathCharaEffect.Clear();
        }
        Util.GCCollect();
        
        // The background and weapon background are loaded for the result view.
        List<string> paths = new List<string>();
        paths.Add(m_pathGachaBG);
        paths.Add(m_pathGachaWeaponBG);

        // ライティングを演出用に修正
        Singleton<GraphicsManager>.I.lightDirection = new Vector4(-0.5f, -0.1f, -1.0f, 0.0f);

        // ガチャ時のエフェクトが終了してローディング後にViewControllerが生えてくるフロー
        LoadResourcesAfterGachaAnim(paths, (bool b) => {

            m_ObjGachaBG.SetActive(true);
            Singleton<OutGameManager>.I.Menu.CloseBottomMenu();
            m_AnimGachaBG.Play("loop");
        });

        // The result view is loaded from Resources and parented under this controller with an
        // identity local transform.
        GameObject resultObject = GameObject.Instantiate(Resources.Load("UI/Prefabs/Gacha/UI_GachaCharaResultMulti")) as GameObject;
        resultObject.transform.parent = this.transform;
        resultObject.transform.localPosition = Vector3.zero;
        resultObject.transform.localScale = Vector3.one;
        resultObject.transform.localRotation = Quaternion.identity;

        UI_GachaCharaResultMulti charaResult = resultObject.GetComponent<UI_GachaCharaResultMulti>();
        charaResult.Owner = this;
        // ret true means draw again; any other value reloads the gacha info and returns to the
        // character gacha page.
        charaResult.Open(m_GachaResult, (ret) =>
        {
            // Acts only while FrontalCollider is false, then sets it true at once. A second
            // callback before the request finishes is therefore ignored.
            if (Singleton<UIManager>.I.CommonUI.FrontalCollider == false)
            {
                Singleton<UIManager>.I.CommonUI.FrontalCollider = true;
                if (ret == true)
                {
                    RequestCharaGacha(CurrentGachaMaster, (res) =>
                    {
                        // On failure the result view stays and only FrontalCollider is released.
                        // On success the view is destroyed first.
                        if (res == false)
                        {
                            // エラーかユーザーデータが変わっていたらお知らせして無しで
                            Singleton<UIManager>.I.CommonUI.FrontalCollider = false;
                        }
                        else
                        {
                            GameObject.Destroy(resultObject);
                            Singleton<UIManager>.I.CommonUI.FrontalCollider = false;
                        }

                        // クリスタル数の更新
                        charaResult.RefreshCrystalNum();
                    });
                }
                else
                {
                    // The result view is destroyed only after the gacha info comes back, and then
                    // the character gacha page is reopened.
                    RequestGachaInfo(() =>
                    {
                        GameObject.Destroy(resultObject);
                        Singleton<UIManager>.I.CommonUI.FrontalCollider = false;
                        OpenCharaGachaPage();
                    });
                }
            }
        });
    }

    /// <summary>
    /// Returns TUTORIAL when no weapon gacha info has been stored yet. Otherwise returns the stored
    /// info's Id.
    /// </summary>
    public GachaWeaponInfoModel.Param.Info.GACHA_INDEX LastWeaponGachaId
    {
        get
        {
            if (null == lastWeaponGachaInfo)
            {
                return GachaWeaponInfoModel.Param.Info.GACHA_INDEX.TUTORIAL;
            }
            else
            {
                return lastWeaponGachaInfo.Id;
            }
        }
    }
    /// <summary>
    /// Returns the stored info as is, which may be null; LastWeaponGachaId covers that case with
    /// its fallback.
    /// </summary>
    public GachaWeaponInfoModel.Param.Info LastWeaponGachaInfo
    {
        get
        {
            return lastWeaponGachaInfo;
        }
    }
    #endregion
}
