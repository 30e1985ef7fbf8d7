/// <summary>
/// Shared constants: string keys whose names start with DL and four server state codes numbered 0
/// to 3, plus two writable statics: a device string and a platform id cast from an enum.
/// </summary>
public class GAME_DEFINE
{
	public const string DL_SAVE_ALL = "DL_ITEM_all";
	public const string DL_SAVE_VOICE = "DL_ITEM_voice";
	public const string DL_ONCE = "DL_ONCE";
	public const string DL_START = "DL_START";
	public const string DL_FILES = "DL_FILES";
	public const string DL_FILES_VOICE = "DL_FILES_VOICE";

	public const int SERVER_STATE_TUIJIAN = 0;
	public const int SERVER_STATE_YONGJI = 1;
	public const int SERVER_STATE_BAOMAN = 2;
	public const int SERVER_STATE_WEIHU = 3;

	// SDK相关
	public static string TMP_DEVICE = "MC001";
	public static int PLATFORM_ID = (int)NguiCommonUtil.PLATFORM.COCOS;
}
