using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The stage being played: it runs the stage's states (first setting, setting, stage in, playing,
/// continue, change, clear, fail, result), builds the current stage's field and objects, keeps the
/// stage objects by id and hands the stage events on.
/// </summary>
public class StageManager : Singleton<StageManager>
{
	public enum State
	{
		FIRST_SETTING = 0,
		SETTING = 1,
		STAGE_IN = 2,
		PLAYING = 3,
		CONTINUE = 4,
		TRANSITIONING = 5,
		STAGE_FAIL = 6,
		StageFail = STAGE_FAIL,
		StageClear = 7,
		RESULT = 9,
	}

	public enum StateID
	{
		Playing = State.PLAYING,
	}

	public enum StageManagerStateID
	{
		Playing = State.PLAYING,
	}

	public enum STAGE_MODE
	{
		PLAY = State.PLAYING,
	}

	[System.NonSerialized] public StageManagerStateContext StateContext = new StageManagerStateContext();
	[System.NonSerialized] public List<StageObject> stageObjects = new List<StageObject>();
	[System.NonSerialized] public List<DropItem> dropItems = new List<DropItem>();
	public GameObject fieldRoot;
	[System.NonSerialized] public FieldModel FieldModel;
	public FieldCamera mainCamera;
	public Vector2 baseObliqueness;
	[System.NonSerialized] public StageEventListener StageEventListener;
	/// <summary>The event the party starts at: a quest's first stage starts at event 0, a stage warped to at the warp's.</summary>
	[System.NonSerialized] public int StartEventId = 0;
	[System.NonSerialized] public bool IsWhileStageChange;
	[System.NonSerialized] public bool IsDuringWarp;
	[System.NonSerialized] public bool IsFailed;

	int nextStageObjectId;
	Dictionary<StageObject, int> stageObjectIds = new Dictionary<StageObject, int>();
	float keepTime;
	bool isKeepTime;
	List<int> keepChips = new List<int>();

	/// <summary>The stage of InGameManager's current stage id.</summary>
	public InGameManager.Stage CurrentStage
	{
		get
		{
			InGameManager.Stage stage = null;
			if (Singleton<InGameManager>.IsValid())
			{
				Singleton<InGameManager>.I.stages.TryGetValue(Singleton<InGameManager>.I.currentStageId, out stage);
			}
			return stage;
		}
	}

	protected override void Awake()
	{
		base.Awake();
		// The field's camera is the 3D camera of the scene (damage numbers, touches are cast from it).
		if (mainCamera != null && Singleton<CameraManager>.IsValid())
		{
			Singleton<CameraManager>.I.root3D = mainCamera.camera;
		}
		if (fieldRoot == null)
		{
			fieldRoot = new GameObject("FieldRoot");
			fieldRoot.transform.parent = transform;
		}
		GameObject listener = new GameObject("StageEventListener");
		listener.transform.parent = transform;
		listener.SetActive(false);
		StageEventListener = listener.AddComponent<StageEventListener>();
		StageEventListener.aiRuntimeController = listener.AddComponent<AISystem.AIRuntimeController>();
	}

	void Start()
	{
		StateContext.SetState(new StageManagerStateFirstSetting(this), false);
	}

	void Update()
	{
		StateContext.Update();
		if (isKeepTime)
		{
			keepTime += Time.deltaTime;
		}
	}

	public StateID GetStageStateId()
	{
		return StateContext.CurrentState != null ? (StateID)StateContext.CurrentState.GetID() : (StateID)(-1);
	}

	/// <summary>Input reaches the characters only in a state that lets it (Playing).</summary>
	public bool IsUserControlable()
	{
		StageManagerStateBase state = StateContext.CurrentState as StageManagerStateBase;
		return state != null && state.IsInputEnable();
	}

	public float GetNowTime()
	{
		return Singleton<InGameManager>.IsValid() ? Singleton<InGameManager>.I.playingTimer : 0.0f;
	}

	public void KeepTime()
	{
		isKeepTime = true;
	}

