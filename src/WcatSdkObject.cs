/*
 * Persistent singleton that bridges the game to a native Android SDK for login, account switching,
 * role data and payment. Init must run first: it clears cached results and creates the Java
 * object, passing this object's name and the names of loginCB, logoutCB and payCB for the native
 * side to call back. Outgoing data is serialized to JSON. Incoming JSON messages are parsed into
 * LoginParam, LogoutParam or PayResParam, cached in the matching property and handed to the
 * registered callback.
 */
using UnityEngine;
using System;

public class WcatSdkObject : Singleton<WcatSdkObject>
{
	/// <summary>
	/// Static, so handlers outlive any one instance; login and logout notify these, while payment
	/// uses the per-call payCallback.
	/// </summary>
	public static System.Action<LoginParam> loginCallback;
	public static System.Action<LogoutParam> logoutCallback;
	/// <summary>
	/// Set by each Pay call, replacing any earlier one, and kept after payCB invokes it.
	/// </summary>
	System.Action<PayResParam> payCallback;
	AndroidJavaObject m_MTOperator;

	public static bool IsSDK
	{
		get{
			return true;
		}
	}
	
	public static bool IsActiveNetwork 
	{ 
		// True for any reachability other than NotReachable.
		get { return Application.internetReachability == NetworkReachability.NotReachable? false:true; } 
	}
	
	void Start()
	{
		DontDestroyOnLoad(gameObject);
	}


	public class LoginParam
	{
		[NonSerialized] public string accessToken;
		[NonSerialized] public int actionType;
		[NonSerialized] public int errorCode;
		[NonSerialized] public string mtUserID;
		[NonSerialized] public string mtUserName;

		public LoginParam()
		{
			accessToken = string.Empty;
			actionType	= 0;
			errorCode	= 0;
			mtUserID	= string.Empty;
			mtUserName	= string.Empty;
		}
	}
	public LoginParam loginParam{get; private set;}
	
	public class LogoutParam
	{
		[NonSerialized] public int errorCode;
		[NonSerialized] public string mtUserID;
		[NonSerialized] public string mtUserName;
		
		
		public LogoutParam()
		{
			errorCode	= 0;
			mtUserID	= string.Empty;
			mtUserName	= string.Empty;
		}
	}
	public LogoutParam logoutParam{get; private set;}

	public class ExternData
	{
		[NonSerialized] public string roleId;
		[NonSerialized] public string roleName;
		[NonSerialized] public string roleLevel;
		[NonSerialized] public string zoneId;
		[NonSerialized] public string zoneName;
		[NonSerialized] public string balance;
		[NonSerialized] public string partyName;
		[NonSerialized] public string vipLevel;
		
		public ExternData()
		{
			roleId 		= string.Empty;
			roleName	= string.Empty;
			roleLevel	= string.Empty;
			zoneId 		= string.Empty;
			zoneName	= string.Empty;
			balance 	= string.Empty;
			partyName	= string.Empty;
			vipLevel 	= string.Empty;
		}
	}

	public class PayParam
	{
		[NonSerialized] public string crystalNum;		// 所持クリスタル数		
		[NonSerialized] public string vipRank;			// VIPランク			
		[NonSerialized] public string userRank;			// ユーザランク			
		[NonSerialized] public string partyname;		// クルー名				
		[NonSerialized] public string amount;			// 値段					
		[NonSerialized] public string app_order_id;		// 注文ＩＤ		
		[NonSerialized] public string product_name;		// 商品アイテム名		
		[NonSerialized] public string product_id;		// 商品アイテムＩＤ		
		[NonSerialized] public string notify_uri;		// 課金通知				
		[NonSerialized] public string app_name;			// アプリ名				
		[NonSerialized] public string app_user_id;		// ユーザＩＤ			
		[NonSerialized] public string app_user_name;	// ユーザ名				
		[NonSerialized] public string app_ext_1;		// 拡張情報
 
		public PayParam()
		{
			userRank			= string.Empty;
			vipRank				= string.Empty;
			crystalNum			= string.Empty;
			partyname			= string.Empty;
			amount				= string.Empty;
			app_order_id		= string.Empty;
			product_name		= string.Empty;
			notify_uri			= string.Empty;
			app_name			= string.Empty;
			app_user_id			= string.Empty;
			app_user_name		= string.Empty;
			app_ext_1			= string.Empty;
		}
	}

	public class PayResParam
	{
		[NonSerialized] public int billingType;
		[NonSerialized] public int payresult;
		[NonSerialized] public string product_name;
		
		public PayResParam()
		{
			billingType 	= 0;
			payresult		= 0;
			product_name	= string.Empty;
		}
	}
	public PayResParam payResParam{get; private set;}

	void OnDestroy()
	{
	}

