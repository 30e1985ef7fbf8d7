using System.Collections.Generic;

/// <summary>
/// 建物マスタ (街マスタの cityBuildingMasterArr の要素).
/// </summary>
public class BuildingModel
{
	/// <summary>
	/// Values of Param.category that the town switches on.
	/// </summary>
	public static class Category
	{
		public const int RESTAURANT = 1;
		public const int BATH = 2;
	}

	public class Param
	{
		public int bId;						///< 建物ID.
		public string name;					///< 名前.
		public string description;			///< 説明.
		public int category;				///< カテゴリ.
		public int resourceType;			///< 生産する資源 (Refer.BuildingResourceType).
		public int gridX;					///< 幅 (マス).
		public int gridZ;					///< 奥行 (マス).
		public int keep;					///< 倉庫にしまえるか.
		public int move;					///< 移動できるか.
		public int shop;					///< ショップに並ぶか.
		public int actionMode;				///< タップ時のアクション (TownManager.ActionMode).
		public int actionParam;				///< アクションの引数 (TownManager.InHouseMoveParam).
		public List<BuildingInfo> cityBuildlingLevelMasterArr = new List<BuildingInfo>();	///< レベル毎の情報.

		/// <summary>
		/// The entry of the highest level.
		/// </summary>
		public BuildingInfo GetLastBuildingInfo()
		{
			// Returns null when there are no levels. The list order does not matter, and among
			// equal levels the first one is kept.
			BuildingInfo last = null;
			foreach (BuildingInfo info in cityBuildlingLevelMasterArr)
			{
				if (last == null || last.bLevel < info.bLevel)
				{
					last = info;
				}
			}
			return last;
		}
	}

	/// <summary>
	/// 建物のレベル毎の情報.
	/// </summary>
	public class BuildingInfo
	{
		public int bLevel;					///< レベル.
		public string modelId;				///< モデルID (bld_xxxxxxxx).
		public string modelId2;				///< 夜テーマのモデルID (空なら modelId).
		public int width;					///< 幅.
		public int height;					///< 奥行.
		public int money;					///< 建設にかかるGOLD.
		public int crystal;					///< 建設にかかるクリスタル.
		public int moneyMax;				///< GOLDの保管上限.
		public float addMoney;				///< 秒毎の生産量.
		public int addMoneyMax;				///< 生産の上限.
		public float addSoul;				///< 秒毎のソウル生産量.
		public int addSoulMax;				///< ソウル生産の上限.
		public int costUp;					///< デッキコスト上限の増加.
		public int followUp;				///< フォロー上限の増加.
		public int weaponUp;				///< 武器所持上限の増加.
		public int loveUp;					///< 親密度上限の増加.
		public float atkUp;					///< 攻撃力 (%).
		public float agiUp;					///< 素早さ (%).
		public float defUp;					///< 防御力 (%).
		public float hitUp;					///< 命中 (%).
		public float hpUp;					///< HP (%).
		public float spUp;					///< SP (%).
		public int assetCategory;			///< 演出の種類 (1: 会話, 2: 時間変更).
		public string assetName;			///< 演出のアセット ("[se]name,[an]name,...").
		public List<ItemInfo> itemInfo = new List<ItemInfo>();	///< 必要アイテム.

		public string GetModelId(int themeOrder)
		{
			// Only themeOrder 1 uses the night model, and only when modelId2 is set. Every other
			// case uses modelId.
			if (themeOrder == 1 && !string.IsNullOrEmpty(modelId2))
			{
				return modelId2;
			}
			return modelId;
		}

		public string GetModelPath(int themeOrder)
		{
			return GetModelPath(GetModelId(themeOrder));
		}

		public string GetImagePath(int themeOrder)
		{
			return GetImagePath(GetModelId(themeOrder));
		}

		public string GetVoicePath(int bId, string name)
		{
			// bId comes from the caller and is padded to eight digits: bId 42 with "open" gives
			// "Sound/Voice/Building/00000042/open.wav".
			return string.Format("Sound/Voice/Building/{0:00000000}/{1}.wav", bId, name);
		}

		public static string GetModelPath(string id)
		{
			return string.Format("Building/Prefabs/{0}.prefab", id);
		}

		public static string GetImagePath(string id)
		{
			return string.Format("Building/ThumbnailTextures/{0}.png", id);
		}

		public static string GetLargeImagePath(string id)
		{
			// Lives in the same folder as the small image, with "_l" added: id "a" gives
			// "Building/ThumbnailTextures/a_l.png".
			return string.Format("Building/ThumbnailTextures/{0}_l.png", id);
		}
	}

	/// <summary>
	/// 建設に必要なアイテム.
	/// </summary>
	public class ItemInfo
	{
		public int iId;						///< アイテムID.
		public int num;						///< 数.
	}
}
