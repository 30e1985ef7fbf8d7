/*
 * Coordinates scene changes for a Unity game through one singleton. On wake it sends a device
 * activation request to the server. On start it shows a boot loading animation, once per process,
 * and then switches to the start scene chosen by BootSceneChecker. Each scene change runs as a
 * coroutine with these steps: collect the UI atlases under UIManager, destroy every object tagged
 * SceneObject except the one named Common, record the previous and current scene, release audio,
 * assets and atlases, wait several frames with a collection, and load the new scene additively.
 * ShutLoading can end the boot wait early; OpenLoading's flag check keeps that from triggering a
 * second scene change.
 */
using System.Collections;
using System.Collections.Generic;
using UI;
using UnityEngine;

/// <summary>
/// シーンマネージャー
/// </summary>
public class SceneManager : Singleton<SceneManager>
{
    /// <summary>シーン</summary>
    public enum Scene
    {
        /// <summary>No scene yet (the scene before the first change).</summary>
        None,

        /// <summary>共通</summary>
        Common,

        /// <summary>アウトゲーム</summary>
        OutGame,

        /// <summary>インゲーム</summary>
        InGame,

        /// <summary>街</summary>
        Town,

        /// <summary>ステージエディタ</summary>
        StageEditor,

        /// <summary>アクションエディタ</summary>
        ActionEditor,

        /// <summary>空アウトゲーム</summary>
        EmptyScene,

        /// <summary>ai入りpvp</summary>
        Pvpai,

        /// <summary>MAX</summary>
        Max,
    }

    /// <summary>開いたかどうか.falseでオープンする</summary>
    public bool ISShutLoading = false;

    //読み込みステップ
    private SDK_Loading_Step ls;

    /// <summary>
    /// Request body for the activation call; its three fields are filled in
    /// ActiveDeviceMsgToServer.
    /// </summary>
    public class ActiveDevice
    {
        public string idfa;
        public string platformId;
        public string deviceId;
    }

    /// <summary>
    /// Response type for the activation call; Param carries only a success flag.
    /// </summary>
    [System.Serializable]
    public class RecivieActiveDev : BaseModel
    {
        [System.Serializable]
        public class Param
        {
            public bool success;
        }

        public Param result = null;
    }

    /// <summary>
    /// Relative endpoint path handed to NetworkManager.Request.
    /// </summary>
    private string ActiveURL = "ajax/active/log";

    /// <summary>
    /// Matched by exact atlas.name when entering InGame; atlases with these names have their
    /// texture and sprite material unloaded.
    /// </summary>
    private string[] DeleteAtlasNames = new string[]
    {
        "Inn Atlas",
        "Menu Atlas",
        "Menu Language jpn Atlas",
        "Town Atlas",
        "Portal Atlas",
        "Area Atlas",
        "Card Atlas",
        "Friend Atlas",
        "Friend Language jpn Atlas",
        "Town Language jpn Atlas",
        "Portal Language jpn Atlas",
        "SoulBoard Atlas",
        "SoulBoard Language jpn Atlas",
    };

    /// <summary>
    /// Static, so it outlives any one SceneManager instance; OpenLoading clears it on its first
    /// run, so the timed animation plays only once per process.
    /// </summary>
    public static bool isFirstStartGame = true;//起動した際に一度だけ起動する

    /// <summary>現在のシーン</summary>
    public static Scene CurrentScene { get; private set; }

    /// <summary>一つ前のシーン</summary>
    public static Scene OldScene { get; private set; }

