/*
 * Hides or shows every renderer and light under this object, inactive ones included, from the
 * camera's display-inside flag. Initialization caches the components, applies the current flag
 * once and then subscribes. Disabling or destroying the object unsubscribes. When the robot is not
 * outside, the flag is forced to true, so the meshes and lights stay hidden.
 */
using System.Collections.Generic;
using System.Linq;
using MimeRia.Camera;
using MimeRia.Engine;
using MimeRia.Room;
using UnityEngine;

public class MaggieViewer : DataMonoBehavior
{
    List<Renderer> _interactablesMesh = new List<Renderer>();
    List<Light> _lights = new List<Light>();
    RoomController _refRoom;
    ConstructionRobot _refConstructionRobot;
    public override void Initialization(bool newGame, DataManager dataManager)
    {
        base.Initialization(newGame, dataManager);

        _refConstructionRobot = GetComponent<ConstructionRobot>();

        _interactablesMesh = GetComponentsInChildren<Renderer>(true).ToList();
        _lights = GetComponentsInChildren<Light>(true).ToList();
        _refRoom = GetComponentInParent<RoomController>();
        // The flag is applied before registering, so the state is correct even if the flag never
        // changes.
        OnDisplayInside(CameraData.Access.DisplayInside.Value);

        CameraData.Access.DisplayInside.RegisterEvent(OnDisplayInside);

    }
    protected override void OnDisable()
    {
        base.OnDisable();
        CameraData.Access.DisplayInside.UnRegisterEvent(OnDisplayInside);
    }
    protected override void OnDestroy()
    {
        base.OnDestroy();
        CameraData.Access.DisplayInside.UnRegisterEvent(OnDisplayInside);
    }
    public void OnDisplayInside(bool value, bool oldValue = false)
    {
        // For example, display-inside false with the robot inside becomes true, which disables
        // everything.
        if (!value && !_refConstructionRobot.IsOutside)
            value = true;

        _interactablesMesh.ForEach(s => s.enabled = !value);
        _lights.ForEach(s => s.enabled = !value);

    }
}
