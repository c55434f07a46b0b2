/*
 * On entering its animator state, this plays one of two discussion animations after a random delay
 * of 0.1 to 10 seconds, and leaving the state cancels that wait. The coroutine runs on the
 * character's ReceiveCharEvent component, because a StateMachineBehaviour cannot start coroutines
 * itself.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class AnimatorRandomDiscuss : StateMachineBehaviour
{
    public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        base.OnStateEnter(animator, stateInfo, layerIndex);
        animator.GetComponent<ReceiveCharEvent>().StartCoroutine(StartNewConverstation(animator, Random.Range(0.1f, 10.0f)));
    }

    public override void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        base.OnStateExit(animator, stateInfo, layerIndex);
        // This stops every coroutine on that component, not only the one started in OnStateEnter.
        animator.GetComponent<ReceiveCharEvent>().StopAllCoroutines();
    }

    public IEnumerator StartNewConverstation(Animator animator, float randomTime)
    {
        yield return new WaitForSeconds(randomTime);
        // The integer overload of Random.Range excludes its upper bound, so this picks 1 or 2.
        int random = Random.Range(1, 3);
        animator.CrossFade("anim_discuss_" + random, .1f);
        yield return null;
    }
}
