using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The data of a stage map (AssetModel.StageData): its map chips, the objects and doors placed on
/// it, its environment and its camera.
/// </summary>
public class StageData : DataClassBase
{
	public int MapChipID;
	public List<PlacementObject.SaveData> Objects = new List<PlacementObject.SaveData>();
	public List<Door.SaveData> Doors = new List<Door.SaveData>();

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
