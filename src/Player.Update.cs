/*
 * Builds and updates a Player's in-battle state: team-based bonuses from follower skills and
 * lone-wolf passives, weapon models, shadows, ground effects, shield and guard handling, and the
 * choice of animation. The team is read from one of four sources, picked in a fixed order:
 * two-player coop, four-player coop, PvP, or a local solo deck. Start finishes setup after weapons
 * are attached. Update and LateUpdate then run each frame. The per-frame work covers counters,
 * shield recovery and break timers, floor-colour effects and weapon outlines. The motion methods
 * fall back to the Sword weapon type when no weapon is equipped, where they check for one.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public partial class Player : Character
{
    /// <summary>
    /// Counts team units whose card belongs to the given tribe. In two-player coop it counts either
    /// this client's hand or the buddy's units. In four-player coop it counts the unit of each
    /// applied slot. Otherwise it counts the local hand plus the helper. For example, solo with a
    /// hand of three units, two of them in the tribe, and a helper in the tribe returns 3.
    /// </summary>
    private int CountOfCharacterType( int CharacterType )
    {
        int count = 0;

        if ( Singleton<CoopManager>.IsValid() && Singleton<CoopManager>.I.IsCoop2p )
        {
            // The unit belongs to the local deck only if its card ucId appears in the local stock.
            // If it does not, this Player stands for the partner, so the partner's unit list is
            // counted instead of the local hand.
            bool isOwnDeck = ( Singleton<GlobalDataManager>.I.m_Player.stockCards.Where( ( c ) => { return c.ucId == unit.Card.ucId; } ).Count() > 0 );
            if ( isOwnDeck == true )
            {
                foreach ( UnitModel.Param p in Singleton<GlobalDataManager>.I.m_Player.CurrentDeck.HandUnits )
                {
                    if ( p.Card.IsTribe( CharacterType ) )
                    {
                        count++;
                    }
                }
            }
            else
            {
                foreach ( UnitModel.Param p in Singleton<CoopManager>.I.buddyInfo.UnitParams )
                {
                    if ( p.Card.IsTribe( CharacterType ) )
                    {
                        count++;
                    }
                }
            }
        }
        else if ( Singleton<CoopManager>.IsValid() && Singleton<CoopManager>.I.IsCoop4 )
        {
            // Walks exactly four slots. A slot counts only if it is APPLIED and has both client
            // info and a unit param; any missing piece skips that slot without counting.
            for ( int i = 0; i < 4; i++ )
            {
                if ( Singleton<CoopManager>.I.SlotList[i].status != RoomModel.SlotInfo.Status.APPLIED )
                {
                    continue;
                }

                CoopManager.ClientInfo client = Singleton<CoopManager>.I.SlotList[i].clientInfo;
                if ( client == null )
                {
                    continue;
                }

                UnitModel.Param unit = client.UnitParam;
                if ( unit == null )
                {
                    continue;
                }

                if ( unit.Card.IsTribe( CharacterType ) )
                {
                    count++;
                }
            }
        }
        else
        {
            foreach ( UnitModel.Param p in Singleton<GlobalDataManager>.I.m_Player.CurrentDeck.HandUnits )
            {
                if ( p.Card.IsTribe( CharacterType ) )
                {
                    count++;
                }
            }
            // The helper adds at most one to the count, and only when it is present and in the
            // tribe.
            UnitModel.Param helper = Singleton<GlobalDataManager>.I.m_Helper;
            if ( helper != null )
            {
                if ( helper.Card.IsTribe( CharacterType ) )
                {
                    count++;
                }
            }
        }

        return count;
    }

    /// <summary>
    /// Folds the follower-skill bonuses into the stats built so far. It then zeroes ailment blocks
    /// that a follower makes invalid, adds probability reductions for the ailments still blockable,
    /// and prepares the condition buffs.
    /// </summary>
    private void SetupParameterFromRetinueSkill()
    {
        RetinueParamInfo info = unit.FollowersInfo;

        // Hp is read before it is overwritten, so both maximum and current become current Hp plus
        // the bonus. For example, Hp 1000 and AddHp 150 give MaxHp = Hp = 1150.
        MaxHp = Hp = Hp + info.AddHp;
        MaxSp = Sp = Sp + info.AddSp;
        AttackValue += info.AddAtk;
        defence.DefenseValue += info.AddDef;
        Hit += info.AddHit;

        // 状態異常耐性
        defence.AttributeBlock.FireBlock += (int)(info.AddFireBlockRate * 100.0f);
        // As with fire above, each rate is scaled by 100 and truncated to an int, so 0.25 adds 25
        // and 0.259 also adds 25.
        defence.AttributeBlock.WaterBlock += (int)(info.AddWaterBlockRate * 100.0f);
        defence.AttributeBlock.ThunderBlock += (int)(info.AddThunderBlockRate * 100.0f);

        // アクションスキルTP上昇率
        ActionSkillBuffRate += FollowerSkillAddActionSkillBuffRate;

        // デバフ無効
        this.followerSkillIsBurningInvalid = info.IsDebuffInvalid( Refer.RetinueSkillCategory.FlameDebuffBlock );
        // Zeroing an entry here is what makes the probability-down step below skip that ailment,
        // because that step runs only for entries still above zero.
        if ( this.followerSkillIsBurningInvalid )
        {
            defence.StatusAilmentsBlock.flame = 0;
        }

        this.followerSkillIsSlowInvalid = info.IsDebuffInvalid( Refer.RetinueSkillCategory.SlowDeBuffBlock );
        if ( this.followerSkillIsSlowInvalid )
        {
            defence.StatusAilmentsBlock.slow = 0;
        }

        this.followerSkillIsShockInvalid = info.IsDebuffInvalid( Refer.RetinueSkillCategory.ShockDebuffBlock );
        if ( this.followerSkillIsShockInvalid )
        {
            defence.StatusAilmentsBlock.shock = 0;
        }

        this.followerSkillIsPoisonInvalid = info.IsDebuffInvalid( Refer.RetinueSkillCategory.PoisionDebuffBlock );
        if ( this.followerSkillIsPoisonInvalid )
        {
            defence.StatusAilmentsBlock.poison = 0;
        }

        this.followerSkillIsDarkInvalid = info.IsDebuffInvalid( Refer.RetinueSkillCategory.DarkDebuffBlock );
        if ( this.followerSkillIsDarkInvalid )
        {
            defence.StatusAilmentsBlock.dark = 0;
        }

        this.followerSkillIsFreezeInvalid = info.IsDebuffInvalid( Refer.RetinueSkillCategory.FreezeDebuffBlock );
        if ( this.followerSkillIsFreezeInvalid )
        {
            defence.StatusAilmentsBlock.freeze = 0;
        }

        this.followerSkillIsStunInvalid = info.IsDebuffInvalid( Refer.RetinueSkillCategory.StunDebuffBlock );
        if ( this.followerSkillIsStunInvalid )
        {
            defence.StatusAilmentsBlock.faint = 0;
        }

        // デバフ確率ダウン
        if ( defence.StatusAilmentsBlock.flame > 0 ) this.followerSkillFlameBlock = info.AddDebuffBlock( Refer.RetinueSkillCategory.FlameDebuffBlock );
        // These checks read the entries just zeroed, so they must stay after the invalidation
        // block. A field whose ailment was zeroed is not assigned here and keeps its earlier
        // value.
        if ( defence.StatusAilmentsBlock.slow > 0 ) this.followerSkillSlowBlock = info.AddDebuffBlock( Refer.RetinueSkillCategory.SlowDeBuffBlock );
        if ( defence.StatusAilmentsBlock.shock > 0 ) this.followerSkillShockBlock = info.AddDebuffBlock( Refer.RetinueSkillCategory.ShockDebuffBlock );
        if ( defence.StatusAilmentsBlock.poison > 0 ) this.followerSkillPoisonBlock = info.AddDebuffBlock( Refer.RetinueSkillCategory.PoisionDebuffBlock );
        if ( defence.StatusAilmentsBlock.dark > 0 ) this.followerSkillDarkBlock = info.AddDebuffBlock( Refer.RetinueSkillCategory.DarkDebuffBlock );
        if ( defence.StatusAilmentsBlock.freeze > 0 ) this.followerSkillFreezeBlock = info.AddDebuffBlock( Refer.RetinueSkillCategory.FreezeDebuffBlock );
        if ( defence.StatusAilmentsBlock.faint > 0 ) this.followerSkillFaintBlock = info.AddDebuffBlock( Refer.RetinueSkillCategory.StunDebuffBlock );

        // 組み合わせ条件
        hpConditionBuff = info.MixedConditionBuffDict[Refer.BuffCondition.HP];
        // Base values are set only after MaxHp and MaxSp have absorbed the follower bonuses, so
        // the HP and SP condition buffs measure against the boosted maximums. Entries may be null,
        // in which case the buff is simply left unset.
        if ( hpConditionBuff != null )
        {
            hpConditionBuff.SetBaseValue( MaxHp );
        }
        spConditionBuff = info.MixedConditionBuffDict[Refer.BuffCondition.SP];
        if ( spConditionBuff != null )
        {
            // MaxSp is cast to int, so any fractional part is dropped before it becomes the base
            // value.
            spConditionBuff.SetBaseValue( (int)MaxSp );
        }
        comboConditionBuff = info.MixedConditionBuffDict[Refer.BuffCondition.Combo];
        if ( comboConditionBuff != null )
        {
            comboConditionBuff.SetBaseValue( 0 );
        }
        chanceConditionBuff = info.MixedConditionBuffDict[Refer.BuffCondition.Chance];
        if ( chanceConditionBuff != null )
        {
            chanceConditionBuff.SetBaseValue( 10000 );
        }
    }

    /// <summary>
    /// Applies a passive's lone-wolf bonus only when this unit's team has exactly one unit. Team
    /// size is read from the same mode-specific sources as the tribe count, plus a PvP branch. The
    /// bonus is then added as flat values or as rates depending on the skill's value type.
    /// </summary>
    private void AddLoneWolfUp( PassiveSkill ps )
    {
        if ( !ps.HasLoneWolfUp )
            return;

        bool isLoneWolfUp = false;

        if ( Singleton<CoopManager>.IsValid() && Singleton<CoopManager>.I.IsCoop2p )
        {
            bool isOwnDeck = ( Singleton<GlobalDataManager>.I.m_Player.stockCards.Where( ( c ) => { return c.ucId == unit.Card.ucId; } ).Count() > 0 );
            if ( isOwnDeck == true )
            {
                // With the local deck, the bonus needs a hand of exactly one unit; with the
                // partner's deck, it needs exactly one entry in the partner's unit array.
                isLoneWolfUp = ( Singleton<GlobalDataManager>.I.m_Player.CurrentDeck.HandUnits.Count == 1 );
            }
            else
            {
                isLoneWolfUp = Singleton<CoopManager>.I.buddyInfo.UnitParams.Length == 1;
            }
        }
        else if ( Singleton<CoopManager>.IsValid() && Singleton<CoopManager>.I.IsCoop4 )
        {
            // Counts applied slots that have both a client and a unit param; the bonus holds only
            // when that count is exactly 1.
            int unitAmount = 0;
            for ( int i = 0; i < 4; i++ )
            {
                if ( Singleton<CoopManager>.I.SlotList[i].status != RoomModel.SlotInfo.Status.APPLIED )
                {
                    continue;
                }

                CoopManager.ClientInfo client = Singleton<CoopManager>.I.SlotList[i].clientInfo;
                if ( client == null )
                {
                    continue;
                }

                UnitModel.Param unit = client.UnitParam;
                if ( unit == null )
                {
                    continue;
                }

                unitAmount++;
            }

            isLoneWolfUp = ( unitAmount == 1 );
        }
        else if ( Singleton<PvpManager>.IsValid() )
        {
            // Starts from the local PvP deck and switches to the opponent's deck when this unit's
            // UeId is not in the local hand. The bonus is applied only if the chosen deck exists
            // and holds one unit.
            var deckModel = Singleton<GlobalDataManager>.I.m_Player.pvp_deck;
            if ( Singleton<GlobalDataManager>.I.m_Player.pvp_deck.HandUnits.Find( ( UnitModel.Param u ) => { return u.UeId == unit.UeId; } ) == null )
            {
                deckModel = Singleton<GlobalDataManager>.I.m_Player.opp_pvp_deck;
            }
            if ( deckModel != null )
            {
                isLoneWolfUp = ( deckModel.HandUnits.Count == 1 );
            }
        }
        else
        {
            // A unit whose card is not in the current hand never gets the bonus in solo play, even
            // when the hand has one unit.
            bool notInHand = Singleton<GlobalDataManager>.I.m_Player.CurrentDeck.HandUnits.Count(x => x.UcId == unit.Card.UcId) == 0;
            if( !notInHand)
            {
                isLoneWolfUp = ( Singleton<GlobalDataManager>.I.m_Player.CurrentDeck.HandUnits.Count == 1 );
            }
        }

        if ( !isLoneWolfUp )
            return;

        // Type 0 adds the values as flat amounts. Type 1 treats them as percentages, so
        // LoneWolfUpAtk 20 adds 0.2 to atkUpRate. Any other value type adds nothing.
        switch( ps.ValueType )
        {
        case 0: // 加算値
            this.hpUpValue += ps.LoneWolfUpHp;
            this.spUpValue += ps.LoneWolfUpSp;
            this.atkUpValue += ps.LoneWolfUpAtk;
            this.defUpValue += ps.LoneWolfUpDef;
            this.hitUpValue += ps.LoneWolfUpHit;
            break;
        case 1: // 倍率
            this.hpUpRate += ps.LoneWolfUpHp / 100.0f;
            this.spUpRate += ps.LoneWolfUpSp / 100.0f;
            this.atkUpRate += ps.LoneWolfUpAtk / 100.0f;
            this.defUpRate += ps.LoneWolfUpDef / 100.0f;
            this.hitUpRate += ps.LoneWolfUpHit / 100.0f;
            break;
        }
    }

    /// <summary>
    /// A card id of zero or below never matches, so a skill slot left at 0 cannot accidentally
    /// match. A positive id matches if it equals either of the two stored ids.
    /// </summary>
    private bool isEnableParameterUpWithCharaCardId( PassiveSkill ps, int card_id )
    {
        if( card_id > 0 )
        {
            if( ps.ParameterUpWithCharaID1 == card_id ||
                ps.ParameterUpWithCharaID2 == card_id )
            {
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// 全ステータス異常の回復
    /// </summary>
    public override void RecoverAllAbnormalStatus()
    {
        // ピンチ回避の使用回数回復
        ResetMentalUpsageAtkHitCount();
        base.RecoverAllAbnormalStatus();
    }

    /// <summary>
    /// HPバーの初期化
    /// </summary>
    public override void SetupHpBar()
    {
        base.SetupHpBar();
        // The level shown on the bar comes from the unit's card.
        this.hpBar.SetupLevel( true, this.unit.Card.level );
    }

    /// <summary>
    /// HPバー上に名前表示を追加
    /// </summary>
    public void SetupName( string name )
    {
        // Without a UIManager no label is made. Every call loads and instantiates a new label
        // prefab, so calling twice leaves two labels, and nameOverhead points only at the latest.
        if( Singleton<UIManager>.IsValid() == false )
            return;
                
        nameOverhead = ( UnityEngine.Object.Instantiate( Resources.Load( "UI/Prefabs/UI_Name" ) ) as GameObject ).GetComponent<UI_Name>();
        nameOverhead.parent = this;
        nameOverhead.transform.parent = this.hpBarParentPanel.transform;	// カメラからの距離に一定化を持たせない
        nameOverhead.transform.localScale = Vector3.one;
        nameOverhead.nameLabel.text = name;
    }

    private void OnEnable()
    {
        // Runs on every enable, not just the first, so the sensor area is rebuilt each time the
        // object is re-enabled.
        this.SetupSensorArea();
    }

    // Use this for initialization
    protected override void Start()
    {
        base.Start();

        // An enemy-data entry with stageParam 5 turns this player into an NPC on team 0 that
        // targets team 1. Its HP bar is recoloured to match that team.
        if( this.stageEnemyData != null &&
            this.stageEnemyData.data.stageParam == 5 )
        {
            this.TeamID = 0;
            this.TargetId = 1;
            this.IsNPC = true;

            this.hpBar.color = Singleton<GlobalDataManager>.I.TeamColors[ this.TeamID ];
        }

        SetupShadow( 0.2f );

        // Copied once at start; the per-frame shield recovery in Update multiplies by this rate.
        this.ShieldRecoverRate = Singleton<GlobalDataManager>.I.m_Player.info.shieldRecoverRate;

        // In coop, a player that has no controller yet gets a NetworkController, so an already
        // assigned controller is kept.
        if ( Singleton<CoopManager>.I.IsCoop == true && this.controller == null )
        {
            this.controller = gameObject.AddComponent<NetworkController>();
        }

        SetupDefaultShader();

        // Weapon renderers are dropped from toonRenderers. Then, for mesh renderers whose shared
        // material is not a toon material, each instance material that is toon gets the default
        // shader, and every instance material gets the default outline colour. Reading
        // Renderer.materials in Unity gives per-renderer material copies, so shared materials are
        // left untouched.
        if ( EquipWeapon != null && EquipWeapon.model != null )
        {
            foreach ( var r in EquipWeapon.model.GetComponentsInChildren<Renderer>() )
            {
                toonRenderers.Remove( r );
            }

            var meshR = EquipWeapon.model.GetComponentsInChildren<MeshRenderer>();
            foreach ( var r in meshR )
            {
                if ( !Singleton<GraphicsManager>.I.IsToonRenderesMaterial( r.sharedMaterial ) )
                {
                    foreach ( var m in r.materials )
                    {
                        if ( Singleton<GraphicsManager>.I.IsToonRenderesMaterial( m ) )
                        {
                            m.shader = GetDefaultShader();
                        }

                        m.SetColor( "_OutlineColor", Character.defaultOutlineColor );
                    }
                }
            }
        }

        // Same treatment for the second model used by two-handed weapon types.
        if( EquipWeapon != null && EquipWeapon.model2 != null )
        {
            foreach( var r in EquipWeapon.model2.GetComponentsInChildren<Renderer>() )
            {
                toonRenderers.Remove( r );
            }

            var meshR = EquipWeapon.model2.GetComponentsInChildren<MeshRenderer>();
            foreach ( var r in meshR )
            {
                if ( !Singleton<GraphicsManager>.I.IsToonRenderesMaterial( r.sharedMaterial ) )
                {
                    foreach ( var m in r.materials )
                    {
                        if ( Singleton<GraphicsManager>.I.IsToonRenderesMaterial( m ) )
                        {
                            m.shader = GetDefaultShader();
                        }

                        m.SetColor( "_OutlineColor", Character.defaultOutlineColor );
                    }
                }
            }
        }

        if ( EquipWeapon != null )
        {
            // Extends the limit by a fraction of itself. For example, a limit of 0.2 with a rate
            // of 0.5 becomes 0.3.
            justTouchAttackLimit += (justTouchAttackLimit * JustTouchTimeUpRate);
        }

        // Raised last, after shield, controller, shader and weapon setup are done.
        if( this.OnStart != null )
        {
            this.OnStart();
        }
    }

    public void SetupWeapon( WeaponModel.Param sourceParam )
    {
        // The skill category is recorded before the old weapon is cleaned up. It is then kept even
        // though the weapon object is replaced.
        skill3category = sourceParam.weaponSkillCategory1;
        CleanupWeapon();
        EquipWeapon = new Weapon();
        EquipWeapon.SetupParameter( sourceParam );

        PostSetupWeapon();
    }

    // 武器モデルのセットアップ
    public override void SetupWeapon( int id )
    {
        CleanupWeapon();
        EquipWeapon = new Weapon();
        EquipWeapon.SetupModel( id );
        // The type is the id divided by 10000 with integer division, so an id of 30005 gives type
        // value 3.
        EquipWeapon.type = (Refer.WeaponType)(id / 10000);

        PostSetupWeapon();
    }

    /// <summary>
    /// Parents the weapon models to the hand anchors by weapon type. Bow goes to the left hand;
    /// Glove and DoubleSword also put the second model in the left hand; other listed types use the
    /// right. It then matches each model's layer to the player and resets its local transform. A
    /// type not listed keeps its current parent but still gets the reset.
    /// </summary>
    private void PostSetupWeapon()
    {
        if ( EquipWeapon.model )
        {
            switch ( EquipWeapon.type )
            {
            case Refer.WeaponType.Sword:
                EquipWeapon.model.transform.parent = attachHandR;
                break;
            case Refer.WeaponType.Bow:
                EquipWeapon.model.transform.parent = attachHandL;
                break;
            case Refer.WeaponType.Spear:
                EquipWeapon.model.transform.parent = attachHandR;
                break;
            case Refer.WeaponType.Rod:
                EquipWeapon.model.transform.parent = attachHandR;
                break;
            case Refer.WeaponType.Glove:
                EquipWeapon.model.transform.parent = attachHandR;
                EquipWeapon.model2.transform.parent = attachHandL;
                break;
            case Refer.WeaponType.Axe:
                EquipWeapon.model.transform.parent = attachHandR;
                break;
            case Refer.WeaponType.DoubleSword:
                EquipWeapon.model.transform.parent = attachHandR;
                EquipWeapon.model2.transform.parent = attachHandL;
                break;
            case Refer.WeaponType.RiderLance:
                EquipWeapon.model.transform.parent = attachHandR;
                break;
            }

            if( EquipWeapon.type == Refer.WeaponType.Glove )
            {
                EquipWeapon.model2.gameObject.layer = gameObject.layer;
                EquipWeapon.model2.transform.localPosition = Vector3.zero;
                EquipWeapon.model2.transform.localRotation = Quaternion.identity;
                // The negative x scale mirrors the left-hand glove so it reads as the opposite
                // hand of the right one.
                EquipWeapon.model2.transform.localScale = new Vector3( -1.0f, 1.0f, 1.0f );
            }
            else if ( EquipWeapon.type == Refer.WeaponType.DoubleSword )
            {
                EquipWeapon.model2.gameObject.layer = gameObject.layer;
                EquipWeapon.model2.transform.localPosition = Vector3.zero;
                EquipWeapon.model2.transform.localRotation = Quaternion.identity;
                EquipWeapon.model2.transform.localScale = Vector3.one;
            }

            EquipWeapon.model.gameObject.layer = gameObject.layer;

            EquipWeapon.model.transform.localPosition = Vector3.zero;
            EquipWeapon.model.transform.localRotation = Quaternion.identity;
            EquipWeapon.model.transform.localScale = Vector3.one;
        }

        // Set even when no model loaded, so the weapon always knows its user after setup.
        EquipWeapon.user = this;
    }

    public void CleanupWeapon()
    {
        // Safe to call repeatedly: once the weapon is cleared it does nothing.
        if ( EquipWeapon != null )
        {
            EquipWeapon.CleanupModel();
            EquipWeapon = null;
        }
    }

    public void ShowWeapon()
    {
        // Toggles both models independently, so a one-model weapon only touches the first; with no
        // weapon it does nothing.
        if( EquipWeapon != null )
        {
            if( null != EquipWeapon.model )
            {
                EquipWeapon.model.SetActive( true );
            }

            if( null != EquipWeapon.model2 )
            {
                EquipWeapon.model2.SetActive( true );
            }
        }
    }

    public void HideWeapon()
    {
        if( EquipWeapon != null )
        {
            if( null != EquipWeapon.model )
            {
                EquipWeapon.model.SetActive( false );
            }

            if( null != EquipWeapon.model2 )
            {
                EquipWeapon.model2.SetActive( false );
            }
        }
    }

    // 感知エリアの設定
    public override void SetupSensorArea()
    {
        // A radius of zero or below means no sensor area is set up at all.
        float radius = this.GetSensorRadius();
        if ( radius <= 0.0f )
        {
            return;
        }
        // とりあえず、陣営に関わらず、表示\n赤、にするので、TeamIdを 0 にして、Relationship.Infos[0].color を渡します(超強引)
        SetupSensorArea( Relationship.Infos[0].color, 360.0f, radius );
    }

    private void SearchShadows( Transform parent, ref List<GameObject> list )
    {
        // Bone names searched under the given parent; the matches become the shadow list.
        var shadowPath = new string[]{"Foot_R", "Foot_L", "Spine", "Hand_L", "Hand_R", "Head"};
        this.SearchShadows( shadowPath, parent, ref list );
    }

    private void SearchShadowRoot( Transform parent, ref List<GameObject> list )
    {
        // Root-level shadow object names, kept in a separate list from the per-bone shadows.
        var shadowRootPath = new string[]{"ShadowRoot", "Shadow(Clone)"};
        this.SearchShadows( shadowRootPath, parent, ref list );
    }

    public override GameObject SetupShadow( float radius )
    {
        // The search runs lazily when the list is empty. If it finds nothing, the list stays empty
        // and the search repeats on the next call.
        if( shadows.Count == 0 )
        {
            SearchShadows( myTransform, ref shadows );
        }
        return base.SetupShadow( radius );
    }

    public void SetShadowVisible( bool isVisible )
    {
        if( shadows.Count == 0 )
        {
            SearchShadows( myTransform, ref shadows );
        }

        // Each found shadow is toggled; an empty search result makes this a no-op.
        shadows.ForEach(x => 
            {
                x.gameObject.SetActive( isVisible );
            }
        );
    }

    public void SetShadowRootVisible( bool isVisible )
    {
        if( rootShadows.Count == 0 )
        {
            // Same lazy search as above, but fills rootShadows from the root names.
            SearchShadowRoot( myTransform, ref rootShadows );
        }

        rootShadows.ForEach(x => 
            {
                x.gameObject.SetActive( isVisible );
            }
        );
    }

    // Update is called once per frame
    protected override void Update()
    {
        base.Update();

        ControllWeapon();
        UpdateGroundAttribute();
        if ( Singleton<InGameManager>.IsValid() || Singleton<PvpManager>.IsValid() )
        {
            // Next(0, 10000) returns 0 to 9999, so after the +1 randomValue lies in 1 to 10000
            // inclusive.
            this.randomValue = random.Next( 0, 10000 ) + 1;
            UpdateCounter();
            UpdateNonTargetingTimer();
            UpdateParameter();
            UpdateHpRegeneration();
            UpdateNoDamage();
            UpdatePuppet();
            UpdateAttracted();
        }
        // Recovers a fraction of the maximum per second of 3D time. For example, max 100, rate 0.1
        // and a delta of 0.016 add 0.16 per frame, clamped to the range 0 to max. No recovery
        // happens while the shield is broken.
        if ( this.IsShieldBreak == false && this.ShieldValue < this.ShieldValueMax )
        {
            ShieldValueFloat += (ShieldValueMax * ShieldRecoverRate * Singleton<TimeManager>.I.DeltaTime3D);
            ShieldValueFloat = Mathf.Clamp( (float)ShieldValueFloat, 0.0f, ShieldValueMax );
        }
        // The break timer counts down on 3D time. The recovery check above runs earlier in the
        // frame, so recovery resumes on the frame after the break ends.
        if ( this.IsShieldBreak == true )
        {
            ShieldBreakTime -= Singleton<TimeManager>.I.DeltaTime3D;
            if ( ShieldBreakTime <= 0.0f )
            {
                ShieldBreakTime = 0.0f;
                this.IsShieldBreak = false;
            }
        }
        // Guarding is cancelled in several cases. For a local player in InGame, it is cancelled
        // without a UserController. In PvP, it is cancelled without a PvpAIController or while the
        // shield is broken. For a network copy, it is cancelled when the coop manager exists and
        // the stage has not started.
        if ( isShielding == true )
        {
            if ( IsStandalone == true || IsOriginal == true )
            {
                if ( Singleton<InGameManager>.IsValid() )
                {
                    UserController uc = this.controller as UserController;
                    if ( uc == null )
                    {
                        SetShielding( false, true );
                    }
                }
                else if ( Singleton<PvpManager>.IsValid() )
                {
                    PvpAIController pvpAIController = this.controller as PvpAIController;
                    if ( pvpAIController == null )
                    {
                        SetShielding( false, true );
                    }
                    else
                    {
                        if ( this.IsShieldBreak == true )
                        {
                            SetShielding( false, true );
                        }
                    }
                }
            }
            else
            {
                if ( Singleton<CoopManager>.IsValid() && Singleton<CoopManager>.I.IsInStage() == false )
                {
                    //ミッション開始前にガードした場合の対策
                    SetShielding( false, true );
                }
            }
        }
        UpdateShieldEffect();

        // ジャスガ
        UpdateJustGurd();

        // At most one of the two touch updates runs per frame, and the first flag takes
        // precedence.
        if ( IsTouchableOnSkill == true )
        {
            UpdateTouchableStateOnSkill();
        }
        else if ( IsTouchableOnSkill2 == true )
        {
            UpdateTouchableStateOnSkill2();
        }

        // AIBattle制御
        m_IsInOrderMove = false;

        // The flag is cleared every frame and set only while a skill plays with manual direction.
        // It becomes true when the stick's squared length exceeds 1, so a length of exactly 1 does
        // not count. When it is false, the target is looked up again.
        if ( controller != null && IsSkillPlaying && m_IsManualDirection )         
        {
            UserController uc = controller as UserController;
            if ( uc != null )
            {
                m_IsInOrderMove = ( uc.virtualStick.StickDirection.sqrMagnitude > 1.0f );
            }

            if ( !m_IsInOrderMove )
            {
                LookupTarget();
            }
        }

    }

    /// <summary>
    /// Records the position before any move, so prevFramePosition is updated even on frames where
    /// movement is skipped.
    /// </summary>
    public override void UpdatePosition()
    {
        // Base.Updateの座標更新をスキップするよう定義
        prevFramePosition = myTransform.position;
        if ( this.IsIgnoreMove )
        {
            myTransform.position = prevFramePosition;
            return;
        }
        base.UpdatePosition();
    }

    protected override void OnFallDown()
    {
        // Players created from stage enemy data use the base fall handling; all others are moved
        // to the stage start.
        if( this.stageEnemyData != null )
        {
            base.OnFallDown();
            return;
        }

        Vector3 position = Vector3.zero;
        bool isFuture;

        if ( Singleton<StageManager>.IsValid() )
        {
            Transform startTransform = Singleton<StageManager>.I.GetStartTransform( out isFuture );
            if ( startTransform != null )
            {
                // The start point is raised by 0.01. Without a StageManager or a start transform,
                // the target stays at the world origin.
                position = startTransform.position + Vector3.up * 0.01f;
            }
        }

        // Moves through the CharacterController by the offset from the current position, rather
        // than setting the transform directly.
        characterController.Move( position - transform.position );
    }

    // Update is called once per frame
    protected override void LateUpdate()
    {
        // Does nothing outside play mode.
        if ( !Application.isPlaying )
        {
            return;
        }

        base.LateUpdate();

        if ( EquipWeapon != null )
        {
            // The outline width is pushed onto toon weapon materials every frame, so the weapon
            // outline follows changes to outLineSize.
            if ( EquipWeapon.model != null && EquipWeapon.shaderType1 == GraphicsManager.ShaderType.Toon )
            {
                EquipWeapon.renderer.material.SetFloat( "_Outline", outLineSize );
            }

            if( EquipWeapon.model2 != null && EquipWeapon.shaderType2 == GraphicsManager.ShaderType.Toon )
            {
                EquipWeapon.renderer2.material.SetFloat( "_Outline", outLineSize );
            }
        }
    }

    public override string GetAnimePath()
    {
        return "Character/Animations/Player";
    }

    /// <summary>
    /// Sets the slip and poison flags from the floor colour under the player. All four early exits
    /// clear both flags and also skip the cooldown countdown at the end. These exits cover no stage
    /// manager, no field model, not playing, and flying.
    /// </summary>
    private void UpdateGroundAttribute()
    {
        if ( Singleton<StageManager>.IsValid() == false )
        {
            this.isSlipping           = false;
            this.isGroundDamaged      = false;
            return;
        }

        if( !Singleton<StageManager>.I.FieldModel )
        {
            this.isSlipping           = false;
            this.isGroundDamaged      = false;
            return;
        }

        if( Singleton< StageManager >.I.StateContext.CurrentState is StageManagerStatePlaying == false )
        {
            this.isSlipping           = false;
            this.isGroundDamaged      = false;
            return;
        }
        if ( this.IsFlying() )
        {
            this.isSlipping           = false;
            this.isGroundDamaged      = false;
            return;
        }

        // The colour is sampled at the player's x and z position on the field's attribute map.
        Color32 color = Singleton<StageManager>.I.FieldModel.GetAttributeColor( myTransform.position.x, myTransform.position.z );

        // On first contact with either poison colour, a sure-hit attack box is built from the
        // stage's attack id, if the table has it, and applied to this player. The damage flag and
        // the 1-second cooldown are set even when the attack data is missing.
        if ( color.Equals( new Color32( 200, 128, 255, 255 ) ) ||
             color.Equals( _spPoisonColor ) )  // 新紫色毒床
        {
            // 毒吹き出し
            if ( !this.isGroundDamaged )
            {
                if ( AttackTable.Datas.ContainsKey( Singleton<StageManager>.I.CurrentStage.data.atkId ) )
                {
                    AttackTable.Data _e = AttackTable.Datas[ Singleton<StageManager>.I.CurrentStage.data.atkId ];
  
                    AttackCollision _c = AttackCollision.CreateAttackBoxCollision( null, Singleton<StageManager>.I.FieldModel.gameObject, _e, 0, base.transform.position, new Vector3( 0.5f, 0.5f, 0.5f ), string.Empty, 0.1f );
                    _c.attack.IsSurehit = true;
                    BeHurt( base.gameObject, _c );
                }

                this.isGroundDamaged = true;
                this.groundDamageCounter = 1.0f;			// 毒ダメージを受けたら、1秒は再度受けない
            }
        }

        // Slipping holds only while on the slip colour and neither teleporting nor appearing; any
        // other case clears it that same frame.
        if ( color.Equals( sripTileColor ) &&
               !IsTelepo() && !IsAppearing )  // 滑り床
        {
            this.isSlipping = true;
        }
        else
        {
            this.isSlipping = false;
        }

        // カウンタ
        if ( this.isGroundDamaged )
        {
            // On the frame poison hits, the counter is set to 1.0 and then decremented right away.
            // With a delta of 0.016 it leaves 0.984, and once it reaches zero or below the player
            // can be poisoned again.
            this.groundDamageCounter -= Singleton<TimeManager>.I.DeltaTime3D;
            if ( this.groundDamageCounter <= 0.0f )
            {
                this.isGroundDamaged = false;
                this.groundDamageCounter = 0.0f;
            }
        }
    }

    private void ControllWeapon()
    {
        if ( EquipWeapon != null )
        {
            EquipWeapon.UpdateTrail();
        }
    }

    public override void Move()
    {
        // A fresh move state is built on every call from the current speed and direction,
        // replacing the current state.
        PlayerStateMove newState = new PlayerStateMove( this );
        newState.Setup( this.MoveSpeed, this.MoveDirection, false );
        this.StateContext.SetState( newState, true );
    }

    public void Idle()
    {
        // Shorthand for idling outside skill-waiting mode.
        Idle( false );
    }

    public override void Idle( bool isSkillWaitingMode )
    {
        base.Idle( isSkillWaitingMode );
    }

    public override void IdleFromAction( int skillId, float actionTimer )
    {
        base.IdleFromAction( skillId, actionTimer );
    }

    public void CounterIdle( float time )
    {
        // Each call creates a new effect and overwrites the stored reference to any previous one.
        this.counterTime = time;
        this.counterEffect = Singleton<EffectManager>.I.Create( EffectManager.Effect.CounterIdle, this.transform );
        this.counterEffect.Parent = this.transform;
    }

    public void CounterStart()
    {
        // The buff starts only when the counter buff flag is set and a handler is attached.
        if ( hasCounterBuff == true && OnCounterBuff != null )
        {
            OnCounterBuff.OnBuffStart();
        }
    }

    // アイドルアニメーション再生.
    public override void PlayMotionIdle()
    {
        base.PlayMotionIdle();

        // Falls back to Sword when no weapon is equipped; carrying picks the carry variant of
        // idle.
        Refer.WeaponType weaponType = Refer.WeaponType.Sword;
        if( EquipWeapon != null )
        {
            weaponType = EquipWeapon.type;
        }

        if( isCarrying() == true )
        {
            Motion.CrossFadeCarryIdle( animation, motionType, weaponType, jobStyleScene, ref currentAnimationName );
        }
        else
        {
            Motion.CrossFadeIdle( animation, motionType, weaponType, jobStyleScene, ref currentAnimationName );
        }
    }

    // アイドル溜めアニメーション再生.
    public override void PlayMotionIdleCharge()
    {
        base.PlayMotionIdleCharge();

        Refer.WeaponType weaponType = Refer.WeaponType.Sword;
        if ( EquipWeapon != null )
        {
            weaponType = EquipWeapon.type;
        }

        // A charge mode of -1 plays the normal charge; any other value plays the special charge.
        if ( chargeMode == -1 )
        {
            Motion.CrossFadeCharge( animation, weaponType, jobStyleScene, ref currentAnimationName );
        }
        else
        {
            Motion.CrossFadeSpecialCharge( animation, weaponType, jobStyleScene, ref currentAnimationName );
        }
    }

    // アイドルモーションに向けたスタン.
    public override void PlayMotionIdleStun()
    {
        Refer.WeaponType weaponType = Refer.WeaponType.Sword;
        if( EquipWeapon != null )
        {
            weaponType = EquipWeapon.type;
        }

        // While carrying, the carry idle is played instead of the faint motion.
        if( isCarrying() == true )
        {
            Motion.CrossFadeCarryIdle( animation, motionType, weaponType, jobStyleScene, ref currentAnimationName );
        }
        else
        {
            Motion.CrossFadeFaint( animation, weaponType, jobStyleScene, ref currentAnimationName );
        }
    }

    // エマージェンシーデトゥア遷移.
    public override void PlayMotionEmergencyDetour()
    {
        Refer.WeaponType weaponType = Refer.WeaponType.Sword;
        if( EquipWeapon != null )
        {
            weaponType = EquipWeapon.type;
        }

        Motion.CrossFadeEmergencyDetour( animation, weaponType, jobStyleScene, ref currentAnimationName );
    }

    // ステップインへの移行.
    public override void PlayMotionStepIn()
    {
        // Reads EquipWeapon.type directly, so a weapon must be equipped before this runs; the same
        // holds for the skill-waiting motion below.
        Motion.CrossFadeStepIn( animation, EquipWeapon.type, jobStyleScene, ref currentAnimationName );
    }

    // スキル待機への移行.
    public override void PlayMotionSkillWaiting()
    {
        Motion.CrossFadeSkillWaiting( animation, EquipWeapon.type, jobStyleScene, ref currentAnimationName );
    }

    // 歩きアニメーション再生.
    public override void PlayMotionWalk()
    {
        base.PlayMotionWalk();

        // This local motionType comes from the unit's card, defaulting to 1 when the unit or card
        // is missing. It hides the field of the same name used by the idle motions. The run motion
        // below works the same way, and both need an equipped weapon.
        int motionType = 1;
        if( unit != null && unit.Card != null )
        {
            motionType = (int)unit.Card.motionType;
        }

        if( isCarrying() == true )
        {
            Motion.CrossFadeCarryWalk( animation, motionType, this.EquipWeapon.type, jobStyleScene, ref currentAnimationName );
        }
        else
        {
            Motion.CrossFadeWalk( animation, motionType, this.EquipWeapon.type, jobStyleScene, ref currentAnimationName );
        }
    }

    // 溜め歩きアニメーション再生.
    public override void PlayChargeWalk()
    {
        Refer.WeaponType weaponType = Refer.WeaponType.Sword;
        if( EquipWeapon != null )
        {
            weaponType = EquipWeapon.type;
        }

        if ( chargeMode == -1 )
        {
            // As with idle charge, -1 selects the normal charge walk and any other mode the
            // special one.
            Motion.CrossFadeChargeWalk( animation, weaponType, jobStyleScene, ref currentAnimationName);
        }
        else
        {
            Motion.CrossFadeSpecialChargeWalk( animation, weaponType, jobStyleScene, ref currentAnimationName );
        }
    }

    // 走りアニメーション再生.
    public override void PlayMotionRun()
    {
        base.PlayMotionRun();

        int motionType = 1;
        if( unit != null && unit.Card != null )
        {
            motionType = (int)unit.Card.motionType;
        }

        if( isCarrying() == true )
        {
            Motion.CrossFadeCarryRun( animation, motionType, this.EquipWeapon.type, jobStyleScene, ref currentAnimationName );
        }
        else
        {
            Motion.CrossFadeRun( animation, motionType, this.EquipWeapon.type, jobStyleScene, ref currentAnimationName );
        }
    }

    // 被ダメアニメーション再生.
    public override void PlayMotionDamage()
    {
        base.PlayMotionDamage();

        // Needs an equipped weapon, since the weapon type is read without a fallback.
        Motion.CrossFadeDamage( animation, this.EquipWeapon.type, jobStyleScene, ref currentAnimationName );
    }

    // 勝利モーション再生.
    public override void PlayMotionWin()
    {
        // The special case bypasses the weapon lookup and plays a fixed action instead.
        if( IsXiaoXin )
        {
            PlayMotionWin_XiaoXin();
            return;
        }
        // The win action is looked up by the Base domain and the weapon type; the swing motion
        // below uses the Swing domain the same way.
        string actionName = Motion.GetActionNameByType( (int)IdStorage.Domain.Base, 0, (int)(this.EquipWeapon.type), jobStyleScene );
        PlayActionPath( actionName, Character.ActingActionMode.Normal );
    }
    private void PlayMotionWin_XiaoXin()
    {
        string actionName = "act_01000032";//デビルメイユニを勝利モーション
        PlayActionPath( actionName, Character.ActingActionMode.Normal );
    }

    // 醍醐味(空ぶり)再生.
    public void PlayMotionSwing()
    {
        string actionName = Motion.GetActionNameByType( (int)IdStorage.Domain.Swing, 0, (int)(this.EquipWeapon.type), jobStyleScene );
        PlayActionPath( actionName, Character.ActingActionMode.Normal );
    }
}
