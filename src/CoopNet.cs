using System.Collections.Generic;
using UnityEngine;

public class KtbWebSocket : Singleton<KtbWebSocket>
{
}

public enum PACKET_TYPE
{
}

public class ValnetixWebSocket : Singleton<ValnetixWebSocket>
{
}
