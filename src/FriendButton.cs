/*
 * Holds a friend id on a Unity component as a serialized integer that a read-write property
 * exposes. The Start and Update hooks do nothing.
 */
using UnityEngine;

public class FriendButton : MonoBehaviour
{
    /// <summary>
    /// Serialized so the id can be set in the inspector; it starts at 0 until assigned.
    /// </summary>
    [SerializeField]
    private int m_FriendId = 0;

    //=========================================================================
    // Property
    //=========================================================================
    public int FriendId { get { return this.m_FriendId; } set { this.m_FriendId = value; } }

    //=========================================================================
    // The standard function of a MonoBehaviour
    //=========================================================================
    void Start()
    {}

    void Update()
    {}
}
