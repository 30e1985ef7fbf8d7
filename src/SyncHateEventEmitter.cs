using System.Collections.Generic;
using UnityEngine;

public class SyncHateEventEmitter : MonoBehaviour
{
}
