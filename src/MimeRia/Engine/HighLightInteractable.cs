/*
 * Highlights an interactable by moving its renderers onto the selected layer, then back to the
 * layers recorded for them. Mouse hover and the global information overlay toggle drive this. Each
 * highlight change is also mirrored into the pathfinding manager's HighlightedEngine collection
 * unless the caller asks for a layer-only refresh. _renderer and _initialRendererLayer are
 * parallel lists matched by index.
 */
using MimeRia.Character;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace MimeRia.Engine
{
    public class HighLightInteractable : MonoBehaviour
    {
        [HideInInspector]
        public ControllerInteractable _refController;
        [SerializeField] private bool _overlayHL = true;

        private List<Renderer> _renderer = new List<Renderer>();
        /// <summary>
        /// Entry i holds the layer that renderer i had when it was recorded.
        /// </summary>
        private List<int> _initialRendererLayer = new List<int>();

        public void SetRenderers(List<Renderer> renderers)
        {
            _renderer = renderers;
        }

        public List<Renderer> AccessRenderers()
        {
            return _renderer;
        }

        /// <summary>
        /// Appends the renderers and their current layers together so the indices stay paired.
        /// </summary>
        public void AddRenderer(List<Renderer> renderers)
        {
            _renderer.AddRange(renderers);
            _initialRendererLayer.AddRange(renderers.Select(r => r.gameObject.layer).ToList());

        }

        [SerializeField]
        private List<MeshRenderer> IgnoreSelection;

        private CharacterManager CharSelection => Singleton<CharacterManager>.Access;

        public void AddMeshToIgnore(MeshRenderer mesh)
        {
            IgnoreSelection.Add(mesh);
        }

        PathfindingManager _refPFManager;

        void Awake()
        {
            // Uses the interactable on this object, or else the nearest one among its parents.
            _refController = GetComponent<ControllerInteractable>() ?? GetComponentInParent<ControllerInteractable>();
        }

        private void Start()
        {
            // Renderers supplied before Start skip the child scan. Otherwise every child renderer,
            // inactive ones included, minus IgnoreSelection is used. Layers are recorded here in
            // either case.
            if(_renderer.Count == 0) _renderer = GetComponentsInChildren<Renderer>(true).Where(s => !IgnoreSelection.Contains(s)).ToList();
            _initialRendererLayer = _renderer.Select(s => s.gameObject.layer).ToList();
            _refPFManager = Singleton<PathfindingManager>.Access;
        }

        private  void OnDestroy()
        {
            // Resets the cursor so its hover state does not outlive this object.
            if (_mouseInside)
            {
                Singleton<InputManager>.Access.SetCamCursor(InputManager.CameraCursor.Normal);
            }
        }

        protected virtual void OnEnable()
        {
            Singleton<InputManager>.Access.OverlayInformation.RegisterEvent(OnOverlay);
        }

        protected virtual void OnDisable()
        {
            Singleton<InputManager>.Access.OverlayInformation.UnRegisterEvent(OnOverlay);
        }

        public void OnOverlay(bool newValue, bool oldValue)
        {
            if (_overlayHL)
            {
                ActiveHightLight(newValue);
            }
            
        }

        private bool _mouseInside = false;
        public void OnMouseEnter()
        {
            // Hover is ignored while the mouse is over UI.
            if (UtilityClass.IsMouseOverUi) { return; }

            _mouseInside = true;
            Singleton<InputManager>.Access.CursorHoverEngine = true;
            ActiveHightLight(true);
            
        }

        public void OnMouseExit()
        {
            _mouseInside = false;
            Singleton<InputManager>.Access.CursorHoverEngine = false;

            // With the overlay on, leaving keeps the highlight, because the overlay shows every
            // overlay-enabled interactable.
            if (Singleton<InputManager>.Access.OverlayInformation.Value && _overlayHL)
            {
                ActiveHightLight(true);
                return;
            }

            ActiveHightLight(false);
            
        }

        public void ActiveHightLight(bool value, bool PFmanagerRefresh = false)
        {
            for (int i = 0; i < _renderer.Count(); i++)
            {
                _renderer[i].gameObject.layer = value ? Singleton<GlobalRef>.Access.layerSelected : _initialRendererLayer[i];
            }
            // When PFmanagerRefresh is true, only the layers change and HighlightedEngine is left
            // untouched.
            if (!PFmanagerRefresh)
            {
                if (value)
                {
                    _refPFManager.HighlightedEngine.Add(this);
                }
                else
                {
                    _refPFManager.HighlightedEngine.Remove(this);
                }
            }
            
        }
    }
}
