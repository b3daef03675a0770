// Stand-in for Standard Assets' camera scripts: the base of the target-following cameras
// (UnityStandardAssets.Cameras) and the global ImageEffectBase, which makes its material from
// its shader.
using UnityEngine;

namespace UnityStandardAssets.Cameras
{
    public abstract class AbstractTargetFollower : MonoBehaviour
    {
        public Transform target;
    }
}

public class ImageEffectBase : MonoBehaviour
{
    public Shader shader;
    Material m_Material;

    protected Material material
    {
        get
        {
            if (m_Material == null) m_Material = new Material(shader);
            return m_Material;
        }
    }
}
