/*
 * Moves the player's camera to cameraTargetInBase when a collider tagged "Player" enters this
 * trigger, and back to cameraTarget when it leaves. Only the position is set, and only once per
 * transition.
 */
using UnityEngine;

public class PositionCameraInBase : MonoBehaviour
{
    void OnTriggerEnter(Collider trigger)
    {
        if (trigger.tag != "Player")
            return;
        MainConroller.Instance.player.camera.transform.position = MainConroller.Instance.player.cameraTargetInBase.transform.position;
	}
    void OnTriggerExit(Collider trigger)
    {
        if (trigger.tag != "Player")
            return;
        MainConroller.Instance.player.camera.transform.position = MainConroller.Instance.player.cameraTarget.transform.position;
    }
}
