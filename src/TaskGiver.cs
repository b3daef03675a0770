/*
 * When the player enters this trigger and no quest has been accepted, the quest offer window is
 * opened.
 */
using UnityEngine;

public class TaskGiver : MonoBehaviour
{
    void OnTriggerEnter(Collider trigger)
    {
        if (trigger.tag != "Player")
            return;

        if(!MainConroller.Instance.task_giver_windows.isAccept)
        {
			MIBEVO_Show.Instance.ShowNow();

            MainConroller.Instance.task_giver_windows.gameObject.SetActive(true);
            
        }
    }

  
}
