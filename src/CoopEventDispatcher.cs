using UnityEngine;

/// <summary>The sending end of a stage object in a co-op game.</summary>
public class CoopEventDispatcher : MonoBehaviour
{
}
