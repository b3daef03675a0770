/*
 * Shows MainConroller's sleep button while a collider tagged "Player" is inside this trigger, and
 * hides it when that collider leaves.
 */
using UnityEngine;

public class Sleep : MonoBehaviour
{
    void OnTriggerEnter(Collider trigger)
    {
        if (trigger.tag != "Player")
            return;
        
        MainConroller.Instance.sleepButton.gameObject.SetActive(true);
    }
    void OnTriggerExit(Collider trigger)
    {
        if (trigger.tag != "Player")
            return;
        MainConroller.Instance.sleepButton.gameObject.SetActive(false);
    }
}
