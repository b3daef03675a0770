/*
 * A coin flip that returns true when Random.value exceeds 0.5 and logs each roll.
 */
using UnityEngine;

namespace Lib
{
    public class RND
    {
        public static bool FlipCoin()
        {
            float val = Random.value;

            Debug.Log(val);

            return val > 0.5f;
        }
    }
}
