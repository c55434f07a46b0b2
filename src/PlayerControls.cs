/*
 * Loads the game's input actions from a JSON text asset in Resources and exposes the "Game" map's
 * actions as typed properties. The constructor parses the asset, finds the map and every action by
 * name once, and caches them in readonly fields. GameActions is a small view that reads those
 * cached fields through a reference to its owning instance. Callers construct an instance, call
 * Enable (on the whole asset or on Game) before reading actions, and call Dispose when done, which
 * destroys the parsed asset.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.InputSystem;

/// <summary>
/// The C# class the Input System generates from the game's actions asset (PlayerControls): one
/// action map "Game" whose actions the game reads through Game.X. The default bindings ship with
/// the game in Resources/Input/PlayerControls.inputactions.json.
/// </summary>
public class PlayerControls : IInputActionCollection2, IDisposable
{
    /// <summary>
    /// Each instance parses its own asset in the constructor, so two PlayerControls objects have
    /// separate actions, bindings and enabled states.
    /// </summary>
    public InputActionAsset asset { get; }

    /// <summary>
    /// Resolved once in the constructor and never reassigned, so reading an action later costs no
    /// name lookup.
    /// </summary>
    private readonly InputActionMap m_Game;
    private readonly InputAction m_Game_Leftclick;
    private readonly InputAction m_Game_Rightclick;
    private readonly InputAction m_Game_MousePosition;
    private readonly InputAction m_Game_CameraMousedelta;
    private readonly InputAction m_Game_CameraTranslation;
    private readonly InputAction m_Game_Cameraacceleration;
    private readonly InputAction m_Game_Cameralock;
    private readonly InputAction m_Game_CamerarotationEnable;
    private readonly InputAction m_Game_RotationWithKey;
    private readonly InputAction m_Game_ZoomInOut;
    private readonly InputAction m_Game_CloseCurrentPannel;
    private readonly InputAction m_Game_GameSpeed0;
    private readonly InputAction m_Game_GameSpeed1;
    private readonly InputAction m_Game_GameSpeed2;
    private readonly InputAction m_Game_GameSpeed3;
    private readonly InputAction m_Game_PauseAndResume;
    private readonly InputAction m_Game_Selectchar1;
    private readonly InputAction m_Game_Selectchar2;
    private readonly InputAction m_Game_Selectchar3;
    private readonly InputAction m_Game_PannelChar;
    private readonly InputAction m_Game_PannelVictory;
    private readonly InputAction m_Game_InOutView;
    private readonly InputAction m_Game_OverlayInformation;
    private readonly InputAction m_Game_TakeScreenshot1;
    private readonly InputAction m_Game_ActiveProgrammableAction;

    public PlayerControls()
    {
        // Resources paths omit the file extension, so this loads the text asset named
        // "PlayerControls.inputactions". Resources.Load returns null when nothing is found there,
        // and reading .text on null then throws, so construction fails.
        asset = InputActionAsset.FromJson(Resources.Load<TextAsset>("Input/PlayerControls.inputactions").text);
        // throwIfNotFound makes a renamed or missing map or action fail here, at construction,
        // rather than leaving a null field that would fail at its first use.
        m_Game = asset.FindActionMap("Game", throwIfNotFound: true);
        m_Game_Leftclick = m_Game.FindAction("Leftclick", throwIfNotFound: true);
        m_Game_Rightclick = m_Game.FindAction("Rightclick", throwIfNotFound: true);
        m_Game_MousePosition = m_Game.FindAction("MousePosition", throwIfNotFound: true);
        m_Game_CameraMousedelta = m_Game.FindAction("CameraMousedelta", throwIfNotFound: true);
        m_Game_CameraTranslation = m_Game.FindAction("CameraTranslation", throwIfNotFound: true);
        m_Game_Cameraacceleration = m_Game.FindAction("Cameraacceleration", throwIfNotFound: true);
        m_Game_Cameralock = m_Game.FindAction("Cameralock", throwIfNotFound: true);
        m_Game_CamerarotationEnable = m_Game.FindAction("CamerarotationEnable", throwIfNotFound: true);
        m_Game_RotationWithKey = m_Game.FindAction("RotationWithKey", throwIfNotFound: true);
        m_Game_ZoomInOut = m_Game.FindAction("ZoomInOut", throwIfNotFound: true);
        m_Game_CloseCurrentPannel = m_Game.FindAction("CloseCurrentPannel", throwIfNotFound: true);
        m_Game_GameSpeed0 = m_Game.FindAction("GameSpeed0", throwIfNotFound: true);
        m_Game_GameSpeed1 = m_Game.FindAction("GameSpeed1", throwIfNotFound: true);
        m_Game_GameSpeed2 = m_Game.FindAction("GameSpeed2", throwIfNotFound: true);
        m_Game_GameSpeed3 = m_Game.FindAction("GameSpeed3", throwIfNotFound: true);
        m_Game_PauseAndResume = m_Game.FindAction("PauseAndResume", throwIfNotFound: true);
        m_Game_Selectchar1 = m_Game.FindAction("Selectchar1", throwIfNotFound: true);
        m_Game_Selectchar2 = m_Game.FindAction("Selectchar2", throwIfNotFound: true);
        m_Game_Selectchar3 = m_Game.FindAction("Selectchar3", throwIfNotFound: true);
        m_Game_PannelChar = m_Game.FindAction("PannelChar", throwIfNotFound: true);
        m_Game_PannelVictory = m_Game.FindAction("PannelVictory", throwIfNotFound: true);
        m_Game_InOutView = m_Game.FindAction("InOutView", throwIfNotFound: true);
        m_Game_OverlayInformation = m_Game.FindAction("OverlayInformation", throwIfNotFound: true);
        m_Game_TakeScreenshot1 = m_Game.FindAction("TakeScreenshot1", throwIfNotFound: true);
        m_Game_ActiveProgrammableAction = m_Game.FindAction("ActiveProgrammableAction", throwIfNotFound: true);
    }

    /// <summary>
    /// Object.Destroy takes effect at the end of the current frame. After that, the actions cached
    /// in the fields belong to a destroyed asset, so this instance should not be used again.
    /// </summary>
    public void Dispose()
    {
        UnityEngine.Object.Destroy(asset);
    }

    /// <summary>
    /// This member and the others of IInputActionCollection2 forward to the whole asset, so they
    /// cover every map in it, not only Game.
    /// </summary>
    public IEnumerable<InputBinding> bindings => asset.bindings;

    public InputAction FindAction(string actionNameOrId, bool throwIfNotFound = false) => asset.FindAction(actionNameOrId, throwIfNotFound);

    public bool Contains(InputAction action) => asset.Contains(action);

    public IEnumerator<InputAction> GetEnumerator() => asset.GetEnumerator();

    IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();

    /// <summary>
    /// Enables every map of the asset; actions report no input while disabled. Game.Enable turns on
    /// just the Game map instead.
    /// </summary>
    public void Enable() => asset.Enable();

    public void Disable() => asset.Disable();

    /// <summary>
    /// Builds a new struct on each read. It holds only a reference to this instance, so copies are
    /// cheap and all of them share the same actions.
    /// </summary>
    public GameActions Game => new GameActions(this);

    public struct GameActions
    {
        private readonly PlayerControls m_Wrapper;

        public GameActions(PlayerControls wrapper)
        {
            m_Wrapper = wrapper;
        }

        /// <summary>
        /// Each property returns the action cached by the constructor, so the same InputAction
        /// object comes back on every call.
        /// </summary>
        public InputAction Leftclick => m_Wrapper.m_Game_Leftclick;
        public InputAction Rightclick => m_Wrapper.m_Game_Rightclick;
        public InputAction MousePosition => m_Wrapper.m_Game_MousePosition;
        public InputAction CameraMousedelta => m_Wrapper.m_Game_CameraMousedelta;
        public InputAction CameraTranslation => m_Wrapper.m_Game_CameraTranslation;
        public InputAction Cameraacceleration => m_Wrapper.m_Game_Cameraacceleration;
        public InputAction Cameralock => m_Wrapper.m_Game_Cameralock;
        public InputAction CamerarotationEnable => m_Wrapper.m_Game_CamerarotationEnable;
        public InputAction RotationWithKey => m_Wrapper.m_Game_RotationWithKey;
        public InputAction ZoomInOut => m_Wrapper.m_Game_ZoomInOut;
        public InputAction CloseCurrentPannel => m_Wrapper.m_Game_CloseCurrentPannel;
        public InputAction GameSpeed0 => m_Wrapper.m_Game_GameSpeed0;
        public InputAction GameSpeed1 => m_Wrapper.m_Game_GameSpeed1;
        public InputAction GameSpeed2 => m_Wrapper.m_Game_GameSpeed2;
        public InputAction GameSpeed3 => m_Wrapper.m_Game_GameSpeed3;
        public InputAction PauseAndResume => m_Wrapper.m_Game_PauseAndResume;
        public InputAction Selectchar1 => m_Wrapper.m_Game_Selectchar1;
        public InputAction Selectchar2 => m_Wrapper.m_Game_Selectchar2;
        public InputAction Selectchar3 => m_Wrapper.m_Game_Selectchar3;
        public InputAction PannelChar => m_Wrapper.m_Game_PannelChar;
        public InputAction PannelVictory => m_Wrapper.m_Game_PannelVictory;
        public InputAction InOutView => m_Wrapper.m_Game_InOutView;
        public InputAction OverlayInformation => m_Wrapper.m_Game_OverlayInformation;
        public InputAction TakeScreenshot1 => m_Wrapper.m_Game_TakeScreenshot1;
        public InputAction ActiveProgrammableAction => m_Wrapper.m_Game_ActiveProgrammableAction;

        /// <summary>
        /// Enable, Disable and enabled all go through this map. They therefore act only on Game,
        /// leaving any other maps of the asset as they are.
        /// </summary>
        public InputActionMap Get() => m_Wrapper.m_Game;
        public void Enable() => Get().Enable();
        public void Disable() => Get().Disable();
        public bool enabled => Get().enabled;
        /// <summary>
        /// Lets a GameActions value be passed wherever an InputActionMap is expected, by handing
        /// over the cached Game map.
        /// </summary>
        public static implicit operator InputActionMap(GameActions set) => set.Get();
    }
}
