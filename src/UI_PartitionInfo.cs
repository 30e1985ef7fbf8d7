using UnityEngine;

/// <summary>
/// The mark (Resources_CN/UI/Prefabs/UI_PartitionInfo) shown beside a player of another server
/// partition; its view is all in the prefab.
/// </summary>
public class UI_PartitionInfo : MonoBehaviour
{
}
