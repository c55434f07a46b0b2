/*
 * Ties a child ToggleController to subclass state: shows InitialState on Awake, routes clicks to
 * OnToggle until destroyed, and ChangeValue redraws without calling OnToggle.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using static UtilityClass;

public abstract class ToggleAbstract : MonoBehaviour
{
    protected ToggleController _refToggle;

    void Awake()
    {
        _refToggle = GetComponentInChildren<ToggleController>();
        _refToggle.Refresh(InitialState());
        _refToggle.OnClick += OnToggle;
    }

    void OnDestroy()
    {
        _refToggle.OnClick -= OnToggle;
    }

    public void ChangeValue(bool value)
    {
        _refToggle.Refresh(value);
    }

    protected abstract bool InitialState();

    protected abstract void OnToggle(bool value);
}
