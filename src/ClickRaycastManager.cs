/*
 * Turns mouse clicks reported by InputManager into world actions for the selected character. A
 * left click off the UI closes the action menu. A right click either opens the action menu of the
 * interactable under the cursor or sends the character toward the clicked point. Each movement
 * attempt spawns a valid or invalid marker at the hit point, plays an FMOD cue and raises
 * ValidDestionation or InvalidDestination. Handlers are hooked in Start and unhooked in OnDestroy,
 * and setting Disable makes both ignore input.
 */
using FMODUnity;
using MimeRia;
using MimeRia.Character;
using UnityEngine;

using System.Collections.Generic;
using static InputManager;

/// <summary>
/// Manager of the click on the word to interact with charac
/// </summary>
public class ClickRaycastManager : Singleton<ClickRaycastManager>
{
    #region Variables

    #region Local references

    private CharacterManager CharSelection => CharacterManager.Access;
    public delegate void VoidEvent();

    [field: Header("Ressources")]
    public GameObject PrefabValidPath;
    [Header("Ressources")]
    public GameObject PrefabInvalidPath;
    [Header("Ressources")]
    public GameObject PrefabActionDir;
    
    /// <summary>
    /// Markers spawned so far; each new one is added after being given a reference to this manager.
    /// </summary>
    public List<TargetCircleController> DestinationCircle = new List<TargetCircleController>();

    #endregion

    #region Fields

    private Vector3 targetPosition;

    public VoidEvent ValidDestionation;
    public VoidEvent InvalidDestination;

    public bool Disable = false;

    /// <summary>
    /// Distance along the surface normal by which a new marker is pushed off the hit point.
    /// </summary>
    public float offsetCircle;

    #endregion

    #endregion

    #region Access method

    #endregion

    #region Main methods

    private void Start()
    {
        Singleton<InputManager>.Access.OnLeftClick += OnLeftClick;
        Singleton<InputManager>.Access.OnRightClick += OnRightClick;
    }

    private void OnDestroy()
    {
        Singleton<InputManager>.Access.OnLeftClick -= OnLeftClick;
        Singleton<InputManager>.Access.OnRightClick -= OnRightClick;
    }

    void OnLeftClick(RaycastHit collisionGO, bool mouseOnUI)
    {
        if (Disable) return;
        if (!mouseOnUI)
        {
            Singleton<UiManager>.Access.DestroyActionMenu();
        }
    }

    /// <summary>
    /// Clicks over UI or on a pathfinding point object are dropped before anything else. The action
    /// menu is then closed, and an interactable is looked for before movement is tried. When moving
    /// with an active agent and no programming overlay, a point closer than 0.75 units to the
    /// character is ignored with no marker, sound or event.
    /// </summary>
    void OnRightClick(RaycastHit collisionGO, bool mouseOnUI)
    {
        if (Disable) return;
        ControllerChar characterSelected = CharSelection.GetSelectedCharacter();


        if (mouseOnUI) return;

        // If pathfind editor and on pathfind editor panel
        if (collisionGO.transform.GetComponent<PathFindingPointControll>()!=null) return;

        Singleton<UiManager>.Access.DestroyActionMenu();

        // The interactable comes from the hit object itself, otherwise from its parents, unless
        // the hit object is tagged NotAController; then parents are not searched and the click
        // falls through to movement.
        ControllerInteractable inter = collisionGO.transform.GetComponent<ControllerInteractable>()??(collisionGO.transform.gameObject.CompareTag("NotAController")?null:collisionGO.transform.GetComponentInParent<ControllerInteractable>());
        if (inter != null)
        {
            
            // An interactable offering this character no buttons leaves the menu closed and does
            // not move the character either.
            if (inter.AvailableButton(characterSelected, inter).Count == 0) return;
            Singleton<UiManager>.Access.OpenActionMenu(inter);
        }
        else
        {
            targetPosition = collisionGO.point;

            // With the navigation agent inactive, no distance or path check runs: the move is
            // issued and a valid marker placed at once.
            if (!characterSelected.CharAgent.isActiveAndEnabled)
            {
                characterSelected.SetMoveTo(characterSelected, targetPosition);
                NewDestination(true, collisionGO);
                return;
            }

            // If programmation mode
            if (Singleton<InputManager>.Access.ProgramationOverlay.Value)
            {
                // In programming overlay mode the marker is always valid and no dialogue line
                // plays, whatever the path.
                NewDestination(true, collisionGO);
                characterSelected.SetMoveTo(characterSelected, targetPosition);
                return;
            }

            // If too procheClose path
            if (Vector3.Distance(targetPosition, characterSelected.transform.position) < 0.75f) return;

            // A valid path plays the GOING line and moves the character; an invalid one plays
            // CANTGO and only places the invalid marker.
            if (characterSelected.AnimController.CheckPathValid(targetPosition))
            {
                Singleton<MELRONIA.Dialogues>.Access.PlayCharacter(characterSelected, MELRONIA.CHAR_KEYS.GOING);
                NewDestination(true, collisionGO);
                characterSelected.SetMoveTo(characterSelected, targetPosition);
            }
            else
            {
                Singleton<MELRONIA.Dialogues>.Access.PlayCharacter(characterSelected, MELRONIA.CHAR_KEYS.CANTGO);
                NewDestination(false, collisionGO);
            }
        }
      
    }

    /// <summary>
    /// The marker is placed before the matching event fires, so listeners already find it in
    /// DestinationCircle.
    /// </summary>
    private void NewDestination(bool value, RaycastHit collision)
    {
        if (value)
        {
            OnNewDestination(true, collision);
            ValidDestionation?.Invoke();
        }
        else
        {
            OnNewDestination(false, collision);
            InvalidDestination?.Invoke();
        }
    }

    public void OnNewDestination(bool valid, RaycastHit collision)
    {
        if (DestinationCircle.Count > 0)
        {
            foreach (var item in DestinationCircle)
            {
                // Earlier markers have their animator run at three times normal speed once a newer
                // one is placed.
                item.GetComponent<Animator>().speed = 3;
            }
        }

        Quaternion currentRotation = Quaternion.LookRotation(collision.normal, Vector3.zero);
        // The marker is parented to the UIWorldManager transform and rotated to face along the hit
        // normal.
        TargetCircleController circle = GameObject.Instantiate(valid ? PrefabValidPath : PrefabInvalidPath, collision.point + collision.normal * offsetCircle, currentRotation, Singleton<UIWorldManager>.Access.transform).GetComponent<TargetCircleController>();
        circle.Initialize(this);
        DestinationCircle.Add(circle);

        RuntimeManager.PlayOneShot(valid ? "event:/UI/Mouse/MoveCursorOK": "event:/UI/Mouse/MoveCursorInvalid");
    }

    #endregion
}
