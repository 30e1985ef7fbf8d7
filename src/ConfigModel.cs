/*
 * Holds the player's option settings and the sort and filter enums used by list screens. Most
 * settings are stored as floats in [0, 1] or as enums, and read-only properties turn them into the
 * values callers use, such as camera levels, a frame rate and icon sides. Icon-side properties
 * fall back to handedness when no side is set. The weapon filter checks read the global player
 * status on each call, so their answer depends on the current unlock state.
 */
using UnityEngine;
using System.Collections.Generic;

public class ConfigModel : BaseModel
{
	[System.Serializable]
	public class Param
	{
		public enum SortOrder
		{
			Asc,
			Desc,
			// The other names the callers give the two orders.
			ASC = Asc,
			Ascend = Asc,
			Up = Asc,
			Descending = Desc
		}
		
		public enum SortOrderAccessory
		{
			Asc,
			Desc,
			Descending = Desc
		}
		
		public enum SortTypeCharacter
		{
			Date, Rare, Cost, Level, HP, SP, ATK, DEF, HIT, Total, Exceed, Love, Style, Tribe, Num, Max,
			// The edit lists' first order: favourites first.
			Favorite
		}
		
		public enum SortTypeWeapon
		{
			Date, Rare, Level, Evol, ATK, DEF, HIT, AGI, Total, Sell, Style, Max,
			Favorite
		}
		
		public enum SortTypeAccessory
		{
			Date, Rare, Sell, NameId, SortId, Favorite
		}
		
		public enum FilterTypeCharacter
		{
			// 武器属性
			Sword			= 1,
			Glove			= 2,
			Axe				= 3,
			Spear			= 4,
			Bow				= 5,
			Rod				= 6,
			DoubleSword		= 7,
			RiderLance		= 8,
			// レアリティ
			Rarity1 = 11,
			Rarity2,
			Rarity3,
			Rarity4,
			Rarity5
		}
		
		public enum FilterTypeWeapon
		{
			// 武器属性
			Sword			= 1,
			Glove			= 2,
			Axe				= 3,
			Spear			= 4,
			Bow				= 5,
			Rod				= 6,
			DoubleSword		= 7,
			RiderLance		= 8,
			// レアリティ
			Rarity1 = 11,
			Rarity2,
			Rarity3,
			Rarity4,
			Rarity5
		}
		
		public enum FilterTypeAccessory
		{
			// レアリティ
			Rarity1 = 11,
			Rarity2,
			Rarity3,
			SortId = 21
		}
		
		public static bool IsWeaponFilter_Of_FilterTypeCharacter(FilterTypeCharacter t)
		{
			// With RiderLance locked the upper bound is DoubleSword (7), so RiderLance (8) returns
			// false.
			if (GlobalDataManager.I.m_Player.status.IsUnlockedRiderLance)	// アンロックされていれば、ライダーランスも含まれる
				return (FilterTypeCharacter.Sword <= t) && (t <= FilterTypeCharacter.RiderLance);
				
			return (FilterTypeCharacter.Sword <= t) && (t <= FilterTypeCharacter.DoubleSword);
		}
		
		public static bool IsRarityFilter_Of_FilterTypeCharacter(FilterTypeCharacter t)
		{
			// Covers 11 to 15. Weapon kinds fall below this range and so return false.
			return (FilterTypeCharacter.Rarity1 <= t) && (t <= FilterTypeCharacter.Rarity5);
		}
		
		public static bool IsWeaponFilter_Of_FilterTypeWeapon(FilterTypeWeapon t)
		{
			if (GlobalDataManager.I.m_Player.status.IsUnlockedRiderLance)	// アンロックされていれば、ライダーランスも含まれる
				return (FilterTypeWeapon.Sword <= t) && (t <= FilterTypeWeapon.RiderLance);
				
			return (FilterTypeWeapon.Sword <= t) && (t <= FilterTypeWeapon.DoubleSword);
		}
		
		public static bool IsRarityFilter_Of_FilterTypeWeapon(FilterTypeWeapon t)
		{
			return (FilterTypeWeapon.Rarity1 <= t) && (t <= FilterTypeWeapon.Rarity5);
		}
		
		public static bool IsRarityFilter_Of_FilterTypeAccessory(FilterTypeAccessory t)
		{
			// Covers 11 to 13 only, so SortId (21) returns false.
			return (FilterTypeAccessory.Rarity1 <= t) && (t <= FilterTypeAccessory.Rarity3);
		}
		
		public enum HandednessType
		{
			R, L
		}
		
		public enum NoHelperLocation
		{
			Down, Up
		}
		
        public enum GraphicsModeType
        {
            Performance,    // 速度優先
            Quality,        // 画質優先
            Lowest,         // 最低画質
            Max,
        }
		
		private const float QualityFPS_Min = 30f;
		private const float QualityFPS_Max = 60f;
		
