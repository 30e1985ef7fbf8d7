/// <summary>
/// The states of a game zone (ServerPartitionInfo.status), as GAME_DEFINE numbers them: the zone
/// list item shows each (PartitionStatus), the zone choice lets a player into all but a full or
/// maintained one (ServerStatus).
/// </summary>
public static class PartitionStatus
{
	public const int RECOMMEND = GAME_DEFINE.SERVER_STATE_TUIJIAN;
	public const int CROWDED = GAME_DEFINE.SERVER_STATE_YONGJI;
	public const int FULLED = GAME_DEFINE.SERVER_STATE_BAOMAN;
	public const int MAINTAIN = GAME_DEFINE.SERVER_STATE_WEIHU;
}

public enum ServerStatus
{
	Normal = GAME_DEFINE.SERVER_STATE_TUIJIAN,
	Full = GAME_DEFINE.SERVER_STATE_BAOMAN,
	Maintain = GAME_DEFINE.SERVER_STATE_WEIHU,
}
