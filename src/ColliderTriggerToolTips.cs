/*
 * Forwards mouse enter and exit on this object's collider to the assigned ToolTipsEngine.
 */
using UnityEngine;

public class ColliderTriggerToolTips : MonoBehaviour
{
    public ToolTipsEngine _ref;

    private void OnMouseEnter()
    {
        _ref.OnMouseEnter();
    }

    private void OnMouseExit()
    {
        _ref.OnMouseExit();
    }
}
