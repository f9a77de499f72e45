/*
 * Destroys the whole GameObject carrying the Animator once this state is entered.
 */
using UnityEngine;

public class DestroyOnEnterState : StateMachineBehaviour
{
    override public void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) {
        Destroy(animator.gameObject);
    }
}
