/*
 * Removes only the Animator component, keeping its GameObject, as soon as this state is entered.
 */
using UnityEngine;

public class DestroyAnimatorOnEnterState : StateMachineBehaviour
{
    override public void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) {
        Destroy(animator);
    }
}
