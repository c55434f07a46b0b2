/// <summary>
/// Lets a child object start coroutines and switch the parent character's current cabin action
/// animation.
/// </summary>
public class ReceiveCharEvent : UnityEngine.MonoBehaviour
{
    public void DoCoroutine(System.Collections.IEnumerator Coroutine)
	{
		base.StartCoroutine(Coroutine);
	}

	public void RotateChair(int sens)
	{
		var actionTarge = GetComponentInParent<MimeRia.Character.ControllerChar>().CurrentAction.ActionTarget as CabineCommunication;
		// A sens of 0 plays the forward clip and any other value plays the revert clip, with no
		// blend time.
		actionTarge.AnimatorRef.CrossFade(sens == 0 ? "anim_cabin_comm" : "anim_cabin_comm_revert", 0);
	}
}
