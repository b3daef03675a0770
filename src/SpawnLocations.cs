/*
 * Picks random points inside box-collider areas grouped by layer. Each child of this object is a
 * group whose layer becomes a single-bit LayerMask key, and the group's own children supply
 * BoxCollider bounds. Keys separately maps layers to lists of strings. Both dictionaries are built
 * lazily on first access through DictBounds and DictKeys.
 */
using UnityEngine;
using System.Collections.Generic;

public class SpawnLocations : MonoBehaviour
{

    public SpawnedLayers[] Keys;
    Dictionary<LayerMask, List<Bounds>> dictBounds;
    Dictionary<LayerMask, List<string>> dictKeys;

    public Dictionary<LayerMask, List<Bounds>> DictBounds
    {
        get
        {
            if (dictBounds == null)
            {
                InitDictBounds();
            }
            return dictBounds;
        }
    }
    public Dictionary<LayerMask, List<string>> DictKeys
    {
        get
        {
            if (dictKeys == null)
            {
                InitDictKeys();
            }
            return dictKeys;
        }
    }

    /// <summary>
    /// Copies each SpawnedLayers entry's keys into a new list under its layer; two entries with the
    /// same layer make Add throw.
    /// </summary>
    void InitDictKeys()
    {
        dictKeys = new Dictionary<LayerMask, List<string>>();
        foreach (var objs in Keys)
        {
            List<string> Keys = new List<string>();
            foreach (var key in objs.Keys)
            {
                Keys.Add(key);
            }
            dictKeys.Add(objs.layer, Keys);
        }
    }
    void InitDictBounds()
    {
        dictBounds = new Dictionary<LayerMask, List<Bounds>>();

        for (int i = 0; i < transform.childCount; i++)
        {
            Transform t = transform.GetChild(i);
            List<Bounds> bounds = new List<Bounds>();
            for (int j = 0; j < t.childCount; j++)
            {
                // Each grandchild needs a BoxCollider; its world-space bounds are captured once,
                // so later moves are not reflected.
                bounds.Add(t.GetChild(j).GetComponent<BoxCollider>().bounds);
            }
            // The key is the mask for the group's layer: layer 8 gives 1 << 8 = 256. Two groups on
            // the same layer throw.
            dictBounds.Add(1 << t.gameObject.layer, bounds);
        }
    }

    /// <summary>
    /// The mask must equal one group's single-bit key or the lookup throws; each box is equally
    /// likely, whatever its size.
    /// </summary>
    public Vector3 GetRandomPosition(LayerMask layer)
    {

        int rand = Random.Range(0, DictBounds[layer].Count);
        Bounds bounds = DictBounds[layer][rand];
        return GetRandomPositionInBounds(bounds);
    }
    public Vector3 GetRandomPositionInBounds(Bounds bounds)
    {
        // Float Random.Range includes both ends, so points can lie on the box faces.
        float x = Random.Range(bounds.min.x, bounds.max.x);
        float y = Random.Range(bounds.min.y, bounds.max.y);
        float z = Random.Range(bounds.min.z, bounds.max.z);
        return new Vector3(x, y, z);
    }
    public bool ContainsLayer(int Layer)
    {
        bool result = false;
        foreach (var layer in Keys)
        {
            // Layer is a layer index, compared as the mask 1 << Layer: Layer 8 matches an entry
            // whose mask value is 256.
            if (1 << Layer == layer.layer.value)
            {
                result = true;
                break;
            }
        }
        return result;
    }
}
[System.Serializable]
public class SpawnedLayers
{
    public LayerMask layer;
    public List<string> Keys;
}
