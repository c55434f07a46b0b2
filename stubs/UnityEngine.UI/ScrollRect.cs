// Stand-in for Unity's UnityEngine.UI.ScrollRect (uGUI): a view whose content the pointer drags;
// each drag step moves the content by the pointer's delta.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class ScrollRect : UIBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler
    {
        [SerializeField] private RectTransform m_Content;

        public RectTransform content
        {
            get { return m_Content; }
            set { m_Content = value; }
        }

        public virtual void OnBeginDrag(PointerEventData eventData)
        {
        }

        public virtual void OnDrag(PointerEventData eventData)
        {
            if (eventData.button != PointerEventData.InputButton.Left || !IsActive() || m_Content == null)
            {
                return;
            }
            m_Content.anchoredPosition += eventData.delta;
        }

        public virtual void OnEndDrag(PointerEventData eventData)
        {
        }
    }
}
