/*
 * Holds the two labels of the final partition list entry.
 */
using UnityEngine;
using XeSys;

public class UI_ServerPartitionLastItem : MonoBehaviour {

    public UILabel partitionName;
    public UILabel serverName;

}
