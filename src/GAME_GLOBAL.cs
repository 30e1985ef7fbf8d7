/*
 * Keeps game-wide state in one lazily created instance reached through I: version info, the last
 * server id, partition data, a cached shop list and cached debris data. Destroy drops that
 * instance, so the next access builds a fresh one with every field back at its initializer. The
 * static quality checks return fixed values. The nested DebrisData fetches debris data from the
 * server once through a coroutine, then answers lookups through its DebrisModel property.
 */
using System.Collections;
using System.Collections.Generic;

using Master = TableUtil.Master;

public class GAME_GLOBAL
{
	public const int HandFollowerUnitMaxNum = 2 ;
	public const int FollowerLevelLimit = 20 ;

	public LocalVersion localVersion = new LocalVersion();
	public const string LAST_SERVER_ID_KEY = "last_server_id";
	public int lastServerid;
	public ServerPartitionInfo currPartition;
	public ServerPartitionsModel partitionList;
	public ItemShopListModel CachedShopList = new ItemShopListModel ();
	public int m_TargetUBid;
	/// <summary>The deck of the cafe that opens with the love screen.</summary>
	public int m_OpenLoveCoffeeBarIndex;
	public bool m_UserNeedActive;

	public const string TESTIN_APPKEY = "YOUR_TESTIN_APPKEY";
	public const string TESTIN_CHANNEL = "WCat_Android";
	public HashSet<string> localStreamAsset = new HashSet<string>();

	public string Testin_AppKey = "YOUR_TESTIN_APPKEY";
	public string Testin_Channel = "wcat_android";

	public GAME_GLOBAL.DebrisData CachedDebrisData = new GAME_GLOBAL.DebrisData();

	private static GAME_GLOBAL s_cInstance = null;
	public static GAME_GLOBAL I 
	{
		get 
		{
			if (s_cInstance == null) {
				s_cInstance = new GAME_GLOBAL ();
			}
			return s_cInstance;
		}
	}
	
	public void Destroy() 
	{
		s_cInstance = null;
	}

	#region High Definition Setting

	public const int CRYSTAL_RATIO = 10;	// シャード交換レート(1シャードx枚で宝玉y個)

	private static int HD = -1;
	
	public static bool IsHD() {
		return false;
	}
	
	public static bool IsSD() {
		return !IsHD();
	}
	
	// パーティクル、影による軽減処理
	public static bool OpenEffectPackage() {
		return false;
	}
	// SE同時再生の軽減
	public static bool OpenSoundSEPackage() {	//メモリ1G以下の端末向け
		return ( UnityEngine.SystemInfo.systemMemorySize < 1024 ) && false;
	}
	#endregion

	public class DebrisData
	{
		private DebrisModel m_DebrisModel;
		public bool m_Upgrade = false;

		public DebrisData()
		{
		}
		
		public DebrisModel DebrisModel
		{
			// Until a model has been fetched, each read returns a new empty model that is not
			// stored, so callers get empty lists rather than null, and anything written into it is
			// lost.
			get{
				if(m_DebrisModel == null)
					return new DebrisModel();
				return m_DebrisModel;
			}
		}

		public List<DebrisCardModel> m_CardDebris
		{
			get{return this.DebrisModel.m_CardDebris;}
		}
		public List<DebrisWeaponModel> m_WeaponDebris
		{
			get{return this.DebrisModel.m_WeaponDebris;}
		}

		public IEnumerator Setup(UnityEngine.MonoBehaviour mono)
		{
			// Starts true so the wait loop below is skipped when a model is already held; once the
			// request is issued it becomes false, and the response callback sets it true again,
			// which ends the per-frame wait.
			bool syncDone = true;
			
			// svr get -------------
			if (m_DebrisModel == null)
			{
				Singleton<NetworkManager>.I.Request<DebrisModel>("ajax/fragment/fragmentpreview", delegate(DebrisModel debrisModel) {
					m_DebrisModel = debrisModel;
					syncDone = true;
				}, string.Empty, 0, false);
				syncDone = false;
			}
			while (!syncDone) yield return new UnityEngine.WaitForEndOfFrame();
			
			this.DebrisModel.Setup();

			// Set true on each pass that reaches this point, before the preview coroutine runs.
			m_Upgrade = true;

			yield return mono.StartCoroutine(m_DebrisModel.SetupDebrisPreview());
		}

		public DebrisRuneModel GetDebrisByRarity(int rarity)
		{
			// A rarity with no entry yields a new model built from null, so callers never receive
			// null.
			if(this.DebrisModel.m_RuneDebris.ContainsKey(rarity) == true)
			{
				return this.DebrisModel.m_RuneDebris[rarity];
			}
			return new DebrisRuneModel(null);
		}

		public DebrisCardModel GetCharaDebris(ItemModel.Param item) 
		{
			return this.DebrisModel.LoadCardByItem(item);
		}
		public DebrisWeaponModel GetWeaponDebris(ItemModel.Param item) 
		{
			return this.DebrisModel.LoadWeaponByItem(item);
		}
		public DebrisCardModel GetCharaDebrisSimple(int iId,int num)
		{
			return this.DebrisModel.LoadCardByBlackMarketProductInfo (iId, num);
		}
		public DebrisWeaponModel GetWeaponDebrisSimple(int iId,int num)
		{
			return this.DebrisModel.LoadWeaponByBlackMarketProductInfo (iId, num);
		}
		/// <summary>
		/// 碎片合成時、要素毎に素材になる分を表示するため、マスターデータを事前に読み込んでおく
		/// </summary>
		public void InitDebrisMasterData()
		{
			DebrisMasterData.Setup ();
		}
	}
}
