/*
 * Disables the Animator when this state is left, rather than when it is entered.
 */
using UnityEngine;

public class DisableAnimatorOnExitState : StateMachineBehaviour
{
    override public void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) {
        animator.enabled = false;
    }
}
