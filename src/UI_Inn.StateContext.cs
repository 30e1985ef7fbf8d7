/*
 * Runs the inn screen of UI_Inn as a state machine and manages the room background, the weapon
 * shop and the four character models placed in the room. StateContext.ChangeState asks the current
 * State_Base to close. Only in that close callback does it hide every place object and build the
 * next state by reflection from the State enum name, and it may chain further changes from flags
 * in GlobalDataManager's environment. LoadAsyncBG must have created the four CharacterInfo slots
 * before LoadAsyncCharacter assigns units to them and spawns models. WalkCharacter moves those
 * slots with an iTween named "walk", and Cleanup destroys what the loads created.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using TodoListDataStore;
using ValraLix;
using ValraLix.Net;
using ValraLix.Net.API;
using GameDataStore;
using ValraLix.Web;
using XUnity = UnityTools;
using XArgsPair = System.Collections.Generic.KeyValuePair<string, string>;

public partial class UI_Inn : UIController
{
    public class StateContext : UIInnStateContext<State_Base>
    {
        /// <summary>
        /// The UI_Inn whose place objects SetupState toggles; it is copied into every state object
        /// that SetupState creates.
        /// </summary>
        public UI_Inn owner;

        /// <summary>
        /// m_CurrentState is set at the start of ChangeState, before the previous state has
        /// finished closing, so for a while it can name a state whose object has not been built
        /// yet.
        /// </summary>
        public State m_OldState;
        public State m_CurrentState;

        public void ChangeState( State state )
        {
            m_OldState = m_CurrentState;

            m_CurrentState = state;

            try
            {
                // State is the state object held by the base context; on the very first change it
                // is null, so the new state is set up directly with no close step.
                if( this.State != null )
                {
                    // The continuation runs whenever Close invokes it: State_Base.Close calls it
                    // at once, while an override can hold it back, for example until an exit
                    // animation ends.
                    this.State.Close( state , () =>
                    {
                        //次のステートのステート処理を開始
                        SetupState( state );

                        //インに戻ってきたら蔵を開ける
                        if( state == UI_Inn.State.InnTop
                            && Singleton<GlobalDataManager>.I.m_Environment.autoOpenCardEditInn )
                        {
                            // The flag is cleared before the nested ChangeState so that the next
                            // return to InnTop does not open card edit again; the nested call then
                            // closes the InnTop state that was just set up.
                            Singleton<GlobalDataManager>.I.m_Environment.autoOpenCardEditInn = false;
                            ChangeState( UI_Inn.State.InnCardEdit );
                        }

                        //インに戻ってきたら武器を開ける
                        if( state == UI_Inn.State.InnTop
                            && Singleton<GlobalDataManager>.I.m_Environment.autoOpenWeapon )
                        {
                            Singleton<GlobalDataManager>.I.m_Environment.autoOpenWeapon = false;
                            ChangeState( UI_Inn.State.InnWeaponEdit );
                        }

                        //  ソウルボードを開ける
                        if( Singleton<GlobalDataManager>.I.m_Environment.autoOpenSoulBoard )
                        {
                            Singleton<GlobalDataManager>.I.m_Environment.autoOpenSoulBoard = false;
                            // This check does not test the target state, so a pending soul board
                            // request opens the enhance tree for the character at placement 0 on
                            // any state change.
                            owner.ShowEnhanceTree( owner.GetCharacterInfoByPlacementIndex( 0 ).m_Character , owner.m_InnUnitBar.m_Unit , () =>
                            {
                                if( Singleton<GlobalDataManager>.I.m_Tutorial.IsUnitEnahnaceTutorial() == false )
                                {
                                }
                            } );
                        }
                    } );
                }
                else
                {
                    SetupState( state );
                }
            }
            catch( System.Exception e )
            {
            }
        }

        private void SetupState( State state )
        {
            // All eleven place objects are hidden so the incoming state starts from a blank layout
            // and has to activate whatever it needs itself.
            owner.m_PlaceInnTop.SetActive( false );
            owner.m_PlaceInnCardEdit.SetActive( false );
            owner.m_PlaceInnFollowerEdit.SetActive( false );
            owner.m_PlaceInnWeaponEdit.SetActive( false );
            owner.m_PlaceWeapon.SetActive( false );
            owner.m_PlaceWeaponTop.SetActive( false );
            owner.m_PlaceWeaponCreate.SetActive( false );
            owner.m_PlaceWeaponSell.SetActive( false );
            owner.m_PlaceWeaponTrade.SetActive( false );
            owner.m_PlaceCardTrade.SetActive( false );
            owner.m_PlaceCardTradeExec.SetActive( false );

            //ステート名から正しいステートを作ります
            System.Type t = System.Type.GetType( "UI_Inn+State_" + state.ToString() );
            // Type.GetType names nested types with "+", so State.InnTop resolves to
            // UI_Inn.State_InnTop; a State value with no matching State_ class gives a null type,
            // and CreateInstance throws on it.
            State_Base s = System.Activator.CreateInstance( t ) as State_Base;
            s.owner = owner;

            // State_Base.OnEnter forwards to Open, so a state's own setup lives in its Open
            // override.
            this.State = s;
        }
    }

    /// <summary>
    /// Base for every inn state: the button hooks do nothing by default and only need overriding
    /// where a state reacts to input.
    /// </summary>
    public class State_Base : UIInnState
    {
        public UI_Inn owner;

        public virtual void OnButton( GameObject buttonObj )
        {
        }

        public virtual void OnButtonPress( GameObject buttonObj )
        {

        }

        public virtual void OnButtonRelease( GameObject buttonObj )
        {

        }

        public virtual void OnButtonDragOut( GameObject buttonObj )
        {

        }

        public override void OnEnter()
        {
            Open();
        }

        public virtual void Open()
        {

        }

        /// <summary>
        /// By default the completion runs immediately, so a state without an exit transition hands
        /// over to the next state synchronously.
        /// </summary>
        public virtual void Close( State nextState , System.Action onComplete )
        {
            if( onComplete != null )
            {
                onComplete();
            }
        }
    }

    /// <summary>
    /// Adds no behaviour; it only gives a State value named None a class that SetupState's
    /// reflection lookup can find.
    /// </summary>
    public class State_None : State_Base
    {
    }

    public class State_InnEnter : State_Base
    {
        public override void Open()
        {
            Singleton<OutGameManager>.I.Menu.CloseTopMenu();
            Singleton<OutGameManager>.I.Menu.CloseBottomMenu();

            owner.m_PlaceInn.SetActive( true );

            owner.m_InnBGCamera.gameObject.SetActive( true );

            owner.m_WeaponShop.SetCameraActive( false );

            //  キャラクタ位置再割り振り
            var Infos = owner.m_InnCharacterInfos.OrderBy( w =>
            {
                return w.IsValid() ? w.m_Index : owner.m_InnCharacterInfos.Count;
            } );
            foreach( var i in Infos.Select( ( v , i ) => new { v , i } ) )
            {
                // Each slot's placement goes back to its fixed m_Index, undoing any rearrangement
                // made on the previous visit.
                i.v.m_PlacementIndex = i.v.m_Index;
            }

            // InnTop is entered only once the "IN" clip has stopped playing or the Animation has
            // been destroyed.
            owner.PlayAnimation( owner.m_InnBGAnimation , "IN" , () =>
            {
                //画面を降ろして、インの操作画面を表示。　画面を降ろし終わればインのトップステートへ
                owner.m_StateContext.ChangeState( State.InnTop );
            } );
        }
    }

    public partial class State_InnTop : State_Base
    {
        private List< GameObject >  m_TutorialFingers   = new List< GameObject >();
        private GameObject          m_TutorialFinger;

        private UI_SimpleTalk m_SimpleTalk;
    }

    //walk character
    private void WalkCharacter( CharacterInfo info , Vector3 pos , float time = .0f )
    {
        if( info == null )
        {
            return;
        }

        // oldPosition is rewritten by the update closure every moving frame, so the facing always
        // follows the latest frame's movement.
        var oldPosition = info.m_CharacterParent.transform.localPosition;
        var start = 	new System.Action(() =>
        {
            	if (info.m_Character != null)
            	{
                		Motion.CrossFadeRun(info.m_Character.animation, (int)info.m_Character.unit.Card.motionType, info.m_Character.EquipWeapon.type, info.m_Character.jobStyleScene, ref info.m_Character.currentAnimationName);
           		}
        });
        var update = 	new System.Action(() =>
        {
			var local_pos = info.m_CharacterParent.transform.localPosition;
            var dif = local_pos - oldPosition;
            // A frame without movement keeps the current facing; without this return, Atan2(0,0)
            // would give 0 and snap the character to −90°.
            if( dif.sqrMagnitude <= 0 )
            {
                return;
            }
            // Example: moving along +z gives dif (0,0,1), Atan2 gives 90°, r is 0 and the facing
            // stays forward; moving along +x gives 0°, r is −90, and AngleAxis(−90, down) turns a
            // model facing +z toward +x.
            var radian = Mathf.Atan2( dif.z , dif.x );
            var a = radian * Mathf.Rad2Deg;
            var r = ( a - 90.0f );
            if (info.m_Character != null)
            {
                info.m_Character.TargetRotate = Quaternion.AngleAxis( r , Vector3.down );
            }
            oldPosition = info.m_CharacterParent.transform.localPosition;
        });
        var complete = 	new System.Action(() =>
        {
            // On arrival the character faces rotation 0 again, returns to idle, and its parent is
            // set exactly to pos.
            var degree = 0;
            if (info.m_Character != null)
            {
                info.m_Character.TargetRotate = Quaternion.AngleAxis(degree, Vector3.down);
                Motion.CrossFadeIdleForInn( info.m_PlacementIndex , info.m_Character.animation , (int)info.m_Character.unit.Card.motionType , info.m_Character.EquipWeapon.type , info.m_Character.jobStyleScene, ref info.m_Character.currentAnimationName);
            }
            info.m_CharacterParent.transform.localPosition = pos;

        } );
        // This is an exact comparison, so only an unset time or an explicit 0 chooses speed mode.
        if( time == .0f )
        {
            iTween.MoveTo( info.m_CharacterParent.gameObject , iTween.Hash(
                                    "name" , "walk"
                                    ,"position" , pos
                                    , "speed" , this.m_TestCharacterWalkSpeed
                                    , "islocal" , true
                                    , "movetopath" , false
                                    , "easetype" , iTween.EaseType.linear
                                    , "onstart" , start
                                    , "onupdate" , update
                                    , "oncomplete" , complete ) );
        }
        else
        {
            iTween.MoveTo( info.m_CharacterParent.gameObject , iTween.Hash(
                                    "name" , "walk"
                                    ,"position" , pos
                                    , "time" , time
                                    , "islocal" , true
                                    , "movetopath" , false
                                    , "easetype" , iTween.EaseType.linear
                                    , "onstart" , start
                                    , "onupdate" , update
                                    , "oncomplete" , complete ) );
        }
    }

    /// <summary>
    /// Returns true if any iTween component on the player's own GameObject has the name "walk"
    /// given by WalkCharacter.
    /// </summary>
    private bool IsWalkingCharacter( Player player )
    {
        var itweens = new List< iTween >( player.gameObject.GetComponents< iTween >() );

        foreach( var itween in itweens )
        {
            if( itween._name == "walk" )
            {
                return true;
            }
        }

        return false;

    }

    //hand character rotation
    private void CharacterRotate( float angle )
    {
        // Only the character at placement 0 turns, and the rotation builds up: two calls with 10
        // add 20° about the down axis.
        var TopInfo = GetCharacterInfoByPlacementIndex( 0 );

        if( TopInfo == null ||  TopInfo.m_Character == null )
        {
            return;
        }
        var r = Quaternion.AngleAxis( angle , Vector3.down );
        TopInfo.m_Character.TargetRotate *= r;

    }

    private void CharacterEmotion( int placementIndex )
    {
        var info = GetCharacterInfoByPlacementIndex( placementIndex );

        if( info == null )
        {
            return;
        }

        if( info.m_Character == null )
        {
            return;
        }
        // Only an idle character reacts, so a tap during another motion is ignored.
        if( info.m_Character.StateContext.CurrentState is CharacterStateIdle == false )
        {
            return;
        }

        // Range(0,100) returns 0–99, so 50–99 plays DaildyRandom7 and 0–49 plays DaildyRandom6, an
        // exact even split.
        Singleton<SoundManager>.I.PlayVoice( info.m_Character.unit.Card.cardId , UnityEngine.Random.Range(0,100) >= 50 ? SoundManager.VoiceType.DaildyRandom7
                                                                                       : SoundManager.VoiceType.DaildyRandom6 );

        info.m_Character.PlayMotionSwing();
    }


    private void PlayAnimation( Animation anim , string index , System.Action onComplete )
    {
        StartCoroutine( this.PlayAnimation_Impl( anim , index , onComplete ) );
    }

    /// <summary>
    /// Polls at the end of each frame; onComplete is invoked without a null check, so callers must
    /// always pass one.
    /// </summary>
    private IEnumerator PlayAnimation_Impl( Animation anim , string index , System.Action onComplete )
    {
        anim.Play( index );
        while( anim != null &&  anim.isPlaying == true )
        {
            yield return new WaitForEndOfFrame();
        }
        onComplete();
    }

    /// <summary>
    /// Returns null when no slot holds that placement index.
    /// </summary>
    private CharacterInfo GetCharacterInfoByPlacementIndex( int placementIndex )
    {
        int i = GetCharacterInfoIndexByPlacementIndex( placementIndex );
        if( i < 0 )
        {
            return null;
        }
        return m_InnCharacterInfos[ i ];
    }

    private int GetCharacterInfoIndexByPlacementIndex( int placementIndex )
    {
        // Linear scan; if two slots share a placement index, the first one in the list wins.
        foreach( var i in m_InnCharacterInfos.Select( ( v , i ) => new { v , i } ) )
        {
            if( i.v.m_PlacementIndex == placementIndex )
            {
                return i.i;
            }
        }
        return -1;
    }

    /// <summary>
    /// Runs in two phases: first it synchronously matches slot i to units[i], then a coroutine
    /// loads the data and spawns any missing models.
    /// </summary>
    public void LoadAsyncCharacter( List<UnitModel.Param> units , System.Action onComplete = null )
    {
        //読み込んだユニットを記憶しておく
        m_LastHandUnitUeIds.Clear();
        foreach( var u in units )
        {
            // Records the loaded units' ueIds in the order of the list passed in.
            m_LastHandUnitUeIds.Add( u.ueId );
        }

        //入れ替え対象を入れ替える
        for( var i = 0; i < m_InnCharacterInfos.Count; i++ )
        {
            var info = m_InnCharacterInfos[ i ];

            if( i < units.Count )
            {
                var unit = units[ i ];
                var modelPath = unit.Card.GetModelPath( CardModel.Param.JobStyleScene.Inn );

                //　違うユニットを参照してたら作り直す
                if( info.m_UeId != unit.ueId || info.m_ModelPath != modelPath )
                {
                    if( info.m_Character != null )
                    {
                        Destroy( info.m_Character.gameObject );

                        info.m_Character = null;
                    }
                    info.m_UeId = unit.ueId;
                    info.m_ModelPath = modelPath;
                }
            }
            else
            {
                // Slots beyond the unit count are emptied; with three units and four slots, slot 3
                // ends up with empty ueId and path.
                if( info.m_Character != null )
                {
                    Destroy( info.m_Character.gameObject );

                    info.m_Character = null;
                }
                info.m_UeId = string.Empty;
                info.m_ModelPath = string.Empty;
            }
        }

        StartCoroutine( this.LoadAsyncCharacter_Impl( units , onComplete ) );
    }
    /// <summary>
    /// Which loader runs depends on the current scene; only the Pvpdeck branch receives the unit
    /// list.
    /// </summary>
    private IEnumerator LoadAsyncCharacter_Impl( List<UnitModel.Param> units , System.Action onComplete )
    {
        if( Singleton<OutGameManager>.I.GetCurrentScene() == OutGameManager.Scene.Pvpdeck )
        {
            yield return StartCoroutine( Singleton<CharacterManager>.I.LoadUnitsForInn( units ) );
        }
        else
        {
            yield return StartCoroutine( Singleton<CharacterManager>.I.LoadAsyncHandUnits() );
        }

        for( int i = 0 ; i < m_InnCharacterInfos.Count ; i++ )
        {
            var info = m_InnCharacterInfos[ i ];
            var unit = info.m_Unit;
            // Models are spawned only for slots that LoadAsyncCharacter emptied or never filled
            // and that now have a unit.
            if( info.m_Character == null && unit != null)
            {
                Player player = Singleton<CharacterManager>.I.PopInnCharacter( unit , Vector3.zero , Quaternion.identity , LayerMask.NameToLayer( "Player" ) );
                info.m_Character = player;
                info.m_Character.animation.cullingType = AnimationCullingType.AlwaysAnimate;
                player.transform.parent = info.m_CharacterParent.transform;
                player.transform.localPosition = Vector3.zero;
                player.transform.localRotation = Quaternion.identity;
                // The model is scaled by 6 under its slot parent.
                player.transform.localScale = new Vector3( 6f , 6f , 6f );
                player.ShadowRoot.SetActive( true );
                // A trigger capsule 1 high with radius 0.2, centred at 0.5, spans local y 0 to 1
                // before the ×6 scale.
                var cc = player.gameObject.AddComponent<CapsuleCollider>();
                cc.isTrigger = true;
                cc.height = 1.0f;
                cc.radius = 0.2f;
                cc.center = new Vector3( 0f , 0.5f , 0f );
                // For IsXiaoXin models the collider centre is raised slightly and the model is
                // lowered by 0.2.
                if( player.IsXiaoXin )
                {
                    cc.center = new Vector3( 0f , 0.54f , 0f );
                    player.transform.localPosition = new Vector3( 0f , -0.2f , 0f );
                }

                // プリロードされているアニメーションがデフォルトになるのでそれ以外の場合に再生する
                if( !Motion.IsPlaying( player.animation , player.currentAnimationName ) )
                {
                    Motion.PlayIdleForInn( info.m_PlacementIndex , player.animation , (int)player.unit.Card.motionType , player.EquipWeapon.type , player.jobStyleScene , ref player.currentAnimationName );
                }
            }
        }

        //なぜかインのモデルがちらつくのを防ぐため
        yield return new WaitForEndOfFrame();
        // Three frames pass in total before onComplete runs.
        yield return new WaitForEndOfFrame();
        yield return new WaitForEndOfFrame();

        if( onComplete != null )
        {
            onComplete();
        }
    }

    public void SetOverAll( bool isActiveOverAll )
    {
        m_OverAll.gameObject.SetActive( isActiveOverAll );
    }

    /// <summary>
    /// Each of the two loads starts only if its object is missing; its flag stays false until the
    /// load callback finishes, and Cleanup checks those flags.
    /// </summary>
    public void LoadAsyncBG()
    {
        if( m_InnBG == null )
        {
            m_bRoomLoaded = false;

            var pathKey = GAME_GLOBAL.IsHD() ? "OutGame/MyRoom/myroom.prefab" : "OutGame/MyRoom/myroom_SD.prefab";

            Singleton<ResourceManager>.I.LoadAsyncRequest( pathKey , this , asset =>
            {
                m_InnBG = Instantiate( asset.asset ) as GameObject;

                m_InnBGRenderers = m_InnBG.GetComponentsInChildren< Renderer >();

                //BGの準備
                m_InnBGAnimation = m_InnBG.GetComponentInChildren<Animation>();
                m_InnBG.transform.parent = Singleton< OutGameManager >.I.transform;
                m_InnBG.transform.localScale = Vector3.one;
                m_InnBG.transform.localPosition = Vector3.zero;

                var cameras = new List<Camera>( m_InnBG.GetComponentsInChildren<Camera>() );
                // The first camera found is the background camera and the last one is the player
                // camera; a prefab with a single camera would use it for both.
                m_InnBGCamera = cameras.First();
                m_InnPlayerCamera = cameras.Last();

                m_InnBG.gameObject.SetActive( false );

                //キャラ座標用オブジェクトの準備
                for( int i = 0; i < 4; i++ )
                {
                    var info = new CharacterInfo();
                    info.m_Index = info.m_PlacementIndex = i;

                    var p = new GameObject();
                    p.transform.parent = m_InnBG.transform;
                    p.transform.localScale = Vector3.one;
                    p.transform.localPosition = CharacterInfo.PosTopCharaIn;
                    p.name = "CharacterParent" + i;

                    info.m_CharacterParent = p;

                    m_InnCharacterInfos.Add( info );
                }

                m_bRoomLoaded = true;
            } , true , false, true);
        }

        if( m_WeaponShop == null )
        {
            m_bShopLoaded = false;

            //  直近の装備武器を初期化
            Singleton<GlobalDataManager>.I.m_LastEnhancedWeapon = null;

            Singleton<ResourceManager>.I.LoadAsyncRequest( "OutGame/WeaponShop/weaponshop_v3.prefab" , this , asset =>
            {
                var g = Instantiate( asset.asset ) as GameObject;
                g.transform.parent = Singleton< OutGameManager >.I.transform;
                g.transform.localScale = Vector3.one;
                g.transform.localPosition = Vector3.right * 50f; //inn.prefabと同じ座標にいるので絶対に隠れてしまうので、ずらす。
                var MatDisposer = g.AddComponent< MaterialDisposer >();
                
                m_WeaponShop = g.GetComponent<UI_WeaponShop>();

                m_WeaponShop.gameObject.SetActive( false );

                m_bShopLoaded = true;
            } , true , false, true);
        }
    }

    /// <summary>
    /// BG textures are unloaded first, while the renderer array still exists; only objects whose
    /// load callback finished are destroyed.
    /// </summary>
    public void Cleanup()
    {
        CleanUpBGMaterial();

        Singleton<ResourceManager>.I.Unload( this );
        if( m_bShopLoaded )
        {
            Destroy( m_WeaponShop.gameObject );
            m_WeaponShop = null;
        }
        if( m_bRoomLoaded )
        {
            Destroy( m_InnBG.gameObject );
            m_InnBG = null;
        }

        DestroyUIPrefab();
    }

    private IEnumerator PreLoadEffectForSD() {
        // Does nothing unless asset bundles are in use.
        if( !NetworkManager.UseAssetBundle ) { yield break; }

        List< int > effectIds = new List< int >();
        EffectManager.PriorEffectTable priorEffectTable = new EffectManager.PriorEffectTable();

        for( int i = 0; i < priorEffectTable.ef_Inn.Length; ++i ) {
            effectIds.Add( priorEffectTable.ef_Inn[ i ] );
        }
        
        bool isExec = true;
        Singleton< EffectManager >.I.PreLoadEffectForNeed( effectIds , () => { isExec = false; } );
        // Waits for the preload callback, then three more frames, before forcing garbage
        // collection.
        while( isExec ) { yield return new WaitForEndOfFrame(); }
        yield return new WaitForEndOfFrame();
        yield return new WaitForEndOfFrame();
        yield return new WaitForEndOfFrame();

        Util.GCCollect();
    }

    /// <summary>
    /// Unloads the main texture of every material on the cached room renderers, then drops the
    /// array so a second call does nothing.
    /// </summary>
    private void CleanUpBGMaterial()
    {
        if( m_InnBGRenderers != null )
        {
            foreach( var r in m_InnBGRenderers )
            {
                foreach( var m in r.materials )
                {
                    Resources.UnloadAsset( m.mainTexture );
                }
            }
        }
        m_InnBGRenderers = null;
    }
}
