/*
 * Passes trigger enter and exit on to the base InterractableSercher only for colliders tagged
 * Enemy, ignoring all others.
 */
using UnityEngine;

public class EnemiesInterractibleSercher : InterractableSercher
{
    protected override void OnTriggerEnter(Collider trigger)
    {
        if(trigger.tag == "Enemy")
        {
            base.OnTriggerEnter(trigger);
        }
    }

    protected override void OnTriggerExit(Collider trigger)
    {
        if (trigger.tag == "Enemy")
        {
            base.OnTriggerExit(trigger);
        }
    }
}