    /// <summary>
    /// アウトゲームの画面に遷移
    /// </summary>
    /// <param name="scene"></param>
    public static void ChangeOutGame(OutGameManager.Scene scene)
    {
        // 探索クエスト消去
        Singleton<GlobalDataManager>.I.isExploreQuest = false;

        // An existing OutGameManager switches screens in place; otherwise the OutGame scene is
        // loaded with the requested screen as its default.
        if (Singleton<OutGameManager>.IsValid())
        {
            Singleton<OutGameManager>.I.ChangeScene(scene, true);
        }
        else
        {
            if (Singleton<InGameManager>.IsValid())
            {
                // Frees the in-game manager's resources before leaving in-game for out-game.
                Singleton<ResourceManager>.I.Unload(Singleton<InGameManager>.I);
            }

            // Set before ChangeScene so the value is already stored when the OutGame scene load
            // begins.
            OutGameManager.m_DefaultScene = scene;
            ChangeScene(Scene.OutGame);
        }
    }

    protected override void Awake()
    {
        base.Awake();
        // Registration is started here, independent of the loading and scene-change coroutines.
        StartCoroutine(ActiveDeviceMsgToServer());
    }

    private IEnumerator ActiveDeviceMsgToServer()
    {
        // Device IDs are read only after the first frame has finished.
        yield return new WaitForEndOfFrame();

        ActiveDevice sendActDev = new ActiveDevice();
        sendActDev.idfa = NetworkNative.getNativeIDFA();
        sendActDev.platformId = GAME_DEFINE.PLATFORM_ID.ToString();
        sendActDev.deviceId = NetworkNative.getUniqueDeviceId();

        // The response callback is empty, so the result of this request has no effect here.
        Singleton<NetworkManager>.I.Request<ActiveDevice, RecivieActiveDev>(
            ActiveURL,
            sendActDev,
            delegate (RecivieActiveDev r) {
            },
            string.Empty,
            ArenaRetryWindow.Type.Close
        );

    }

    /// <summary>
    /// シーン変更
    /// </summary>
    /// <param name="scene"></param>
    public static void ChangeScene(Scene scene)
    {
        // Without a live instance the requested scene is ignored and the Common scene is loaded by
        // name instead.
        if (Singleton<SceneManager>.IsValid())
        {
            Singleton<SceneManager>.I.ChangeSceneEx(scene);
        }
        else
        {
            Application.LoadLevel(Scene.Common.ToString());
        }
    }

    private void Start()
    {
        // Started by string name, because ShutLoading stops it with StopCoroutine("OpenLoading"),
        // which only matches coroutines started by name.
        StartCoroutine("OpenLoading");
    }





    private IEnumerator OpenLoading()
    {
        // Forms the Resources path "SDK/Loading_SDK_GALNOVO_Other" for the loading prefab.
        string sdkName = "SDK_GALNOVO_Other";


        GameObject g = null;
        GameObject ginst = null;

        if( isFirstStartGame )
        {
            // Total wait is the sum of loadingTimeArry; for {1.5, 2, 0.5} the coroutine waits 4
            // seconds.
            float sumTime = 0;

            //起動した際に一度だけ起動する
            isFirstStartGame = false;

            g = ((GameObject)Resources.Load("SDK/Loading_" + sdkName));
            ginst = (GameObject)Instantiate(g);

            // The prefab must have a child named "Texture" carrying SDK_Loading_Step, or this line
            // throws.
            ls = ginst.transform.FindChild("Texture").GetComponent<SDK_Loading_Step>();

            //ローディングの総演出時間を求める
            for (int i = 0; i < ls.loadingTimeArry.Length; i++)
            {
                sumTime = sumTime + ls.loadingTimeArry[i];
            }
            yield return new WaitForSeconds(sumTime);
        }
        else
        {
            // Later instances skip the animation and wait a single frame.
            yield return new WaitForEndOfFrame();
        }


        // Checked after the waits, so a ShutLoading call made during the animation is seen here.
        yield return new WaitForEndOfFrame();


        //こちらの読み込み演出が終わる前に読み込みが終わった時の処理
        if (ISShutLoading)
        {
            // ShutLoading already requested the start scene, so returning here avoids a second
            // change.
            yield break;
        }

        g = null;
        ls = null;

        // ginst is non-null only on the first run, when the prefab was instantiated.
        if ( ginst != null )
        {
            Destroy(ginst);
            ginst = null;
        }


        // Normal path: the animation finished without ShutLoading being called.
        ChangeSceneEx(BootSceneChecker.m_StartScene);
    }


