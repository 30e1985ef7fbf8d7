/*
 * Trigger on a character that passes any AttackCollision it touches to its owner for a hit check,
 * and offers a coroutine that applies the hurt after a short delay.
 */
using System;
using UnityEngine;
using System.Collections;

public class JustTimingCollider : MonoBehaviour 
{
    [NonSerialized]
    public Character owner;

    void OnTriggerEnter(Collider collider) 
    {
        // Owner is assigned in code and not saved by Unity; until it is set, triggers are ignored.
        if(owner == null) return;
        
        AttackCollision ac = collider.gameObject.GetComponent<AttackCollision>();
        if(ac == null)
        {
            return;
        }
        
        owner.IsValidDamageHit(ac);
    }

    public IEnumerator WaitForBeHurt(AttackCollision ac)
    {
        // This only waits if the method is started as a coroutine.
        yield return new WaitForSeconds(0.2f);
        
        owner.BeHurt(owner.gameObject, ac);
    }
}