	public void ClearKeepTime()
	{
		isKeepTime = false;
		keepTime = 0.0f;
	}

	/// <summary>
	/// The stage data of every stage of the quest, once the quest's assets are loaded
	/// (InGameManager); then onComplete.
	/// </summary>
	public void LoadAsyncStageDataRequest(Action onComplete)
	{
		StartCoroutine(LoadAsyncStageData(onComplete));
	}

	IEnumerator LoadAsyncStageData(Action onComplete)
	{
		if (Singleton<InGameManager>.I == null)
		{
			// The arena has no quest: PvpManager loads its stage itself.
			if (onComplete != null)
			{
				onComplete();
			}
			yield break;
		}
		while (!Singleton<InGameManager>.I.IsReady)
		{
			yield return null;
		}
		foreach (InGameManager.Stage stage in Singleton<InGameManager>.I.stages.Values)
		{
			if (stage.map == null && stage.data != null)
			{
				stage.map = LoadStageData(stage.data.mapId);
			}
		}
		if (onComplete != null)
		{
			onComplete();
		}
	}

	static StageData LoadStageData(int mapId)
	{
		return Singleton<ResourceManager>.I.Load(AssetModel.StageData.GetAssetPath(mapId)) as StageData;
	}

	/// <summary>
	/// Builds the stage: its field, its placed objects and events, then its enemies and boxes
	/// (InGameManager.PopStageObjects).
	/// </summary>
	public void CreateAsyncStageRequest(InGameManager.Stage stage, Action onComplete)
	{
		Cleanup(false);
		if (stage.map == null && stage.data != null)
		{
			stage.map = LoadStageData(stage.data.mapId);
		}
		if (stage.map != null)
		{
			CreateFieldModelRequest(stage.map.MapChipID, null);
			PopObjects(stage.map);
			PopEvents(stage.map);
			ApplyEnvironment(stage.map);
		}
		Singleton<InGameManager>.I.PopStageObjects(stage);
		if (onComplete != null)
		{
			onComplete();
		}
	}

	public void CreateFieldModelRequest(int mapChipId, Action onComplete)
	{
		if (FieldModel == null)
		{
			GameObject field = new GameObject("Field");
			field.transform.parent = fieldRoot.transform;
			FieldModel = field.AddComponent<FieldModel>();
		}
		TextAsset table = Singleton<ResourceManager>.I.Load(AssetModel.FieldTable.GetAssetPath(mapChipId)) as TextAsset;
		int xSize = 0;
		int zSize = 0;
		List<int> chips = table != null ? FieldModel.ParseMapChipData(table, out xSize, out zSize) : null;
		FieldModel.mapChipXSize = xSize;
		FieldModel.mapChipZSize = zSize;
		FieldModel.Setup(chips ?? keepChips);
		if (onComplete != null)
		{
			onComplete();
		}
	}

	/// <summary>The map chips of a field.</summary>
	public static List<int> LoadStageMap(int mapChipId)
	{
		TextAsset text = Singleton<ResourceManager>.I.Load(AssetModel.FieldTable.GetAssetPath(mapChipId)) as TextAsset;
		int xSize;
		int zSize;
		return text != null ? FieldModel.ParseMapChipData(text, out xSize, out zSize) : new List<int>();
	}

	public void KeepChips(List<int> chips)
	{
		keepChips = chips;
	}

	/// <summary>The paths of the placed objects (and doors) of the stages.</summary>
	public static List<string> GetStageDataAssetsList(List<StageData> stageDatas)
	{
		List<string> paths = new List<string>();
		foreach (StageData map in stageDatas)
		{
			List<StageEvent.SaveData> placedAll = new List<StageEvent.SaveData>(map.Objects);
			placedAll.AddRange(map.Doors);
			foreach (StageEvent.SaveData placed in placedAll)
			{
				string path = AssetModel.PlacementObject.GetPrefabAssetPath(int.Parse(placed.name.Substring(4, 8)));
				if (!paths.Contains(path))
				{
					paths.Add(path);
				}
			}
		}
		return paths;
	}

