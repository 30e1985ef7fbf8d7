/*
 * A MonoBehaviour whose Start and Update do nothing.
 */
using UnityEngine;
using AISystem;

public class IsDamageGuard : MonoBehaviour 
{
    void Start () 
    {
	
	}
	
	void Update () 
    {
	
	}
}
