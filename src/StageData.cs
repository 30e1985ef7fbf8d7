using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A stage map as it is stored: the map chips of its field, the objects and doors placed on it, its
/// music and surroundings.
/// </summary>
public class StageData : ScriptableObject
{
	public int MapChipID;
	public string DefaultBgmID = string.Empty;
	public string DefaultBgmID2 = string.Empty;
	public bool IsBoss;
	public Refer.StageCategory StageCategory1;
	public Refer.TimeZone TimeZone1;
	public Refer.Weather Weather1;
	public float CameraDegH;
	public float CameraDegV = 45.0f;
	public float CameraDistanceMin = 5.0f;
	public float CameraDistanceMax = 15.0f;
	public Vector3 CameraOffset;
	public float OutLineSizeMin;
	public float OutLineSizeMax;
	public Vector2 Obliqueness;
	public List<PlacementObject.SaveData> Objects = new List<PlacementObject.SaveData>();
	public List<PlacementObject.SaveData> Doors = new List<PlacementObject.SaveData>();
	public List<StageEvent.SaveData> Events = new List<StageEvent.SaveData>();
	public Vector3 StartPosition;
}
