/*
 * Forwards each trigger entry to onTriggerEnter when a handler is set.
 */
using System;
using UnityEngine;

public class JustDodgeCollider : MonoBehaviour
{
	public Action<Collider> onTriggerEnter;
	
	private void OnTriggerEnter(Collider collider)
	{
		if(onTriggerEnter != null) onTriggerEnter(collider);
	}
}
