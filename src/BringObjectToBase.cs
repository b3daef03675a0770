/*
 * When the player enters this trigger holding a grabbed object (Grab set and isGrap true), that
 * object is passed to MainConroller.BringToBase.
 */
using UnityEngine;

public class BringObjectToBase : MonoBehaviour
{
    private void OnTriggerEnter(Collider trigger)
    {
        if (trigger.tag == "Player")
        {
            if ((MainConroller.Instance.player.Grab != null) && MainConroller.Instance.player.Grab.isGrap)                
            {
                Debug.Log("Yeeeee");
                Debug.Log("Many");
                MainConroller.Instance.BringToBase(MainConroller.Instance.player.Grab);
            }
        }
    }    
}