	public static GlobalDataManager.StageEnvironment GetEnvironment(StageData map)
	{
		return Singleton<GlobalDataManager>.I.GetStageEnvironment(map.StageCategory1, map.TimeZone1, map.Weather1)
			?? new GlobalDataManager.StageEnvironment();
	}

	/// <summary>The surroundings of the map: its colours on the field.</summary>
	public void ApplyEnvironment(StageData map)
	{
		GlobalDataManager.StageEnvironment environment = GetEnvironment(map);
		RenderSettings.fog = environment.isFog;
		if (mainCamera != null && mainCamera.camera != null)
		{
			mainCamera.camera.backgroundColor = environment.backColor;
		}
	}

	/// <summary>The objects (and doors) placed on the map.</summary>
	public void PopObjects(StageData map)
	{
		foreach (PlacementObject.SaveData placed in map.Objects)
		{
			PopPlacementObject(placed.PrefabId, placed.position, placed.rotation, placed.scale, placed.eventID);
		}
		foreach (StageEvent.SaveData placed in map.Doors)
		{
			PopPlacementObject(int.Parse(placed.name.Substring(4, 8)), placed.position, placed.rotation, placed.scale, placed.eventID);
		}
	}

	/// <summary>
	/// The map's events: each an object of the class its name gives (a start point, an enemy spawn
	/// point...), the treasure box spawn points, the warp and hint boxes, with their ids.
	/// </summary>
	public void PopEvents(StageData map)
	{
		foreach (StageEvent.SaveData data in map.Events)
		{
			PopEvent(data, data.name);
		}
		foreach (TreasureBoxSpawnPoint.SaveData data in map.TreasureBoxSpawnPoints)
		{
			((TreasureBoxSpawnPoint)PopEvent(data, typeof(TreasureBoxSpawnPoint).Name)).treasureId = data.treasureId;
		}
		foreach (TouchWarpBox.SaveData data in map.WarpBoxes)
		{
			TouchWarpBox box = (TouchWarpBox)PopEvent(data, typeof(TouchWarpBox).Name);
			box.boxId = data.boxId;
			BoxCollider trigger = box.gameObject.AddComponent<BoxCollider>();
			trigger.isTrigger = true;
			box.SetupWarpPointEffect();
		}
		foreach (TouchHintBox.SaveData data in map.HintBoxes)
		{
			TouchHintBox box = (TouchHintBox)PopEvent(data, typeof(TouchHintBox).Name);
			box.boxId = data.boxId;
			BoxCollider trigger = box.gameObject.AddComponent<BoxCollider>();
			trigger.isTrigger = true;
		}
	}

	StageEvent PopEvent(StageEvent.SaveData data, string className)
	{
		GameObject obj = new GameObject(data.name);
		obj.transform.parent = fieldRoot.transform;
		obj.transform.position = data.position;
		obj.transform.rotation = data.rotation;
		obj.transform.localScale = data.scale;
		StageEvent ev = (StageEvent)obj.AddComponent(className);
		ev.EventID = data.eventID;
		AddStageObject(ev);
		return ev;
	}

	/// <summary>
	/// A placed object of the stage made from its prefab, registered with an id. The object's script
	/// (and whether it may be targeted) is the placement data's for the prefab id.
	/// </summary>
	public StageObject PopPlacementObject(int prefabId, Vector3 position, Quaternion rotation, Vector3 localScale, int eventId)
	{
		UnityEngine.Object prefab = Singleton<ResourceManager>.I.Load(AssetModel.PlacementObject.GetPrefabAssetPath(prefabId));
		if (prefab == null)
		{
			return null;
		}
		GameObject obj = (GameObject)Instantiate(prefab, position, rotation);
		obj.transform.parent = fieldRoot.transform;
		obj.transform.localScale = localScale;
		GlobalDataManager.PlacementObjectData data = Singleton<GlobalDataManager>.I.placementObjectDatas != null ? Singleton<GlobalDataManager>.I.GetPlacementObjectData(prefabId) : null;
		StageObject so = null;
		foreach (StageObject existing in obj.GetComponents<StageObject>())
		{
			so = existing;
		}
		if (so == null && data != null && !string.IsNullOrEmpty(data.script))
		{
			so = obj.AddComponent(data.script) as StageObject;
		}
		if (so != null && data != null)
		{
			so.SetTargetable(data.isTargetable);
		}
		if (so != null)
		{
			StageEvent ev = so as StageEvent;
			if (ev != null)
			{
				ev.EventID = eventId;
			}
			AddStageObject(so);
		}
		return so;
	}

