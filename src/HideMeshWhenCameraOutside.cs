/*
 * Turns the renderers under this object on or off to follow the camera's DisplayInside flag, so
 * the meshes show only while the camera displays room interiors. Renderers listed in ToIgnore are
 * left alone. The flag is only followed when the parent room has data and is not named
 * "Spatioculture". The listener is removed on both disable and destroy.
 */
using UnityEngine;
using MimeRia.Room;
using System.Collections.Generic;
using System.Linq;
using MimeRia.Camera;

public class HideMeshWhenCameraOutside : DataMonoBehavior
{
    private List<Renderer> _interactablesMesh = new List<Renderer>();
    private RoomController _refRoom;
    public List<Renderer> ToIgnore;

    public override void Initialization(bool newGame, DataManager dataManager)
    {
        base.Initialization(newGame, dataManager);

        // Passing true includes renderers on inactive children as well.
        _interactablesMesh = GetComponentsInChildren<Renderer>(true).Where(s => ToIgnore.Contains(s) == false).ToList();
        _refRoom = GetComponentInParent<RoomController>();

        if(_refRoom.RoomData != null && _refRoom.RoomData.name != "Spatioculture")
        {
            // Applies the current flag at once, since the event fires only on later changes.
            OnDisplayInside(Singleton<CameraData>.Access.DisplayInside.Value);
            Singleton<CameraData>.Access.DisplayInside.RegisterEvent(OnDisplayInside);
        }
    }

    protected override void OnDisable()
    {
        base.OnDisable();

        Singleton<CameraData>.Access.DisplayInside.UnRegisterEvent(OnDisplayInside);
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
        Singleton<CameraData>.Access.DisplayInside.UnRegisterEvent(OnDisplayInside);
    }

    public void OnDisplayInside(bool value, bool oldValue = false)
    {
        // Skips entries that compare equal to null, such as renderers destroyed since
        // initialization.
        _interactablesMesh.Where(m => m != null).ForEach(s => s.enabled = value);
    }
}
