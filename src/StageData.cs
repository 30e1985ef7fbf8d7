using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The data of a stage map (AssetModel.StageData): its map chips, its music, the objects and doors
/// placed on it, its environment and its camera.
/// </summary>
public class StageData : DataClassBase
{
	public int MapChipID;
	/// <summary>The music of the stage, and of its second half.</summary>
	public string DefaultBgmID = string.Empty;
	public string DefaultBgmID2 = string.Empty;
	public bool IsBoss;
	public List<PlacementObject.SaveData> Objects = new List<PlacementObject.SaveData>();
	public List<Door.SaveData> Doors = new List<Door.SaveData>();
	/// <summary>
	/// The stage's events, each named after its class: the points the party starts from
	/// (StageEvent, by the warp's moveId) and the enemies spawn at (EnemySpawnPoint, by spawnId).
	/// </summary>
	public List<StageEvent.SaveData> Events = new List<StageEvent.SaveData>();
	public List<TreasureBoxSpawnPoint.SaveData> TreasureBoxSpawnPoints = new List<TreasureBoxSpawnPoint.SaveData>();
	public List<TouchWarpBox.SaveData> WarpBoxes = new List<TouchWarpBox.SaveData>();
	public List<TouchHintBox.SaveData> HintBoxes = new List<TouchHintBox.SaveData>();

	public Refer.StageCategory StageCategory1;
	public Refer.TimeZone TimeZone1;
	public Refer.Weather Weather1;

	public float CameraDegH;
	public float CameraDegV;
	public float CameraDistanceMin;
	public float CameraDistanceMax;
	public Vector3 CameraOffset;
	public float OutLineSizeMin;
	public float OutLineSizeMax;
	public Vector2 Obliqueness;
}
