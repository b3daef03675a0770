/*
 * Pins an object to the position it had at Start whenever the player is at least
 * canMoveWhenPlayerCloserThan away, so it can move only while the player is near.
 */
using UnityEngine;

public class NPCDontMove : MonoBehaviour
{
    Vector3 initialPosition;
    public float canMoveWhenPlayerCloserThan = 100;
    // Use this for initialization
    void Start()
    {
        initialPosition = gameObject.transform.position;
    }
    void Update()
    {
        if (!PlayerIsNear(canMoveWhenPlayerCloserThan))
        {
            // Runs every frame and overwrites any movement made while the player is far.
            gameObject.transform.position = initialPosition;
        }
    }
    bool PlayerIsNear(float radius)
    {
        return (Vector3.Distance(transform.position, PlayerController.Instance.gameObject.transform.position) < radius) ? true : false;
    }
}
