/*
 * Builds the world map screen from server data: it fetches the world list, then the chosen world's
 * areas, then the area, background and frame images, and only then places the map markers through
 * SetupView. Each network or load step shows a Yes/No dialog on error, where Yes retries that same
 * step and No moves to the Fatal scene. Areas are split between two map pages by OutGameManager,
 * and areas on the other page are shown only as a page-switch button. Newly opened areas that the
 * save data has not yet recorded are revealed one at a time by a chain of iTween callbacks, which
 * ends by saving them as seen. CleanUpAssets, called from OnDestroy, unloads every image held in
 * m_Assets.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Owns the map area objects it creates and the assets it loads, and releases both in
/// CleanUpAssets.
/// </summary>
public class UI_World : UIController
{
	// data
	[SerializeField]
	private UIPanel				m_WorldAreaList			= null;
	[SerializeField]
	private UIButton            m_ButtonBack			= null;
	[SerializeField]
    private UIButton            m_ButtonGotoPage1       = null; // ページ更新ボタン (ページ1へ)
	[SerializeField]
    private UISprite            m_SpriteGotoPage1_Ring  = null; // ページ更新ボタンの光る輪
	[SerializeField]
    private UISprite            m_SpriteGotoPage1_RingShadow = null; // ページ更新ボタンの光る輪の影
	[SerializeField]
    private UIButton            m_ButtonGotoPage2       = null; // ページ更新ボタン (ページ2へ)
	[SerializeField]
    private UISprite            m_SpriteGotoPage2_Ring  = null; // ページ更新ボタンの光る輪
	[SerializeField]
    private UISprite            m_SpriteGotoPage2_RingShadow = null; // ページ更新ボタンの光る輪の影
	[SerializeField]
    private UISprite            m_SpriteGotoPage2_New   = null; // ページ更新ボタンの New 表示
	[SerializeField]
	private Collider			m_FrontalCollider		= null;
	[SerializeField]
	private UITexture			m_TextureFrame			= null;
	[SerializeField]
	private UITexture			m_TextureBG				= null;
	[SerializeField]
	private GameObject			m_ObjectShip			= null;
	[SerializeField]
	private UISprite			m_SpriteShip			= null;
	[SerializeField]
	private UI_WorldReward		m_AreaReward			= null;


	// Page1 の最後のワールド (ページ切り替えボタン表示したい時に使う)
	AreaModel.Param area_page1_last;

	// Page2 の最初のワールド (ページ切り替えボタン表示したい時に使う)
	AreaModel.Param area_page2_first;

	/// <summary>
	/// Holds the markers for selectable areas on the current page; the spawn sequence finds areas
	/// to reveal by matching areaId in this list.
	/// </summary>
	private List<UI_WorldArea>	m_WorldAreas		= new List<UI_WorldArea>();
	/// <summary>
	/// Holds the markers for locked or update-required areas, kept separately so CleanUpAssets can
	/// destroy them.
	/// </summary>
	private List<UI_WorldAreaUnknown>	m_WorldAreaUnknowns = new List<UI_WorldAreaUnknown>();
	/// <summary>
	/// Holds the newly opened areas that have not been seen yet, filled by CheckAreaSpawn and read
	/// by the spawn sequence in order.
	/// </summary>
	private List<AreaModel.Param>	m_SpawnAreas		= new List<AreaModel.Param>();
	private UI_SimpleTalk m_SimpleTalk                  = null;

	/// <summary>
	/// Maps each requested asset path to its loaded asset; SetupView reads it by the same path
	/// strings RequestImages built, so the two must stay in step.
	/// </summary>
	private Dictionary<string, AssetModel>	m_Assets	= new Dictionary<string, AssetModel>();

	/// <summary>
	/// Chosen by getFilePathBG according to the page of the current area.
	/// </summary>
	string FILE_BG_PAGE_1 = "World/bg_world.png"; // 背景画像 ページ1
	string FILE_BG_PAGE_2 = "World/bg_world2.png"; // 背景画像 ページ2

	/// <summary>
	/// Timing values for the spawn sequence: the camera and ship tweens use the Camera pair, and
	/// the reveal pop uses the Icon pair. With both delays at their defaults, the camera starts
	/// moving after 0.5 s and the pop starts after 1.5 s.
	/// </summary>
	public float m_TestCameraDelay = 0.5f;
	public float m_TestCameraTime = 1.5f;
	public float m_TestIconDelay = 1.5f;
	public float m_TestIconTime = 0.5f;
	/// <summary>
	/// Subtracted from a target position before it is negated to give the list position, so it
	/// shifts where the revealed area sits in view.
	/// </summary>
	public Vector3 m_TestOffset = Vector3.zero;

	/// <summary>
	/// Releases textures, map objects and loaded assets, then forces a garbage collection.
	/// </summary>
	private void OnDestroy()
	{
		CleanUpAssets();
		Util.GCCollect();
	}

	private void CleanUpAssets()
	{
		// The textures are cleared before the assets are unloaded, so no UI element still points
		// at them.
		m_TextureBG.mainTexture		= null;
		m_TextureFrame.mainTexture	= null;

		// Each area marker frees its own textures before its GameObject is destroyed.
		foreach (UI_WorldArea item in m_WorldAreas)
		{
			item.CleanUpAssets();
			Destroy(item.gameObject);
		}
		m_WorldAreas.Clear();

		m_AreaReward.CleanUpAssets();

		foreach (UI_WorldAreaUnknown item in m_WorldAreaUnknowns)
        {
			Destroy(item.gameObject);
		}

		m_WorldAreaUnknowns.Clear();

		// Unloading is skipped when the ResourceManager singleton is not valid, and m_Assets then
		// keeps its entries.
		if (Singleton<ResourceManager>.IsValid())
		{
			// Each loaded path is unloaded with this controller passed as the owner that requested
			// it.
			foreach (var item in m_Assets.Select((v,i) => new { v, i }))
			{
				Singleton<ResourceManager>.I.Unload(item.v.Key, this);
			}
			m_Assets.Clear();
		}
	}


	// 開始
	public override void Open(Action<bool> onComplete)
	{
		// The callbacks are nested so that each request starts only after the one before it has
		// succeeded: world list, area list, images, then SetupView.
		Util.GCCollect();

		// ワールドリクエスト(なにやるかは実質どうでもいい……)
		RequestWorldList(

			// された時の処理
			(WorldListModel w) => {

				// エリアリストリクエスト
				RequestAreaList(

					// された時の処理
					(WorldModel a) => {

						// エリア画像リクエストして --- そのあとSetupViewしてオワリ
						RequestImages(a.result.areas, 
							() => {
								// SetupView runs before onComplete, so the map is already built
								// when the caller learns that opening is done.
								SetupView();

								if (onComplete != null)
									onComplete(true);

								// A positive DL_START value asks for a download to be restarted;
								// it is reset to 0 straight after the call, because
								// Download_Restart only opens a dialog and returns.
								if (PlayerPrefs.GetInt("DL_START", 0) > 0)
								{
									Download_Restart(PlayerPrefs.GetInt("DL_START", 0));
									PlayerPrefs.SetInt("DL_START", 0);
								}
							}
						);
					}
				);
			}
		);
	}

	// ダウンロードをもういちど行うかの洗濯ウィンドウ
	private void Download_Restart(int type)
	{
		// The prompt appears only when DL_ITEM_all is not 1; otherwise this method does nothing.
		bool item_all = PlayerPrefs.GetInt("DL_ITEM_all", 0) == 1 ? true : false;

		if (item_all == false)
		{
			// 洗濯項目表示
			string message = Singleton<MessageManager>.I.GetMessage(Message.Common_msg.DL_RESTART);

			Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.YesNo, message,
                (Dialog.Result sel) =>
				{
					if (sel == Dialog.Result.Yes)
					{
						// The common frontal collider blocks input while the download list request
						// is in flight, and the response callback turns it off again.
						Singleton<UIManager>.I.CommonUI.FrontalCollider = true;
						Singleton<NetworkManager>.I.Request<DownloadListModel>(DownloadListModel.URL, delegate(DownloadListModel ret)
						{
							Singleton<UIManager>.I.CommonUI.FrontalCollider = false;
							if (ret.Error == App.Network.Error.OK)
							{
								// A type of 1 copies the general download set into
								// GlobalDataManager; any other value copies the voice set and sets
								// DL_VoiceNow.
								if (type == 1)
								{
									Singleton<GlobalDataManager>.I.DL_Version = ret.result.general.version;
									Singleton<GlobalDataManager>.I.DL_DownloadFiles = ret.result.general.filelist;
									Singleton<GlobalDataManager>.I.DL_DownloadSize = ret.result.general.sizelist;
									Singleton<GlobalDataManager>.I.DL_VersionZip = ret.result.general.versionzip;

									Singleton<GlobalDataManager>.I.DL_VoiceNow = false;
								}
								else
								{
									Singleton<GlobalDataManager>.I.DL_Version = ret.result.voice.version;
									Singleton<GlobalDataManager>.I.DL_DownloadFiles = ret.result.voice.filelist;
									Singleton<GlobalDataManager>.I.DL_DownloadSize = ret.result.voice.sizelist;
									Singleton<GlobalDataManager>.I.DL_VersionZip = ret.result.voice.versionzip;

									Singleton<GlobalDataManager>.I.DL_VoiceNow = true;
								}

								// The temporary version records are cleared, and the current asset
								// versions are handed to ZipManager before the download starts.
								ZipManager.DL_TmpAssetVersions.Clear();
								ZipManager.DL_AssetVersions = Singleton<GlobalDataManager>.I.m_AssetVersions;
								ZipManager.DL_VersionSet.Clear();


								// The total bytes left is rebuilt from scratch as the sum of every
								// size in the list, so sizes {100, 250} give 350.
								Singleton<GlobalDataManager>.I.DL_RemainTotalSize = 0;
								foreach (int i in Singleton<GlobalDataManager>.I.DL_DownloadSize)
								{
									Singleton<GlobalDataManager>.I.DL_RemainTotalSize += i;
								}

								UI_DownLoad_All.RequestQuest();
							}
							else
							{
								// On error, Yes calls this method again with the same type, which
								// shows the restart question again, and No goes to the Fatal
								// scene.
								Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.YesNo, ret.Error,
                                    delegate(Dialog.Result sel1)
                                    {
                                        if (sel1 == Dialog.Result.Yes)
                                        {
                                            Download_Restart(type);
                                        }
                                        else
                                        {
                                            SceneManager.ChangeOutGame(OutGameManager.Scene.Fatal);
                                        }
                                    }
                                );
							}
						}, string.Empty, 3, true);

					}
				},
				false
			);
		}
	}

	// ワールドリクエスト(なにやるかは実質どうでもいい……)
	private void RequestWorldList(Action<WorldListModel> onComplete)
	{
		// On success the first world in the result becomes the current world, so any further
		// worlds in the list are not used here.
		Singleton<NetworkManager>.I.Request<WorldListModel>(WorldListModel.URL, delegate (WorldListModel ret) {
			if (ret.Error != App.Network.Error.OK)
			{
				Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.YesNo, ret.Error,
					(Dialog.Result sel) =>
					{
						if (sel == Dialog.Result.Yes)
						{
							// Retrying passes the same onComplete along, so the chain continues as
							// normal once a later attempt succeeds.
							RequestWorldList(onComplete);
						}
						else
						{
							SceneManager.ChangeOutGame(OutGameManager.Scene.Fatal);
						}
					}
				);
			}
			else
			{
				Singleton<GlobalDataManager>.I.m_CurrentWorld = ret.result.worlds[0];
				onComplete(ret);
			}
		}, string.Empty, 0, false);
	}


	// エリアリストリクエストなるものをやる
	private void RequestAreaList(Action<WorldModel> onComplete)
	{
		// Reads the world id set by RequestWorldList, so this request must run after that one.
		AreaListSendParam world = new AreaListSendParam();
		world.wid = Singleton<GlobalDataManager>.I.m_CurrentWorld.worldId;
		Singleton<NetworkManager>.I.Request<AreaListSendParam, WorldModel>(WorldModel.URL, world, delegate (WorldModel ret) {
			if (ret.Error != App.Network.Error.OK)
			{
				Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.YesNo, ret.Error,
					(Dialog.Result sel) =>
					{
						if (sel == Dialog.Result.Yes)
						{
							RequestAreaList(onComplete);
						}
						else
						{
							SceneManager.ChangeOutGame(OutGameManager.Scene.Fatal);
						}
					}
				);
			}
			else
			{
				// The area list is stored on the current world before onComplete runs, since
				// SetupView and CheckAreaSpawn both read it from there.
				Singleton<GlobalDataManager>.I.m_CurrentWorld.areas = ret.result.areas;
				onComplete.Invoke(ret);
			}
		}, string.Empty, 0);
	}

	// 背景画像を取ってくる ページ1か2か決まる
	string getFilePathBG()
	{
		// The background follows the page of the current area: Page2 gives the second image, and
		// every other result gives the first.
		if (Singleton<OutGameManager>.I.getWorldMapPageFromAreaID(Singleton<GlobalDataManager>.I.m_CurrentArea.areaId) == OutGameManager.WorldMapPage.Page2)
		{
			return FILE_BG_PAGE_2;
		}

		return FILE_BG_PAGE_1;
	}


	// 画像リクエストして成功したら画像セットしておく
	private void RequestImages(List<AreaModel.Param> areas, Action onComplete)
	{
		// Two images are requested for each area that can be shown, plus the background and the
		// frame. Undefined, Closed and event areas are skipped, so SetupView must not read
		// textures for those areas.
		List<string> requestList = new List<string>();

		foreach (AreaModel.Param area in areas)
		{
			if (area.AreaStatus == AreaModel.Param.Status.Undefined || area.AreaStatus == AreaModel.Param.Status.Closed || area.IsEvent)
				continue;
			string		pathArea		= WorldModel.GetImageAreaPath(area.areaId);
			string		pathAreaName	= WorldModel.GetImageAreaNamePath(area.areaId);

			requestList.Add(pathArea);
			requestList.Add(pathAreaName);
		}
		requestList.Add(getFilePathBG());
		requestList.Add("World/frame_world.png");

		Singleton<ResourceManager>.I.LoadAsyncRequest(requestList, this, delegate (AssetsModel assets) {
			if (assets.Error != App.Network.Error.OK)
			{
				Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.YesNo, assets.Error,
					(Dialog.Result sel) =>
					{
						if (sel == Dialog.Result.Yes)
						{
							RequestImages(areas, onComplete);
						}
						else
						{
							SceneManager.ChangeOutGame(OutGameManager.Scene.Fatal);
						}
					}
				);
			}
			else
			{
				// The result dictionary replaces m_Assets as a whole, so CleanUpAssets will later
				// unload exactly these paths.
				m_Assets = assets.results;
				onComplete.Invoke();
				// The autoOpenIsland flag is cleared before GotoArea, so the automatic jump
				// happens only once and runs after the map has been built.
				if (Singleton<GlobalDataManager>.I.m_Environment.autoOpenIsland)
                {
					Singleton<GlobalDataManager>.I.m_Environment.autoOpenIsland = false;

					GotoArea(Singleton<GlobalDataManager>.I.m_Environment.autoOpenIslandTarget);
				}
			}
		}, true, false, true);
	}

	// リクエスト関連のものの取得が終わったので見た目を作る
	private void SetupView()
	{
		// The background path is worked out again here from the current area; it gives the same
		// key RequestImages used as long as m_CurrentArea has not changed in between.
		m_TextureBG.mainTexture		= m_Assets[getFilePathBG()].asset as Texture; // 背景画像ページ切り替えの場所よ。
		m_TextureFrame.mainTexture	= m_Assets["World/frame_world.png"].asset as Texture;

		// もしすでにセットアップされているページならいったんクリア
		foreach (UI_WorldArea item in m_WorldAreas)
		{
			// Existing markers are destroyed first, so running SetupView again does not leave
			// duplicates.
			item.CleanUpAssets();
			Destroy(item.gameObject);
		}
		m_WorldAreas.Clear();

		// もし切り替えボタン表示していたら消す
		m_ButtonGotoPage2.gameObject.SetActive(false);
		// The switch buttons and the page trackers are reset; the loop below turns on whatever the
		// current page needs.
		m_ButtonGotoPage1.gameObject.SetActive(false);
		m_SpriteGotoPage2_New.gameObject.SetActive(false);
		area_page1_last = null;
		area_page2_first = null;
		bool flg_new = false;

        // エリア数分回る
		foreach (AreaModel.Param area in Singleton<GlobalDataManager>.I.m_CurrentWorld.areas)
		{
			// Undefined and event areas never get a marker.
			if (area.AreaStatus == AreaModel.Param.Status.Undefined)
				continue;
			if (area.IsEvent)
				continue;

			// エリア解放情報が不明 或いは アップデートしないと見れないエリアだった
			if (area.AreaStatus == AreaModel.Param.Status.Closed || area.AreaStatus == AreaModel.Param.Status.UpdateRequired)
			{
				// 表示中がページ 1 以外 或いは エリア 9 以下だったら
				if(Singleton<OutGameManager>.I.getWorldMapPageFromAreaID(Singleton<GlobalDataManager>.I.m_CurrentArea.areaId) != OutGameManager.WorldMapPage.Page1 || area.areaId <= 9)
				{
					// A locked or update-required area gets a placeholder marker unless the view
					// is on Page1 and the area id is above 9. Such an area on Page1 falls through
					// to the page checks below instead.
					GameObject obj = Instantiate(Resources.Load("UI/Prefabs/UI_WorldAreaUnknown")) as GameObject;
					obj.transform.parent	= m_WorldAreaList.transform;
					obj.transform.localScale = Vector3.one;
					// On Page1, area 9's placeholder is placed at a fixed position and not at its
					// scaled Pos.
					if (Singleton<OutGameManager>.I.getWorldMapPageFromAreaID(Singleton<GlobalDataManager>.I.m_CurrentArea.areaId) == OutGameManager.WorldMapPage.Page1 && area.areaId == 9)
					{
						// 場所直接いじる
						obj.transform.localPosition = new Vector3(-7f, -22f, 0);
					}
					else
					{
						// Map positions are the area's Pos times 3, so a Pos of (100, 50) places
						// the marker at (300, 150).
						obj.transform.localPosition = area.Pos * 3f;
					}
					UI_WorldAreaUnknown worldAreaUnkown = obj.GetComponent<UI_WorldAreaUnknown>();

					// Closed areas get a dialog explaining they are locked, and update-required
					// areas get a dialog that offers the store page.
					Action<UI_WorldAreaUnknown> OnClickHandler = null;
					if(area.AreaStatus == AreaModel.Param.Status.Closed)
						OnClickHandler = OnClickAreaUnknown;
					if (area.AreaStatus == AreaModel.Param.Status.UpdateRequired)
						OnClickHandler = OnClickAreaUpdateRequired;

					worldAreaUnkown.OpenImmediate(OnClickHandler);
					m_WorldAreaUnknowns.Add(worldAreaUnkown);

					continue;
				}
			}
			// An area on the other page gets no marker of its own; it only turns on the switch
			// button that leads there.
			if (Singleton<OutGameManager>.I.getWorldMapPageFromAreaID(Singleton<GlobalDataManager>.I.m_CurrentArea.areaId) == OutGameManager.WorldMapPage.Page1 && 
				Singleton<OutGameManager>.I.getWorldMapPageFromAreaID(area.areaId) == OutGameManager.WorldMapPage.Page2)
			{
				// 現在のページが ページ1 でロードしたエリアが ページ2 の場合は ページ更新ボタンを表示する
				m_ButtonGotoPage1.gameObject.SetActive(false);
				// The ring and its shadow spin -360 degrees every 8 seconds on a linear loop.
				m_ButtonGotoPage2.gameObject.SetActive(true);
				iTween.RotateAdd(m_SpriteGotoPage2_Ring.gameObject, iTween.Hash("z", -360f, "islocal", true, "time", 8f, "easetype", iTween.EaseType.linear, "looptype", iTween.LoopType.loop));
				iTween.RotateAdd(m_SpriteGotoPage2_RingShadow.gameObject, iTween.Hash("z", -360f, "islocal", true, "time", 8f, "easetype", iTween.EaseType.linear, "looptype", iTween.LoopType.loop));
				// Area 9 is saved as the target for the page-2 button.
				if (area.areaId == 9) // ページ2の一番最初は 9 番なので 9 だと判定
                {
					area_page2_first = area; // エリアID 及び パラメーター 保存しとく
				}
				// flg_new makes the New badge and its animation start only once, however many new
				// areas Page2 holds.
				bool flg = area.AreaStatus == AreaModel.Param.Status.New;
				if (flg == true && flg_new == false)
                {
					m_SpriteGotoPage2_New.gameObject.SetActive(true);

					NewAnimation(m_SpriteGotoPage2_New.gameObject, 1f);
					flg_new = true;
				}
			}
			else if (Singleton<OutGameManager>.I.getWorldMapPageFromAreaID(Singleton<GlobalDataManager>.I.m_CurrentArea.areaId) == OutGameManager.WorldMapPage.Page2 &&
				Singleton<OutGameManager>.I.getWorldMapPageFromAreaID(area.areaId) == OutGameManager.WorldMapPage.Page1)
			{
				// Viewed from Page2, areas on Page1 turn on the page-1 button, whose rings spin
				// the other way.
				m_ButtonGotoPage2.gameObject.SetActive(false);
				m_ButtonGotoPage1.gameObject.SetActive(true);
				iTween.RotateAdd(m_SpriteGotoPage1_Ring.gameObject, iTween.Hash("z", 360f, "islocal", true, "time", 8f, "easetype", iTween.EaseType.linear, "looptype", iTween.LoopType.loop));
				iTween.RotateAdd(m_SpriteGotoPage1_RingShadow.gameObject, iTween.Hash("z", 360f, "islocal", true, "time", 8f, "easetype", iTween.EaseType.linear, "looptype", iTween.LoopType.loop));
				// Area 8 is saved as the target for the page-1 button.
				if (area.areaId == 8) // ページ1の一番最後は 8 番なので 8 だと判定
				{
					area_page1_last = area; // エリアID 及び パラメーター 保存しとく
				}
			}
			else
            {
				// 各エリアの画像取得
				string		pathArea		= WorldModel.GetImageAreaPath(area.areaId);
				// These keys match the ones RequestImages built, which is why the areas skipped
				// there are also skipped above.
				string		pathAreaName	= WorldModel.GetImageAreaNamePath(area.areaId);
				Texture		texArea			= m_Assets[pathArea].asset as Texture;
				Texture		texAreaName		= m_Assets[pathAreaName].asset as Texture;

                // UIワールド AREA を一つずつ作り、配置して管理して、フカーツ
				GameObject obj = Instantiate(Resources.Load("UI/Prefabs/UI_WorldArea")) as GameObject;
				// The marker is parented under the list first, so the scale and position that
				// follow are local to the list.
				obj.transform.parent = m_WorldAreaList.transform;
				obj.transform.localScale = Vector3.one;
				obj.transform.localPosition = area.Pos * 3f;
				UI_WorldArea worldArea = obj.GetComponent<UI_WorldArea>();

				worldArea.OpenImmediate(area, texArea, texAreaName, OnClickArea, OnClickReward);

				m_WorldAreas.Add(worldArea);
			}
		}

        // 見るべきエリアのカメラ位置計算
		Vector3		posAreaList	= Vector3.zero;
		// If the current area has no marker on this page, both positions stay at zero, and the
		// list and ship sit at the origin.
		Vector3		posArea		= Vector3.zero;
		// The current area's marker is found by areaId, and the first match is used.
		IEnumerable<UI_WorldArea>	worldAreas	= m_WorldAreas.Where(a => a.m_Area.areaId == Singleton<GlobalDataManager>.I.m_CurrentArea.areaId);
		UI_WorldArea			currentArea	= worldAreas.FirstOrDefault();
		// The list position is clamped to x from -674 to 674 and y from -504 to 484, while the
		// ship uses the unclamped position. A marker at (900, 0) puts the list at (-674, 0) and
		// the ship at (900, 0).
		if (currentArea != null)
		{
			posArea = posAreaList = currentArea.transform.localPosition;
			posAreaList.x = Mathf.Clamp(posAreaList.x, -674f, 674f);
			posAreaList.y = Mathf.Clamp(posAreaList.y, -504f, 484f);
		}
		// The list moves opposite to the target while clipOffset follows it, which keeps the
		// target centred in the clipped view.
		m_WorldAreaList.transform.localPosition	= -posAreaList;
		m_WorldAreaList.clipOffset	= posAreaList;

		// 箱舟置く
		if (1 < Singleton<GlobalDataManager>.I.m_CurrentWorld.areas.Count)
		{
			// The ship is moved only when the world has more than one area.
			m_ObjectShip.transform.localPosition = posArea;
		}

		// The bottom menu opens here, and OnAreaSpawnStart may close it again straight away if new
		// areas are about to be revealed.
		Singleton<OutGameManager>.I.Menu.CloseTopMenu();
		Singleton<OutGameManager>.I.Menu.OpenBottomMenu();

		Singleton<SoundManager>.I.Play(Singleton<OutGameManager>.I.getSoundMngIdxMapBGM(), true);

		// 新エリア解放情報を読みこんで更新
		if (CheckAreaSpawn())
		{
			// When new areas are revealed, the ship's idle bob is not started.
			OnAreaSpawnStart();
		}
		else
		{
			// The idle animation moves the ship 10 units up and back over 2 seconds, looping.
			Vector3[] path	= new []{
				new Vector3(0.0f, 10.0f),
				Vector3.zero
			};
			// The ship sprite is moved in local space, so the bob is relative to wherever
			// m_ObjectShip was placed.
			iTween.MoveTo(m_SpriteShip.gameObject, iTween.Hash(
				"path", path,
				"islocal", true,
				"time", 2.0f,
				"easetype", iTween.EaseType.linear,
				"looptype", iTween.LoopType.loop
			));
		}
	}


	// 選択できる有効エリアをタップした時の処理
	private void OnClickArea(UI_WorldArea item)
	{
		// Also used on its own when the map opens with autoOpenIsland set.
		GotoArea(item.m_Area);
	}

	/// <summary>
	/// Stores the chosen area as current and moves to the Area scene.
	/// </summary>
	public void GotoArea(AreaModel.Param area)
	{
		Singleton<GlobalDataManager>.I.m_CurrentArea = area;

		Singleton<OutGameManager>.I.ChangeScene(OutGameManager.Scene.Area, true);
	}

	// 選択できるはずの無効エリアをタップした時の処理
	private void OnClickAreaUnknown(UI_WorldAreaUnknown item)
	{
		// The callback does nothing, so the OK dialog only informs.
		Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.OK, Singleton<MessageManager>.I.GetMessage(Message.Common_msg.QUEST_UNKNOWN_AREA),
		(Dialog.Result sel) => { return; }
		, false);
	}

	// 選択できるはずの無効エリアできるになるけどアップデートしないとダメななとき
	private void OnClickAreaUpdateRequired(UI_WorldAreaUnknown item)
	{
		// Choosing Yes opens the store page for this app through the native plugin, and No just
		// closes the dialog.
		Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.YesNo, Singleton<MessageManager>.I.GetMessage(Message.Common_msg.QUEST_UPDATE_REQUIRED_AREA),
		(Dialog.Result sel) => {
			if (sel == Dialog.Result.Yes)
			{
				Native.launchMyselfMarket();
			}
		}
		, false);
	}

	// ワールドマップの報酬情報タップしたらこの処理
	private void OnClickReward(UI_WorldArea item)
	{
		// Shows the reward panel for the tapped area.
		m_AreaReward.Open(item.m_Area);
	}

	// 新エリアオープンチェック
	private bool CheckAreaSpawn()
	{
		// An area counts as spawned when its status is New and the save data has not yet marked
		// its id as seen.
		IEnumerable<AreaModel.Param> spawns	= Singleton<GlobalDataManager>.I.m_CurrentWorld.areas.Where(a => a.AreaStatus == AreaModel.Param.Status.New);
		// Returns false without touching m_SpawnAreas when nothing is new.
		if (spawns.Count() <= 0)
			return false;

		List<AreaModel.Param>	spawnAreas	= spawns.ToList();
		// Ids already shown in an earlier visit are filtered out, so each area is revealed only
		// once.
		IEnumerable<AreaModel.Param>	spawnsUnsee	= spawnAreas.Where(a => !Singleton<GlobalDataManager>.I.m_CommonSaveData.read.IsAreaSpawn(a.areaId));
		if (spawnsUnsee.Count() <= 0)
			return false;

		// The unseen list keeps the server's area order, which is the order OnEventNext reveals
		// them in.
		m_SpawnAreas	= spawnsUnsee.ToList();

		return true;
	}

	// 新エリアオープン
	private void OnAreaSpawnStart()
	{
		// Does nothing when there is nothing to reveal.
		if (m_SpawnAreas.Count <= 0)
			return;

		// Input is locked by the frontal collider and by hiding the menus and back button until
		// OnAreaSpawnEnd restores them.
		Singleton<OutGameManager>.I.Menu.CloseBottomMenu();
		m_FrontalCollider.gameObject.SetActive(true);
		m_ButtonBack.gameObject.SetActive(false);

		// Every marker due to be revealed is hidden first, so each one can pop in from scale zero
		// in turn.
		foreach (AreaModel.Param area in m_SpawnAreas)
		{
			foreach (UI_WorldArea item in m_WorldAreas)
			{
				if (item.m_Area.areaId == area.areaId)
				{
					item.gameObject.SetActive(false);
				}
			}
		}

		// Starts the reveal chain at index 0.
		OnEventNext(0);
	}

	// 新エリアオープン！ １つ１つ解放し、ぴょんとやる処理
	private void OnEventNext(int no)
	{
		// Each step reveals entry no, and its scale tween's oncomplete calls the next index. An
		// index past the end finishes the sequence.
		if (no < m_SpawnAreas.Count)
		{
			// The step looks at where this area lives compared with the page being viewed.
			AreaModel.Param spawn = m_SpawnAreas[no];
			// A new area on Page2 while Page1 is shown is revealed through the page-2 button. That
			// step ends the sequence with a scene change and does not go on to the next entry.
			if (Singleton<OutGameManager>.I.getWorldMapPageFromAreaID(Singleton<GlobalDataManager>.I.m_CurrentArea.areaId) == OutGameManager.WorldMapPage.Page1 && 
				Singleton<OutGameManager>.I.getWorldMapPageFromAreaID(spawn.areaId) == OutGameManager.WorldMapPage.Page2)
			{
				// The list's clipOffset is kept equal to minus its position on every tween frame,
				// so the clipping follows the moving view.
				Action OnUpdateCamera = () =>
				{
					m_WorldAreaList.clipOffset = -m_WorldAreaList.transform.localPosition;
				};
				// カメラ移動
				Vector3 pos = (m_ButtonGotoPage2.transform.localPosition - m_TestOffset) * -1f;
				// The list and the ship tween over the same time and delay, so the view and the
				// ship arrive together.
				iTween.MoveTo(m_WorldAreaList.gameObject, iTween.Hash("position", pos, "islocal", true, "time", m_TestCameraTime, "delay", m_TestCameraDelay, "onupdate", OnUpdateCamera, "oncomplete", OnUpdateCamera));
				iTween.MoveTo(m_ObjectShip.gameObject, iTween.Hash("position", m_ButtonGotoPage2.transform.localPosition, "islocal", true, "time", m_TestCameraTime, "delay", m_TestCameraDelay, "onupdate", OnUpdateCamera, "oncomplete", OnUpdateCamera));

				// The sound plays when the pop tween starts, after its delay.
				Action OnStart = () =>
				{
					Singleton<SoundManager>.I.Play(SoundManager.SE.result_star, false, 0);
				};

				// The reveal of the page-2 button ends by switching to the World scene at the
				// first Page2 area.
				Action OnEnd = () =>
				{
					// ページ2へ移動
					Singleton<GlobalDataManager>.I.m_CurrentArea = area_page2_first;
					Singleton<OutGameManager>.I.ChangeScene(OutGameManager.Scene.World, true);
				};

				// ページ更新ボタン表示 ぴょんとやる
				m_ButtonGotoPage2.gameObject.SetActive(true);
				// Scaling from zero to one with easeOutBack gives the pop effect.
				m_ButtonGotoPage2.transform.localScale = Vector3.zero;
				iTween.ScaleTo(m_ButtonGotoPage2.gameObject, iTween.Hash("scale", Vector3.one, "islocal", true, "time", m_TestIconTime, "delay", m_TestIconDelay, "easetype", iTween.EaseType.easeOutBack, "onstart", OnStart, "oncomplete", OnEnd));
			}
			else
            {
				// The marker for the spawned area is looked up by areaId in the markers built for
				// this page.
				IEnumerable<UI_WorldArea>	worldAreas	= m_WorldAreas.Where(a => a.m_Area.areaId == spawn.areaId);
				UI_WorldArea			worldArea	= worldAreas.FirstOrDefault();
				// A spawned area without a marker on this page stops the whole sequence early and
				// saves every spawned area as seen.
				if (worldArea == null)
				{
					OnAreaSpawnEnd();
					return;
				}

				// Same clip-following handler as the page-switch branch.
				Action OnUpdateCamera = () =>
				{
					m_WorldAreaList.clipOffset = -m_WorldAreaList.transform.localPosition;
				};

				// カメラ移動
				Vector3 pos = (worldArea.transform.localPosition - m_TestOffset) * -1f;
				// With m_TestOffset at zero, a marker at (300, 200) moves the list to (-300, -200)
				// and the ship to (300, 200).
				iTween.MoveTo(m_WorldAreaList.gameObject, iTween.Hash("position", pos, "islocal", true, "time", m_TestCameraTime, "delay", m_TestCameraDelay, "onupdate", OnUpdateCamera, "oncomplete", OnUpdateCamera));
				iTween.MoveTo(m_ObjectShip.gameObject, iTween.Hash("position", worldArea.transform.localPosition, "islocal", true, "time", m_TestCameraTime, "delay", m_TestCameraDelay, "onupdate", OnUpdateCamera, "oncomplete", OnUpdateCamera));

				Action OnStart = () =>
				{
					Singleton<SoundManager>.I.Play(SoundManager.SE.result_star, false, 0);
				};

				// Chaining through oncomplete makes each reveal wait until the pop before it has
				// finished.
				Action OnEnd = () =>
				{
					// 次のエリアオープン待機
					OnEventNext(no + 1);
				};

				// エリア表示 ぴょんとやる
				worldArea.gameObject.SetActive(true);
				// The marker hidden in OnAreaSpawnStart is shown at scale zero and then popped to
				// full size.
				worldArea.transform.localScale = Vector3.zero;
				iTween.ScaleTo(worldArea.gameObject, iTween.Hash("scale", Vector3.one, "islocal", true, "time", m_TestIconTime, "delay", m_TestIconDelay, "easetype", iTween.EaseType.easeOutBack, "onstart", OnStart, "oncomplete", OnEnd));

				// The current area follows each revealed marker, so the last one revealed stays
				// current.
				Singleton<GlobalDataManager>.I.m_CurrentArea = worldArea.m_Area;
			}
		}
		else
		{
			// Reached once every entry has been revealed.
			OnAreaSpawnEnd();
		}
	}

	// 新エリア開催終了 
	private void OnAreaSpawnEnd()
	{
		// OPENしたエリアを開放済みとして保存
		foreach (AreaModel.Param area in m_SpawnAreas)
		{
			// Every spawned area is recorded as seen, so CheckAreaSpawn will skip these ids from
			// now on.
			Singleton<GlobalDataManager>.I.m_CommonSaveData.read.SetAreaSpawn(area.areaId);
		}

		// Restores the bottom menu and back button and drops the input blocker.
		Action OnStartCamera = () =>
		{
			// メニューを元に戻す
			Singleton<OutGameManager>.I.Menu.OpenBottomMenu();

			m_FrontalCollider.gameObject.SetActive(false);
			m_ButtonBack.gameObject.SetActive(true);
		};


		// チュートリアル再戦のときは特殊演出
		if(m_SpawnAreas.Find(a => a.areaId == 2) != null)
		{
			// When area 2 is among the spawned areas, a three-page talk runs first, and input is
			// restored only after it closes.
			m_SimpleTalk = CreateSimpleTalk(gameObject);
			// Each page uses the same character with the next of three messages in order.
			UI_SimpleTalk.OpenInfo info		= new UI_SimpleTalk.OpenInfo();

			UI_SimpleTalk.PageInfo page		= new UI_SimpleTalk.PageInfo();
			page.m_Body = Singleton<MessageManager>.I.GetMessage(Message.Common_msg.TUTO_TALK_HARDMODE1);
			page.SetCharacter(CardModel.Param.NPCIndex.Helena);
			info.m_PageInfos.Add(page);

			page		= new UI_SimpleTalk.PageInfo();
			page.m_Body = Singleton<MessageManager>.I.GetMessage(Message.Common_msg.TUTO_TALK_HARDMODE2);
			page.SetCharacter(CardModel.Param.NPCIndex.Helena);
			info.m_PageInfos.Add(page);

			page		= new UI_SimpleTalk.PageInfo();
			page.m_Body = Singleton<MessageManager>.I.GetMessage(Message.Common_msg.TUTO_TALK_HARDMODE3);
			page.SetCharacter(CardModel.Param.NPCIndex.Helena);
			info.m_PageInfos.Add(page);

			// The talk object is destroyed before the menu is restored.
			m_SimpleTalk.Open(info, ()=> {
				DestroySimpleTalk();
				OnStartCamera();
			});
		}
		else
		{
			// With no talk, the menu and input are restored straight away.
			OnStartCamera();
		}
		return;
	}

	// 会話UIひつよーーーー
	private UI_SimpleTalk CreateSimpleTalk(GameObject parent)
	{
		// Any earlier talk is destroyed first, so only one exists at a time.
		DestroySimpleTalk();

		// Loads the prefab from Resources and parents it under the given object at unit scale.
		GameObject obj = Instantiate(Resources.Load("UI/Prefabs/UI_SimpleTalk")) as GameObject;

		obj.transform.parent		= parent.transform;
		obj.transform.localScale	= Vector3.one;
		return obj.GetComponent<UI_SimpleTalk>();
	}

	/// <summary>
	/// Destroys the current talk object and clears the field; does nothing when there is none.
	/// </summary>
	private void DestroySimpleTalk()
	{
		if(m_SimpleTalk != null)
		{
			Destroy(m_SimpleTalk.gameObject);
			m_SimpleTalk = null;
		}
	}

	// 光るアニメーション
	public void NewAnimation(GameObject obj, float delay)
	{
		// Stops any earlier loop on this object by its tween name, so repeated calls do not pile
		// up animations.
		iTween.StopByName(obj, "NewAnimation");
		// After the delay, the object snaps in 0.01 s to a squashed scale of (1.25, 0.5). It then
		// springs back to full size over 0.75 s.
		Vector3 startScale = new Vector3(1.25f, 0.5f, 1f);

		Action OnStart = () => {

			// Each cycle starts the next with a 1.75 s delay, so after the first 1 s delay the
			// badge pulses again and again.
			Action OnLoop = () => { NewAnimation(obj, 1.75f); };

			obj.transform.localScale = startScale;
			iTween.ScaleTo(obj, iTween.Hash(
					"name", "NewAnimation",
					"scale", Vector3.one,
					"islocal", true,
					"time", 0.75f,
					"easetype", iTween.EaseType.easeOutElastic,
					"oncomplete", OnLoop
			));
		};

		// The zero-length tween is used only to wait out the delay before OnStart runs.
		iTween.ScaleTo(obj, iTween.Hash(
				"name", "NewAnimation",
				"scale", startScale,
				"islocal", true,
				"time", 0.01f,
				"delay", delay,
				"oncomplete", OnStart
		));
	}

	// ボタンタップした時の処理
	public void OnButton(GameObject buttonObj)
	{
		// Buttons are told apart by GameObject name, so renaming a button object in the scene
		// silently breaks its case.
		switch (buttonObj.name)
		{
			// After a Yes, the saved skip version name is cleared and the game moves to the Reset
			// scene.
			case "Button (btn_back)":
				// タイトルバックしますかのやつ
				Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.YesNo,
					Singleton<MessageManager>.I.GetMessage(Message.Common_msg.SYS_CONFIRM_BACK_TO_TITLE),
					(Dialog.Result sel) =>
					{
						if (sel == Dialog.Result.Yes)
						{
							// 起動直後の画面に戻るので、スキップのための保存バージョン情報を初期化する
							Singleton<GlobalDataManager>.I.m_CommonSaveData.read.titleSkipVersionName = string.Empty;

							Singleton<OutGameManager>.I.ChangeScene(OutGameManager.Scene.Reset, true);
						}
					},
					false
				);
				break;

			// area_page2_first is set only when area 9 was seen during SetupView on Page1.
			case "Button (btn_goto_page2)": // 右下ボタン
				// ページ2の最初のエリアのシーンにワープさせる
				Singleton<GlobalDataManager>.I.m_CurrentArea = area_page2_first; // ページ2の最初のエリア
				Singleton<OutGameManager>.I.ChangeScene(OutGameManager.Scene.World, true);
				break;

			case "Button (btn_goto_page1)": // 左下ボタン
				// ページ1の最後のエリアのシーンにワープさせる
				Singleton<GlobalDataManager>.I.m_CurrentArea = area_page1_last; // ページ1の最後のエリア
				Singleton<OutGameManager>.I.ChangeScene(OutGameManager.Scene.World, true);
				break;
		}
	}
}