	public bool IsLogin()
	{
		// Requires a cached login with errorCode 0 and a user ID that is neither empty nor "0"; a
		// failed login leaves the ID empty, so this returns false.
		return (loginParam != null && 
			loginParam.errorCode == 0 &&
			loginParam.mtUserID != null && 
			!loginParam.mtUserID.Equals("0") && 
			loginParam.mtUserID.Length > 0);
	}
	/// <summary>
	/// Set by Login and cleared only when loginCB runs.
	/// </summary>
	public bool IsWaitLogin{get; private set;}
	public void Init()
	{		
		// Clearing the cached results makes IsLogin false until the next login callback.
		loginParam	= null;
		logoutParam = null;
		payResParam = null;
		IsWaitLogin	= false;

		// Any other SDK call made before this finds m_MTOperator null and throws.
		m_MTOperator = new AndroidJavaObject("jp.brarovik.wcat.TS");

		// The three method-name strings must match the callback methods below, or the native side
		// cannot reach them.
		m_MTOperator.Call("init", 
						  name,
                          "loginCB", 
                          "logoutCB", 
                          "payCB", 
                          "http://sdk-notify.example/");
	}
	
	public void Login()
	{
		IsWaitLogin = true;
		m_MTOperator.Call("TsLogin");
	}

	public void SwitchAccount()
	{
		m_MTOperator.Call("TsAccountCenter");
	}

	public void SubmitExtendData(ExternData data)
	{
		string value = JSONSerializer.Serialize<ExternData>(data);
		// Removes every backslash from the JSON text, escape characters included.
		value = value.Replace("\\", string.Empty);

		m_MTOperator.Call("TsSubmitData", value);
	}

	public void Pay(PayParam param, System.Action<PayResParam> callback)
	{
		string value = JSONSerializer.Serialize<PayParam>(param);
		value = value.Replace("\\", string.Empty);
		
		payCallback = callback;
		m_MTOperator.Call("TsPay", value);
	}


	// ------------------------------ CallBack -----------------------


	void loginCB(string message = "")
	{
		IsWaitLogin = false;
		JSONInStream jsonInStream = new JSONInStream(message);
		LoginParam wcatLoginParam = new LoginParam();

		// User ID and platform ID are read only on success; the platform ID goes through
		// int.Parse, so a non-numeric value throws before the login is cached.
		jsonInStream.Content("errorCode",out wcatLoginParam.errorCode);
		if( wcatLoginParam.errorCode != (int)SdkLoginError.success )
		{
		}
		else
		{
			jsonInStream.Content("37UserID",out wcatLoginParam.mtUserID);
			
			string platform_id = "0";
			jsonInStream.Content("Platformid",out platform_id);
			GAME_DEFINE.PLATFORM_ID = int.Parse(platform_id);
		}
		
		// A new login result discards any cached logout and payment results.
		loginParam = wcatLoginParam;
		logoutParam = null;
		payResParam = null;
		
		if(loginCallback != null)	
		{	
			loginCallback(wcatLoginParam);
		}
	}
	
	//  ChangeScene
	void changeSecene()
	{
		// In game, the out-game scene is set to start at Fatal; elsewhere, the title skip setting
		// is cleared and the out-game flow resets. Both paths drop the cached login.
		if(SceneManager.CurrentScene == SceneManager.Scene.InGame)
		{
			OutGameManager.m_DefaultScene = OutGameManager.Scene.Fatal;
			SceneManager.ChangeScene(SceneManager.Scene.OutGame);
		}
		else
		{	
			GlobalDataManager.CommonSaveData.Read save = Singleton<GlobalDataManager>.I.m_CommonSaveData.read;
			save.titleSkipVersionName = string.Empty;
			
			Singleton<OutGameManager>.I.ChangeScene(OutGameManager.Scene.Reset, true);
		}	
		loginParam = null;
	}

	void logoutCB()
	{
		LogoutParam wcatLogoutParam = new LogoutParam();

		// The logout result is always an empty LogoutParam, with errorCode 0 and empty user
		// fields.
		loginParam = null;
		logoutParam = wcatLogoutParam;
		payResParam = null;

		if(logoutCallback != null)	logoutCallback(wcatLogoutParam);
	}

	void payCB(string message = "")
	{
		JSONInStream jsonInStream = new JSONInStream(message);
		PayResParam wcatPayResParam = new PayResParam();
		// Only payresult is read; billingType and product_name keep their defaults.
		jsonInStream.Content("payresult", out wcatPayResParam.payresult);

		payResParam = wcatPayResParam;

		if(payCallback != null)	payCallback(wcatPayResParam);
	}

	public void DebugLog(string logMessage)
	{
	}


	
	void Awake()
	{
		DontDestroyOnLoad(gameObject);
	}
    
}