	public void AddStageObject(StageObject so)
	{
		if (!stageObjectIds.ContainsKey(so))
		{
			stageObjectIds[so] = nextStageObjectId++;
			stageObjects.Add(so);
		}
	}

	/// <summary>Ids go on from at least this, so every side names the same objects alike.</summary>
	public void ForceFixStageObjectIds(int maxStageObjectsId)
	{
		nextStageObjectId = Mathf.Max(nextStageObjectId, maxStageObjectsId);
	}

	public int GetStageObjectId(StageObject so)
	{
		int id;
		if (so != null && stageObjectIds.TryGetValue(so, out id))
		{
			return id;
		}
		return -1;
	}

	public StageObject GetStageObject(int id)
	{
		foreach (KeyValuePair<StageObject, int> pair in stageObjectIds)
		{
			if (pair.Value == id && pair.Key != null)
			{
				return pair.Key;
			}
		}
		return null;
	}

	/// <summary>The objects of an event.</summary>
	public List<StageObject> GetObjects(int eventId)
	{
		return stageObjects.FindAll(so => so != null && so is StageEvent && ((StageEvent)so).EventID == eventId);
	}

	/// <summary>A stage object goes from the stage.</summary>
	public void DestroyObject(StageObject so)
	{
		stageObjects.Remove(so);
		stageObjectIds.Remove(so);
		Destroy(so.gameObject);
	}

	public EnemySpawnPoint GetEnemySpawnPoint(int spawnPointId)
	{
		return stageObjects.Find(so => so is EnemySpawnPoint && ((EnemySpawnPoint)so).EventID == spawnPointId) as EnemySpawnPoint;
	}

	public CarryableObjectBase GetCarryableObject(int objectId)
	{
		return GetStageObject(objectId) as CarryableObjectBase;
	}

	public List<FookShotTarget> GetFookShotTargetObject()
	{
		return stageObjects.FindAll(so => so is FookShotTarget).ConvertAll(so => (FookShotTarget)so);
	}

	public List<FlagSwitch> GetInvalidFlagSwitchObject()
	{
		return stageObjects.FindAll(so => so is FlagSwitch && !((FlagSwitch)so).IsValid).ConvertAll(so => (FlagSwitch)so);
	}

	/// <summary>The living objects to be broken for the clear.</summary>
	public List<StageObject> GetAliveBreakTargetObject()
	{
		return stageObjects.FindAll(so => so != null && so is BreakableObjectBase && !so.IsDead());
	}

	/// <summary>The living objects to be defended.</summary>
	public List<StageObject> GetAliveDefenceTargetObject()
	{
		return stageObjects.FindAll(so => so != null && so is PlacementObject && ((PlacementObject)so).IsDefenceTarget && !so.IsDead());
	}

	/// <summary>Where the party starts: the start event of the stage (in the future, when it has not come yet).</summary>
	public Transform GetStartTransform(out bool isFuture)
	{
		isFuture = false;
		foreach (StageObject so in stageObjects)
		{
			StageEvent ev = so as StageEvent;
			if (ev != null && ev.EventID == StartEventId)
			{
				return ev.transform;
			}
		}
		isFuture = StartEventId >= 0;
		return fieldRoot.transform;
	}

	public QuestGenerateModel.Stage.Warp GetWarpDataFromGenerate(TouchWarpBox box)
	{
		InGameManager.Stage stage = CurrentStage;
		if (stage == null || stage.data == null)
		{
			return null;
		}
		return stage.data.warps.Find(w => w.eventId == box.EventID);
	}

