using System;
using System.Collections.Generic;

/// <summary>
/// One game server entry in the zone list.
/// </summary>
[Serializable]
public class ServerPartitionInfo
{
    public int platformServerId;
    public int id;
    public int sequence;
    public string name;
    public int status;
    public string server;
    public string imgHost;
    public string publicHost;
    public bool hasCharacter;
}

/// <summary>
/// A zone's status as the zone list gives it (the title reads 2 as full and 3 as maintenance).
/// </summary>
public enum ServerStatus
{
    Normal = 1,
    Full = 2,
    Maintain = 3,
}

/// <summary>
/// The same status as the zone row shows it: the crowded, full, maintenance and recommended marks.
/// </summary>
public static class PartitionStatus
{
    public const int FULLED = (int)ServerStatus.Full;
    public const int MAINTAIN = (int)ServerStatus.Maintain;
    public const int CROWDED = 4;
    public const int RECOMMEND = 5;
}

/// <summary>
/// Response listing game zones. result starts non-null with an empty list.
/// </summary>
public class ServerPartitionsModel : BaseModel
{
    public static string URL = "ajax/gamezone/list";
    public Param result = new Param();

    [Serializable]
    public class Param
    {
        public int newsId;
        public List<ServerPartitionInfo> gamezones = new List<ServerPartitionInfo>();
    }
}

/// <summary>
/// Request body naming the platform account whose server list is fetched.
/// </summary>
public class ServerPartitionsSender
{
    public int platformId;
    public string platformUserId = string.Empty;
}
