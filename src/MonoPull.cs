/*
 * Object pool keyed by category. Each direct child of this object is a category whose name is the
 * key; its first child is a template that is never handed out, and its other children are the
 * starting free objects. Init must run before Pop, Return or PrintHash, because it builds the
 * lookup tables. Pop activates and hands out a free object, cloning the template when none is
 * left, and Return deactivates the object and marks it free again.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class MonoPull : MonoBehaviour {

    private class PullNode {
        public GameObject obj;
        /// <summary>
        /// True while the object is handed out; nodes start false, so the prebuilt children begin
        /// free.
        /// </summary>
        public bool active;
    }

    public static MonoPull Instance;


    Dictionary<string, List<PullNode>> hash;
    Dictionary<string, GameObject> aux;
    public string key;
    public Transform Here;

    [ContextMenu("Instatuate Here")]
    public void InstatuateHere() {
        if (string.IsNullOrEmpty(key)) return;
        InitForEditor();
        Instantiate(Get(key)).transform.SetParent(Here);

    }

    public void Init() {
        Instance = this;
        hash = new Dictionary<string, List<PullNode>>();
        aux = new Dictionary<string, GameObject>();
        for (int i = 0; i < transform.childCount; i++) {
            Transform t = transform.GetChild(i);
            hash.Add(t.name, new List<PullNode>());
            // Every category child needs at least one child, or GetChild(0) throws; two categories
            // with the same name make Add throw.
            aux.Add(t.name, t.GetChild(0).gameObject);
            for (int j = 1; j < t.childCount; j++) {
                var list = hash[t.name];
                PullNode node = new PullNode();
                node.obj = t.GetChild(j).gameObject;
                list.Add(node);
            }
        }
        PrintHash();
    }

    /// <summary>
    /// Fills only the template table, so InstatuateHere can clone a template in the editor without
    /// building the pool.
    /// </summary>
    public void InitForEditor() {
        aux = new Dictionary<string, GameObject>();
        for (int i = 0; i < transform.childCount; i++) {
            Transform t = transform.GetChild(i);
            aux.Add(t.name, t.GetChild(0).gameObject);
        }
    }

    public GameObject Get(string key) {
        return aux[key];
    }

    /// <summary>
    /// An unknown key throws KeyNotFoundException from the dictionary lookup.
    /// </summary>
    public GameObject Pop(string key) {

        // The first free node whose object is not destroyed is reused; when there is none, Extend
        // adds a new copy of the template.
        PullNode node = hash[key].Find(x => !x.active && x.obj != null);

        if (node == null || node.obj == null) {
            node = Extend(key);
        }

        node.active = true;
        node.obj.SetActive(true);

        if (node.obj == null) {
            Debug.Log(aux[key]);
        }

        return node.obj;
    }



    /// <summary>
    /// Дебаг
    /// </summary>
    [ContextMenu("PrintHash")]
    public void PrintHash() {
        string text = string.Empty;
        foreach (KeyValuePair<string, List<PullNode>> item in hash) {
            text += $"Key \"{item.Key}\" :\n";
            foreach (var node in item.Value) {
                text += $"\t - {(node.obj != null ? node.obj.ToString() : "Null")}\n";
            }
        }
        Debug.Log(text);
    }

    public void Return(GameObject obj, string key) {
        PullNode node = hash[key].Find(x => x.obj == obj);
        // Throws if obj is not in that category's list, because Find then returns null.
        node.active = false;
        node.obj.SetActive(false);
    }

    public void Return(GameObject obj) {

        // Searches every category in turn; First throws when no category holds obj.
        string key = hash.First(x => x.Value.Find(y => y.obj == obj) != null).Key;

        Return(obj,key);
    }

    /// <summary>
    /// Создаем объект с ключом коллекции и уже добавлляем к коллекции.
    /// </summary>
    private PullNode Extend(string key) {
        GameObject g = Instantiate(aux[key]);

        g.transform.SetParent(aux[key].transform.parent);

        // The clone sits beside the template under the category and is named by key and instance
        // id, for example "Popup 1234".
        g.name = $"{key} {g.transform.GetInstanceID()}";

        PullNode node = new PullNode() { obj = g };

        hash[key].Add(node);

        return node;
    }


    [ContextMenu("SetKeyNPC")]
    public void SetKeyNPC() {
        for (int i = 0; i < transform.childCount; i++) {
            Transform t = transform.GetChild(i);
            NPCBehaviour npc = t.GetComponentInChildren<NPCBehaviour>(true);
            if (npc) {
            }
        }
    }
    /// <summary>
    /// Ставим всем здоровье в половину, а голод в треть от max_hp
    /// </summary>
    [ContextMenu("SetHealthHungred")]
    void SetHealthHungred() {
        for (int i = 0; i < transform.childCount; i++) {
            Transform t = transform.GetChild(i);
            NPCBehaviour npc = t.GetComponentInChildren<NPCBehaviour>(true);
            if (npc) {
                // Changes only the first NPCBehaviour found under each category, inactive ones
                // included; for example, an integer max_hp of 100 gives health 50 and hunger 33.
                npc.values.FirstOrDefault(x => x.type == StatType.health).value = npc.max_hp / 2;
                npc.values.FirstOrDefault(x => x.type == StatType.hunger).value = npc.max_hp / 3;
            }
        }
    }
}
