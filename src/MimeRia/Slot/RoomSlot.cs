using UnityEngine;
using MimeRia.Engine;
using MimeRia.Room;

namespace MimeRia.Slot
{
    /// <summary>
    /// An engine slot of a room. While the player places an engine, every free slot of the
    /// right nature shows a phantom of it; clicking a hovered phantom chooses this slot.
    /// </summary>
    public class RoomSlot : EngineSlot
    {
        public SlotKind SlotNature;

        private GameObject _phantom;
        private bool _mouseOver;

        /// <summary>
        /// Free: no engine installed and none being installed.
        /// </summary>
        public bool SlotAvailable => Progress.Value == -1;

        public override void Initialization(bool newGame, DataManager dataManager)
        {
            base.Initialization(newGame, dataManager);
            Singleton<InputManager>.Access.OnLeftClick += OnLeftClick;
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
            if (Singleton<InputManager>.Access != null) Singleton<InputManager>.Access.OnLeftClick -= OnLeftClick;
        }

        /// <summary>
        /// Shows (value true) a phantom of phantomPrefab in this slot, or removes it.
        /// </summary>
        public void ActivatePlacement(bool value, GameObject phantomPrefab)
        {
            if (_phantom != null) Destroy(_phantom);
            _phantom = null;
            if (!value || phantomPrefab == null) return;

            // The phantom is a bare copy: its components don't run and its colliders don't block.
            bool prefabActive = phantomPrefab.activeSelf;
            phantomPrefab.SetActive(false);
            _phantom = Instantiate(phantomPrefab, transform);
            phantomPrefab.SetActive(prefabActive);
            _phantom.transform.localPosition = Vector3.zero;
            _phantom.transform.localRotation = Quaternion.identity;
            foreach (MonoBehaviour script in _phantom.GetComponentsInChildren<MonoBehaviour>(true)) script.enabled = false;
            foreach (Collider col in _phantom.GetComponentsInChildren<Collider>(true)) col.enabled = false;
            _phantom.SetActive(true);
            SetPhantomColor(_mouseOver ? GlobalRef.Access.ColorManager.PhantomHoverColor : GlobalRef.Access.ColorManager.PhantomNormalColor);
        }

        public void OnMouseEnter()
        {
            _mouseOver = true;
            if (_phantom == null) return;
            SetPhantomColor(GlobalRef.Access.ColorManager.PhantomHoverColor);
            FMODUnity.RuntimeManager.PlayOneShot("event:/UI/Mouse/Room/Over");
        }

        public void OnMouseExit()
        {
            _mouseOver = false;
            if (_phantom == null) return;
            SetPhantomColor(GlobalRef.Access.ColorManager.PhantomNormalColor);
        }

        private void OnLeftClick(RaycastHit hit, bool mouseOnUI)
        {
            if (mouseOnUI || _phantom == null || !_mouseOver) return;
            SetPhantomColor(GlobalRef.Access.ColorManager.PhantomValidationColor);
            FMODUnity.RuntimeManager.PlayOneShot("event:/UI/Mouse/Room/Validate");
            GetComponentInParent<RoomController>().OnSelectionEmplacement(this);
        }

        private void SetPhantomColor(Color color)
        {
            foreach (MeshRenderer rend in _phantom.GetComponentsInChildren<MeshRenderer>())
            {
                foreach (Material mat in rend.materials)
                {
                    mat.SetColor("_Color", color);
                }
            }
        }
    }
}