    /// <summary>
    /// ローディングを閉じる。DataLoadedで作成した。
    /// </summary>
    public void ShutLoading()
    {
        // Also covers the case where OpenLoading has already passed the point where StopCoroutine
        // could stop it.
        ISShutLoading = true;
        StopCoroutine("OpenLoading");

        ChangeSceneEx(BootSceneChecker.m_StartScene);
    }


    /// <summary>
    /// 指定したシーンに変更
    /// </summary>
    /// <param name="scene"></param>
    public void ChangeSceneEx(Scene scene)
    {
        // Returns immediately; the new scene begins loading several frames later.
        StartCoroutine(ChangeSceneEx_Impl(scene));
    }

    /// <summary>
    /// シーン変更
    /// </summary>
    /// <param name="scene"></param>
    /// <returns></returns>
    public IEnumerator ChangeSceneEx_Impl(Scene scene)
    {
        // Keyed by atlas name, so an atlas shared by many sprites is recorded once.
        Dictionary<string, UIAtlas> atlasCache = new Dictionary<string, UIAtlas>();
        Dictionary<string, exAtlas> atlasExCache = new Dictionary<string, exAtlas>();



        // UIManager上のUIのアトラスを、破棄されないようにキャッシュ

        if (Singleton<UIManager>.IsValid() && !GAME_GLOBAL.IsHD())
        {
            UISprite[] spriteCache = Singleton<UIManager>.I.transform.GetComponentsInChildren<UISprite>(true);
            foreach (UISprite sprite in spriteCache)
            {
                UIAtlas atlas = sprite.atlas;
                // Every UISprite under UIManager loses its atlas reference; the collected atlases
                // are destroyed further down, after the scene objects.
                sprite.atlas = null;

                if (atlas != null)
                {
                    if (atlasCache.ContainsKey(atlas.name) == false)
                    {
                        atlasCache.Add(atlas.name, atlas);
                    }
                }
            }

            // exSprites keep their atlas reference; only the atlas texture is unloaded later, not
            // the sprite's link to it.
            exSprite[] spriteExCache = Singleton<UIManager>.I.transform.GetComponentsInChildren<exSprite>(true);
            foreach (exSprite sprite in spriteExCache)
            {
                exAtlas atlas = sprite.atlas;

                if (atlas != null)
                {
                    if (atlasExCache.ContainsKey(atlas.name) == false)
                    {
                        atlasExCache.Add(atlas.name, atlas);
                    }
                }
            }
        }

        // それ以外のオブジェクトを消す
        List<GameObject> sceneObjectList = new List<GameObject>(GameObject.FindGameObjectsWithTag("SceneObject"));
        foreach (GameObject sceneObject in sceneObjectList)
        {
            // The object named after Scene.Common ("Common") is kept, so shared objects survive
            // every change.
            if (sceneObject.name != Scene.Common.ToString())
            {
                Destroy(sceneObject);
            }
        }

        // Updated before the release and load, so IsTargetScene already reports the new scene
        // during the waiting frames.
        OldScene = CurrentScene;
        CurrentScene = scene;

        //從來演出のみに行う
        if (!GAME_GLOBAL.IsHD())
        {
            Singleton<SoundManager>.I.ClearAudioCache();

            Singleton<ResourceManager>.I.CheckRemoveAllAsset( false );

            // キャッシュした古いアトラスを完全に削除

            foreach (KeyValuePair<string, UIAtlas> pair in atlasCache)
            {
                if (pair.Value.spriteMaterial != null)
                {
                    Resources.UnloadAsset(pair.Value.spriteMaterial);
                }

                // Passing true allows DestroyImmediate to destroy the atlas even when it is an
                // asset rather than a scene instance.
                DestroyImmediate(pair.Value.gameObject, true);
            }

            atlasCache.Clear();

            foreach (KeyValuePair<string, exAtlas> pair in atlasExCache)
            {
                if (pair.Value.material != null)
                {
                    Resources.UnloadAsset(pair.Value.material);
                }

                // Only the texture is released; the exSprites still point at this atlas object.
                Resources.UnloadAsset(pair.Value.texture);
            }

            atlasExCache.Clear();
        }

        // On entering InGame, the town manager is removed and atlases named in DeleteAtlasNames
        // are unloaded, followed by a collection.
        if (scene == SceneManager.Scene.InGame)
        {
            if (Singleton<TownManager>.IsValid())
            {
                DestroyImmediate(Singleton<TownManager>.I);
            }

            // FindObjectsOfTypeAll also returns atlases that are loaded but not in any scene, so
            // atlases outside the scene are found as well.
            UIAtlas[] atlases = Resources.FindObjectsOfTypeAll(typeof(UIAtlas)) as UIAtlas[];
            foreach (UIAtlas atlas in atlases)
            {
                foreach (string str in DeleteAtlasNames)
                {
                    if (atlas != null && str == atlas.name)
                    {
                        // キャッシュしていないという事はシーンの切り替わりで削除されるが、VRAMに乗っているので破棄
                        Resources.UnloadAsset(atlas.texture);
                        Resources.UnloadAsset(atlas.spriteMaterial);
                        // Each atlas matches at most one name, so the inner search stops at the
                        // first hit.
                        break;
                    }
                }
            }

            //インゲームに入る前にGarbageCollectionを行うことをマスターが要求。
            Util.GCCollect();
        }

        if (scene == SceneManager.Scene.InGame)
        {
            if (Singleton<TownManager>.IsValid())
            {
                DestroyImmediate(Singleton<TownManager>.I);
            }

            UIAtlas[] atlases = Resources.FindObjectsOfTypeAll(typeof(UIAtlas)) as UIAtlas[];
            foreach (UIAtlas atlas in atlases)
            {
                foreach (string str in DeleteAtlasNames)
                {
                    if (str == atlas.name)
                    {
                        // キャッシュしていないという事はシーンの切り替わりで削除されるが、VRAMに乗っているので破棄
                        Resources.UnloadAsset(atlas.texture);
                        Resources.UnloadAsset(atlas.spriteMaterial);
                        break;
                    }
                }
            }

            Util.GCCollect();

        }

        // Destroy takes effect only at the end of the frame, so these waits let the destroyed
        // objects actually go away before collecting and loading.
        yield return new WaitForEndOfFrame();
        yield return new WaitForEndOfFrame();
        yield return new WaitForEndOfFrame();
        Util.GCCollect();
        yield return new WaitForEndOfFrame();

        // ここから新しいシーンの読込
        yield return new WaitForEndOfFrame();
        yield return new WaitForEndOfFrame();

        // Additive loading keeps the Common object alive; the async operation is not awaited, so
        // this coroutine ends as soon as loading starts.
        Application.LoadLevelAdditiveAsync(scene.ToString());
    }

    /// <summary>
    /// 指定シーンかどうかを判定
    /// </summary>
    /// <param name="targetScene">調べたいぐシーン</param>
    /// <returns></returns>
    public bool IsTargetScene(Scene targetScene)
    {
        // Returns false when no live SceneManager exists, even though CurrentScene itself is
        // static.
        if (!Singleton<SceneManager>.IsValid()) return false;
        if (CurrentScene == targetScene) return true;

        return false;
    }

    /// <summary>
    /// 一個前のシーンが指定シーンかどうか
    /// </summary>
    /// <param name="targetScene">調べたいぐシーン</param>
    /// <returns></returns>
    public bool IsTargetOldScene(Scene targetScene)
    {
        if (!Singleton<SceneManager>.IsValid()) return false;
        // OldScene stays None until the second change, since the first change copies the default
        // CurrentScene (None) into it.
        if (OldScene == targetScene) return true;

        return false;
    }
}
