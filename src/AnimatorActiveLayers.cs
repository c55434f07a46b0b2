using UnityEngine;

public class AnimatorActiveLayers : StateMachineBehaviour
{
    // OnStateEnter is called when a transition starts and the state machine starts to evaluate this state
    public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        base.OnStateEnter(animator, stateInfo, layerIndex);

        // Clears the flag that AnimatorDisableLayers sets on entering its state.
        animator.SetBool("DisableLayer", false);
    }
}
