/*
 * Radial action menu for an interactable. It asks for the actions available to the selected
 * character, lays them out on an arc and fades them in, then follows the target on screen each
 * frame. It fades out and destroys itself when a different character is selected or when the kill
 * condition becomes true. Initialize must be called once after instantiation, because Update uses
 * _refCamera and _refController, which are set there.
 */
using DG.Tweening;
using EasyButtons;
using System;
using System.Collections;
using System.Collections.Generic;
using MimeRia.Character;
using UnityEngine;
using UnityEngine.UI;

public class UI_ActionDirController : MonoBehaviour
{
	private CharacterManager CharSelection => Singleton<CharacterManager>.Access;

    [Header("Ref")]
    [SerializeField] public GameObject ActionDirButtonPrefab = null;
    [SerializeField] public Image background = null;

    [Header("Colors")]
    [SerializeField] public ColorManagerSO ColorMan = null;
    public Color BgdColor => ColorMan.BgdColor;
    public Color BlueColor => ColorMan.BlueColor;
    public Color YellowColorr => ColorMan.YellowColorr;
    public Color NotAvailableColor => ColorMan.NotAvailableColor;

    [Header("Positionnement")]
    [SerializeField] public float LerpPower, R, theta, deltaY, diminutionRayonF;
    /// <summary>
    /// Equals π/180, so theta and deltaY given in degrees are multiplied into radians before
    /// Mathf.Cos.
    /// </summary>
    private const float radTodeg = 1 / 57.29578f;

    private List<UI_ActionDirButton> _actionDirButtons = new List<UI_ActionDirButton>();
    private List<ActionButton> _controllerInstructions = new List<ActionButton>();
    private ControllerInteractable _refController;
    private Camera _refCamera;
    private List<GameObject> newButtons = new List<GameObject>();

    public Func<Vector3> OverridePosition;
    public Func<bool> AutoKillCondition;

    public void Initialize(ControllerInteractable controller, Func<Vector3> overridePosition = null, Func<bool> autoKillCondition = null)
    {
        _refController = controller;
        _controllerInstructions = controller.AvailableButton(CharSelection.GetSelectedCharacter(), _refController);
        // When the reactor is off, every button of an engine-derived controller becomes
        // unavailable and its tooltip gains a reactor prerequisite; the listed constructor, lift,
        // generator and SAS types are left out.
        if (!Singleton<MimeRia.Room.StationManager>.Access.RefReactor.Power.Value && controller.GetType().IsSubclassOf(typeof(MimeRia.Engine.ControllerEngine)) && !controller.GetType().Equals(typeof(MimeRia.Engine.ControllerConstructor)) && !controller.GetType().Equals(typeof(MimeRia.Engine.AscenssorController)) && !controller.GetType().Equals(typeof(ControllerGenerator)) && !controller.GetType().Equals(typeof(MimeRia.Engine.ControllerSAS)))
        {
            _controllerInstructions.ForEach(button => {
                // += builds a multicast Func, and invoking one returns the last delegate's result,
                // so this appended false decides availability.
                button.Available += () => { return false; };
                if (!Singleton<MimeRia.Room.StationManager>.Access.RefReactor.Power.Value)
                {
                    button.SpecificInfobullConstructor += () => {
                        InfoBulleV2 bubble = Singleton<InfoBulleV2>.Access;
                        bubble.AddPrerequisite(new List<string>() { LocalizationManager.Translate("PREREQUISITE", "REACTOR_SHUT_DOWN", this) });
                        bubble.ToggleBubble(true);
                    };
                }
            });
        }

        FMODUnity.RuntimeManager.PlayOneShot("event:/UI/Mouse/Default/OnClick");
        CreateButtons(_controllerInstructions.Count);

        Sequence sequenceEnter = DOTween.Sequence();

        // Each button fades in for 0.05 s, one after another. Prepend puts the 0.2 s background
        // fade and unrotate before them, and unscaled time lets the menu open while paused.
        newButtons.ForEach(n => sequenceEnter.Append(n.GetComponent<CanvasGroup>().DOFade(1, 0.05f)));
        sequenceEnter.Prepend(background.gameObject.GetComponentInParent<CanvasGroup>().DOFade(1, 0.20f)).Join(background.transform.DOLocalRotate(Vector3.zero, 0.2f)).SetUpdate(true).Play().OnComplete(() => { sequenceEnter.Kill(); sequenceEnter = null; });

        RefreshRadialCircle(false, false);

        _refCamera = Camera.main;
        RefreshMenuPosition();

        // Subscribed here and removed in OnDestroy, so a destroyed menu no longer reacts to
        // selection.
        Singleton<CharacterManager>.Access.OnNewCharacterSelection += OnNewCharSelection;

        // The first button whose overridePosition returns a non-zero vector supplies the anchor;
        // Exists and Find both invoke that delegate. An explicit overridePosition argument,
        // assigned afterwards, takes precedence.
        if(_actionDirButtons.Exists(b => b.ActionInstruction.overridePosition != null && b.ActionInstruction.overridePosition.Invoke() != Vector3.zero))
        {
            OverridePosition = _actionDirButtons.Find(b => b.ActionInstruction.overridePosition != null && b.ActionInstruction.overridePosition.Invoke() != Vector3.zero).ActionInstruction.overridePosition;
        }

        if(overridePosition != null)
        {
            OverridePosition = overridePosition;
        }

        if(autoKillCondition != null)
        {
            AutoKillCondition = autoKillCondition;
        }
    }

