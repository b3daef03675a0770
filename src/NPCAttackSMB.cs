/*
 * On entering the attack state, calls Method1 on the animator's GameObject through SendMessage; on
 * leaving, clears any pending DamageTaken trigger.
 */
using UnityEngine;

public class NPCAttackSMB : StateMachineBehaviour
{

    public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        animator.SendMessage("Method1");
    }
    public override void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        // A DamageTaken trigger set during the attack would otherwise still be pending after it.
        animator.ResetTrigger("DamageTaken");
    }
}
