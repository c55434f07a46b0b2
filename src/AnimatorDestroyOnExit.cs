using UnityEngine;

public class AnimatorDestroyOnExit : StateMachineBehaviour
{
    // OnStateExit is called when a transition ends and the state machine finishes evaluating this state
    public override void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        // Destroys the whole GameObject carrying the Animator, not only this behaviour.
        Destroy(animator.gameObject);
    }
}