    public void OnNewCharSelection(ControllerChar character, bool selectSameCharacter)
    {
        // Selecting the same character again keeps the menu open.
        if (!selectSameCharacter) { StartCoroutine(DestroyGameObject()); }
    }

    public IEnumerator DestroyGameObject()
    {
        Sequence sequenceExit = DOTween.Sequence();

        newButtons.ForEach(n => sequenceExit.Append(n.GetComponent<CanvasGroup>().DOFade(0, 0.05f)));
        sequenceExit.Prepend(background.gameObject.GetComponentInParent<CanvasGroup>().DOFade(0, 0.10f)).Join(background.transform.DOLocalRotate(new Vector3(0f,0f,180f), 0.1f)).SetUpdate(true).Play();
        // Waits for the fade-out before destroying, so the exit animation is seen.
        yield return sequenceExit.WaitForCompletion(); sequenceExit.Kill(); sequenceExit = null;

        // Destroy takes effect at the end of the frame, so the lines after it still run.
        Destroy(gameObject);
        StopAllCoroutines();
        Singleton<InfoBulleV2>.Access.ToggleBubble(false);
    }

    private void OnDestroy()
    {
        Singleton<CharacterManager>.Access.OnNewCharacterSelection -= OnNewCharSelection;
    }

    private void Update()
    {
        RefreshMenuPosition();
    }

    private void RefreshMenuPosition()
    {
        if(AutoKillCondition != null && AutoKillCondition.Invoke())
        {
            StartCoroutine(DestroyGameObject());
            return;
        }
        // Anchors to the override delegate when set; otherwise it anchors to the controller's
        // UiTransform, converted to screen pixels.
        transform.position = _refCamera.WorldToScreenPoint(OverridePosition == null ? _refController.UiTransform.position : OverridePosition());
    }

    [Button] private void CreateButtons(int number, bool test = false)
    {
        _actionDirButtons.Clear();
        newButtons = new();
        for (int i = 0; i < number; i++)
        {
            newButtons.Add(Instantiate(ActionDirButtonPrefab, transform, false));
            // The offsets are symmetric around zero: 3 buttons get 2, 0 and -2, and 2 buttons get
            // 1 and -1.
            newButtons[newButtons.Count - 1].transform.localPosition = GetButtonPosition(number - 1 - 2 * i);
            if (!test)
            {
                // Test creation from the editor button leaves the buttons without an action.
                newButtons[newButtons.Count - 1].GetComponent<UI_ActionDirButton>().Initialize(_controllerInstructions[i], this);
            }
            _actionDirButtons.Add(newButtons[newButtons.Count - 1].GetComponent<UI_ActionDirButton>());
        }
    }

    private Vector3 GetButtonPosition(int relativePos)
    {
        // x shrinks as |relativePos| grows, and y is linear in relativePos. For example,
        // relativePos 0 gives x = R - 1, because the power term is 1, and y = 0.
        return new Vector3((R - Mathf.Pow(diminutionRayonF, Mathf.Abs(relativePos))) * Mathf.Cos(relativePos * Mathf.Abs(theta) * radTodeg), -R * relativePos * deltaY * radTodeg, 0);
    }

    public void RefreshRadialCircle(bool leftButton, bool OneButtonIsHover)
    {
        int num = _controllerInstructions.Count;
    }
}
