/*
 * Routes player input in the "Game" scene and keeps the mouse cursor texture in sync with the
 * camera's cursor state. Awake creates and enables the PlayerControls, applies saved binding
 * overrides, and re-applies them on every scene load. Each Update first swaps the cursor texture
 * when needed. Then, only in "Game" and while IgnoreInput is false, it raycasts clicks into the
 * OnLeftClick and OnRightClick events and sends shortcut actions to the character, camera, clock
 * and panel singletons. The QuantumConsole toggles IgnoreInput through handlers that are hooked up
 * a short delay after the Game scene loads.
 */
using EasyButtons;
using System;
using MimeRia.Camera;
using MimeRia.Character;
using MimeRia.Clock;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.InputSystem;
using UnityEngine.SceneManagement;

public class InputManager : Singleton<InputManager>
{
    [Header("Cursor states")]
    [SerializeField] private CameraCursor CamCursor;

    // HUB & ENGINE
    public bool CursorHoverEngine;
    /// <summary>
    /// Only stores the state; the matching texture is applied by the next Update through
    /// GetCursorInfo.
    /// </summary>
    public void SetCamCursor(CameraCursor cursor) => CamCursor = cursor;

    [Header("Ressources")]
    [SerializeField] private Texture2D CursorNormal;
    [SerializeField] private Texture2D CursorAction;
    [SerializeField] private Texture2D CursorRotation;
    [SerializeField] private Texture2D CursorBorderTop;
    [SerializeField] private Texture2D CursorBorderLeft;
    [SerializeField] private Texture2D CursorBorderRight;
    [SerializeField] private Texture2D CursorBorderBottom;

    [SerializeField] private Vector2 hotspotCusorNormal;
    [SerializeField] private Vector2 hotSpotCursorAction;
    [SerializeField] private Vector2 hotSpotCursorRotation;
    [SerializeField] private Vector2 hotSpotCursorBorderT;
    [SerializeField] private Vector2 hotSpotCursorBorderL;
    [SerializeField] private Vector2 hotSpotCursorBorderR;
    [SerializeField] private Vector2 hotSpotCursorBorderB;

    public CustomBool OverlayInformation;

    #region ENUMS & SCTUCT

    /// <summary>
    /// HoverEngine has no case of its own in GetCursorInfo, so it takes the default branch there,
    /// which returns a null texture.
    /// </summary>
    public enum CameraCursor
    {
        Normal,
        BorderLeft,
        BorderRight,
        BorderTop,
        BorderBottom,
        CamRotate,
        HoverEngine
    }
    #endregion

    #region LAYERS
    public LayerMask leftClick;
    public LayerMask RightClickMaskIN;
    public LayerMask RightClickMaskOUT;

    /// <summary>
    /// The inside-view mask is used while DisplayInsideBtn is true, otherwise the outside-view
    /// mask.
    /// </summary>
    public static LayerMask RightClickMask => CameraData.Access.DisplayInsideBtn.Value ? Access.RightClickMaskIN : Access.RightClickMaskOUT;

    #endregion

    #region Input action

    /// <summary>
    /// Subscribers get the hit plus whether the pointer was over a UI object at that moment; the
    /// raycast itself does not stop at UI, so handlers must check the flag themselves.
    /// </summary>
    public delegate void OnClick(RaycastHit clickCollision, bool mouseOnUI);
    public OnClick OnLeftClick;
    public OnClick OnRightClick;
    #endregion


    #region UI Cursor
    (Texture2D, Vector3) _currentCursor;
    (Texture2D, Vector3) _nextCursor;
    #endregion

    public PlayerControls InputControls;
    public bool IgnoreInput;

    /// <summary>
    /// Signed number of zoom steps taken from the last scroll reading.
    /// </summary>
    private int _inputScroll;

    public CustomBool ProgramationOverlay;

    CharacterManager CharSelection => CharacterManager.Access;

    public Vector2 CursorPosition
    {
        get
        {
            return InputControls.Game.MousePosition.ReadValue<Vector2>();
        }
    }

