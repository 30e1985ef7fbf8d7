using System.Collections.Generic;
using UnityEngine;

public class PacketReceiver : MonoBehaviour
{
}
