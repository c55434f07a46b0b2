using System.Collections.Generic;
using MimeRia.Camera;
using MimeRia.Character;
using MimeRia.Engine;
using MimeRia.Room;
using UnityEngine;
using UnityEngine.Localization;

/// <summary>
/// Shared scene references reached through the singleton Access.
/// </summary>
public class GlobalRef : Singleton<GlobalRef>
{
    public UiManager                UIiManager;
    public CameraController         CamController;
    public ClickRaycastManager      RaycastManager;
    public ColorManagerSO           ColorManager;

    public Color                    ButtonOnHover;
    public Color                    ButtonOnClick;

    public GameObject               ControllerIconePrefab;
    /// <summary>
    /// Must be set in the single scene to the parent canvas of all UI.
    /// </summary>
    public GameObject               UIparentInstance; // a associer dans la scène unique avec le canvas parent de toutes les UI

    public LayerMask                LayerToValue;
    /// <summary>
    /// Layer indices for raycast toggling, selection and characters. They must match the project's
    /// layer setup.
    /// </summary>
    public int layerRaycastManagerOn    = 12;
    public int layerRaycastManagerOff   = 2;
    public int layerSelected            = 14;
    public int layerCharacter           = 16;


    public LocalizedString EngineCost;


    // INTERACTIONS
    public RoomController TerrainRef;
    public RoomController HubRef;
    public LayerMask RoomSearchingLayer;
    public LayerMask Station;
    public LayerMask Terrain;

    public ControllerConstructor Constructor;

    public ConstructionRobot Calranex;

    public Material RoomPhantomMat;
    public Material RoomPhantomInvalidMat;


    public GameObject PrefabSceneIcon;

    public ControllerNavette Navette;


    // REF CHARACTERS

    public ControllerChar SelectedChar => CharacterManager.Access.GetSelectedCharacter();


    /// <summary>
    /// Me renvoie la liste de tous les noms de ceux qui m'ont soutenu :D
    /// </summary>
    /// <returns></returns>
    public List<string> SpeciallyThanksForThoseBackers()
    {
        List<string> backers = new List<string>();
        // Returns one fixed entry; callers get a new list on each call.
        backers.Add("Ici, Paul Martin a codé de 1");

        return backers;
    }
}
