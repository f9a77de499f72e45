/*
 * Deactivates the Animator's GameObject on entering this state. The object stays in the scene,
 * unlike destroying it.
 */
using UnityEngine;

public class DisableOnEnterState : StateMachineBehaviour
{
    override public void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) {
        animator.gameObject.SetActive(false);
    }
}
