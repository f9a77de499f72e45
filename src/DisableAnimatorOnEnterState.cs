/*
 * Stops animation by disabling the Animator on entry to this state. Re-enabling it resumes
 * animation.
 */
using UnityEngine;

public class DisableAnimatorOnEnterState : StateMachineBehaviour
{
    override public void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) {
        animator.enabled = false;
    }
}
