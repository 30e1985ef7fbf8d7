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
