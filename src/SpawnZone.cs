/*
 * Fills an area with pooled objects while the player is inside the trigger and returns them when
 * the player leaves. On entry it pops max_objects objects, each for a random key from
 * allowed_objects_keys. It places them on ground found by raycasting down at a random point within
 * spawn_radius. On exit, every tracked object goes back to the pool. AttachToGround snaps the zone
 * itself onto the ground from the editor.
 */
using System.Collections.Generic;
using UnityEngine;

public class SpawnZone : MonoBehaviour
{

    public int max_objects;
    public float respawn_cd;
    public float activate_radius;
    public float spawn_radius;

    public LayerMask layer_mask;

    public string[] allowed_objects_keys;


    MonoPull pull;
    List<GameObject> objects_spawned;

    const float _aux_height = 100f;
    void Start()
    {
        objects_spawned = new List<GameObject>();
        // The pool is taken from MonoPull.Instance at Start, so it must exist by then.
        pull = MonoPull.Instance;
    }

    void OnTriggerEnter(Collider trigger)
    {
        if (trigger.GetComponent<PlayerController>() == null)
            return;
        // Entering again before leaving adds another max_objects on top of those already tracked.
        for (int i = 0; i < max_objects; i++)
        {
            Spawn();
        }
    }
    void OnTriggerExit(Collider trigger)
    {
        if (trigger.GetComponent<PlayerController>() == null)
            return;
        Clear();
    }

    void Spawn()
    {
        Vector3 pos = GetRndSpawnPosition();
        GameObject go = pull.Pop(GetRndObject());
        go.transform.position = pos;
        objects_spawned.Add(go);
    }
    void Clear()
    {
        for (int i = 0; i < objects_spawned.Count; i++)
        {
            pull.Return(objects_spawned[i]);
        }
        objects_spawned.Clear();
    }
    Vector3 GetRndSpawnPosition()
    {
        Vector2 rnd2d = Random.insideUnitCircle * spawn_radius;
        // The ray starts _aux_height above the zone's height at a random XZ offset and is cast 500
        // units down against layer_mask.
        Vector3 start_ray = new Vector3(rnd2d.x, _aux_height, rnd2d.y) + transform.position;

        RaycastHit hit;
        Ray ray = new Ray(start_ray, -Vector3.up);

        // On a miss, hit keeps its default value and its point is the zero vector.
        Physics.Raycast(ray, out hit, 500, layer_mask);

        return hit.point;
    }
    string GetRndObject()
    {
        return allowed_objects_keys[Random.Range(0, allowed_objects_keys.Length)];
    }

    [ContextMenu("AttachToGround")]
    public void AttachToGround()
    {
        RaycastHit hit;
        Ray ray1 = new Ray(transform.position, -Vector3.up);
        Ray ray2 = new Ray(transform.position, Vector3.up);
        // Tries 3000 units down first, then up, so the zone lands on ground below or above it;
        // with no hit it stays where it is.
        if (Physics.Raycast(ray1, out hit, 3000, layer_mask))
        {
            transform.position = hit.point;
        }
        else if (Physics.Raycast(ray2, out hit, 3000, layer_mask))
        {
            transform.position = hit.point;
        }
    }
}