	/// <summary>The stage changes to another of the quest, entering at its event.</summary>
	public void ChangeStage(int stageId, int eventId, Vector3 direction)
	{
		StageManagerStateStageChange change = new StageManagerStateStageChange(this);
		change.StageId = stageId;
		change.EventId = eventId;
		change.Direction = direction;
		StateContext.SetState(change);
	}

	public void OnTouchWarpBox(TouchWarpBox box)
	{
		QuestGenerateModel.Stage.Warp warp = GetWarpDataFromGenerate(box);
		if (warp != null)
		{
			ChangeStage(warp.warpStageId, warp.moveId, box.transform.forward);
		}
	}

	/// <summary>A co-op partner took a warp inside this stage: its object moves to the event the warp leads to.</summary>
	public void OnChangePosition(TouchWarpBox box, int anotherObjectId)
	{
		StageObject another = GetStageObject(anotherObjectId);
		QuestGenerateModel.Stage.Warp warp = GetWarpDataFromGenerate(box);
		StageEvent dest = warp == null ? null : stageObjects.Find(so => so is StageEvent && ((StageEvent)so).EventID == warp.moveId) as StageEvent;
		if (another != null && dest != null)
		{
			another.transform.position = dest.transform.position;
		}
	}

	public void StopWarp()
	{
		IsDuringWarp = false;
	}

	public void OnStartEvent(StageEvent ev)
	{
	}

	public void OnAttackEvent(StageEvent ev)
	{
	}

	public void OnTouchEvent(StageEvent ev)
	{
	}

	/// <summary>The hint box was touched while something is left to clear: its hint shows.</summary>
	public void OnTouchHintBox(TouchHintBox box)
	{
		box.SetupHintMessage();
	}

	/// <summary>The stage's event script: the AI asset of that name with its arguments.</summary>
	public void ChangeEventListener(string eventName, string eventArgs)
	{
		StageEventListener.Setup(eventName, eventArgs);
	}

	/// <summary>The events' triggers are looked at again: the script runs while the stage plays.</summary>
	public void UpdateEventTrigger()
	{
		if (StageEventListener != null && !StageEventListener.gameObject.activeSelf)
		{
			StageEventListener.gameObject.SetActive(true);
		}
	}

	public void CompleteMission()
	{
		StateContext.SetState(new StageManagerStateStageClear(this));
	}

	public void CompleteMissionSimple()
	{
		StateContext.SetState(new StageManagerStateStageClear(this));
	}

	public void FailMission()
	{
		IsFailed = true;
		StateContext.SetState(new StageManagerStateStageFail(this));
	}

	public void Continue()
	{
		StateContext.SetState(new StageManagerStateContinue(this));
	}

	/// <summary>
	/// The quest starts over from its first stage: the result state ends (its screen goes) and the
	/// in-game scene is loaded anew on the same generated quest (its assets too, as on leaving it),
	/// its enemies, party and result fresh.
	/// </summary>
	public void RetryMission()
	{
		IsFailed = false;
		StateContext.SetState(null);
		Singleton<ResourceManager>.I.Unload(Singleton<InGameManager>.I);
		SceneManager.ChangeScene(SceneManager.Scene.InGame);
	}

	/// <summary>The stage's objects go (and with them its field, when asked).</summary>
	public void Cleanup(bool isDestroyField)
	{
		foreach (StageObject so in stageObjects)
		{
			if (so != null && !(so is Character))
			{
				Destroy(so.gameObject);
			}
		}
		stageObjects.RemoveAll(so => so == null || !(so is Character));
		foreach (StageObject so in new List<StageObject>(stageObjectIds.Keys))
		{
			if (so == null || !(so is Character))
			{
				stageObjectIds.Remove(so);
			}
		}
		if (isDestroyField && FieldModel != null)
		{
			Destroy(FieldModel.gameObject);
			FieldModel = null;
		}
	}

	public void Cleanup()
	{
		Cleanup(true);
	}
}
