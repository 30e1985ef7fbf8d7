/*
 * Holds the town building master data: field bounds, carpenter limits, buildable, building,
 * region, position and union tables. IsValid decides whether the loaded data can be used, and
 * GetUnionData and GetCarpenterPos look up entries in these tables. The request path is kept on
 * Param itself as a static field rather than in a separate request class.
 */
using UnityEngine;
using System.Collections.Generic;
using Network;
using Quest;


/// <summary>
/// 街建造物マスタ取得.
/// </summary>
public class TownMasterModel : BaseModel
{
	public Param result = new Param();

	public class Param
	{
		public static string path = "ajax/city/master";			//< リクエストパス.

		public int fieldXMax;	///< フィールドX軸最大値.
		public int fieldZMax;	///< フィールドZ軸最大値.
		public int carpenterNumMax;		///< 大工最大量.
		public int skipCrystalPerSecond;	///< 大工クリアにかかるクリスタル.
		public List< Buildable > cityBuildableMasterArr = new List<Buildable>();
		public List< BuildingModel.Param > cityBuildingMasterArr = new List<BuildingModel.Param>();
		public List< RegionInfo > cityRegionMasterArr = new List<RegionInfo>();
		public List< RegionPos > cityPosMasterArr = new List<RegionPos>();
		public List< UnionInfo > cityBuildingUnionMasterArr = new List<UnionInfo>();

		/// <summary>
		/// Returns false if any of the buildable, building or position lists is empty; the region
		/// and union lists and the numeric fields are not checked, so data with no regions still
		/// passes.
		/// </summary>
		public bool IsValid()
		{
			if (cityBuildableMasterArr.Count == 0) 
			{
				return false;
			}
			if (cityBuildingMasterArr.Count == 0) 
			{
				return false;
			}
			if (cityPosMasterArr.Count == 0) 
			{
				return false;
			}
			return true;
		}

		/// <summary>
		/// Searches every union's build materials for an id equal to bId and returns the first
		/// union that lists it. The match is on the material building, not on the union's own bId,
		/// so it finds what bId can be merged into. Returns null when nothing matches.
		/// </summary>
		public UnionInfo GetUnionData(int bId)
		{
			foreach (var unionInfo in cityBuildingUnionMasterArr)
			{
				foreach (var unionMaterial in unionInfo.build)
				{
					if (unionMaterial.id == bId)
					{
						return unionInfo;
					}
				}
			}
			return null;
		}
	}

	/// <summary>
	/// Values of a building's resourceType that the town tells apart; CLEAR is an obstacle that is
	/// cleared away rather than producing.
	/// </summary>
	public enum ResourceType
	{
		CLEAR = 99,
	}

	public class Buildable
	{
		public int level;		///< タウンレベル
		public int bId;			///< 建物ID.
		public int bLevel;		///< 建物Lv.
		public int bNum;		///< 建物数.
	}

	public class RegionInfo
	{
		public int id;						///< 番地ID.
		public int carpenterNum;			///< 大工数.
		public int carpenter1PosX;
		public int carpenter1PosZ;
		public int carpenter2PosX;
		public int carpenter2PosZ;
		public int carpenter3PosX;
		public int carpenter3PosZ;
		public int carpenter4PosX;
		public int carpenter4PosZ;
		public int carpenter5PosX;
		public int carpenter5PosZ;

		/// <summary>
		/// Maps index 0 to 4 onto the carpenter1 to carpenter5 fields; for example, index 2 gives
		/// carpenter3PosX and carpenter3PosZ. Any other index, negative ones included, sets both
		/// outputs to -1.
		/// </summary>
		public void GetCarpenterPos(int index, out int posX, out int posZ)
		{
			switch (index) {
			case 0:
				posX = carpenter1PosX;
				posZ = carpenter1PosZ;
					break;
			case 1:
				posX = carpenter2PosX;
				posZ = carpenter2PosZ;
				break;
			case 2:
				posX = carpenter3PosX;
				posZ = carpenter3PosZ;
				break;
			case 3:
				posX = carpenter4PosX;
				posZ = carpenter4PosZ;
				break;
			case 4:
				posX = carpenter5PosX;
				posZ = carpenter5PosZ;
				break;
			default:
				posX = -1;
				posZ = -1;
				break;
			}
		}
	}

	public class RegionPos
	{
		public int regionId;		///< 番地ID.
		public int posX;				///< X座標.
		public int posZ;				///< Z座標.

		/// <summary>
		/// Values the int status field may hold; the field is stored as a plain int.
		/// </summary>
		public enum Status {
			Valid = 0,		// 建築可能
			Road = 1,		// 道
		};
		public int status;
	}

	public class UnionInfo
	{
		public int bId;			///< 統合後の建物ID.
		public int money;		///< かかるお金.
		public List< UnionMaterial > build;		///< 必要な建物ID.
		public List< UnionMaterial > item;		///< 必要アイテム.
	}

	public class UnionMaterial
	{
		public int id;		///< ID.
		public int num;		///< 数.
	}
}
