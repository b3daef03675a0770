/*
 * Keeps a pooled population of NPCs around the player. Init starts a coroutine that returns
 * distant NPCs to MonoPull and spawns one new NPC per cycle while fewer than max_objects are out.
 * Spawn gets its position and pool key from GetRndSpawnPosition, which raycasts down at random
 * points in a ring around the player and maps the hit layer to keys held by SpawnLocations.
 * all_inited_npc keeps one node per pooled object ever popped, while objects_spawned holds only
 * those currently out. NPC destroy and eaten callbacks send nodes back to the pool, and the
 * controller's own events report init, spawn, eaten and death.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System.Linq;
using UnityEngine.UI;

public class AntController : MonoBehaviour
{
    public static AntController instance;

    /// <summary>
    /// Finds the scene instance on first access unless the public field was already assigned.
    /// </summary>
    public static AntController Instance {get {
            if (instance == null)
            {
                instance = FindObjectOfType<AntController>();
            }
            return instance;
    } }

    public event Action<NPCBehaviour> OnInit;
    public event Action<NPCBehaviour> OnSpawn;
    public event Action<NPCBehaviour> OnEated;
    public event Action<NPCBehaviour> OnDeath;
    public event Action<NPCBehaviour> OnDrop;
    public event Action<NPCBehaviour> OnGrap;

    public float max_spawn_radius;
    public float min_spawn_radius;
    public float destroy_radius_sqr;
    public int max_objects;

    [Serializable]
    public class NPCNode
    {
        public string name;
        public GameObject obj;
        public string pull_key; // ключ который был у NPC во время спавна в MonoPull
        public bool inited;     // вызвано событие OnInit или нет
        private NPCBehaviour npc;

        public NPCNode(GameObject obj, string pull_key)
        {
            this.obj = obj;
            this.pull_key = pull_key;

            this.npc = obj.GetComponent<NPCBehaviour>();
            this.name = npc.name;
        }
        public Vector3 position
        {
            get
            {
                return obj.transform.position;
            }
        }

        public NPCBehaviour NPC
        {
            get
            {
                return npc;
            }
        }
    }

    public LayerMask default_layer_mask;
    public GameObject obj_with_allowed_layer;
    public SpawnLocations SL;
    public string[] keys;
    public List<SpawnedLayers> Keys;
    private MonoPull pull;

    public List<NPCNode> objects_spawned;
    public List<NPCNode> all_inited_npc;
    private Transform player;

    public string default_key = "Rat";
    public string key = "Wolf";
    private const float _aux_height = 200f;

    /// <summary>
    /// Must run before Update or SpawnWithKey are used, since both rely on pull, player and the
    /// lists set here.
    /// </summary>
    public void Init()
    {
        objects_spawned = new List<NPCNode>();
        all_inited_npc = new List<NPCNode>();
  
        pull = MonoPull.Instance;
        player = MainConroller.Instance.player.transform;

        StartCoroutine("cr_SpawnCD");
    }
    public void Update()
    {
        if (Input.GetKeyDown(KeyCode.T))
        {
            SpawnWithKey();
        }
    }
    IEnumerator cr_SpawnCD()
    {
        while (true)
        {
            // The wait grows with the population: 5 spawned with max_objects 20 gives 0.25 s, and
            // an empty list gives no wait at all.
            respawn_cd = objects_spawned.Count / (float)max_objects;
            yield return new WaitForSeconds(respawn_cd);
            for (int i = 0; i< objects_spawned.Count; i++)
            {
                // Squared distance is compared, so destroy_radius_sqr holds the radius squared,
                // e.g. 2500 for 50 units; NPCs flagged dontDestroy stay at any distance.
                if (Vector3.SqrMagnitude(objects_spawned[i].position - player.position) > destroy_radius_sqr
                    && !objects_spawned[i].NPC.dontDestroy)
                {
                    ReturnInPull(objects_spawned[i]);
                }
            }
            // At most one NPC is spawned per cycle.
            if (objects_spawned.Count < max_objects)
            {
                Spawn();
            }
        }
    }

    public List<NPCBehaviour> GetSpawnedObjects()
    {
        return objects_spawned.Select(i => i.NPC).ToList();
    }
    void ReturnInPull(NPCNode node)
    {
        pull.Return(node.obj, node.pull_key);
        objects_spawned.Remove(node);
    }

    public float respawn_cd;
    public NPCBehaviour Spawn(string key = "")
    {
        var _key = string.Empty;
        Vector3 spawn_pos = GetRndSpawnPosition(out _key);
        // An empty key takes the key chosen from the terrain layer; a given key overrides it, but
        // the position still comes from the layer search.
        _key = key == string.Empty ? _key : key;

        var go = pull.Pop(_key);
        try
        {
            go.transform.position = spawn_pos;
        }
        catch (Exception)
        {
            Debug.Log(_key);
        }
        var npc = go.GetComponent<NPCBehaviour>();
        {
            npc.y = npc.y + npc.bounds.extents.y;
        }

        // Pooled objects come back, so the node is looked up by GameObject; handlers are
        // subscribed and OnInit raised only the first time an object is seen, which keeps
        // subscriptions from piling up. The node keeps the key of that first spawn.
        NPCNode node = all_inited_npc.Find(x => x.obj == go);

        if (node == null)
        {
            node = new NPCNode(go, _key);
            all_inited_npc.Add(node);

            npc.OnDestroy += OnNPCDestroy;
            npc.OnDeath += OnNPCDie;
            npc.OnEat += OnNPCEaten;

            node.inited = true;
            OnInit?.Invoke(npc);
        }
        objects_spawned.Add(node);
        // Init and OnSpawn run on every spawn, reused objects included.
        npc.Init();

        OnSpawn?.Invoke(npc);

        return npc;
    }


    /// <summary>
    /// Only NPCs that are alive and whose object is active are returned.
    /// </summary>
    private List<NPCBehaviour> GetNPCWithNeededKey(string key)
    {
        List<NPCBehaviour> ls = new List<NPCBehaviour>();
        foreach (var n in all_inited_npc)
        {
            if (n.pull_key == key)
            {
                if (!n.NPC.Dead && n.obj.activeSelf)
                {
                    ls.Add(n.NPC);
                }
            }
        }
        return ls;
    }

    /// <summary>
    /// Returns the nearest matching NPC, or spawns one with that key when none is alive and active.
    /// </summary>
    public NPCBehaviour FindWithKey(string key)
    {
        var find = GetNPCWithNeededKey(key).Find(x => isMinDistanceWithPlayer(x, key));
        if(find == null)
        {
            find = Spawn(key);
        }
        return find;
    }
    /// <summary>
    /// Rebuilds every distance for each candidate and compares exactly against the minimum, so the
    /// closest wins and ties go to the earliest node in all_inited_npc.
    /// </summary>
    bool isMinDistanceWithPlayer(NPCBehaviour npc, string key)
    {
        var distances_to_player = new List<float>();
        var key_list = GetNPCWithNeededKey(key);
        foreach(var g in key_list)
        {
            distances_to_player.Add(Vector3.Distance(g.transform.position, player.position));
        }
        var distance_min = Mathf.Min(distances_to_player.ToArray());

        return distance_min == Vector3.Distance(npc.transform.position, player.position);
    }

    public void OnNPCEaten(Food sender)
    {
        // Only nodes still in objects_spawned are handled, so a repeated event for an object
        // already returned does nothing.
        NPCNode node = objects_spawned.Find(x => x.obj == sender.gameObject);

        if (node == null)
        {
            return;
        }

        ReturnInPull(node);
        OnEated?.Invoke(node.NPC);
    }
    void OnNPCDestroy(NPCBehaviour sender)
    {
        NPCNode node = objects_spawned.Find(x => x.NPC == sender);

        if (node == null)
        {
            return;
        }

        ReturnInPull(node);
    }
    public void OnNPCDie(NPCBehaviour sender)
    {
        OnDeath?.Invoke(sender);
    }


    void Clear()
    {
        // all_inited_npc is left intact, so objects popped again later skip re-subscription and
        // OnInit.
        for (int i = 0; i < objects_spawned.Count; i++)
        {
            pull.Return(objects_spawned[i].obj, objects_spawned[i].pull_key);
        }
        objects_spawned.Clear();
    }
    private Vector3 GetRndSpawnPosition(out string key)
    {
        key = string.Empty;
        Vector2 pos_2d = new Vector2();
        bool result_x = false;
        bool result_z = false;
        RaycastHit hit = new RaycastHit();
        int tries = 100;
        int tries_spawn = 100;
        while (!result_z)
        {
            while (!result_x)
            {
                // Points are taken inside a circle of max_spawn_radius and kept only outside
                // min_spawn_radius: with min 10 and max 30, a point at distance 5 is rejected and
                // one at 20 is kept.
                pos_2d = UnityEngine.Random.insideUnitCircle * max_spawn_radius;
                result_x = pos_2d.x * pos_2d.x + pos_2d.y * pos_2d.y > min_spawn_radius * min_spawn_radius;
                // tries is never reset, so 100 rejections across all passes lead to the fallback
                // with a random key of default_layer_mask.
                tries--;
                if (tries <= 0)
                {
                    List<string> temp_keys = SL.DictKeys[default_layer_mask];
                    int count = temp_keys.Count;
                    int ind = UnityEngine.Random.Range(0, count);

                    key = temp_keys[ind];

                    return  SL.GetRandomPosition(default_layer_mask);
                }
            }

            // The downward ray starts 200 units above the sample point, offset from the player's
            // position, and reaches 2000 units.
            Vector3 vector_3d = new Vector3(pos_2d.x, _aux_height, pos_2d.y) + player.position;
            Ray r = new Ray(vector_3d, -Vector3.up);//ray from point
            Physics.Raycast(r, out hit, 2000);

            if (hit.collider == null)
            {
                tries_spawn--;
                if (tries_spawn <= 0)
                {
                    key = default_key;
                    return SL.GetRandomPosition(default_layer_mask);
                }
                result_x = false;
                continue;
            }

            int layer = hit.collider.gameObject.layer;
            bool result_contains_layer = SL.ContainsLayer(layer);

            if (result_contains_layer)
            {
                // DictKeys is indexed by layer bit mask: layer 8 looks up 256.
                int ind = UnityEngine.Random.Range(0, SL.DictKeys[1 << layer].Count);

                key = SL.DictKeys[1 << layer][ind];

                // Success returns a random point inside the hit collider's bounds, not the hit
                // point itself.
                return SL.GetRandomPositionInBounds(hit.collider.bounds);
            }

            // Reached only when the layer is unknown to SL, so result_z stays false and the loop
            // ends only through one of the returns.
            result_z = hit.collider != null && result_contains_layer;
            result_x = false;
            tries_spawn--;
            if (tries_spawn <= 0)
            {
                key = default_key;
                return SL.GetRandomPosition(default_layer_mask);
            }
        }

        return hit.point;
    }
    Vector3 GetDefaultPosition()
    {
        return Vector3.zero;
    }

    SpawnedLayers GetRndObject()
    {
        return SL.Keys[UnityEngine.Random.Range(0, Keys.Count)];
    }
    /// <summary>
    /// Also callable from the inspector's context menu, spawning with the key field.
    /// </summary>
    [ContextMenu("Spawn")]
    public void SpawnWithKey()
    {
        Spawn(key);
    }
}
