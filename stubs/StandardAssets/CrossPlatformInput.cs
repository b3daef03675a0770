// Stand-in for Standard Assets' cross-platform input (UnityStandardAssets.CrossPlatformInput):
// virtual axes that the host sets, and the mobile control rig whose stick can be shown or hidden.
using System.Collections.Generic;
using UnityEngine;

namespace UnityStandardAssets.CrossPlatformInput
{
    public static class CrossPlatformInputManager
    {
        static readonly Dictionary<string, float> axes = new Dictionary<string, float>();

        public static float GetAxis(string name) => axes.TryGetValue(name, out var v) ? v : 0f;

        public static void SetAxis(string name, float value) => axes[name] = value;
    }

    public class MobileControlRig : MonoBehaviour
    {
        /// <summary>
        /// Shows or hides the rig's controls, its children.
        /// </summary>
        public void ShowStick(bool show)
        {
            for (int i = 0; i < transform.childCount; i++) transform.GetChild(i).gameObject.SetActive(show);
        }
    }
}
