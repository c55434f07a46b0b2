// Stand-in for Unity's UnityEngine.EventSystems.EventSystem (uGUI): the scene's event system.
// `current` is the one enabled last; it keeps the selected object, and answers whether the
// pointer is over a UI object from what the player's pointer last did (see UnityEngine.UI.Pointer).
namespace UnityEngine.EventSystems
{
    public class EventSystem : UIBehaviour
    {
        private GameObject selected;

        // The UI object under the pointer and the count of mouse moves at the time it got there;
        // the pointer has left it once the mouse moves (the player's `point` command).
        internal static GameObject pointerOver;
        internal static int pointerOverMoves;

        public static EventSystem current { get; set; }

        protected override void OnEnable()
        {
            base.OnEnable();
            current = this;
        }

        protected override void OnDisable()
        {
            if (current == this)
            {
                current = null;
            }
            base.OnDisable();
        }

        public void SetSelectedGameObject(GameObject selected)
        {
            this.selected = selected;
        }

        public bool IsPointerOverGameObject()
        {
            return pointerOver != null && pointerOver.activeInHierarchy && Host.MouseMoves == pointerOverMoves;
        }
    }
}
