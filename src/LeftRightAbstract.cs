/*
 * Base for settings rows that cycle through named options with left and right arrows. Awake
 * rebuilds Options through ConstructOptions, which also sets _selectOption, then hooks the child
 * LeftRightController; each step wraps around, runs the option's OnSelect, refreshes the label and
 * calls SetSettings.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

public abstract class LeftRightAbstract : MonoBehaviour
{
    protected LeftRightController _refLRcontroller;

    protected List<Option> Options = new List<Option>();
    protected int _selectOption;


    [Serializable]
    public class Option
    {
        public string OptionName;
        public UnityAction OnSelect;

        public Option(string optionName, UnityAction onSelect = null)
        {
            OptionName = optionName;
            OnSelect = onSelect;
        }
    }

    public abstract void ConstructOptions();

    public abstract void SetSettings();

    protected virtual void Awake()
    {
        
        _refLRcontroller = GetComponentInChildren<LeftRightController>();

        Options.Clear();
        ConstructOptions();
        
        // With three options, right from index 2 goes to 0 and left from 0 goes to 2.
        _refLRcontroller.OnRightEvent = delegate {
            _selectOption++;
            if (_selectOption > Options.Count - 1)
            {
                _selectOption = 0;
            }
            Options[_selectOption].OnSelect?.Invoke();
            RefreshText();
            SetSettings();
        };

        _refLRcontroller.OnLeftEvent = delegate {
            _selectOption--;
            if (_selectOption < 0)
            {
                _selectOption = Options.Count - 1;
            }
            Options[_selectOption].OnSelect?.Invoke();
            RefreshText();
            SetSettings();
        };
        RefreshText();
    }

    /// <summary>
    /// Needs at least one option and a valid _selectOption, as it indexes Options directly.
    /// </summary>
    public void RefreshText()
    {
        _refLRcontroller.Text.text = Options[_selectOption].OptionName;
    }



}
