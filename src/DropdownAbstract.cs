/*
 * Base for settings dropdowns: on Awake it finds the child TMP_Dropdown, sends each new index to
 * OnNewSelection, then has the subclass fill its options.
 */
using UnityEngine;
using TMPro;
using UnityEngine.Events;


public abstract class DropdownAbstract : MonoBehaviour
{
    protected TMP_Dropdown _refDropDawn;

    void Awake()
    {
        _refDropDawn = GetComponentInChildren<TMP_Dropdown>();
        _refDropDawn.onValueChanged.AddListener(delegate { OnNewSelection(_refDropDawn.value); });
        GenerateOptions();

    }

    public abstract void GenerateOptions();


    public abstract void OnNewSelection(int index);
}
