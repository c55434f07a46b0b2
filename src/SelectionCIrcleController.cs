/*
 * Shows this character's selection circle only while it is the selected alive character and not
 * disabled, tints it with that character's colour and tilts it to the ground below. Initialization
 * registers RefreshSelectionCircle on selection changes, EnableCircle toggles the disabled flag,
 * and Update re-orients the circle every frame.
 */
using MimeRia.Character;
using TMPro;
using UnityEngine;
using UnityEngine.Rendering;

public class SelectionCIrcleController : DataMonoBehavior
{
    public GameObject SelectionCircle;
    public ControllerChar _refCharacter;
    private bool _isDisable;
    public Vector3 TEST;
    
    public void EnableCircle(bool value)
    {
        _isDisable = !value;
        RefreshSelectionCircle();
        if (value)
        {
            // After re-enabling, OrientCircle is rescheduled through InstructionWithDelayXtimes
            // without lerp so the circle snaps to the ground.
            this.InstructionWithDelayXtimes(1, 5, () =>
            {
                OrientCircle(false);
            });
        }
    }

    public override void Initialization(bool newGame, DataManager dataManager)
    {
        base.Initialization(newGame, dataManager);
        _isDisable = false;
        RefreshSelectionCircle();
        Singleton<CharacterManager>.Access.IndexCharSelected.RegisterEvent(RefreshSelectionCircle);
    }

    /// <summary>
    /// Doubles as the selection-change callback; the default -1 means read the current selected
    /// index.
    /// </summary>
    public void RefreshSelectionCircle(int newvalue = -1,int oldvalue = 0)
    {
        if (_isDisable)
        {
            SelectionCircle.SetActive(false);
            return;
        }

        if (newvalue == -1)
        {
            newvalue = Singleton<CharacterManager>.Access.IndexCharSelected.Value;
        }
        // The selected index is compared with this character's index among alive characters.
        int index = Singleton<CharacterManager>.Access.GetCharacterIndexAlive(_refCharacter);
        bool isC = index == newvalue;
        SelectionCircle.SetActive(isC);
        if (isC)
        {
            // The character colour is multiplied by 2⁴ = 16 before being set on the material.
            SelectionCircle.GetComponentInChildren<Renderer>().material.SetColor("_CircleColor",Singleton<GlobalRef>.Access.ColorManager.CharColor[index]*Mathf.Pow(2,4));
        }
    }

    private void Update()
    {
        OrientCircle();
    }

    public void OrientCircle(bool lerp = true)
    {
        // Orientation de la rotation
        if (_refCharacter.CharOnTerrain)
        {
            // Probes from one unit above down two units, so ground up to one unit below the object
            // is found.
            if (Physics.Raycast(transform.position + Vector3.up, Vector3.down, out RaycastHit ray, 2, InputManager.RightClickMask.value))
            {
                // Slerp clamps t at 1, so 1000 snaps at once, while lerp turns by 2 * deltaTime of
                // the remaining angle per frame.
                SelectionCircle.transform.rotation = Quaternion.Slerp(SelectionCircle.transform.rotation,Quaternion.LookRotation(ray.normal), lerp ? Time.deltaTime*2:1000);
            }
        }
        else
        {
            SelectionCircle.transform.rotation = Quaternion.Euler(new Vector3(-90, 0, 0));
        }
    }
}
