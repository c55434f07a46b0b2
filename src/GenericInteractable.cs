/*
 * Interactable that handles the mouse itself: a click raises OnClick, and hovering highlights it
 * by moving its mesh renderers onto the selected layer. On exit each renderer gets back its own
 * original layer. The renderers and their layers are captured once in Start, so renderers added
 * later or layers changed afterwards are not tracked.
 */
using System.Collections.Generic;
using System.Linq;
using EasyButtons;
using MimeRia.Character;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Events;

public class GenericInteractable : ControllerInteractable
{
    public UnityEvent OnClick;
    public List<MeshRenderer> IgnoreSelection;
    [System.Serializable]
    public class RendererLayer
    {
        public MeshRenderer Renderer;
        public int InitialLayer;

        public RendererLayer(MeshRenderer renderer, int layer)
        {
            Renderer = renderer;
            InitialLayer = layer;
        }
    }

    List<RendererLayer> MeshLayer = new List<RendererLayer>();
    
    public void OnMouseDown()
    {
        OnClick?.Invoke();
    }

    public void OnMouseEnter()
    {
        Singleton<InputManager>.Access.CursorHoverEngine = true;
        // Highlighting is skipped while the pointer is over UI, but the hover flag is still set.
        if (!EventSystem.current.IsPointerOverGameObject())
        {
            ActiveHightLight(true);
        }
    }
    public void OnMouseExit()
    {
        Singleton<InputManager>.Access.CursorHoverEngine = false;

        ActiveHightLight(false);

    }

    protected override void Start()
    {
        base.Start();
        MeshLayer.Clear();
        // Inactive children are included, and renderers listed in IgnoreSelection are left out.
        GetComponentsInChildren<MeshRenderer>(true).Where(s=> !IgnoreSelection.Contains(s)).ToList().ForEach(r => { MeshLayer.Add(new RendererLayer(r, r.gameObject.layer)); });
    }
    public void ActiveHightLight(bool value, bool PFmanagerRefresh = false)
    {
        foreach (var r in MeshLayer)
        {
            r.Renderer.gameObject.layer = value ? Singleton<GlobalRef>.Access.layerSelected : r.InitialLayer;
        }
    }
}
