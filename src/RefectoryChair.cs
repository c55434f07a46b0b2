/*
 * Slides a chair in or out by crossfading its animator at once, with an editor button for testing
 * either state.
 */
using EasyButtons;
using UnityEngine;

public class RefectoryChair : MonoBehaviour
{
    public Animator ChairAnimator;

    public bool Reserved;

    public Transform ChairEntrance;

    public void SwitchAnimation(bool value)
    {
        ChairAnimator.CrossFade(value ? "slide_in" : "slide_out", 0);
    }

    [Button]
    public void Debug(bool value)
    {
        SwitchAnimation(value);
    }
}
