/*
 * Each frame, copies the parent's local rotation onto this object; it needs a parent transform.
 */
using UnityEngine;

public class ElectricBoubouleController : MonoBehaviour
{
	private void Update()
	{
		transform.localRotation = transform.parent.localRotation;

	}

}
