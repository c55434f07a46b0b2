using DG.Tweening;
using UnityEngine;

public class AnimatorDisableLayers : StateMachineBehaviour
{
    // OnStateEnter is called when a transition starts and the state machine starts to evaluate this state
    public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        base.OnStateEnter(animator, stateInfo, layerIndex);

        animator.SetBool("DisableLayer", true);

        // Fades layers 1 to 3 to weight 0 over 0.3 seconds; layer 0 keeps its weight.
        for (int i = 1; i < 4; i++)
        {
            // A for-loop variable is shared by every closure, so each tween needs its own copy of
            // the index.
            int layer = i;
            DOTween.To(() => animator.GetLayerWeight(layer), x => animator.SetLayerWeight(layer, x), 0, 0.3f).Play();
        }
    }
}
