/*
 * Holds one child object per mission level in setActiveObj and, on Awake or Init, shows only the
 * one indexed by StaticData.MissionLevel. The context-menu methods build that array in the editor.
 * InstatuateSetActiveObj creates one empty child per task. Sort and InitSetActiveObj order the
 * children by the number in their names and collect them. SetReach fills each Reach task's group
 * with placed copies of pooled objects. Array index, child order and task index are kept equal, so
 * entry i belongs to task i.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Text.RegularExpressions;

public class SetObjActiveOnLevel : MonoBehaviour
{

    public GameObject[] setActiveObj;
    /// <summary>
    /// Every entry must be non-null for the deactivation loop, and MissionLevel must be a valid
    /// index into the array.
    /// </summary>
    void Awake()
    {
        foreach (var item in setActiveObj)
        {
            item.SetActive(false);
        }
        if (setActiveObj.Length > 0 && setActiveObj[StaticData.MissionLevel] != null)
        {
            setActiveObj[StaticData.MissionLevel].SetActive(true);
        }
    }
    /// <summary>
    /// Repeats Awake's selection on demand, using whatever MissionLevel holds at call time.
    /// </summary>
    public void Init()
    {
        foreach (var item in setActiveObj)
        {
            item.SetActive(false);
        }
        if (setActiveObj.Length > 0 && setActiveObj[StaticData.MissionLevel] != null)
        {
            setActiveObj[StaticData.MissionLevel].SetActive(true);
        }
    }

    /// <summary>
    /// With two or more NPCDance children, returns the last one's speed / rotation_speed * 2; for
    /// example, speed 10 and rotation_speed 4 give 5. With fewer than two, it returns 5.
    /// </summary>
    public float GetRadius()
    {
        Transform t = setActiveObj[StaticData.MissionLevel].transform;
        NPCDance[] dances = t.GetComponentsInChildren<NPCDance>();
        NPCDance last = null;
        if(dances != null && dances.Length > 1)
        {
            last = dances[dances.Length - 1];
        }
        else if (dances != null)
        {
            return 5;
        }

        if (last)
        {
            
            return last.speed / last.rotation_speed * 2;
        }
        return 50;
    }
    [ContextMenu("DestroyOldMission")]
    void DestroyOldMission()
    {
        // Walks backwards so each removal does not shift the indices still to visit;
        // DestroyImmediate works in edit mode.
        for (int i = transform.childCount - 1; i >= 0; i--)
        {
            DestroyImmediate(transform.GetChild(i).gameObject);
        }
    }
    [ContextMenu("InitSetActiveObj")]
    public void InitSetActiveObj()
    {
        // Sorting first makes each array index equal the number in that child's name.
        Sort();
        setActiveObj = new GameObject[transform.childCount];
        for (int i = 0; i < transform.childCount; i++)
        {
            setActiveObj[i] = transform.GetChild(i).gameObject;
        }
    }

    [ContextMenu("InstatuateSetActiveObj")]
    public void InstatuateSetActiveObj()
    {
        DestroyOldMission();
        List<Task> tasks = MainConroller.Instance.task_controller.tasks;
        // One empty group per task, named " (i)" so Sort can read its index back.
        setActiveObj = new GameObject[tasks.Count];
        for (int i = 0; i < tasks.Count; i++)
        {
            GameObject obj = new GameObject();
            obj.name = string.Format(" ({0})",i);
            obj.transform.SetParent(transform);
            setActiveObj[i] = obj;
        }
    }
    [ContextMenu("SetReach")]
    public void SetReach()
    {
        MainConroller main = MainConroller.Instance;
        MissionPoints mp = main.task_controller.MP;
        MonoPull pull = main.pull;
        pull.InitForEditor();
        List<Task> tasks = main.task_controller.tasks;
        int j = 0;
        foreach (var item in tasks)
        {
            // j advances for every task, so a Reach task uses the group at its own task index.
            if (item.action_req == TaskAction.Reach)
            {
                Transform group = setActiveObj[j].transform;
                group.gameObject.SetActive(true);
                group.name = string.Format(" ({0}) {1}", j, item.action_req.ToString());
                // Existing children are recorded first and destroyed afterwards, so only the newly
                // placed copies remain.
                Transform[] old = new Transform[group.childCount];
                for (int i = 0; i < group.childCount; i++)
                {
                    old[i] = group.GetChild(i);
                }
                if (!string.IsNullOrEmpty(item.task_key_value.task_key))
                {
                    string key = item.task_key_value.task_key;
                    Vector3 point = item.point.position;

                    // Places task_key_value.value copies of the pooled prefab for task_key,
                    // starting at the task's point.
                    for (int i = 0; i < item.task_key_value.value; i++)
                    {
                        GameObject obj = Instantiate(pull.Get(key));
                        // Each copy steps 3 along x and adds a random XZ offset of up to 3,
                        // cumulatively, so the copies spread out from the point in a rough line.
                        point.x += 3;
                        obj.SetActive(true);
                        obj.name = string.Format("{1} ({2}) M:({0})", j, key, i + 1);
                        Debug.LogFormat("[{0}] = {1}", obj.name, point);
                        obj.transform.SetParent(group);
                        Vector2 offset = UnityEngine.Random.insideUnitCircle * 3;
                        point += new Vector3(offset.x, 0, offset.y);
                        obj.transform.position = point;
                        // Odd copies face 90..179 degrees and even ones 270..358, because the int
                        // Random.Range excludes its maximum.
                        int angle = i % 2 != 0 ? UnityEngine.Random.Range(90, 180) : UnityEngine.Random.Range(270, 359);
                        Debug.Log(angle);
                        obj.transform.rotation = Quaternion.Euler(0, angle, 0);
                        DestroyImmediate(obj.GetComponent<NPCBehaviour>());
                        DestroyObjByName(obj.gameObject, "InteractableTrigger", "Health", "SpawnLock");
                    }
                }


                for (int i = 0; i < old.Length; i++)
                {
                    DestroyImmediate(old[i].gameObject);
                }
            }
            j++;
        }
    }

    [ContextMenu("Sort")]
    public void Sort()
    {
        // Maps the first run of digits in each child name to that child: " (2) Reach" gives 2.
        Dictionary<int, Transform> dict = new Dictionary<int, Transform>();
        for (int i = 0; i < transform.childCount; i++)
        {
            Transform t = transform.GetChild(i);
            string num = Regex.Match(t.name, @"[0-9]+").Value;
            // A name without digits, a repeated number, or any gap in 0..childCount-1 throws, here
            // or at dict[i].
            int j = int.Parse(num);
            dict.Add(j, t);
        }
        // Moving children from the highest number down to the front leaves them in order: for
        // (2),(0),(1), moving 2, then 1, then 0 gives (0),(1),(2).
        for (int i = transform.childCount - 1; i >= 0; i--)
        {
            dict[i].SetAsFirstSibling();
        }
    }
    void DestroyObjByName(GameObject go, params string[] Names)
    {
        foreach (var item in Names)
        {
            // A plain name matches only a direct child, so deeper objects with these names stay.
            Transform t = go.transform.Find(item);
            if (t)
            {
                DestroyImmediate(t.gameObject);
            }
        }
    }
}
