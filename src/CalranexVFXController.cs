/*
 * A Unity component whose StartSmoke method takes no input and returns nothing.
 */
using UnityEngine;

public class CalranexVFXController : MonoBehaviour
{
	public void StartSmoke()
	{
	}
}
