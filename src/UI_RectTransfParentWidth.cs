/*
 * Sets this element's width to the enclosing InfoBulleV2's width minus its layout's left and right
 * padding, and keeps its height. For example, a width of 450 with a padding of 20 on each side
 * gives 410.
 */
using UnityEngine;
using UnityEngine.UI;
using Object = System.Object;

public class UI_RectTransfParentWidth : MonoBehaviour
{
    private RectTransform _trans;
    private RectTransform _parent;
    private VerticalLayoutGroup _parentLayoutGroup;

    public void BindReferences()
    {
        var parentInfobulle = GetComponentInParent<InfoBulleV2>(true);

        _parent = parentInfobulle.GetComponent<RectTransform>();
        _trans = GetComponent<RectTransform>();
        _parentLayoutGroup = parentInfobulle.GetComponent<VerticalLayoutGroup>();
    }

    [EasyButtons.Button]
    public void RefrehWidth()
    {
        // References are bound on first use; GetComponentInParent(true) also finds an inactive
        // bubble.
        if (_trans == null)
            BindReferences();

        _trans.sizeDelta = new Vector3(_parent.sizeDelta.x - _parentLayoutGroup.padding.left -
                                       _parentLayoutGroup.padding.right, _trans.sizeDelta.y);
    }
}
