using UnityEngine;

/// <summary>The receiving end of a stage object in a co-op game (the co-op game hands it its packets).</summary>
public class PacketReceiver : MonoBehaviour
{
}