		public float cameraSlide = 0f;
		public float volumeBgm = 0.5f;
		public float volumeSe  = 0.7f;
		public float volumeVoice = 1.0f;
		public float cameraRotate  = 0.33333334f;
		public float cameraShake = 1f;
		public float qualityFPS = 1f;
		public HandednessType handednessType;
		public NoHelperLocation noHelperLocation;
		public GraphicsModeType graphicsMode = GraphicsModeType.Quality;
		public float cameraDefaultDistanceRate = 0.25f;	// [0.25, 1]
		public bool isAlwaysRandomMatching = false;
		public bool cameraZoom = true;
		public bool cameraAttackHitZoomIn = true;
		public bool enableVoice = true;
		public bool ingameSound = true;
		public FriendIconPos friendIcon = FriendIconPos.Unknown;
		public MiniMapPos miniMap = MiniMapPos.Unknown;
		public SkillIconPos skillIcon = SkillIconPos.Unknown;
		// 技演出
		public bool isValidSkillProduction = true;
		// 最初からスキルアイコンを表示させる
		public bool isValidSkillIconShow = true;
		// 低メモリモード
		public bool isLowMemoryMode = false;
		// SE_VOICES
		public List< string > SE_VOICES = new List< string >();
		
		// ダンジョンショートカット表示オプション
		public bool isShowExploreShortCut = true;
		
		// 街クエストショートカット表示オプション
		public bool isShowTownMissionShortCut = true;

		// ロードSE使用メモリ削減オプション
		public bool IsSEAssetLoad
		{
			get
			{
				// Turning low memory mode on stops SE asset loading.
				return isLowMemoryMode == false;
			}
		}
		
		// 全レンダリング
		public bool IsRenderingAll
		{
			get
			{
				// True only in Quality mode with low memory off. The defaults (Quality, off) give
				// true.
				return ( graphicsMode == GraphicsModeType.Quality ) && ( isLowMemoryMode == false );
			}
		}
		
		// カメラ動作度(レンダーテクスチャ)
		public enum CameraRotateType
		{
			None,
			S,
			M,
			L,
			Max
		}
		public CameraRotateType CameraRotate
		{
			get
			{
				// Scales [0, 1] onto 0 to 3. The default 0.33333334 gives 1.00000002, which rounds
				// to 1 (S). The cast does not clamp, so values outside [0, 1] give numbers past
				// the named members.
				return (CameraRotateType)Mathf.RoundToInt(cameraRotate * 3);
			}
		}
		
		// カメラシェイク度
		public enum CameraShakeType
		{
			None,
			S,
			M,
			L,
			Max,
			// Turning the shake on again stores this, the setting's first value (1 reads as L).
			Default = S
		}
		public CameraShakeType CameraShake
		{
			get
			{
				// The default 1 gives 3 (L), and 0 gives None.
				return (CameraShakeType)Mathf.RoundToInt(cameraShake * 3);
			}
		}
		
		// カメラスライド度(レンダーテクスチャ)
		public enum CameraSlideType
		{
			None,
			S,
			M,
			L,
			Max
		}
		public CameraSlideType CameraSlide
		{
			get
			{
				// The default 0 gives None.
				return (CameraSlideType)Mathf.RoundToInt(cameraSlide * 3);
			}
		}
		
		// ターゲットFPS
		public int GetTargetFrameRate()
		{
			// Maps qualityFPS from [0, 1] onto 30 to 60: 0 gives 30, 0.5 gives 45 and the default
			// 1 gives 60. The int cast truncates, so 0.49 gives 44.
			int frame = (int)(QualityFPS_Min + (QualityFPS_Min * qualityFPS));
			return frame;
		}
		
		// フレンドアイコンの位置
		public enum FriendIconPos
		{
			R, 
			L, 
			Unknown = -1		// R/Lに属さない、変換用
		}
		public bool IsFriendIconLeft
		{
			get
			{
				// 個別に設定されていれば、そちらを使う
				if (friendIcon != FriendIconPos.Unknown)
					return (friendIcon == FriendIconPos.L);
					
				// そちらが未設定なら、利き腕から判断する
				return (handednessType == HandednessType.L);
			}
		}
		
		// ミニマップの位置
		public enum MiniMapPos
		{
			R, 
			L, 
			Unknown = -1		// R/Lに属さない、変換用
		}
		public bool IsMiniMapLeft
		{
			get
			{
				// 個別に設定されていれば、そちらを使う
				if (miniMap != MiniMapPos.Unknown)
					return (miniMap == MiniMapPos.L);
					
				// そちらが未設定なら、利き腕から判断する
				return (handednessType == HandednessType.L);
			}
		}
		
		// スキルアイコンの位置
		public enum SkillIconPos
		{
			R, 
			L, 
			Unknown = -1		// R/Lに属さない、変換用
		}
		public bool IsSkillIconLeft
		{
			get
			{
				// 個別に設定されていれば、そちらを使う
				if (skillIcon != SkillIconPos.Unknown)
					return (skillIcon == SkillIconPos.L);
					
				// そちらが未設定なら、利き腕から判断する
				return (handednessType == HandednessType.L);
			}
		}
	}
	
	/// <summary>
	/// Has no initializer, so it stays null until assigned.
	/// </summary>
	public Param result;
}
