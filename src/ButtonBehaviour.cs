/*
 * UI button handlers that flip the assigned rover's brake and 6x6 transmission flags on each call.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class ButtonBehaviour : MonoBehaviour
{
    public RoverMovement rover;
    public void ActivateBreaks()
    {
        rover.ActivateBreaks = !rover.ActivateBreaks;
    }
    public void Activate6x6Transmission()
    {
        rover.Transmission6x6 = !rover.Transmission6x6;
    }
}
