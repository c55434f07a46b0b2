// Stand-in for Unity's VFX Graph output event types: UnityEngine.VFX.VFXEventAttribute (the
// attributes carried by an event) and UnityEngine.VFX.Utility.VFXOutputEventAbstractHandler, the
// base of the components that react to a visual effect's output events.
namespace UnityEngine.VFX
{
    public class VFXEventAttribute
    {
    }
}

namespace UnityEngine.VFX.Utility
{
    public abstract class VFXOutputEventAbstractHandler : MonoBehaviour
    {
        public abstract bool canExecuteInEditor { get; }

        public abstract void OnVFXOutputEvent(VFXEventAttribute eventAttribute);
    }
}