    /// <summary>
    /// Controls are enabled before overrides are loaded. Each scene load reloads the bindings,
    /// clears every OnLeftClick subscriber and re-enables input, so left-click listeners must
    /// subscribe again after each load.
    /// </summary>
    public override void Awake()
    {
        base.Awake();

        InputControls = new PlayerControls();
        InputControls.Enable();
        OnNewBind();
        IgnoreInput = false;
        SceneManager.sceneLoaded += (a, b) =>
        {
            OnNewBind();
            OnLeftClick = null;
            IgnoreInput = false;
        };

        // Starts false so the comparison in Update matches a button that is not held.
        ProgramationOverlay.Value = false;
    }
    public override void Initialization(bool newGame, DataManager dataManager)
    {
        base.Initialization(newGame, dataManager);        
    }

    protected override void OnSceneLoaded(Scene scene, LoadSceneMode mode)
    {

        base.OnSceneLoaded(scene, mode);
        // Handlers are attached only in "Game" and only if the console instance exists when the
        // delay ends; each load of Game attaches a new pair.
        this.InstructionWithDelay(3, () =>
        {
            if (scene.name == "Game" && QFSW.QC.QuantumConsole.Instance != null)
            {
                QFSW.QC.QuantumConsole.Instance.OnActivate += () => IgnoreInput = true;
                QFSW.QC.QuantumConsole.Instance.OnDeactivate += () => IgnoreInput = false;
            }
        });


    }
    /// <summary>
    /// Reads the controls settings file through JsonManager and applies it as binding overrides on
    /// the existing controls.
    /// </summary>
    public void OnNewBind()
    {
        var rebinds = Singleton<JsonManager>.Access.ReadFile(Singleton<JsonManager>.Access.settingsControlsFileName);
        InputControls.LoadBindingOverridesFromJson(rebinds);

    }

