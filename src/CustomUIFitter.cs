/*
 * Every frame, copies the target's height (at least MinVertical) and/or its width into this
 * RectTransform's sizeDelta, keeping the other axis. For example, target height 40 with
 * MinVertical 60 gives 60.
 */
using UnityEngine;

public class CustomUIFitter : MonoBehaviour
{
    public RectTransform _rectTran;

    public RectTransform _TargetRectTran;

    public bool fitToTargetHeight;

    public bool fitToTargetWidth;

    public float MinVertical;

    private void Update()
    {
        if (fitToTargetHeight)
            _rectTran.sizeDelta = new Vector2(_rectTran.sizeDelta.x, Mathf.Max(_TargetRectTran.sizeDelta.y,MinVertical));

        if (fitToTargetWidth)
            _rectTran.sizeDelta = new Vector2(_TargetRectTran.sizeDelta.x, _rectTran.sizeDelta.y);
    }
}
