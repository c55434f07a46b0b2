// Stand-in for Unity's UnityEngine.RectTransform (UI layout transform): keeps anchors, pivot, size
// delta and anchored position, and computes rect, offsets and sizes the way the engine defines them.
namespace UnityEngine
{
    public class RectTransform : Transform
    {
        public enum Axis
        {
            Horizontal = 0,
            Vertical = 1
        }

        private Vector2 _anchorMin = new Vector2(0.5f, 0.5f);
        private Vector2 _anchorMax = new Vector2(0.5f, 0.5f);
        private Vector2 _pivot = new Vector2(0.5f, 0.5f);
        private Vector2 _sizeDelta = new Vector2(100f, 100f);

        public Vector2 anchorMin
        {
            get { return _anchorMin; }
            set { _anchorMin = value; }
        }

        public Vector2 anchorMax
        {
            get { return _anchorMax; }
            set { _anchorMax = value; }
        }

        public Vector2 pivot
        {
            get { return _pivot; }
            set { _pivot = value; }
        }

        public Vector2 sizeDelta
        {
            get { return _sizeDelta; }
            set { _sizeDelta = value; }
        }

        // The anchored position is kept as the x/y of the local position.
        public Vector2 anchoredPosition
        {
            // In Unity the anchored position is measured from the anchors' reference point inside
            // the parent rect, so it matches local x/y only when that point is the parent's
            // origin; in this stub the two are always the same.
            get { return new Vector2(localPosition.x, localPosition.y); }
            set { localPosition = new Vector3(value.x, value.y, localPosition.z); }
        }

        public Vector2 offsetMin
        {
            get { return anchoredPosition - new Vector2(_sizeDelta.x * _pivot.x, _sizeDelta.y * _pivot.y); }
            set
            {
                Vector2 max = offsetMax;
                SetOffsets(value, max);
            }
        }

        public Vector2 offsetMax
        {
            get { return anchoredPosition + new Vector2(_sizeDelta.x * (1f - _pivot.x), _sizeDelta.y * (1f - _pivot.y)); }
            set
            {
                Vector2 min = offsetMin;
                SetOffsets(min, value);
            }
        }

        // The rectangle in local space: its size is the parent's size times the anchor spread plus
        // the size delta, placed around the pivot.
        public Rect rect
        {
            get
            {
                Vector2 size = Size();
                return new Rect(-_pivot.x * size.x, -_pivot.y * size.y, size.x, size.y);
            }
        }

        public void SetSizeWithCurrentAnchors(Axis axis, float size)
        {
            Vector2 parentSize = ParentSize();
            if (axis == Axis.Horizontal)
            {
                _sizeDelta = new Vector2(size - parentSize.x * (_anchorMax.x - _anchorMin.x), _sizeDelta.y);
            }
            else
            {
                _sizeDelta = new Vector2(_sizeDelta.x, size - parentSize.y * (_anchorMax.y - _anchorMin.y));
            }
        }

        private void SetOffsets(Vector2 min, Vector2 max)
        {
            _sizeDelta = max - min;
            anchoredPosition = min + new Vector2(_sizeDelta.x * _pivot.x, _sizeDelta.y * _pivot.y);
        }

        private Vector2 Size()
        {
            Vector2 parentSize = ParentSize();
            return new Vector2(parentSize.x * (_anchorMax.x - _anchorMin.x) + _sizeDelta.x,
                parentSize.y * (_anchorMax.y - _anchorMin.y) + _sizeDelta.y);
        }

        private Vector2 ParentSize()
        {
            RectTransform parentRect = parent as RectTransform;
            if (parentRect == null)
            {
                return Vector2.zero;
            }
            Rect r = parentRect.rect;
            return new Vector2(r.width, r.height);
        }
    }
}
