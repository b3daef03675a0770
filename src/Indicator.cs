/*
 * A UI bar whose Value sets an Image fill amount and whose Panic flag toggles the LOW animator
 * bool.
 */
using UnityEngine;

using UnityEngine.UI;


public class Indicator : MonoBehaviour {

    public Image fill;

    float value;
    public float Value
    {
        get
        {
            return value;
        }
        set
        {
            fill.fillAmount = value;
            this.value = value;
        }
    }


    bool panic;
    public bool Panic
    {
        get
        {
            return panic;
        }
        set
        {
            // Skips the animator when nothing changes.
            if (panic == value) { return; }


            anim.SetBool("LOW", value);
            panic = value;
        }
    }


    public Animator anim;
}
