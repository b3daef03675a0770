/*
 * Plays a cloud particle system only while the player is high up, and holds the object's rotation
 * at its starting value.
 */
using UnityEngine;

public class PlayerClouds : MonoBehaviour {
    public int e { get; set; }
    Quaternion initialQuaternion;

    ParticleSystem clouds;

    // Use this for initialization
    void Start () {
        initialQuaternion = gameObject.transform.rotation;

        clouds = gameObject.GetComponent<ParticleSystem> ();
        clouds.Stop ();
    }
	
	// Update is called once per frame
	void Update () {

        var playerPosition = MainConroller.Instance.player.transform.position;

        // Below 70 the clouds stop and above 70 they restart; at exactly 70 nothing changes.
        if (playerPosition.y < 70 && clouds.isPlaying)
        {
            clouds.Stop(true);
        } else if (MainConroller.Instance.player.transform.position.y > 70 && clouds.isStopped)
        {
            clouds.startLifetime = clouds.startLifetime;
            clouds.Play(true);
        }

        // Reset every frame, so the clouds keep their initial orientation whatever the parent
        // does.
        gameObject.transform.rotation = initialQuaternion;
    }
}