    void Update()
    {
        // The cursor update runs in every scene, before the scene and IgnoreInput checks below.
        _nextCursor = GetCursorInfo();
        //  UPDATE AND CHANGE CURSOR;
        if (_nextCursor.Item1 != _currentCursor.Item1)
        {
            Cursor.SetCursor(_nextCursor.Item1, _nextCursor.Item2, CursorMode.Auto);
            _currentCursor = _nextCursor;
        }

        if (SceneManager.GetActiveScene().name != "Game")
            return;

        if (IgnoreInput)
            return;

        //En gros il va pas chercher la string du shortcut mais l'action en question
        #region INPUT GAME

        #region CLICK TRANSFORME MONO UP
        if (InputControls.Game.Leftclick.triggered)
        {
            Vector2 mousePos = InputControls.Game.MousePosition.ReadValue<Vector2>();
            // Casts up to 3000 units from the main camera through the mouse position; when nothing
            // on the mask is hit, no event is raised.
            if (Physics.Raycast(Camera.main.ScreenPointToRay(new Vector3(mousePos.x, mousePos.y, 0)), out RaycastHit hit, 3000f, leftClick))
                OnLeftClick?.Invoke(hit, EventSystem.current.IsPointerOverGameObject());
        }
        if (InputControls.Game.Rightclick.triggered)
        {
            Vector2 mousePos = InputControls.Game.MousePosition.ReadValue<Vector2>();
            if (Physics.Raycast(Camera.main.ScreenPointToRay(new Vector3(mousePos.x, mousePos.y, 0)), out RaycastHit hit, 3000f, RightClickMask))
                OnRightClick?.Invoke(hit, EventSystem.current.IsPointerOverGameObject());
        }
        #endregion

        if (InputControls.Game.Selectchar1.triggered)
        {
            if (CharSelection.IsThereCharAlive())
                CharSelection.SetPlayerSelectedByIndex(0);
        }
        if (InputControls.Game.Selectchar2.triggered)
        {
            // Index 1 needs at least two living characters, index 2 needs three.
            if (CharSelection.CharAliveNumber > 1)
                CharSelection.SetPlayerSelectedByIndex(1);
        }
        if (InputControls.Game.Selectchar3.triggered)
        {
            if (CharSelection.CharAliveNumber > 2)
                CharSelection.SetPlayerSelectedByIndex(2);
        }
        #region CAMERA ET VUE
        if (InputControls.Game.Cameralock.triggered)
        {
            CameraData.Access.CameraLocked.Revert();
        }
        #endregion

        #region CLOCK
        if (InputControls.Game.GameSpeed0.triggered)
        {
            ClockController.Access.SetGameSpeed(0);
        }
        if (InputControls.Game.GameSpeed1.triggered)
        {
            ClockController.Access.SetGameSpeed(1);
        }
        if (InputControls.Game.GameSpeed2.triggered)
        {
            ClockController.Access.SetGameSpeed(2);
        }
        if (InputControls.Game.GameSpeed3.triggered)
        {
            ClockController.Access.SetGameSpeed(3);
        }
        if (InputControls.Game.PauseAndResume.triggered)
        {
            ClockController.Access.PauseOrResumeLastGameSpeed();
        }
        #endregion

        #region PannelShortcut
        if (InputControls.Game.PannelChar.triggered)
        {
            PannelManager.Access.OpenSkillPannel(CharacterManager.Access.GetSelectedCharacter(), CrewQuarterPanel.Panel.Stats);
        }

        if (InputControls.Game.PannelVictory.triggered)
        {
            PannelManager.Access.OpenVictoryConditionPannel();
        }

        if (InputControls.Game.InOutView.triggered)
        {
            CameraData.Access.DisplayInsideBtn.Revert();
        }

        if (InputControls.Game.OverlayInformation.triggered)
        {
            OverlayInformation.Revert();
        }

        if (InputControls.Game.TakeScreenshot1.triggered)
        {
            TakeScreenShot();
        }

        #endregion

        #region MOLETTE SOURIS ZOOM

        // Scrolling is ignored while the mouse is over UI.
        if (InputControls.Game.ZoomInOut.ReadValue<float>() != 0 && !UtilityClass.IsMouseOverUi)
        {
            // The reading is divided by 120, rounded and negated. For example, 120 gives -1, which
            // is one CameraZoom(-1) call; 240 gives two calls of -1. A reading of 60 gives 0.5,
            // which Mathf.RoundToInt rounds to 0, so there is no zoom.
            _inputScroll = -Mathf.RoundToInt(InputControls.Game.ZoomInOut.ReadValue<float>() / 120);
            for (int i = 0; i < Mathf.Abs(_inputScroll); i++)
                Singleton<GlobalRef>.Access.CamController.CameraZoom((int)Mathf.Sign(_inputScroll));
        }

        #endregion

        #region Programation Overlay
        // Flips the overlay only when the held state differs from it, so the overlay stays on
        // exactly while the action reads 1.
        if ((InputControls.Game.ActiveProgrammableAction.ReadValue<float>() == 1) != ProgramationOverlay.Value)
        {
            ProgramationOverlay.Revert();
        }

        #endregion

        #endregion

    }

    #region GETERS 

    (Texture2D, Vector3) GetCursorInfo()
    {
        // Maps the cursor state to a texture and hotspot; in Normal, hovering an engine swaps in
        // the action cursor.
        switch (CamCursor)
        {
            case CameraCursor.Normal:
                (Texture2D tex, Vector2 hot) = CursorHoverEngine ? (CursorAction, hotSpotCursorAction) : (CursorNormal, hotspotCusorNormal);
                return (tex, hot);
            case CameraCursor.CamRotate:
                return (CursorRotation, hotSpotCursorRotation);
            case CameraCursor.BorderLeft:
                return (CursorBorderLeft, hotSpotCursorBorderL);
            case CameraCursor.BorderRight:
                return (CursorBorderRight, hotSpotCursorBorderR);
            case CameraCursor.BorderTop:
                return (CursorBorderTop, hotSpotCursorBorderT);
            case CameraCursor.BorderBottom:
                return (CursorBorderBottom, hotSpotCursorBorderB);
            default:
                return (null, Vector2.zero);
        }
    }




    #endregion
    [Button]
    public void TakeScreenShot()
    {
        // Random.Range with integers excludes the top value, so the suffix is 0 to 9999.
        int a = UnityEngine.Random.Range(0, 10000);
        string desktopPath = Environment.GetFolderPath(Environment.SpecialFolder.Desktop);
        // The file goes to the user's desktop, captured at twice the screen resolution.
        ScreenCapture.CaptureScreenshot(desktopPath + "/" + "Pionners_" + a + ".jpg", 2);
    }
}
