/*
 * Lets the "Speed" float parameter drive the whole Animator's playback speed while this state
 * runs, then restores speed 1 when it is left.
 */
using UnityEngine;

public class MotionSpeedSMB : StateMachineBehaviour {
    public override void OnStateUpdate(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        animator.speed = animator.GetFloat("Speed");
    }

    public override void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        animator.speed = 1;
    }
}
