/*
 * Turns a controller's installation and repair values and the reactor's power state into
 * UnityEvents set up in the inspector. OnEnable subscribes to these three sources and OnDisable
 * unsubscribes. Start plays the current state once, so listeners match the object's state from the
 * start. PlayEvent fires every entry whose type matches.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using MimeRia.Engine;

[Serializable]
public class EventEngine
{
    public EventDefautEngine.EventType Type;
    public UnityEvent Event;
}

[Serializable]
public class EventDefautEngine : MonoBehaviour
{
    public enum EventType
    {
        On,
        Off,
        OnInstall,
        OnUninstall,
        OnRepair,
        OnBreak
    }

    [SerializeField] private ControllerEngine _refController;

    public List<EventEngine> _events = new List<EventEngine>();

    // Start is called before the first frame update
    protected virtual void Start()
    {
        InitializeEngine();
    }

    protected virtual void OnEnable()
    {
        _refController.Installation.RegisterEvent(OnInstallation);
        _refController.Reparation.RegisterEvent(OnReparation);
        MimeRia.Room.StationManager.Access.RefReactor.Power.RegisterEvent(OnTurnedOnOff);
    }

    protected virtual void OnDisable()
    {
        _refController.Installation.UnRegisterEvent(OnInstallation);
        _refController.Reparation.UnRegisterEvent(OnReparation);
        // StationManager is checked for null before unsubscribing from the reactor.
        if (MimeRia.Room.StationManager.Access != null) MimeRia.Room.StationManager.Access.RefReactor.Power.UnRegisterEvent(OnTurnedOnOff);
    }

    protected virtual void OnReparation(float value, float oldValue = 0f)
    {
        // Only the end values fire: 100 means repaired and 0 means broken, and any value in
        // between plays nothing.
        if (value == 100)
        {
            PlayEvent(EventType.OnRepair);
        }
        else if (value == 0)
        {
            PlayEvent(EventType.OnBreak);
        }
    }
    
    protected virtual void OnInstallation(float value, float oldValue = 0f)
    {
        if (value == 100)
        {
            PlayEvent(EventType.OnInstall);
        }
        else if (value == 0)
        {
            PlayEvent(EventType.OnUninstall);
        }
    }

    protected virtual void OnTurnedOnOff(bool value, bool oldValue = false)
    {
        if (value)
        {
            PlayEvent(EventType.On);
        }
        else
        {
            PlayEvent(EventType.Off);
        }
    }

    protected virtual void InitializeEngine()
    {
        // Unlike the change handlers, any value other than 100 counts as uninstalled or broken
        // here.
        PlayEvent(_refController.Installation.Value == 100 ? EventType.OnInstall : EventType.OnUninstall);
        PlayEvent(_refController.Reparation.Value == 100 ? EventType.OnRepair : EventType.OnBreak);
        OnTurnedOnOff(MimeRia.Room.StationManager.Access.RefReactor.Power.Value);
    }

    protected void PlayEvent(EventType eventType)
    {
        // Entries fire in list order, every matching entry fires, and a type with no entry does
        // nothing.
        for (int i = 0; i < _events.Count; i++)
        {
            if (_events[i].Type == eventType)
                _events[i].Event.Invoke();
        }
    }
}
