// Stand-in only (no Unity counterpart): the part of Unity's EventSystem and input module that turns
// the player's pointer into UI events. The player's `click`, `hover`, `unhover` and `drag` commands
// call it with the object they name. It plays the events in the order the engine sends them:
// pointer enter/exit follow the object under the pointer (and its parents), a press goes to the
// first object up the hierarchy that handles it, a click reaches the click handler (Button, Toggle)
// when the pointer is released over it, and two presses within 0.3 s count as a double click.
// Scene objects also get OnMouseEnter/OnMouseExit/OnMouseDown/OnMouseUp, found by reflection.
// An object whose Graphic is no raycast target catches no pointer: a click or hover on it does nothing.
using System;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public static class Pointer
    {
        private const float DoubleClickTime = 0.3f;

        private static GameObject hovered;
        private static GameObject lastPress;
        private static PointerEventData.InputButton lastButton;
        private static float clickTime;
        private static int clickCount;

        public static void Click(GameObject go, bool right)
        {
            if (!CatchesPointer(go))
            {
                return;
            }
            PointerEventData.InputButton button = right ? PointerEventData.InputButton.Right : PointerEventData.InputButton.Left;
            PointerEventData data = NewData(button);
            Aim(go, data);
            MoveTo(go, data);
            GameObject clickHandler = Press(go, data);
            if (!right)
            {
                SendMessage(go, "OnMouseDown");
            }
            Release(go, data, clickHandler);
            if (!right)
            {
                SendMessage(go, "OnMouseUp");
            }
        }

        public static void Enter(GameObject go)
        {
            if (!CatchesPointer(go))
            {
                return;
            }
            PointerEventData data = NewData(PointerEventData.InputButton.Left);
            Aim(go, data);
            MoveTo(go, data);
            SendMessage(go, "OnMouseEnter");
        }

        // The pointer leaves go (and the parents it was over) for no object at all.
        public static void Exit(GameObject go)
        {
            PointerEventData data = NewData(PointerEventData.InputButton.Left);
            if (hovered != null && hovered.transform.IsChildOf(go.transform))
            {
                MoveTo(null, data);
            }
            else
            {
                Execute<IPointerExitHandler>(go, h => h.OnPointerExit(data));
            }
            EventSystem.pointerOver = null;
            SendMessage(go, "OnMouseExit");
        }

        // Press on `from`, move a little (the drag begins), move onto `to`, release there.
        public static void Drag(GameObject from, GameObject to)
        {
            if (!CatchesPointer(from))
            {
                return;
            }
            PointerEventData data = NewData(PointerEventData.InputButton.Left);
            Aim(from, data);
            MoveTo(from, data);
            GameObject clickHandler = Press(from, data);
            if (data.pointerDrag != null)
            {
                data.dragging = true;
                Execute<IBeginDragHandler>(data.pointerDrag, h => h.OnBeginDrag(data));
                if (data.pointerPress != data.pointerDrag)
                {
                    Execute<IPointerUpHandler>(data.pointerPress, h => h.OnPointerUp(data));
                    data.pointerPress = null;
                    clickHandler = null;
                }
                Execute<IDragHandler>(data.pointerDrag, h => h.OnDrag(data));
            }
            Vector2 start = data.position;
            Aim(to, data);
            data.delta = data.position - start;
            MoveTo(to, data);
            if (data.dragging)
            {
                Execute<IDragHandler>(data.pointerDrag, h => h.OnDrag(data));
            }
            data.delta = Vector2.zero;
            Release(to, data, clickHandler);
        }

        private static PointerEventData NewData(PointerEventData.InputButton button)
        {
            PointerEventData data = new PointerEventData(EventSystem.current);
            data.button = button;
            data.clickCount = clickCount;
            data.pointerEnter = hovered;
            data.position = new Vector2(Host.MousePosition.x, Host.MousePosition.y);
            return data;
        }

        private static bool CatchesPointer(GameObject go)
        {
            Graphic graphic = go.GetComponent<Graphic>();
            return graphic == null || graphic.raycastTarget;
        }

        // The pointer goes to go: a UI object (under a Canvas) gets the event at its position on
        // screen, the mouse stays where it was, and the pointer counts as over UI until the mouse
        // moves again.
        private static void Aim(GameObject go, PointerEventData data)
        {
            data.pointerCurrentRaycast = new RaycastResult { gameObject = go };
            data.position = new Vector2(Host.MousePosition.x, Host.MousePosition.y);
            if (go.GetComponentInParent<Canvas>() != null)
            {
                data.position = new Vector2(go.transform.position.x, go.transform.position.y);
                EventSystem.pointerOver = go;
                EventSystem.pointerOverMoves = Host.MouseMoves;
            }
            else
            {
                EventSystem.pointerOver = null;
            }
        }

        // Exit for the old hovered object and its parents up to the first parent shared with the
        // new one, then enter for the new one and its parents up to that same parent.
        private static void MoveTo(GameObject target, PointerEventData data)
        {
            if (hovered == target && target != null)
            {
                return;
            }
            Transform common = null;
            if (hovered != null && target != null)
            {
                for (Transform t = hovered.transform; t != null && common == null; t = t.parent)
                {
                    if (target.transform.IsChildOf(t))
                    {
                        common = t;
                    }
                }
            }
            if (hovered != null)
            {
                for (Transform t = hovered.transform; t != null && t != common; t = t.parent)
                {
                    Execute<IPointerExitHandler>(t.gameObject, h => h.OnPointerExit(data));
                }
            }
            hovered = target;
            data.pointerEnter = target;
            if (target != null)
            {
                for (Transform t = target.transform; t != null && t != common; t = t.parent)
                {
                    Execute<IPointerEnterHandler>(t.gameObject, h => h.OnPointerEnter(data));
                }
            }
        }

        // Returns the object that will take the click if the pointer is released over it.
        private static GameObject Press(GameObject go, PointerEventData data)
        {
            GameObject pressed = ExecuteHierarchy<IPointerDownHandler>(go, h => h.OnPointerDown(data));
            GameObject clickHandler = HandlerOf<IPointerClickHandler>(go);
            if (pressed == null)
            {
                pressed = clickHandler;
            }
            float time = Time.unscaledTime;
            if (pressed != null && pressed == lastPress && data.button == lastButton && time - clickTime < DoubleClickTime)
            {
                clickCount++;
            }
            else
            {
                clickCount = 1;
            }
            clickTime = time;
            lastPress = pressed;
            lastButton = data.button;
            data.clickCount = clickCount;
            data.pointerPress = pressed;
            data.pointerDrag = HandlerOf<IDragHandler>(go);
            return clickHandler;
        }

        private static void Release(GameObject go, PointerEventData data, GameObject clickHandler)
        {
            Execute<IPointerUpHandler>(data.pointerPress, h => h.OnPointerUp(data));
            if (clickHandler != null && clickHandler == HandlerOf<IPointerClickHandler>(go))
            {
                Execute<IPointerClickHandler>(clickHandler, h => h.OnPointerClick(data));
            }
            if (data.dragging)
            {
                ExecuteHierarchy<IDropHandler>(go, h => h.OnDrop(data));
                Execute<IEndDragHandler>(data.pointerDrag, h => h.OnEndDrag(data));
            }
            data.pointerPress = null;
            data.dragging = false;
            data.pointerDrag = null;
        }

        // The first object from go up through its parents with an active handler of type T.
        private static GameObject HandlerOf<T>(GameObject go) where T : class
        {
            for (Transform t = go == null ? null : go.transform; t != null; t = t.parent)
            {
                foreach (Component c in t.gameObject.GetComponents<Component>())
                {
                    if (c is T && Live(c))
                    {
                        return t.gameObject;
                    }
                }
            }
            return null;
        }

        private static GameObject ExecuteHierarchy<T>(GameObject go, Action<T> call) where T : class
        {
            GameObject handler = HandlerOf<T>(go);
            Execute(handler, call);
            return handler;
        }

        // Every active and enabled component of go that implements T gets the call; an exception
        // in one handler is logged and the others still run, as the engine does.
        private static void Execute<T>(GameObject go, Action<T> call) where T : class
        {
            if (go == null)
            {
                return;
            }
            foreach (Component c in go.GetComponents<Component>())
            {
                if (c is T handler && Live(c))
                {
                    try
                    {
                        call(handler);
                    }
                    catch (Exception e)
                    {
                        Debug.LogException(e);
                    }
                }
            }
        }

        private static bool Live(Component c)
        {
            if (c == null || !c.gameObject.activeInHierarchy)
            {
                return false;
            }
            return !(c is Behaviour b) || b.isActiveAndEnabled;
        }

        private static void SendMessage(GameObject go, string message)
        {
            foreach (MonoBehaviour mb in go.GetComponents<MonoBehaviour>())
            {
                if (Live(mb))
                {
                    Lifecycle.Call(mb, message);
                }
            }
        }
    }
}
