/*
 * Keeps a population of pooled NPCs around the player. Init starts a coroutine that restarts
 * itself; on each tick it returns far-away NPCs to MonoPull and spawns one more while
 * objects_spawned is below max_objects. Spawn pops an object for a pool key. That key comes from
 * GetRndSpawnPosition, which raycasts down onto a random ring point around the player and falls
 * back to SpawnLocations after repeated misses. objects_spawned holds the NPCs currently out of
 * the pool, while all_inited_npc keeps every object ever wired up, so a reused pool object is not
 * subscribed twice. Init must run before Update's T key or any spawn, since the lists, pool and
 * player are set there.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Random = UnityEngine.Random;

public class BotController : MonoBehaviour
{
    /// <summary>
    /// Backing field for Instance; Instance fills it with a scene search whenever it is null.
    /// </summary>
    public static BotController instance;

    public static BotController Instance
    {
        get
        {
            if (instance == null) { instance = FindObjectOfType<BotController>(); }
            return instance;
        }
    }

    /// <summary>
    /// OnInit fires once per pool object, the first time it is spawned; OnSpawn fires on every
    /// spawn, reuse included.
    /// </summary>
    public event Action<NPCBehaviour> OnInit;
    public event Action<NPCBehaviour> OnSpawn;
    public event Action<NPCBehaviour> OnEated;
    public event Action<NPCBehaviour> OnDrop;
    public event Action<NPCBehaviour> OnGrap;
    public event Action<NPCBehaviour> OnDeath;

    /// <summary>
    /// Spawn ring around the player on the XZ plane: samples are taken inside max_spawn_radius and
    /// kept only if they lie beyond min_spawn_radius.
    /// </summary>
    public float max_spawn_radius;
    public float min_spawn_radius;
    /// <summary>
    /// Squared distance, compared with the squared player offset so no square root is needed; e.g.
    /// 2500 culls NPCs farther than 50 units.
    /// </summary>
    public float destroy_radius_sqr;
    public int max_objects;
    /// <summary>
    /// Overwritten on every tick of cr_SpawnCD, so a value set in the inspector does not last.
    /// </summary>
    public float respawn_cd;

    /// <summary>
    /// default_key is the pool key used when raycasts keep missing; key is the one SpawnWithKey
    /// passes to Spawn.
    /// </summary>
    public string default_key = "Rat";
    public string key = "Wolf";
    public LayerMask default_layer_mask;

    public GameObject obj_with_allowed_layer;

    public SpawnLocations SL;
    public string[] keys;
    public List<SpawnedLayers> Keys;
    MonoPull pull;

    [Serializable]
    public class NPCNode
    {
        public string name;
        public GameObject obj;
        public string pull_key;
        public bool inited;
        NPCBehaviour npc;

        public NPCNode(GameObject obj, string pull_key)
        {
            this.obj = obj;
            this.pull_key = pull_key;
            npc = obj.GetComponent<NPCBehaviour>();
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

    public List<NPCNode> objects_spawned;

    public List<NPCNode> all_inited_npc;

    Transform player;
    /// <summary>
    /// The spawn ray starts this far above the player and reaches 2000 units, so it finds ground
    /// from 200 above to about 1800 below the player.
    /// </summary>
    const float _aux_height = 200f;

    public void Init()
    {
        objects_spawned = new List<NPCNode>();
        all_inited_npc = new List<NPCNode>();
        pull = MonoPull.Instance;
        player = MainConroller.Instance.player.transform;
        // Started by name because the coroutine restarts itself by the same name at the end of
        // each tick.
        StartCoroutine("cr_SpawnCD");
    }

    public void Update()
    {
        if (Input.GetKeyDown(KeyCode.T))
        {
            SpawnWithKey();
        }
    }

    /// <summary>
    /// The wait scales with how full the population is: 5 of 10 spawned waits 0.5 s, an empty list
    /// waits 0 s, a full one 1 s; each tick adds at most one NPC.
    /// </summary>
    IEnumerator cr_SpawnCD()
    {
        respawn_cd = (float)objects_spawned.Count / max_objects;
        yield return new WaitForSeconds(respawn_cd);

        for (int i = 0; i < objects_spawned.Count; i++)
        {
            // NPCs flagged dontDestroy stay no matter how far away they are.
            if (Vector3.SqrMagnitude(objects_spawned[i].position - player.position) > destroy_radius_sqr
                && !objects_spawned[i].NPC.dontDestroy)
            {

                ReturnInPull(objects_spawned[i]);
            }
        }

        if(objects_spawned.Count < max_objects)
        {
            Spawn();
        }

        StartCoroutine("cr_SpawnCD");
    }

    public List<NPCBehaviour> GetSpawnedObjects()
    {
        return objects_spawned.Select(i => i.NPC).ToList();
    }

    private void ReturnInPull(NPCNode node)
    {
        pull.Return(node.obj, node.pull_key);
        objects_spawned.Remove(node);
    }

    /// <summary>
    /// An empty key keeps the key supplied with the random position; a non-empty key overrides it
    /// but still uses the random position.
    /// </summary>
    public NPCBehaviour Spawn(string key = "")
    {
        string pull_key = string.Empty;
        NPCNode node = null;
        Vector3 spawnPosition = GetRndSpawnPosition(out pull_key);

        pull_key = (key == string.Empty) ? pull_key : key;

        GameObject obj = pull.Pop(pull_key);
        // If setting the position throws, the pool key is logged and the method carries on.
        try
        {
            obj.transform.position = spawnPosition;
        }
        catch(Exception)
        {
            Debug.Log(pull_key);
        }
        var npc = obj.GetComponent<NPCBehaviour>();
        // Adds half the bounds height (extents.y) to npc.y after placement.
        npc.y += npc.bounds.extents.y;
        // Pool objects are reused, so this lookup decides whether handlers are already attached;
        // only a first-seen object is wrapped, subscribed and reported through OnInit.
        node = all_inited_npc.Find(x => x.obj == obj);
        if (node == null)
        {
            node = new NPCNode(obj, pull_key);
            all_inited_npc.Add(node);

            npc.OnDestroy += OnNPCDestroy;
            npc.OnDeath += OnNPCDie;
            npc.OnEat += OnNPCEaten;
            node.inited = true;

            if (OnInit != null) { OnInit.Invoke(npc); }
        }

        objects_spawned.Add(node);
        // npc.Init runs on every spawn, reuse included, after the node is in objects_spawned.
        npc.Init();

        if (OnSpawn != null) { OnSpawn.Invoke(npc); }
        return npc;
    }

    void OnDrawGizmos()
    {
    }

    /// <summary>
    /// Candidates are drawn from all_inited_npc: same pool key, not Dead and active, even if the
    /// node has left objects_spawned.
    /// </summary>
    private List<NPCBehaviour> GetNPCWithNeededKey(string key)
    {
         var list = new List<NPCBehaviour>();
        foreach (var item in all_inited_npc)
        {
            if (item.pull_key == key && !item.NPC.Dead && item.obj.activeSelf)
            {
                list.Add(item.NPC);
            }
        }
        return list;
    }

    /// <summary>
    /// Returns the live NPC of this key nearest the player, or spawns a new one when none
    /// qualifies.
    /// </summary>
    public NPCBehaviour FindWithKey(string key)
    {
        var npc = GetNPCWithNeededKey(key).Find(x => isMinDistanceWithPlayer(x, key));
        if(npc == null)
        {
            npc = Spawn(key);
        }
        return npc;
    }

    /// <summary>
    /// Nearest To Player
    /// </summary>
    private bool isMinDistanceWithPlayer(NPCBehaviour npc, string key)
    {
        // Holds plain distances, not squared ones, and is rebuilt for every candidate FindWithKey
        // tests.
        List<float> sqrFloatList = new List<float>();
        List<NPCBehaviour> npcList = GetNPCWithNeededKey(key);
        foreach (var item in npcList)
        {
            sqrFloatList.Add(Vector3.Distance(item.transform.position, player.position));
        }

        float min = Mathf.Min(sqrFloatList.ToArray());
        // Both sides come from the same Distance call on the same positions, so exact equality
        // matches the nearest NPC, and on a tie the first one wins.
        return min == Vector3.Distance(npc.transform.position, player.position);
    }

    public void OnNPCEaten(Food sender)
    {
        // Searched by GameObject because the sender is a Food; an NPC already back in the pool is
        // ignored, and OnEated fires after the return.
        var node = objects_spawned.Find(x => x.obj == sender.gameObject);
        if(node == null) { return; }

        ReturnInPull(node);
        if(OnEated != null) { OnEated.Invoke(node.NPC); }
    }

    private void OnNPCDestroy(NPCBehaviour sender)
    {
        var node = objects_spawned.Find(x => x.NPC == sender);
        if (node == null) { return; }

        ReturnInPull(node);
    }

    /// <summary>
    /// Only forwards the event; the NPC stays in objects_spawned until it is eaten, destroyed or
    /// culled by distance.
    /// </summary>
    public void OnNPCDie(NPCBehaviour sender)
    {

        if (OnDeath != null) { OnDeath.Invoke(sender); }
    }

    /// <summary>
    /// all_inited_npc is left intact, so objects popped again later are recognised and not
    /// subscribed twice.
    /// </summary>
    void Clear()
    {
        for(int i = 0; i < objects_spawned.Count; i++)
        {
            pull.Return(objects_spawned[i].obj, objects_spawned[i].pull_key);
        }
        objects_spawned.Clear();
    }

    /// <summary>
    /// Allows up to 100 ring samples and 100 raycasts in total; a hit on a layer SpawnLocations
    /// knows picks a random key for that layer and a random point in the hit collider's bounds.
    /// </summary>
    Vector3 GetRndSpawnPosition(out string key)
    {
        key = string.Empty;
        Vector2 randomPoint = Vector2.zero;
        bool inRadius = false;
        bool isValidPosition = false;
        RaycastHit hit = new RaycastHit();
        int radiusCnt = 100;
        int cnt = 100;

        while (!isValidPosition)
        {
            while (!inRadius)
            {
                randomPoint = Random.insideUnitCircle * max_spawn_radius;
                // Compares squared lengths; e.g. max 40, min 20: a sample at (10,10) gives 200,
                // under 400, and is drawn again.
                inRadius = randomPoint.x * randomPoint.x + randomPoint.y * randomPoint.y > min_spawn_radius * min_spawn_radius;
                radiusCnt--;
                // radiusCnt is never reset, so its 100 samples are a budget for the whole call;
                // once it is spent, a random key for default_layer_mask and a SpawnLocations
                // position are returned.
                if (radiusCnt <= 0)
                {
                    List<string> list;
                    int count, randomIndex;

                    list = SL.DictKeys[default_layer_mask];
                    count = list.Count;
                    randomIndex = Random.Range(0, count);
                    key = list[randomIndex];
                    return SL.GetRandomPosition(default_layer_mask);
                }
            }

            // The sample is offset from the player on the XZ plane and lifted by _aux_height, so
            // the ray points straight down onto the ground.
            var point = new Vector3(randomPoint.x, _aux_height, randomPoint.y) + player.position;
            Ray ray = new Ray(point, -Vector3.up);
            Physics.Raycast(ray, out hit, 2000);

            // A miss uses one of cnt's 100 tries; after the last one, default_key and a
            // SpawnLocations position are returned.
            if (hit.collider == null)
            {
                cnt--;
                if (cnt <= 0)
                {
                    key = default_key;
                    return SL.GetRandomPosition(default_layer_mask);
                }
                inRadius = false;
                continue;
            }

            var layer = hit.collider.gameObject.layer;
            var containsLayer = SL.ContainsLayer(layer);
            if (containsLayer)
            {
                // DictKeys is indexed by layer mask, so the layer number is turned into its
                // single-bit mask; layer 8 becomes 256.
                var index = Random.Range(0, SL.DictKeys[1 << layer].Count);
                key = SL.DictKeys[1 << layer][index];
                return SL.GetRandomPositionInBounds(hit.collider.bounds);
            }

            // A hit on an unlisted layer lands here, which sends the loop back to draw a new ring
            // sample.
            isValidPosition = hit.collider != null && containsLayer;
            inRadius = false;
            cnt--;

            if (cnt <= 0)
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
        return SL.Keys[Random.Range(0, Keys.Count)];
    }

    /// <summary>
    /// Also reachable from the inspector context menu and through the T key in Update.
    /// </summary>
    [ContextMenu("Spawn")]
    public void SpawnWithKey() => Spawn(key);
}
