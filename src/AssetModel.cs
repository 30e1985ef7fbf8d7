using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// One asset handed back by NetworkManager's asset requests: the loaded object, or the bundle it
/// is read from, and the result code.
/// </summary>
public class AssetModel : BaseModel
{
	public UnityEngine.Object asset;
	public AssetBundle assetBundle;

	public void UnloadAssetBundle(bool unloadAllLoadedObjects)
	{
		if (assetBundle == null) return;
		assetBundle.Unload(unloadAllLoadedObjects);
		assetBundle = null;
	}

	// The paths of the kinds of asset, under the game's resources: "<Kind>/<folder>/<prefix>_<id>.<ext>"
	// with the id in eight digits, as the item and weapon paths of the models are written. A union
	// path names the one bundle that holds all assets of its kind.

	public static class Data
	{
		public static string GetBytesAssetPath(string name)
		{
			return string.Format("Data/{0}.bytes", name);
		}
	}

	public static class Effect
	{
		public static string GetAssetPath(int id)
		{
			return string.Format("Effect/ef_{0:D8}.prefab", id);
		}

		public static string GetUnionAssetPath()
		{
			return "Effect";
		}
	}

	public static class FieldTable
	{
		public static string GetAssetPath(int mapChipId)
		{
			return string.Format("FieldTable/ft_{0:D8}.asset", mapChipId);
		}
	}

	public static class MapChip
	{
		/// <summary>The bundle shared by a group of chips (chip id / 10000).</summary>
		public static string GetCommonAssetName(int group)
		{
			return string.Format("MapChip/Common/common_{0:D2}", group);
		}

		public static string GetPrefabAssetPath(int id)
		{
			return string.Format("MapChip/Prefabs/mc_{0:D8}.prefab", id);
		}

		public static string GetAttributeTextureAssetPath(int id)
		{
			return string.Format("MapChip/Attributes/mc_{0:D8}_attr.png", id);
		}

		public static string GetMiniMapTextureAssetPath(int id)
		{
			return string.Format("MapChip/MiniMaps/mc_{0:D8}_map.png", id);
		}

		public static string GetMiniMapLineTextureAssetPath(int id)
		{
			return string.Format("MapChip/MiniMaps/mc_{0:D8}_line.png", id);
		}
	}

	public static class Monster
	{
		public static string GetAssetPath(int id)
		{
			return string.Format("Monster/Prefabs/mon_{0:D8}.prefab", id);
		}

		public static string GetMotionAssetPath(int id, string name)
		{
			return string.Format("Monster/Motions/mon_{0:D8}/{1}.anim", id, name);
		}
	}

	public static class PlacementObject
	{
		public static string GetPrefabAssetPath(int id)
		{
			return string.Format("PlacementObject/Prefabs/obj_{0:D8}.prefab", id);
		}
	}

	public static class StageData
	{
		public static string GetAssetPath(int mapId)
		{
			return string.Format("StageData/stage_{0:D8}.asset", mapId);
		}
	}

	public static class WeaponBullet
	{
		public static string GetAssetPath(int prefabId)
		{
			return string.Format("WeaponBullet/Prefabs/bullet_{0:D8}.prefab", prefabId);
		}

		public static string GetUnionAssetPath()
		{
			return "WeaponBullet";
		}
	}

	public static class List
	{
		public static class BulkDownload
		{
			/// <summary>The text file listing the assets to download at the start, one a line.</summary>
			public static string GetStartupAssetPath()
			{
				return "List/BulkDownload/startup.txt";
			}
		}
	}
}

/// <summary>
/// The assets of one request, by requested path. Error is set when any of them failed.
/// </summary>
public class AssetsModel : BaseModel
{
	public Dictionary<string, AssetModel> results = new Dictionary<string, AssetModel>();
}
