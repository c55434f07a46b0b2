/*
 * Singleton that spawns and tracks the edge markers from two prefabs, and schedules the station
 * marker after load. NewIcone creates and initializes an icon under this transform and records it
 * in _instanciedIcones. DestroyIcone removes and destroys an icon, and markers call it themselves
 * when their autoDestroy condition becomes true.
 */
using MimeRia.Camera;
using System.Collections.Generic;
using MimeRia.Room;
using UnityEngine;
using UnityEngine.Events;

public class BorderIconesManager : Singleton<BorderIconesManager>
{
    public List<BorderIcone> _instanciedIcones;

    public GameObject prefabIconDanger;
    public GameObject prefabIconeRonde;

    public Sprite stationSymbol;

    public override void Initialization(bool newGame, DataManager dataManager)
    {
        base.Initialization(newGame, dataManager);

        // The station marker appears 180 s into a new game, or 1 s after a load. It shows only
        // while DisplayInside is false; a click sets DisplayInsideBtn to true and centres the
        // camera on the station.
        this.InstructionWithDelay(newGame ? 180f : 1f, () =>
        {
            NewIcone(PrefabIcon.CERCLE, () => StationManager.Access.transform.position, stationSymbol, displayIcon: () => !CameraData.Access.DisplayInside.Value, onClick: () => CameraData.Access.DisplayInsideBtn.Value = true, hideWhenTargetVisible: true, centerOnClick: true);
        }, false);
    }

    public enum PrefabIcon { 
        CERCLE,
        TRIANGLE
    }
    public BorderIcone NewIcone(PrefabIcon type, System.Func<Vector3> target, Sprite symbol, System.Func<Color> jaugeColor = null, System.Func<bool> autoDestroy = null, System.Func<bool> displayIcon = null, System.Action onClick = null, bool centerOnClick = false, bool hideWhenTargetVisible = true)
    {
        BorderIcone icone;
        GameObject prefab;

        // Any unlisted value falls back to the round prefab.
        switch (type)
        {
            case PrefabIcon.CERCLE:
                prefab = prefabIconeRonde;
                break;
            case PrefabIcon.TRIANGLE:
                prefab = prefabIconDanger;
                break;
            default:
                prefab = prefabIconeRonde;
                break;
        }
        // The prefab must have BorderIcone on its root; otherwise GetComponent returns null and
        // Initialize throws.
        icone = Instantiate(prefab, transform).GetComponent<BorderIcone>();
        icone.Initialize(target, symbol, jaugeColor, autoDestroy, displayIcon, onClick, centerOnClick, hideWhenTargetVisible);

        _instanciedIcones.Add(icone);

        return icone;
    }

    public void DestroyIcone(BorderIcone icone)
    {
        // Removes the icon from the list before destroying it, so the list never holds a destroyed
        // icon.
        _instanciedIcones.Remove(icone);
        Destroy(icone.gameObject);
    }

   
}
