/*
 * A component in the Tool namespace that declares no members of its own.
 */
using UnityEngine;

namespace Tool
{
    public class ToggleGpuInstancing : MonoBehaviour
    {
    }
}
