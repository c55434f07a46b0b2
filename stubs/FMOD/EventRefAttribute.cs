// Stand-in for FMOD for Unity's FMODUnity.EventRefAttribute: marks a string field that holds
// an event path (an inspector aid; it does nothing at run time).
using UnityEngine;

namespace FMODUnity
{
    public class EventRefAttribute : PropertyAttribute
    {
    }
}
