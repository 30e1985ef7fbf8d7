/*
 * Answers placement and catalogue questions for the town field and runs the staged town sequences:
 * construction complete, talk events, rank-up, region upgrade, character evolution and the server
 * construction request. The placement checks read the master grid in GlobalDataManager.townMaster
 * and compare each cell's regionId with Data.regionId. InRegulateUI and OutRegulateUI share
 * regulateUICount, so every In must be paired with one Out before input is restored. The flags
 * IsConstructComplete and IsConstructRankup order the coroutines: rank-up waits for construction
 * complete, and region upgrade waits for both. Server requests are serialized through
 * bNetworkRequest, which WaitForRequest polls together with NetworkManager.IsConnecting.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public partial class TownManager : Singleton<TownManager>
{
	/// <summary>
	/// The field rect is centered on the origin. For example, fieldXMax 10 and fieldZMax 6 give x
	/// -10, y -6, width 20 and height 12.
	/// </summary>
	public Rect GetFieldRect()
	{
		int fieldXMax = Singleton<GlobalDataManager>.I.townMaster.fieldXMax;
		int fieldZMax = Singleton<GlobalDataManager>.I.townMaster.fieldZMax;
		return new Rect(-fieldXMax * 2 * 0.5f, -fieldZMax * 2 * 0.5f,
		                fieldXMax * 2, fieldZMax * 2);
	}
	/// <summary>
	/// Scans columns 1 through fieldXMax-2 of row posZ and keeps only cells whose region is already
	/// unlocked, meaning regionId is at or below Data.regionId. Because min starts at -1 and the
	/// first i is 1, min takes the first usable column. It returns false when no cell in the row
	/// qualifies, and then min and max stay -1.
	/// </summary>
	public bool GetPieceValidRangeX(int posZ, out int min, out int max)
	{
		min = -1;
		max = -1;
		for(int i = 1; i < Singleton<GlobalDataManager>.I.townMaster.fieldXMax-1; ++i)
		{
			TownMasterModel.RegionPos region_pos = Singleton<GlobalDataManager>.I.townMaster.cityPosMasterArr.Find( o => o.posX == i && o.posZ == posZ);
			if (region_pos == null)
				continue;
			if (region_pos.regionId > Data.regionId)
				continue;
			if (min < 1)
				min = i;
			if (max < i)
				max = i;
		}
		return !(-1 == min || -1 == max);
	}
	/// <summary>
	/// Master positions are looked up one-based (posX+1, i+1), but the range it returns is
	/// zero-based. For example, usable master cells at posZ 3 and 5 give min 2 and max 4. It
	/// returns false with both values at -1 when nothing qualifies.
	/// </summary>
	public bool GetPieceValidRengeZ(int posX, out int min, out int max)
	{
		min = -1;
		max = -1;
		for(int i = 0; i < Singleton<GlobalDataManager>.I.townMaster.fieldZMax; ++i)
		{
			TownMasterModel.RegionPos region_pos = Singleton<GlobalDataManager>.I.townMaster.cityPosMasterArr.Find( o => o.posX == (posX + 1) && o.posZ == (i + 1));
			if (region_pos == null)
				continue;
			if (region_pos.regionId > Data.regionId)
				continue;
			if (min < 0)
				min = i;
			if (max < i)
				max = i;
		}
		return !(-1 == min || -1 == max);
	}
	public bool IsEnablePlacement(int x, int z, int size_x, int size_z)
	{
		// Uses the grid cell directly as a Rect and excludes no building from the overlap test.
		return IsEnablePlacement(new Rect(x, z, size_x, size_z), null);
	}
	/// <summary>
	/// There are two stages. First, any overlap with another building (tested in both directions
	/// with IsInside) rejects the placement, and ignore_building lets a building being moved skip
	/// itself. Then every covered cell, using rect.x/rect.y as posX/posZ, must exist in the master
	/// grid, belong to an unlocked region and have Valid status. A rect with zero width or height
	/// skips the cell stage, so only the overlap test decides.
	/// </summary>
	public bool IsEnablePlacement(Rect rect, Building ignore_building)
	{
		foreach(Building building in buildings)
		{
			if (building == null)
				continue;
			if (ignore_building != null)
			{
				if (building == ignore_building)
				{
					continue;
				}
			}
			if(IsInside(building.GetRect(), rect) || IsInside(rect, building.GetRect()))
				return false;
		}
		for(int x=0; x<(int)rect.width; ++x)
		{
			for(int z=0; z<(int)rect.height; ++z)
			{
				TownMasterModel.RegionPos region_pos = Singleton<GlobalDataManager>.I.townMaster.cityPosMasterArr.Find( o => o.posX == rect.x + x && o.posZ == rect.y + z);
				if (region_pos == null)
					return false;
				if (region_pos.regionId > Data.regionId)
					return false;
				if (region_pos.status != (int)TownMasterModel.RegionPos.Status.Valid)
					return false;
			}
		}
		return true;
	}
	/// <summary>
	/// Returns the first building in the buildings list whose field rect overlaps rect in either
	/// direction, or null when none does.
	/// </summary>
	public Building GetInsideBuilding(Rect rect)
	{
		foreach(Building building in buildings)
		{
			if (null == building)
				continue;
			if (IsInside(building.GetFieldRect(), rect) || IsInside(rect, building.GetFieldRect()))
				return building;
		}
		return null;
	}
	/// <summary>
	/// Counts every copy the player owns. These are placed instances, plus the num of each keep
	/// (stored) entry, plus the num of each material entry with this bId.
	/// </summary>
	public int GetBuildingCount(int id)
	{
		int count = 0;
		count += Singleton<GlobalDataManager>.I.m_Player.town.userCityBuildingArr.FindAll( o => o.bId == id).Count;
		List<TownModel.KeepInfo> list = Singleton<GlobalDataManager>.I.m_Player.town.keepList.FindAll( o => o.bId == id);
		foreach(TownModel.KeepInfo keep in list)
		{
			count += keep.num;
		}
		List<TownModel.MaterialInfo> materialList = Singleton<GlobalDataManager>.I.m_Player.town.materialList.FindAll( o => o.bId == id);
		foreach(TownModel.MaterialInfo material in materialList)
		{
			count += material.num;
		}
		return count;
	}
	/// <summary>
	/// Counts only the buildings currently placed in the town, leaving keep and material entries
	/// out.
	/// </summary>
	public int GetBuildingCountOutsideStorage(int id)
	{
		return Singleton<GlobalDataManager>.I.m_Player.town.userCityBuildingArr.FindAll( o => o.bId == id).Count;
	}
	public TownMasterModel.Buildable GetLowerBuildableInfo(int id)
	{
		// The master can hold several buildable rows per bId, one for each required player level.
		List<TownMasterModel.Buildable> findList = Singleton<GlobalDataManager>.I.townMaster.cityBuildableMasterArr.FindAll( o=> o.bId == id);
		if(0 == findList.Count)
			return null;
		// Sorts by level in ascending order, so index 0 is the lowest-level entry.
		findList.Sort( (lhs, rhs) => lhs.level - rhs.level);
		return findList[0];
	}
	public TownMasterModel.Buildable GetActiveBuildableInfo(int id)
	{
		// findList holds only levels the player has reached, so the loop below ends on the highest
		// of them. For example, with levels 1, 5 and 10 and player level 7, it returns the level 5
		// entry. It returns null when the player is below every level.
		List<TownMasterModel.Buildable> findList = Singleton<GlobalDataManager>.I.townMaster.cityBuildableMasterArr.FindAll( o=> o.bId == id && Singleton<GlobalDataManager>.I.m_Player.status.level >= o.level);
		findList.Sort( (lhs, rhs) => lhs.level - rhs.level);
		
		TownMasterModel.Buildable buildbale = null;
		
		foreach(TownMasterModel.Buildable find in findList)
		{
			if (buildbale != null && find.level > Singleton<GlobalDataManager>.I.m_Player.status.level)
				break;
			
			buildbale = find;
		}
		return buildbale;
	}
	public TownMasterModel.Buildable GetNextBuildableInfo(int id)
	{
		// Returns the first entry above the player's level. If none is higher, it returns the
		// highest entry. For example, with levels 1, 5 and 10, player level 7 gives 10 and player
		// level 12 also gives 10. An empty list gives null.
		List<TownMasterModel.Buildable> findList = Singleton<GlobalDataManager>.I.townMaster.cityBuildableMasterArr.FindAll( o=> o.bId == id);
		findList.Sort( (lhs, rhs) => lhs.level - rhs.level);
		TownMasterModel.Buildable buildbale = null;
		foreach(TownMasterModel.Buildable find in findList)
		{
			buildbale = find;
			if (find.level > Singleton<GlobalDataManager>.I.m_Player.status.level)
				break;
		}
		return buildbale;
	}	


	public IEnumerator LoadAsyncPrefab(string file, System.Action<GameObject> onComplete)
	{
		// The asset is cast with as, so onComplete receives null if the loaded asset is not a
		// GameObject.
		yield return StartCoroutine(Singleton<ResourceManager>.I.LoadAsync(GetPrefabPath(file), this, (AssetModel asset) => {
			if (null != onComplete)
				onComplete((asset.asset as GameObject));
		}, true, false, true));
	}
	public string GetPrefabPath(string id)
	{
		return BuildingModel.BuildingInfo.GetModelPath(id);
	}

	public void InRegulateUI()
	{
		// A counter rather than a bool lets overlapping sequences nest their locks. The frontal
		// collider is switched on with its sprite hidden.
		regulateUICount++;
		OverAllObject.SetActive(true);
		IsRegulateUI = true;
		Singleton<UIManager>.I.CommonUI.FrontalColliderSpriteVisible = false;
		Singleton<UIManager>.I.CommonUI.FrontalCollider = true;
	}
	public void OutRegulateUI()
	{
		regulateUICount--;
		// The lock is released only when the last paired caller leaves, so a missing Out keeps the
		// UI blocked.
		if(0 >= regulateUICount)
		{
			OverAllObject.SetActive(false);
			IsRegulateUI = false;
			Singleton<UIManager>.I.CommonUI.FrontalColliderSpriteVisible = true;
			Singleton<UIManager>.I.CommonUI.FrontalCollider = false;
		}
	}

	public void ClearRegulateUI()
	{
		// Forces the counter back to zero whatever the nesting depth, and also hides the waiting
		// indicator.
		regulateUICount = 0;
		OverAllObject.SetActive(false);
		IsRegulateUI = false;
		Singleton<UIManager>.I.CommonUI.IsShowWaiting = false;
	}
	public void SetRegulateCamera(bool isEnable)
	{
		IsRegulateCamera = isEnable;
	}


	IEnumerator WaitForRequest()
	{
		// Polls once per frame until this manager's own request flag is clear and NetworkManager
		// reports no connection in progress.
		while(bNetworkRequest || Singleton<NetworkManager>.I.IsConnecting())
		{
			yield return new WaitForEndOfFrame();
		}
	}
	void SetWaitRequest(bool bEnable)
	{
		bNetworkRequest = bEnable;
	}
	IEnumerator CoroutineProcessConstructCompleteActing(Building target)
	{
		// Stays true until the player closes the result dialog below. CoroutineProcessRankupActing
		// and CoroutineProcessRegionUpgrade wait on this flag.
		IsConstructComplete = true;

		SetRegulateCamera(true);
		InRegulateUI();

		Singleton<SoundManager>.I.StopBGM(0.0f);

		MainCamera.SetupCompleteMode(target);

		completeLogo = (GameObject)Instantiate(Resources.Load("UI/Prefabs/Town/UI_CompleteLogo"));
		CompleteLogo logo = completeLogo.GetComponent<CompleteLogo>();
		logo.transform.parent = TownPanel.transform;
		logo.transform.localPosition = Vector3.zero;
		logo.transform.localScale = Vector3.one;
		logo.transform.localRotation = Quaternion.identity;
		// The coroutine blocks here until the logo animation finishes. After that the logo object
		// is destroyed and the camera returns to edit mode.
		yield return StartCoroutine(logo.PlayLogo(target));

		if(null != completeLogo)
		{
			Destroy(completeLogo);
			completeLogo = null;
		}

		MainCamera.SetupEditMode(MainCamera.lookPositionEnd);

		Singleton<SoundManager>.I.ResumeBGM();
		SetRegulateCamera(false);
		OutRegulateUI();

		string msg = target.Data.name;
		// Category 4 buildings show their name without a level suffix.
		if(target.Data.category != 4)
		{
			msg += " " + Singleton<MessageManager>.I.GetMessage(Message.Common_msg.CMN_LV) + target.Level.ToString();
		}
		msg += "\n\n";
		msg += target.Data.description;
		Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.OK, msg, (s) => {
			IsConstructComplete = false;

			string town_talk = string.Empty;
			// Looks for a talk event in the asset list of the current level: the first
			// comma-separated entry containing "[ta]", with that tag removed. For example,
			// "x,[ta]talk01" yields "talk01". If no entry has the tag, the tutorial step runs
			// instead.
			BuildingModel.BuildingInfo my_info = target.Data.cityBuildlingLevelMasterArr.Find(o=>o.bLevel == target.Level);
			if(my_info != null && my_info.assetCategory == 1 && !string.IsNullOrEmpty(my_info.assetName))
			{
				string[] assetlist = my_info.assetName.Split(',');
				for(int i=0; i<assetlist.Length; i++)
				{
					if(assetlist[i].Contains("[ta]"))
					{
						town_talk = assetlist[i].Replace("[ta]", string.Empty);
						break;
					}
				}
			}

			if(!string.IsNullOrEmpty(town_talk))
			{
				StartTalkEventAssetNameActing(town_talk);
			}
			else
			{
				TutorialProc();
			}
		}, false);
		yield break;
	}
	public void StartTalkEventAssetNameActing(string talkFileName)
	{
		StartCoroutine(CoroutineProcessTalkEventAssetName(talkFileName));
	}
	IEnumerator CoroutineProcessTalkEventAssetName(string talkFileName)
	{
		//Map操作禁止
		Singleton<TownManager>.I.InRegulateUI();

		// Waits for any earlier request to finish so only one request is in flight at a time.
		yield return StartCoroutine(WaitForRequest());

		TownTalkAssetNameModel.Request requestData = new TownTalkAssetNameModel.Request();
		requestData.assetName = talkFileName;

		SetWaitRequest(true);

		Singleton<NetworkManager>.I.Request<TownTalkAssetNameModel.Request, TownTalkAssetNameModel>(TownTalkAssetNameModel.Request.path, requestData,
		(result) => {
			//Map操作再開
			Singleton<TownManager>.I.OutRegulateUI();

			if(result.Error != App.Network.Error.NONE)
			{
				//通信FAilならDialog表示後、タイトルに戻る
				Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.YesNo, result.Error,
				(sel) => {
					// The request flag is cleared only after the player answers, so other
					// coroutines in WaitForRequest stay blocked while the error dialog is open.
					// Choosing Yes restarts the whole request, and choosing No leaves for the
					// Fatal scene.
					SetWaitRequest(false);
					
					if(sel == Dialog.Result.Yes)
					{
						StartTalkEventAssetNameActing(talkFileName);
					}
					else
					{
						SceneManager.ChangeOutGame(OutGameManager.Scene.Fatal);
					}
				});
			}
			else
			{
				SetWaitRequest(false);
				
				// The talk plays only when the server reports enable == 1. Camera and UI stay
				// locked until the talk closes, and TutorialProc runs in both branches.
				if(result.result.enable == 1)
				{
					//Map操作禁止
					Singleton<TownManager>.I.SetRegulateCamera(true);
					Singleton<TownManager>.I.InRegulateUI();
					
					Singleton<UIManager>.I.CommonUI.OpenTalk(	result.result.assetName, gameObject, delegate() {
						//Map操作再開
						Singleton<TownManager>.I.OutRegulateUI();
						Singleton<TownManager>.I.SetRegulateCamera(false);
						
						TutorialProc();
					});
				}
				else
				{
					TutorialProc();
				}
			}
		}, string.Empty, 0);
	}
	IEnumerator CoroutineProcessRankupActing(string message, List<BuildingCompleteModel.OpenBuilding> buildingList)
	{
		IsConstructRankup = true;

		// Rank-up waits until the construction-complete dialog has been closed.
		while(IsConstructComplete)
		{
			yield return new WaitForEndOfFrame();
		}

		Singleton<SoundManager>.I.StopBGM(0.0f);

		rankUpLogo = Instantiate( Resources.Load("UI/Prefabs/UI_RankUp") ) as GameObject;
		UI_RankUp rankup = rankUpLogo.GetComponent<UI_RankUp>();
		rankup.transform.parent = TownPanel.transform;
		rankup.transform.localPosition = Vector3.zero;
		rankup.transform.localScale = Vector3.one;
		rankup.transform.localRotation = Quaternion.identity;
		rankup.Open(message, buildingList);
		// The coroutine ends right after Open. IsConstructRankup is cleared only when UI_RankUp
		// fires m_OnComplete, which is what region upgrade waits for.
		rankup.m_OnComplete += ()=>{
			Singleton<SoundManager>.I.ResumeBGM();
			if(null != rankUpLogo)
			{
				Destroy(rankUpLogo);
				rankUpLogo = null;
			}
			IsConstructRankup = false;
		};
	}
	public void StartRegionUpgradeActing()
	{
		StartCoroutine(CoroutineProcessRegionUpgrade());
	}
	IEnumerator CoroutineProcessRegionUpgrade()
	{
		while(IsConstructComplete || IsConstructRankup)
		{
			yield return new WaitForEndOfFrame();
		}

		CancelSelectBuilding(null);

		ScreenOutUI(1.0f);

		// Looks up the region row for the player's regionId. Its carpenterNum and carpenter
		// positions drive the spawn loop.
		TownMasterModel.RegionInfo cityRegionInfo = Singleton<GlobalDataManager>.I.townMaster.cityRegionMasterArr.Find( o=> o.id == Singleton<GlobalDataManager>.I.m_Player.town.regionId);
		TownCamera camera = Singleton<CameraManager>.I.root3D.GetComponent<TownCamera>();

		SetRegulateCamera(true);
		InRegulateUI();
		
		Vector3 pos = CityBases.ModelObject.transform.position;
		Quaternion rot = CityBases.ModelObject.transform.rotation;
		List<Character> regionCarpenter = new List<Character>();
		for(int i=0; i<cityRegionInfo.carpenterNum; ++i)
		{
			int posX = 0;
			int posZ = 0;
			cityRegionInfo.GetCarpenterPos(i, out posX, out posZ);
			
			// Each carpenter spawns at the city base position and walks to its own target grid
			// cell through the added controller.
			Character chara = Singleton<CharacterManager>.I.PopTownCarpenter(new Vector3( pos.x, 0, pos.z), rot);
			chara.RunSpeed = chara.MoveSpeedCoefficient * 8f;
			chara.WalkSpeed = chara.MoveSpeedCoefficient * 3f;
			chara.transform.localScale = CharactorScale;
			chara.StatusColor = characterColor;
			chara.gameObject.layer = LayerMask.NameToLayer("StageObject");

			TownRegionCarpenterController carpenterController = chara.gameObject.AddComponent<TownRegionCarpenterController>();
			carpenterController.TargetPosition = Building.GetFieldPosition(posX, posZ);

			// Collisions with the field walls and with building colliders are ignored so
			// carpenters are not blocked on their way to a target.
			Transform wall = fieldMode.transform.FindChild("WallCollider");
			if(null!= wall)
			{
				foreach(BoxCollider col in wall.GetComponentsInChildren<BoxCollider>())
				{
					Physics.IgnoreCollision(col, chara.transform.collider);
				}
			}
			if(null != buildingRoot)
			{
				foreach(BoxCollider col in buildingRoot.GetComponentsInChildren<BoxCollider>())
				{
					Physics.IgnoreCollision(col, chara.transform.collider);
				}
				foreach(CapsuleCollider col in buildingRoot.GetComponentsInChildren<CapsuleCollider>())
				{
					Physics.IgnoreCollision(col, chara.transform.collider);
				}
			}

			regionCarpenter.Add(chara);
			
			// The camera follows only the first carpenter.
			if(i == 0)
			{
				camera.TargetCharacter = chara;
			}
		}
		camera.SetRotateH(TownCamera.defaultRotationH);
		camera.SetDistance(TownCamera.defaultDistance);
		
		bool bMoveEnd = false;
		float fMoveLimitTime = 30.0f;	//念のため、30秒
		while(!bMoveEnd)
		{
			bMoveEnd = true;
			foreach(Character chara in regionCarpenter)
			{
				TownRegionCarpenterController controller = chara.GetComponent<TownRegionCarpenterController>();
				if(controller.Step != TownRegionCarpenterController.StepID.Working)
				{
					bMoveEnd = false;
					break;
				}
			}
			// The timeout uses UI delta time, so the scene moves on after about 30 seconds even if
			// some carpenter never reaches Working.
			fMoveLimitTime -= Singleton<TimeManager>.I.DeltaTimeUI;
			if(fMoveLimitTime <= 0.0f)
			{
				break;
			}
			
			yield return new WaitForEndOfFrame();
		}

		camera.TargetCharacter = null;
		
		camera.zoomLerpTime = 0.02f;
		camera.SetRotateH(TownCamera.maxRotationH);
		camera.SetDistance(TownCamera.kMaxDistance/2f);
		bool bActing = true;
		// bActing is cleared by the menu's open callback, and the loop waits for it each frame.
		regionUpgradeMenu.Open(()=>{
			bActing = false;
		});
		while(bActing)
		{
			yield return new WaitForEndOfFrame();
		}
		
		camera.TargetCharacter = null;
		
		foreach(Character chara in regionCarpenter)
		{
			Singleton<CharacterManager>.I.DePopCharacter(chara, true);
		}
		// Rebuilds the field model for the new regionId while the menu covers the screen, and
		// before the menu closes.
		yield return StartCoroutine(Singleton<TownManager>.I.SetupFieldModel( Singleton<GlobalDataManager>.I.m_Player.town.regionId));
		if (Data.shipThemeOrder == 1) 
		{
			ChangeColor ();
		}
		bActing = true;
		regionUpgradeMenu.Close(()=>{
			bActing = false;
		});
		while(bActing)
		{
			yield return new WaitForEndOfFrame();
		}
		
		camera.zoomLerpTime = FieldCamera.defaultZoomLerpTime;
		camera.SetRotateH(TownCamera.defaultRotationH);
		camera.SetDistance(TownCamera.defaultDistance);

		ScreenInUI(1.0f);

		Singleton<SoundManager>.I.StopBGM(0.0f);
		// Stopping and then resuming restarts the background music after the sequence.
		Singleton<SoundManager>.I.ResumeBGM();

		SetRegulateCamera(false);
		OutRegulateUI();
	}


	//キャラクター進化シーン
	public void StartCharaEvolu(int cid,int rarity)
	{
		// EvoluCardId and EvoluRarity stay set for the evolution scene. StartCharaEvoluEnd clears
		// IsEvolu and EvoluCardId once its dialog closes.
		IsEvolu = true;
		EvoluCardId = cid;
		EvoluRarity = rarity;
		Singleton<OutGameManager>.I.ChangeScene(OutGameManager.Scene.CharaEvolu, true);
	}

	// キャラクター2次進化
	public CardModel.Param EvolutionCardBefore { get; protected set; }
	public CardModel.Param EvolutionCardAfter { get; protected set; }
	public bool IsSecondEvolu { get; protected set; }
	public void StartCharaSecondEvolu(CardModel.Param card)
	{
		IsSecondEvolu = true;
		EvolutionCardBefore = card;
		// The after-card is found by ucId in the current stock, so the stock must already hold the
		// evolved card. If nothing matches, it is null.
		EvolutionCardAfter = Singleton<GlobalDataManager>.I.m_Player.stockCards.Find(o=>o.ucId == card.ucId);
		Singleton<OutGameManager>.I.ChangeScene(OutGameManager.Scene.CharaSecondEvolu, true);
	}

	public void StartCharaEvoluEnd()
	{
		// Looks up the card by cId using EvoluCardId stored by StartCharaEvolu.
		CardModel.Param evolu_card = Singleton<GlobalDataManager>.I.m_Player.stockCards.Find(o=>o.cId == EvoluCardId);
		Singleton<UIManager>.I.CommonUI.OpenTalk(evolu_card.talkEventName5, gameObject, delegate() {

			string message = System.String.Format(Singleton<MessageManager>.I.GetMessage(Message.Common_msg.TOWN_EVOLU_GET), evolu_card.name);
			
			Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.OK, message, delegate(Dialog.Result result) {
				IsEvolu = false;
				EvoluCardId = 0;
			}, false);
			
		});
	}
	public void StartCharaSecondEvoluEnd()
	{
		// Uses the card captured by StartCharaSecondEvolu. Both card references and the flag are
		// cleared when the dialog closes.
		CardModel.Param evolu_card = EvolutionCardAfter;
		Singleton<UIManager>.I.CommonUI.OpenTalk(evolu_card.talkEventName7, gameObject, delegate()
		{	
			string message = System.String.Format(Singleton<MessageManager>.I.GetMessage(Message.Common_msg.TOWN_EVO2_GET), evolu_card.name);
			Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.OK, message, delegate(Dialog.Result result) {
				IsSecondEvolu = false;
				EvolutionCardAfter = null;
				EvolutionCardBefore = null;
			}, false);

		});
	}
	
	public void RequestServerConstructBuilding(Building target)
	{
		StartCoroutine(CoroutineRequestServerConstructBuilding(target));
	}
	/// <summary>
	/// The UI lock is taken before waiting for earlier requests and released when the response
	/// arrives, whether it succeeds or fails. A Yes on the error dialog repeats the whole request,
	/// including the OnConstruction call.
	/// </summary>
	IEnumerator CoroutineRequestServerConstructBuilding(Building target)
	{
		InRegulateUI();//リクエストしたらＵＩ操作しない

		// 更新用に作業を止めておく
		target.OnConstruction(false);
		
		yield return StartCoroutine(WaitForRequest());

		BuiltBuildingModel.RequestBuiltBuilding requestData = new BuiltBuildingModel.RequestBuiltBuilding();
		requestData.bId = target.Data.bId;
		requestData.posX = target.PosX;
		requestData.posZ = target.PosZ;
		
		SetWaitRequest(true);
		
		Singleton<NetworkManager>.I.Request<BuiltBuildingModel.RequestBuiltBuilding, BuiltBuildingModel>(BuiltBuildingModel.RequestBuiltBuilding.path, requestData,
		(result) => {
			OutRegulateUI();//レスポンスが来たら引く

			if(result.Error != App.Network.Error.NONE)
			{
				//通信FAilならDialog表示後、タイトルに戻る
				Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.YesNo, result.Error,
				(sel) => {
					SetWaitRequest(false);
					
					if(sel == Dialog.Result.Yes)
					{
						RequestServerConstructBuilding(target);
					}
					else
					{
						SceneManager.ChangeOutGame(OutGameManager.Scene.Fatal);
					}
				});
			}
			else
			{
				// プレイヤー建物の更新
				target.ConstructStartTime = result.result.updatedTime;
				// Production restarts from zero at the current time, and the construction start
				// comes from the server's updatedTime.
				target.ProductionStartTime = GetNowDateTime();				
				target.ProductionValue	= 0;
				target.Info = result.result;
				
				Singleton<GlobalDataManager>.I.m_Player.status = result.result.userStatus;
				Singleton<GlobalDataManager>.I.SaveTownMissionAccessToken();
				
				Singleton<GlobalDataManager>.I.m_Player.stockItems = result.result.items;
				Singleton<GlobalDataManager>.I.m_Player.town.userCityBuildingArr.Add(target.Info);
				// Counted after the Add above, so the saved total includes the building just
				// constructed.
				int total_num = Singleton<TownManager>.I.GetBuildingCount(target.Info.bId);
				Singleton<GlobalDataManager>.I.m_CommonSaveData.SetTownBuildingHaveNum(target.Info.bId, total_num);
				
				Singleton<TownManager>.I.MainMenu.TutorialProc();
				Singleton<TownManager>.I.RefreshTownInfo();
				// The path graph is rescanned after the new building is registered so character
				// paths account for it.
				Singleton<PathFindingManager>.I.Scan();
				
				NetworkNative.unlockAchievements(result.result.achievements);
				
				// Cleared last, so a waiting request starts only after all the local state above
				// has been updated.
				SetWaitRequest(false);
			}
		}, string.Empty, 0);
	}
	public void RequestServerLevelupBuilding(Building target)
	{
		// Runs the level-up request as a coroutine on this manager.
		StartCoroutine(CoroutineRequestServerLevelupBuilding(target));
	}
}
