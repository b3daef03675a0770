/*
 * At start, gives this object's Camera the inspector's per-layer cull distances, indexed by layer.
 */
using UnityEngine;

public class CullDistances : MonoBehaviour
{
    public float[] distances;
    void Start()
    {
        var camera = GetComponent<Camera>();
        camera.layerCullDistances = distances;
    }
}
